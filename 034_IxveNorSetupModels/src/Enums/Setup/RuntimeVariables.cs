/*
 * Names of setup runtime variables in two groups: twenty-two lowercase members valued 0 to 21,
 * then twenty-two SetupStandard members valued 22 to 43.
 */
namespace IxveNor.Setup.Models.Enums.Setup
{
    public enum RuntimeVariables
    {
        /// <summary>
        /// Values follow declaration order, so inserting or reordering a member shifts the number
        /// of every member after it.
        /// </summary>
        anzeigekultur,
        appdatapath,
        createdesktopicon,
        createprogrammmenufolder,
        inieinbenutzermodus,
        inidatenverzeichnis,
        inilogin,
        inisqlbenutzerverschluesselt,
        inisqlinstanzname,
        inisqlpasswortverschluesselt,
        installationpath,
        serverinstallation,
        standardpath,
        win64,
        vorgaengerversion,
        silent,
        funktionsland,
        inifilepath,
        workplaceinstallation,
        languageidentifier,
        firstserverinstallation,
        /// <summary>
        /// processid is 21; the next member, SetupStandardAppDataPath, starts the second group at
        /// 22.
        /// </summary>
        processid,
        // The setup's standard variables; the name of each is the variable name.
        SetupStandardAppDataPath,
        SetupStandardDataPath,
        SetupStandardFirstInstallation,
        SetupStandardFunktionslandAbkuerzung,
        SetupStandardIconDesktop,
        SetupStandardIconProgramm,
        SetupStandardInstallationPath,
        SetupStandardInstallationVersion,
        SetupStandardIs64Bit,
        SetupStandardIsServerInstallation,
        SetupStandardIsWorkplaceInstallation,
        SetupStandardLanguage,
        SetupStandardLanguageIdentifier,
        SetupStandardMultiUser,
        SetupStandardProcessId,
        SetupStandardProgramFilesPath,
        SetupStandardSetupPath,
        SetupStandardSilentInstallation,
        SetupStandardSingleUser,
        SetupStandardSqlInstanceName,
        SetupStandardSqlPassword,
        SetupStandardSqlUserName
    }
}
