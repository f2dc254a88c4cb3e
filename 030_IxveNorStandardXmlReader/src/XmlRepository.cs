/*
 * Reads and writes the XML files with XmlSerializer, finding them through IXmlLocator.
 * ReadDbSchema merges Standard.xml and its info file, and then the intern XML with its info file
 * when that exists, into one DbSchema. ReadAndValidate loads a StandardXml, fills each blobkey's
 * SQL options and runs Validate. A missing file reads as null instead of throwing, so each caller
 * decides whether that is an error. Writes replace the target file with tab-indented UTF-8 XML.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using IxveNor.StandardXmlReader.Helper;
using IxveNor.StandardXmlReader.Models;

namespace IxveNor.StandardXmlReader
{
    public class XmlRepository : IXmlRepository
    {
        public XmlRepository(IXmlLocator locator)
        {
            Locator = locator;
        }

        private IXmlLocator Locator { get; }

        /// <summary>
        /// A missing Standard.xml throws. With onlyStandardXml set, only that file feeds the
        /// schema. Otherwise its info file is merged first and then the intern pair with the flag
        /// true; a missing StandardIntern.xml returns the standard part alone.
        /// </summary>
        public DbSchema ReadDbSchema(bool onlyStandardXml = false)
        {
            var dbSchema = new DbSchema();
            var standardXml = ReadXml<StandardXml>(Locator.GetStandardXmlFullFileName());
            if (standardXml == null) throw new InvalidOperationException("Standard.xml konnte nicht korrekt geladen werden.");
            if (onlyStandardXml)
                dbSchema.InitDatabaseSchema(standardXml, false);
            else
            {
                var standardInfoXml = ReadXml<StandardInfoXml>(Locator.GetStandardInfoXmlFullFileName());
                dbSchema.InitDatabaseSchema(standardXml, standardInfoXml, false);

                var additionalXml = ReadXml<StandardXml>(Locator.GetInternXmlFullFileName());
                if (additionalXml == null) return dbSchema;

                var additionalxInfoXml = ReadXml<StandardInfoXml>(Locator.GetInternInfoXmlFullFileName());

                dbSchema.InitDatabaseSchema(additionalXml, additionalxInfoXml, true);
            }

            return dbSchema;
        }

        /// <summary>
        /// A missing file gives null: the ?. skips the options step and Validate returns at once on
        /// null, so the caller receives null.
        /// </summary>
        public StandardXml ReadAndValidate(string fileName, bool isUserXml)
        {
            var stdXml = ReadXml<StandardXml>(fileName);

            // Every blobkey's OptionenSQL is overwritten, computed from the whole blobkey list,
            // before validation runs.
            stdXml?.Blobkeys.Items.ForEach(b => b.OptionenSQL = stdXml.Blobkeys.Items.GetOptionsFromBlobkey(b));

            stdXml.Validate(isUserXml);
            return stdXml;
        }

        public void Write(StandardXml standardXml, FileInfo file)
        {
            WriteXml(standardXml, file);
        }

        public string[] GetScriptStatement(string scriptName)
        {
            string file = Locator.GetScriptFullFileName(scriptName);
            // The existence check comes first, so a missing script fails with its full path in the
            // message; each array element is one line of the file.
            if (!File.Exists(file)) throw new FileNotFoundException("'" + file + "' konnte nicht gefunden werden");

            string[] script = File.ReadAllLines(file);
            if (script == null) throw new IOException("'" + file + "' konnte nicht korrekt gelesen werden");

            return script;
        }
        
        public StandardCompositionXml.Komposition[] ReadCompositionDescriptors()
        {
            var standardCompositionXml = ReadXml<StandardCompositionXml>(Locator.GetStandardCompositionXmlFullFileName());
            // Both a missing file and a file without Kompositionen throw here, while the other
            // readers return null.
            if(standardCompositionXml == null || standardCompositionXml.Kompositionen == null)
                throw new InvalidOperationException("StandardComposition.xml konnte nicht geladen werden.");

            return standardCompositionXml.Kompositionen;
        }

        private static TXmlClass ReadXml<TXmlClass>(string filename) where TXmlClass : class
        {
            // A missing file gives null instead of an exception; malformed XML still throws from
            // Deserialize.
            if (!File.Exists(filename))
                return null;
            
            // FileShare.Read lets other readers open the file at the same time but blocks writers
            // during the read.
            using (var fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var serializer = new XmlSerializer(typeof(TXmlClass));
                var xml = (TXmlClass) serializer.Deserialize(fs);
                return xml;
            }
        }

        public void SaveCompositionXml(StandardCompositionXml standardCompositionXml)
        {
            var compositionXmlFile = new FileInfo(Locator.GetStandardCompositionXmlFullFileName());
            // Only an existing composition file is overwritten; none is created here.
            if (!compositionXmlFile.Exists) return; // Nur schreiben, falls die .xml existiert.
            
            WriteXml(standardCompositionXml, compositionXmlFile);
        }

        private static void WriteXml<T>(T xmlContent, FileInfo file)
        {
            CreateDirectoryIfNecessary(file.Directory);
            // FileMode.Create truncates an existing file or creates a new one, so the whole
            // content is replaced.
            using (var fs = new FileStream(file.FullName, FileMode.Create))
            using (var textWriter = new XmlTextWriter(fs, Encoding.UTF8))
            {
                // Each nesting level is indented by one tab.
                textWriter.Formatting = Formatting.Indented;
                textWriter.Indentation = 1;
                textWriter.IndentChar = '\t';

                var serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(textWriter, xmlContent);
            }
        }

        private static void CreateDirectoryIfNecessary(DirectoryInfo directory)
        {
            // DirectoryInfo.Create does nothing when the directory already exists, so no existence
            // check is needed.
            directory.Create();
        }
    }

    
}
