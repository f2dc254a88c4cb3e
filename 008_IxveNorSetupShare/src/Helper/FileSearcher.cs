/*
 * Locates setup resources (engine folder, MSI, setup XML, image folder, language XML) by trying
 * candidate folders in order: an environment variable first, then folders under the program's
 * location and the current directory. The static constructor fixes AssemblyLocation once. Each
 * public getter builds its candidate list and passes it to GetFirstAvailableDirectoryPath or
 * GetFirstAvailableFilePath, which expand variables and return the first hit checked through the
 * shared FileSystem property. FileSystem must be set before any lookup; when nothing matches, the
 * thrown exception lists every candidate checked.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Helper
{
    public static class FileSearcher
    {
        #region Fields

        public const string DefaultXmlDirectoryName = "IxveNor_SetupXml";

        #endregion Fields

        #region Constructors

        static FileSearcher()
        {
            // Tries the entry, calling and executing assemblies in turn, and then the process's
            // main module if no assembly location is found. When every source is null,
            // AssemblyLocation stays null and the Path.Combine calls in the getters throw
            // ArgumentNullException.
            var myLocation = (Assembly.GetEntryAssembly()
                             ?? Assembly.GetCallingAssembly()
                             ?? Assembly.GetExecutingAssembly())?.Location;
            if (myLocation == null)
            {
                myLocation = Process.GetCurrentProcess().MainModule?.FileName;
            }

            if (myLocation != null)
            {
                AssemblyLocation = Path.GetDirectoryName(myLocation);
            }
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Shared by all lookups; while it is null the existence checks throw, and the lookup
        /// reports this as its DirectoryNotFoundException or FileNotFoundException.
        /// </summary>
        public static IFileSystem FileSystem { get; set; }

        public static string AssemblyLocation { get; }

        #endregion Properties

        #region Public Methods

        public static string GetSetupEngineDirectoryPath()
        {
            const string directoryName = "ixvenor.setup.engine";
            // The first candidate only helps when setup_enginepath is defined; otherwise
            // ExpandEnvironmentVariables leaves the literal %setup_enginepath% text, which is
            // treated as a relative path.
            return GetFirstAvailableDirectoryPath(new List<string>
        {
            Path.Combine("%setup_enginepath%", directoryName),
            Path.Combine(AssemblyLocation, "engine", directoryName),
            Path.Combine(Directory.GetCurrentDirectory(), "engine", directoryName), // Engine lokal
        }, "Setup-Engine");
        }

        public static string GetSetupMsiFilePath(string fileName = null)
        {
            if (string.IsNullOrWhiteSpace(fileName))
                fileName = "IxveNor_Setup.msi";

            // Unlike the engine directory, the file is looked for directly in each base folder,
            // with IxveNor_Setup.msi used when no name is given.
            return GetFirstAvailableFilePath(new List<string>
                                                 {
                                                     "%setup_enginepath%",
                                                     Path.Combine(AssemblyLocation, "engine"),
                                                     Path.Combine(Directory.GetCurrentDirectory(), "engine"), // Engine lokal
                                                 }, fileName);
        }

        public static string GetSetupXmlFilePath(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new FileNotFoundException("Es wurde kein Setup.xml-Datei übergeben. Der erste Parameter muss die Setup.xml Datei sein.");
            }

            // An existing path, whether relative to the current directory or absolute, is returned
            // unchanged without any search.
            if (File.Exists(filePath)) return filePath;

            var xmlPathCandidates = new List<string>
                                        {
                                            "%setup_xmlpath%",
                                            AssemblyLocation,
                                            Path.Combine(AssemblyLocation, DefaultXmlDirectoryName),
                                        };

            // Current-directory candidates are added only when that directory differs, ignoring
            // case, from the program folder, so the same folders are not checked twice.
            if (!string.Equals(AssemblyLocation, Directory.GetCurrentDirectory(), StringComparison.OrdinalIgnoreCase))
            {
                xmlPathCandidates.Add(Directory.GetCurrentDirectory());
                xmlPathCandidates.Add(Path.Combine(Directory.GetCurrentDirectory(), DefaultXmlDirectoryName));
            }

            // filePath is combined with each folder. An absolute filePath makes Path.Combine
            // return it unchanged, so every candidate becomes the same path.
            return GetFirstAvailableFilePath(xmlPathCandidates, filePath);
        }

        public static string GetSetupImagesDirectoryPath()
        {
            const string directoryName = "Installationsverlauf_Bilder";
            // Here the environment variable names the image folder itself, while the other
            // candidates append Installationsverlauf_Bilder.
            return GetFirstAvailableDirectoryPath(new List<string>
        {
            "%setup_bilderpath%",
            Path.Combine(AssemblyLocation, directoryName),
            Path.Combine(Directory.GetCurrentDirectory(), directoryName),
        }, "Setup-Images");
        }

        public static string GetLanguageXmlFilePath(string fileName = null)
        {
            if (string.IsNullOrWhiteSpace(fileName))
                fileName = "SprachDatei.xml";

            // Only the IxveNor_SetupXml subfolders are searched, not the program folder or the
            // current directory themselves.
            return GetFirstAvailableFilePath(new List<string>
                                                 {
                                                     "%setup_xmlpath%",
                                                     Path.Combine(AssemblyLocation, DefaultXmlDirectoryName),
                                                     Path.Combine(Directory.GetCurrentDirectory(), DefaultXmlDirectoryName),
                                                 }, fileName);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Throws ArgumentException for a null or empty list. It then expands environment variables
        /// in order, skips blank results and returns the first existing directory. Any failure,
        /// including First finding no match, is rethrown as DirectoryNotFoundException listing the
        /// unexpanded candidates.
        /// </summary>
        public static string GetFirstAvailableDirectoryPath(IEnumerable<string> directoryPaths, string name)
        {
            if (directoryPaths == null || !directoryPaths.Any())
            {
                throw new ArgumentException("directoryPaths ist nicht vorhanden oder leer.");
            }

            try
            {
                return directoryPaths
                    .Select(x => Environment.ExpandEnvironmentVariables(x))
                    .Where(x => !string.IsNullOrWhiteSpace(x))
                    .First(x => FileSystem.DirectoryExists(new ComparablePath(x), false));
            }
            catch (Exception ex)
            {
                throw new DirectoryNotFoundException("ERROR: Es wurde kein Verzeichnis für '" + name + "' gefunden. Folgende Pfade wurden überprüft:" + Environment.NewLine + GetNumberedListAsString(directoryPaths), ex);
            }
        }

        /// <summary>
        /// Same search as for directories, but fileName is appended to each expanded folder and the
        /// full path of the first existing file is returned; no match becomes a
        /// FileNotFoundException.
        /// </summary>
        public static string GetFirstAvailableFilePath(IEnumerable<string> directoryPaths, string fileName)
        {
            if (directoryPaths == null || !directoryPaths.Any())
            {
                throw new ArgumentException("directoryPaths ist nicht vorhanden oder leer");
            }

            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentException("fileName ist nicht vorhanden oder leer");
            }

            try
            {
                return directoryPaths
                    .Select(x => Environment.ExpandEnvironmentVariables(x))
                    .Where(x => !string.IsNullOrWhiteSpace(x))
                    .Select(x => Path.Combine(x, fileName))
                    .First(x => FileSystem.Exists(new ComparablePath(x)));
            }
            catch (Exception ex)
            {
                throw new FileNotFoundException("ERROR: Es wurde keine " + fileName + "-Datei gefunden. Folgende Pfade wurden überprüft:" + Environment.NewLine + GetNumberedListAsString(directoryPaths), ex);
            }
        }

        /// <summary>
        /// Numbers the items from 1, one per line; for example, "1: %setup_xmlpath%" is followed by
        /// "2: " and the program folder.
        /// </summary>
        private static string GetNumberedListAsString(IEnumerable<string> items)
        {
            return string.Join(Environment.NewLine, items.Select((x, i) => $"{i + 1}: {x}"));
        }

        #endregion Private Methods
    }
}
