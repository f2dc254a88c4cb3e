/*
 * Pairs an image stored as Base64 text with a link. The constructor takes the image first and the
 * link second.
 */
namespace IxveNor.Setup.Share.Models.Setup
{
    public class InstallationsverlaufBild
    {
        public InstallationsverlaufBild()
        {
        }

        public InstallationsverlaufBild(string base64String, string link)
        {
            Link = link;
            Base64String = base64String;
        }

        public string Base64String { get; set; }

        public string Link { get; set; }
    }
}
