namespace IxveNor.Setup.Manager.Models.Runtime.Installer
{
    /// <summary>
    /// Settings of an application server installation, read from the "SqlServer" and "Server"
    /// sections of the setup's ini file and handed on as JSON.
    /// </summary>
    public class ServerInstallationSettings
    {
        public string DisplayName { get; set; }
        public string DataPath { get; set; }
        public ushort Port { get; set; }
        public string ServiceUsername { get; set; }
        public string ServicePassword { get; set; }
        public string CertificateName { get; set; }
        public string CertificateThumbprint { get; set; }
        public string SqlServerAddress { get; set; }
        public string SqlServerUserName { get; set; }
        public string SqlServerPassword { get; set; }
        public string SqlServerBackupPath { get; set; }
        public string ServerBackupPath { get; set; }
        public string Language { get; set; }
    }
}
