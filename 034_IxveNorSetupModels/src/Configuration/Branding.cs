namespace IxveNor.Setup.Models.Configuration
{
    /// <summary>
    /// The maker's name as the setup uses it in registry keys, folder and file names.
    /// </summary>
    public static class Branding
    {
        public const string CompanyName = "IxveNor";
    }
}
