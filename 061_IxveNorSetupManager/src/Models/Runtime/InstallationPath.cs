using System;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;

namespace IxveNor.Setup.Manager.Models.Runtime
{
    /// <summary>
    /// One installation directory; Path always ends with a backslash once set to a non-null value.
    /// </summary>
    public class InstallationPath : IInstallationPath
    {
        public string VariableName { get; set; }

        private string InternPath { get; set; }

        /// <summary>
        /// Pfad des Installationsverzeichnisses im Format "\\server\directory\" bzw. "D:\directory\"
        /// </summary>
        public string Path
        {
            get => InternPath;
            set
            {
                // Appending the separator here lets callers concatenate file names without
                // checking, e.g. "D:\dir" becomes "D:\dir\" while "D:\dir\" stays unchanged. Null
                // stays null, and an empty string becomes "\".
                InternPath = value;
                if (InternPath != null && !InternPath.EndsWith("\\"))
                {
                    InternPath += "\\";
                }
            }
        }

        /// <summary>
        /// Gibt an, ob der Pfad der Hauptpfad der Installation ist.
        /// </summary>
        public bool IsMainPath => string.IsNullOrEmpty(VariableName);

        /// <summary>
        /// Set by the caller; this class attaches no behavior to it.
        /// </summary>
        public bool IsStatic { get; set; }

        /// <summary>
        /// Anzeigename in der Liste
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// Programmname für die Registrierung
        /// </summary>
        public string ProductName { get; set; }
    }
}
