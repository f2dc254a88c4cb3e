/*
 * Plain data pair of a server name and its product version.
 */
namespace IxveNor.Setup.Manager.Models
{
    public class ServerInformation
    {
        public string Name { get; set; }

        public string ProductVersion { get; set; }
    }
}
