namespace IxveNor.Setup.Models.Enums
{
    /// <summary>
    /// Which function a SetupFunction is; each value matches one class of XML.Functions (or,
    /// for SchreibeAccessRechteDlL and ErmittleCobraInstallationsVerzeichnis, a function without
    /// settings of its own).
    /// </summary>
    public enum SetupFunktionen
    {
        DeleteFile,
        ExecuteFile,
        SchreibeAccessRechteDlL,
        SqlServerProtokollKopieren,
        RegisterAssembly,
        WindowsServiceAktion,
        RegisterDLL,
        DeleteDirectory,
        TesteXMLVersion,
        UnregisterDLL,
        VerschiebeDatei,
        PruefeVersion,
        ErmittleExeInstallationsVerzeichnis,
        ErmittleCobraInstallationsVerzeichnis
    }
}
