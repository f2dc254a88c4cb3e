/*
 * Supplies the sample UI texts that DebuggingEngine registers in
 * UebersetzungsHelper.Sprachverzeichnis under de-DE and en-EN. Each culture has one dictionary
 * that maps a text key to the text shown.
 */
using System;
using System.Collections.Generic;

namespace IxveNor.Setup.Ui.Models.Debugging
{
    /// <summary>
    /// Every key in De also appears in En, in a different order, so both cultures resolve the same
    /// set of keys. A default Dictionary compares strings ordinally, so lookups must match the keys
    /// exactly, including case.
    /// </summary>
    public static class DebuggingUebersetzungen
    {
        /// <summary>
        /// Expression-bodied property: each read builds a fresh dictionary. The engine's table
        /// holds the instance created when it was registered, and changes to that instance do not
        /// show in later reads of De. The collection initializer calls Add, so a duplicate key
        /// would throw ArgumentException on the first read. Keys such as SuiteTooltipInfosVersion,
        /// AuswahlUntertitelInstallationsPfad and AlsComServerRegistrieren carry a {0} format item
        /// for the caller to fill, and each of them has {0} in both dictionaries.
        /// </summary>
        public static Dictionary<string, string> De => new Dictionary<string, string>
        {
            { "SetupText", "Setup" },
	{ "SeitenleisteVersion", "Version" },
	{ "SeitenleisteBuild", "Build" },
	{ "SuiteEintragWechseln", "auswählen" },
	{ "SuitenInstallationTitel", "Willkommen zum IxveNor Setup-Assistenten" },
	{ "SuitenInstallationUntertitel", "Wählen Sie die Installation aus, die Sie aktualisieren möchten oder fügen Sie eine neue Installation hinzu" },
	{ "NeueSuiteButton", "Neue Installation hinzufügen" },
	{ "IxveNorSuiteText", "IxveNor Installation" },
	{ "InstallationsartServerEinzelplatzKurzText", "Server" },
	{ "InstallationsartArbeitsplatzKurzText", "Arbeitsplatz" },
	{ "SuiteTooltipInfosTitel", "Installierte Programme:" },
	{ "SuiteTooltipInfosVersion", "Sprachversion: {0}" },
	{ "SuiteTooltipInfosInstallationsart", "Installationsart: {0}" },
	{ "InstallationsartServerEinzelplatzText", "Server-/Einzelplatzinstallation" },
	{ "InstallationsartArbeitsplatzText", "Arbeitsplatzinstallation" },
	{ "AuswahlDeinstallationTitel", "Deinstallation" },
	{ "AuswahlUntertitelNeuinstallation", "Bitte wählen Sie die Produkte zur Installation aus." },
	{ "ToggleButtonAlleProdukteAus", "keine" },
	{ "ToggleButtonAlleProdukteAn", "alle" },
	{ "ZurueckButton", "Zurück" },
	{ "SetupAktionInstallieren", "Installieren" },
	{ "SetupAktionReparieren", "Reparieren" },
	{ "SetupAktionDeinstallieren", "Deinstallieren" },
	{ "SetupAktionAktualisieren", "Aktualisieren" },
	{ "AnpassenButton", "Anpassen" },
	{ "KomponenteSwitchTextDeinstallieren", "deinstallieren" },
	{ "KomponenteSwitchTextNichtDeinstallieren", "nicht deinstallieren" },
	{ "KomponenteSwitchTextInstalliert", "installiert" },
	{ "KomponenteSwitchTextNichtInstalliert", "nicht installiert" },
	{ "KomponenteSwitchTextHinzufuegen", "hinzufügen" },
	{ "KomponenteSwitchTextNichtHinzufuegen", "nicht hinzufügen" },
	{ "KomponenteSwitchTextAktualisieren", "aktualisieren" },
	{ "KomponenteSwitchTextNichtAktualisieren", "nicht aktualisieren" },
	{ "KomponenteSwitchTextReparieren", "reparieren" },
	{ "KomponenteSwitchTextNichtReparieren", "nicht reparieren" },
	{ "AuswahlInstallationAktualisierenTitel", "Aktualisierung bestehender Installation (Version {0})" },
	{ "AuswahlWeitereNeuinstallationTitel", "Hinzufügen einer neuen Installation" },
	{ "AuswahlErsteNeuinstallationTitel", "Willkommen zum IxveNor Setup-Assistenten" },
	{ "AuswahlUntertitelInstallationsPfad", "Installationspfad: {0}" },
	{ "KomponentenBeschreibungExtraInfosVersionText", "Installierte Version: {0}" },
	{ "KomponentenBeschreibungExtraInfosPfadText", "Pfad: {0}" },
	{ "GruppenTitelZusaetzlicheOptionen", "Zusätzliche Optionen" },
	{ "ZusaetzlicheOptionenDesktopSymboleText", "Desktop-Symbol erstelle" },
	{ "ZusaetzlicheOptionenStartMenuText", "Startmenü-/Kategorie-Eintrag anlegen" },
	{ "AnpassungenTitel", "Installation anpassen" },
	{ "AnpassungenUntertitel", "Ändern Sie hier die Installationseinstellungen." },
	{ "GruppenTitelDBChecker", "DBChecker" },
	{ "DBCheckerBeschreibung", "Der IxveNor DBChecker dient zur Überprüfung vorhandener Daten auf mögliche Reorganisationsprobleme im Vorfeld eines Programmupdates." },
	{ "DBCheckerText", "Datenbank mit DBChecker prüfen" },
	{ "DBCheckerStarten", "Starten" },
	{ "GruppenTitelInstallationsart", "Installationsart" },
	{ "AlsComServerRegistrieren", "{0} als Com-Server registrieren" },
	{ "InstallationsTitel", "Installation" },
	{ "DurchsuchenButton", "Durchsuchen" },
	{ "ZielpfadNichtAenderbarHint", "Beim Update einer bestehenden Installation ist das Zielverzeichnis nicht änderbar. Um eine weitere Installation in ein anderes Verzeichnis vorzunehmen, klicken Sie bitte „Andere Installation wählen / hinzufügen“ auf der Startseite des Setups und anschließend auf „Installation hinzufügen“." },
	{ "ProtokollEintragStartInstallation", "Starte Installation" },
        };

        /// <summary>
        /// Built the same way as De, a new dictionary on every read. Several values are identical
        /// to De, for example AuswahlInstallationAktualisierenTitel and
        /// AuswahlWeitereNeuinstallationTitel, and ZielpfadNichtAenderbarHint is the German text
        /// prefixed with "EN". Four keys share the value "ignore":
        /// KomponenteSwitchTextNichtDeinstallieren, KomponenteSwitchTextNichtHinzufuegen,
        /// KomponenteSwitchTextNichtAktualisieren and KomponenteSwitchTextNichtReparieren.
        /// </summary>
        public static Dictionary<string, string> En => new Dictionary<string, string>
        {
             { "SetupText", "Setup" },
	{ "InstallationsTitel", "Installation" },
	{ "DurchsuchenButton", "Browse" },
	{ "ZielpfadNichtAenderbarHint", "EN Beim Update einer bestehenden Installation ist das Zielverzeichnis nicht änderbar. Um eine weitere Installation in ein anderes Verzeichnis vorzunehmen, klicken Sie bitte „Andere Installation wählen / hinzufügen“ auf der Startseite des Setups und anschließend auf „Installation hinzufügen“." },
	{ "GruppenTitelZusaetzlicheOptionen", "additional options" },
	{ "ZusaetzlicheOptionenDesktopSymboleText", "Create a desktop icon" },
	{ "ZusaetzlicheOptionenStartMenuText", "Creating Start Menu / category listing" },
	{ "AnpassungenTitel", "Customize" },
	{ "AnpassungenUntertitel", "Change installation settings here." },
	{ "GruppenTitelDBChecker", "DBChecker" },
	{ "DBCheckerBeschreibung", "IxveNor DBChecker verifies existing data on possible reorganization problems in advance of a program update." },
	{ "DBCheckerText", "Check database with DBChecker" },
	{ "DBCheckerStarten", "Start" },
	{ "GruppenTitelInstallationsart", "Type of installation" },
	{ "AlsComServerRegistrieren", "Register {0} as a com server" },
	{ "SeitenleisteVersion", "Version" },
	{ "SeitenleisteBuild", "Build" },
	{ "SuiteEintragWechseln", "select" },
	{ "SuitenInstallationTitel", "Welcome to the IxveNor Setup-Assistent" },
	{ "SuitenInstallationUntertitel", "Please choose an Installation" },
	{ "NeueSuiteButton", "Add Suite" },
	{ "IxveNorSuiteText", "IxveNor Installation" },
	{ "InstallationsartServerEinzelplatzKurzText", "Server" },
	{ "InstallationsartArbeitsplatzKurzText", "Workstation" },
	{ "SuiteTooltipInfosTitel", "Installed programs:" },
	{ "SuiteTooltipInfosVersion", "Language version: {0}" },
	{ "SuiteTooltipInfosInstallationsart", "Installation type: {0}" },
	{ "InstallationsartServerEinzelplatzText", "Server- / Single place installation" },
	{ "InstallationsartArbeitsplatzText", "Working place installation" },
	{ "AuswahlDeinstallationTitel", "Uninstall" },
	{ "AuswahlUntertitelNeuinstallation", "Select the components you want to install." },
	{ "ToggleButtonAlleProdukteAus", "none" },
	{ "ToggleButtonAlleProdukteAn", "all" },
	{ "ZurueckButton", "Back" },
	{ "SetupAktionInstallieren", "Install" },
	{ "SetupAktionReparieren", "Repair" },
	{ "SetupAktionDeinstallieren", "Uninstall" },
	{ "SetupAktionAktualisieren", "Update" },
	{ "AnpassenButton", "Customize" },
	{ "KomponenteSwitchTextDeinstallieren", "uninstall" },
	{ "KomponenteSwitchTextNichtDeinstallieren", "ignore" },
	{ "KomponenteSwitchTextInstalliert", "installed" },
	{ "KomponenteSwitchTextNichtInstalliert", "not installed" },
	{ "KomponenteSwitchTextHinzufuegen", "add" },
	{ "KomponenteSwitchTextNichtHinzufuegen", "ignore" },
	{ "KomponenteSwitchTextAktualisieren", "update" },
	{ "KomponenteSwitchTextNichtAktualisieren", "ignore" },
	{ "KomponenteSwitchTextReparieren", "repair" },
	{ "KomponenteSwitchTextNichtReparieren", "ignore" },
	{ "AuswahlInstallationAktualisierenTitel", "Aktualisierung bestehender Installation (Version {0})" },
	{ "AuswahlWeitereNeuinstallationTitel", "Hinzufügen einer neuen Installation" },
	{ "AuswahlErsteNeuinstallationTitel", "Welcome to the IxveNor Setup Wizard" },
	{ "AuswahlUntertitelInstallationsPfad", "Install path: {0}" },
	{ "KomponentenBeschreibungExtraInfosVersionText", "Current version: {0}" },
	{ "KomponentenBeschreibungExtraInfosPfadText", "Path: {0}" },
	{ "ProtokollEintragStartInstallation", "Start Installation" },
        };
    }
}
