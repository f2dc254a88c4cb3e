using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Models.Packages.Instanzen
{
    /// <summary>
    /// Options collected for the install being run, taken from either an existing installation or a
    /// standalone one.
    /// </summary>
    public class Installationsoptionen
    {
        /// <summary>
        /// Flag das aussagt ob die Installation eine neue Installation ist.
        /// </summary>
        public bool IstNeuinstallation
        {
            get;
            set;
        }

        /// <summary>
        /// Das Installationsverzeichnis.
        /// </summary>
        public ComparablePath Installationspfad
        {
            get
            {
                // The path lives in a private property; the getter and setter add no logic and
                // pass values straight through.
                return InternInstallationpfad;
            }
            set
            {
                InternInstallationpfad = value;
            }
        }

        /// <summary>
        /// Das Ini-Verzeichnis.
        /// </summary>
        public ComparablePath AppDataPfad
        {
            get
            {
                return InternAppdatapfad;
            }
            // The value is stored unchanged; null is accepted.
            set
            {
                InternAppdatapfad = value;
            }
        }

        /// <summary>
        /// Flag das aussagt ob Desktop-Symbole erstellt werden sollen.
        /// </summary>
        public bool SollDesktopSymboleErstellen
        {
            get;
            set;
        }

        /// <summary>
        /// Flag das aussagt ob einen Startmenueeintrag erstellt werden soll.
        /// </summary>
        public bool SollStartMenueEintragErstellen
        {
            get;
            set;
        }

        /// <summary>
        /// Flag das aussagt ob COM-Server registriert werden soll.
        /// </summary>
        public bool SollComServerRegistrieren
        {
            get;
            set;
        }

        /// <summary>
        /// Flag das aussagt ob die Serverinstallation für den mehrplatzmode erfolgen soll.
        /// </summary>
        public bool ServerInstallation
        {
            get;
            set;
        }

        /// <summary>
        /// Flag das aussagt ob die Serverinstallation für den Einzelplatz- und Mehrauftragsmode erfolgen soll.
        /// </summary>
        public bool IstServerEinzelplatzInstallation
        {
            // One of three install modes, next to ServerInstallation and
            // IstArbeitsplatzInstallation; nothing here keeps them mutually exclusive.
            get;
            set;
        }

        /// <summary>
        /// Flag das aussagt ob die Serverinstallation für die Arbeitsplätze erfolgen soll.
        /// </summary>
        public bool IstArbeitsplatzInstallation
        {
            get;
            set;
        }

        /// <summary>
        /// Die Nummer der Installation.
        /// </summary>
        public string Installationsinstanznummer
        {
            get;
            set;
        }

        /// <summary>
        /// Flag das aussagt ob der Benutzer bereits im Installationsoptionenscreen war.
        /// </summary>
        public bool WarAufInstallationsoptionenBildschirm
        {
            get;
            set;
        }

        /// <summary>
        /// Gibt an ob diese Installation im gleichen Verzeichnis wie andere Instanzbehaftete Installation installiert wird.
        /// </summary>
        public bool IstSuiteZuEinerAltenInstallation
        {
            get;
            set;
        }

        /// <summary>
        /// Gibt an ob etwas instanzboses installiert wird
        /// </summary>
        public bool InstanzloseSuite
        {
            get;
            set;
        }

        /// <summary>
        /// Die Installation für die gesetzte Einstellungen gelten.
        /// </summary>
        public Installation GewaehlteInstallation
        {
            // Exactly one of this and GewaehlteEinmaligeInstallation is expected to be the target;
            // both may be null.
            get;
            set;
        }

        /// <summary>
        /// Die Einmaligeinstallation für die gesetzte Einstellungen gelten.
        /// </summary>
        public EinmaligeInstallation GewaehlteEinmaligeInstallation
        {
            get;
            set;
        }

        /// <summary>
        /// Kept separately from AppDataPfad; nothing in this class keeps the two in step.
        /// </summary>
        public ComparablePath IniDatenVerzeichnis
        {
            get;
            set;
        }

        private ComparablePath InternInstallationpfad
        {
            get;
            set;
        }
        private ComparablePath InternAppdatapfad
        {
            get;
            set;
        }
        public string SqlInstanzname
        {
            get;
            set;
        }
        /// <summary>
        /// Held in plain text next to the encrypted form; the class itself never converts between
        /// the two.
        /// </summary>
        public string SqlPasswort
        {
            get;
            set;
        }
        public string SqlPasswortVerschluesselt
        {
            get;
            set;
        }

        public string SqlBenutzerName
        {
            get;
            set;
        }

        public string SqlBenutzerNameVerschluesselt
        {
            get;
            set;
        }

        public string SqlLogin
        {
            get;
            set;
        }

        /// <summary>
        /// Kept as a string rather than a bool, so callers compare its text form.
        /// </summary>
        public string SqlEinbenutzermodus
        {
            get;
            set;
        }
    }
}
