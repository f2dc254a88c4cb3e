namespace IxveNor.Setup.Manager.Interfaces.Runtime.Installer
{
    /// <summary>
    /// One installation directory: the main path or the path of a directory variable.
    /// </summary>
    public interface IInstallationPath
    {
        string VariableName { get; set; }
        string Path { get; set; }
        bool IsMainPath { get; }
        bool IsStatic { get; set; }
        string DisplayName { get; set; }
        string ProductName { get; set; }
    }
}
