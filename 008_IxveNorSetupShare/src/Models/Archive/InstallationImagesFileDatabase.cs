/*
 * Builds a LiteDB database of installation-progress images at Installationsverlauf_<Kuerzel>.db in
 * the temp folder and reads it back into a dictionary. Creation scans the language folder under
 * the setup images directory for XML definitions. Each definition lists Bild elements whose Pfad
 * is resolved against the XML's folder. Each found image is stored as Base64 with an optional
 * link, grouped per culture, which is taken from the folder name. GetAllImages reopens such a
 * database from a stream and maps each culture to its image list. The logging-only constructor
 * leaves FileSystem and Pfad null, so creation needs the four-argument one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using LiteDB;
using IxveNor.Setup.Share.Enum.Builder;
using IxveNor.Setup.Share.Helper;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Interfaces.Archive;
using IxveNor.Setup.Share.Interfaces.Builder;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Models.Archive
{
    public class InstallationImagesFileDatabase : IInstallationImageFileDatabase, IFileDatabase
    {
        public ComparablePath Pfad { get; }


        public void CreateInstallationImageFileDatabase(XmlSprachversion sprachversion)
        {
            LogDebug("Füge für die Bilder für den Installationsverlauf hinzu");

            var rootFolder = new ComparablePath(FileSearcher.GetSetupImagesDirectoryPath());
            var langFolder = rootFolder.Combine(sprachversion.Kuerzel);

            if (!FileSystem.DirectoryExists(rootFolder))
            {
                throw ExceptionHelper.CreateTaskCanceledException($"Ordner \"{langFolder}\" nicht vorhanden.", FehlerCodes.OrdnerNichtGefunden);
            }

            // The database is rebuilt from scratch each time, so stale definitions from an earlier
            // run cannot remain.
            if (FileSystem.Exists(Pfad))
            {
                FileSystem.Delete(Pfad);
            }

            using (var database = new EinbettbareLiteDatabase(Pfad?.NormalizedPath))
            {
                var col = database.GetCollection<InstallationsverlaufsDefinition>();
                LogDebug($"Suche Installationsverlaufsbilderdefinitionen in {langFolder}");

                // Searches all subfolders of the language folder, so nested culture folders are
                // picked up as well.
                foreach (var imageDefinitionPath in FileSystem.DirectoryGetFiles(langFolder, "*.xml", SearchOption.AllDirectories, true))
                {
                    LogDebug($"Lese {imageDefinitionPath} ein");
                    var definition = new InstallationsverlaufsDefinition();
                    ComparablePath directoryName = imageDefinitionPath?.GetDirectoryName();
                    if (ComparablePath.IsNullOrEmpty(directoryName))
                    {
                        throw ExceptionHelper.CreateTaskCanceledException(
                            $"Ordner für \"{imageDefinitionPath}\" nicht vorhanden.", FehlerCodes.OrdnerNichtGefunden);
                    }
                    // The culture is the last segment of the XML's folder: for
                    // images/de/de-DE/verlauf.xml it is "de-DE". Because this becomes the document
                    // id, a second XML in the same folder gives a duplicate id, and LiteDB refuses
                    // that insert.
                    var cultureIdentifier = new DirectoryInfo(directoryName.NormalizedPath).Name;

                    var bildListe = new List<InstallationsverlaufBild>();
                    foreach (var element in HoleBildElemente(XDocument.Load(imageDefinitionPath?.NormalizedPath)))
                    {
                        var daten = HoleDaten(element);
                        var path = daten.Key;
                        var imagePath = directoryName?.Combine(path);

                        var link = daten.Value;
                        LogDebug($"Bild mit Pfad {imagePath} und Link {link} wurde definiert");
                        // Listed images that are missing on disk are logged and skipped, so a
                        // definition can end up with fewer images than its XML names, or none.
                        if (!FileSystem.Exists(imagePath))
                        {
                            LogDebug($"Bild mit Pfad {imagePath} existiert nicht");

                            continue;
                        }

                        LogDebug($"Lese Bild {imagePath} ein..");
                        string outputValue;
                        using (var fs = File.OpenRead(imagePath?.NormalizedPath))
                        {
                            outputValue = Convert.ToBase64String(FileHelper.ReadStreamToByteArray(fs));
                        }
                        LogDebug("Bild eingelesen..");
                        bildListe.Add(new InstallationsverlaufBild(outputValue, link));
                    }
                    definition.Bilder = bildListe;
                    //Anpassung für  Culture-Identifier
                    definition.CultureIdentifier = cultureIdentifier;
                    col.Insert(definition);

                }

                // Reads back what was just inserted, purely for the debug log.
                foreach (var definition in col.FindAll())
                {
                    LogDebug($"Definition für '{definition.CultureIdentifier}' mit {definition.Bilder.Count} Bildern eingelesen");
                }
            }
        }

        public Dictionary<string, List<InstallationsverlaufBild>> GetAllImages(Stream stream)
        {
            var output = new Dictionary<string, List<InstallationsverlaufBild>>();
            // A null stream yields an empty dictionary instead of an exception.
            if (stream == null)
            {
                LogDebug("Der eingelesen Stream für die Installationsverlaufsbilder ist NULL");
                return output;
            }

            using (var database = new LiteDatabase(stream))
            {
                var col = database.GetCollection<InstallationsverlaufsDefinition>();
                foreach (var definition in col.FindAll())
                {
                    LogDebug($"Definition für '{definition.CultureIdentifier}' mit {definition.Bilder.Count} Bildern eingelesen");

                    // Keys cannot repeat here, because CultureIdentifier is the document id of
                    // this collection.
                    output.Add(definition.CultureIdentifier, definition.Bilder);
                }
            }

            return output;
        }
        private IFileSystem FileSystem { get; set; }
        public InstallationImagesFileDatabase(IFileSystem fileSystem, ComparablePath tempFolderPfad, XmlSprachversion sprachversion, Action<string> logDebug)
        {
            FileSystem  = fileSystem;
            Pfad = tempFolderPfad?.Combine("Installationsverlauf_" + sprachversion.Kuerzel + ".db");
            LogDebug    = logDebug;
            
        }

        public InstallationImagesFileDatabase(Action<string> logDebug)
        {
            LogDebug = logDebug;
        }

        /// <summary>
        /// Returns an empty sequence when the document has no root or the root is empty. Otherwise
        /// it returns Bild elements at any depth below the root.
        /// </summary>
        static IEnumerable<XElement> HoleBildElemente(XDocument xml)
        {
            if (xml != null && 
                (xml.Root == null || xml.Root.IsEmpty))
            {
                return new XElement[0];
            }

            return xml?.Root.Descendants("Bild");
        }

        /// <summary>
        /// Returns (path, null) when there is no usable link. The link is kept only if its Url
        /// passes WebLinkHelper.IsValidUrl. A missing Pfad or any exception yields a pair of nulls,
        /// and so does a null element through the default value.
        /// </summary>
        static KeyValuePair<string, string> HoleDaten(XElement bild)
        {
            try
            {
                if (bild != null)
                {
                    string path = bild.Attribute("Pfad") != null ? bild.Attribute("Pfad")?.Value : null;
                    if (string.IsNullOrEmpty(path))
                    {
                        return new KeyValuePair<string, string>(null, null);
                    }
            
                    XElement link = bild.Descendants("Link").FirstOrDefault();
                    if (link != null)
                    {
                        string linkPath = link.Attribute("Url") != null ? link.Attribute("Url")?.Value : null;
                        if (!string.IsNullOrEmpty(linkPath) && WebLinkHelper.IsValidUrl(linkPath))
                        {
                            return new KeyValuePair<string, string>(path, linkPath);
                        }
                    }
            
                    return new KeyValuePair<string, string>(path, null);
                }
            }
            catch (Exception)
            {
                return new KeyValuePair<string, string>(null, null);
            }

            return default(KeyValuePair<string, string>);
        }

        Action<string> LogDebug { get; set; }
    }
}
