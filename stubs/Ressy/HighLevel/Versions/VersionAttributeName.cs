// Stand-in for Ressy's VersionAttributeName: the names of the version-info string attributes
// the setup sets.
namespace Ressy.HighLevel.Versions
{
    public class VersionAttributeName
    {
        private VersionAttributeName(string raw)
        {
            Raw = raw;
        }

        public string Raw { get; }

        public static VersionAttributeName CompanyName { get; } = new VersionAttributeName("CompanyName");

        public static VersionAttributeName FileDescription { get; } = new VersionAttributeName("FileDescription");

        public static VersionAttributeName ProductName { get; } = new VersionAttributeName("ProductName");

        public static VersionAttributeName LegalCopyright { get; } = new VersionAttributeName("LegalCopyright");

        public override string ToString() => Raw;
    }
}
