/*
 * Holds a single setting, the application server URL.
 */
namespace IxveNor.Setup.Manager.Models
{
    public class LoginConfiguration
    {
        public string ApplicationServerUrl { get; set; }
    }
}
