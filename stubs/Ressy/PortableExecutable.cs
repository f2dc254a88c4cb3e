// Stand-in for Ressy's PortableExecutable (the Ressy library is not served here): it only
// names the file; nothing here reads or writes PE resources.
namespace Ressy
{
    public class PortableExecutable
    {
        public PortableExecutable(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; }
    }
}
