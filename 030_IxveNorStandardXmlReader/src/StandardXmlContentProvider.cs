/*
 * Hands out parsed XML data, asking IXmlLocator for each file path and IXmlRepository to read and
 * validate it. Standard.xml and StandardIntern.xml are read once and cached on the instance. The
 * data and mandant extra-field files are read again on every call and validated as user XML, which
 * skips the program-name checks.
 */
using System;
using IxveNor.StandardXmlReader.Models;

namespace IxveNor.StandardXmlReader
{
    public class StandardXmlContentProvider : IStandardXmlContentProvider
    {
        public StandardXmlContentProvider(IXmlLocator locator, IXmlRepository xmlRepository)
        {
            Locator = locator ?? throw new ArgumentNullException(nameof(locator));
            XmlRepository = xmlRepository ?? throw new ArgumentNullException(nameof(xmlRepository));
        }

        private IXmlLocator Locator { get; }
        private IXmlRepository XmlRepository { get; }

        private StandardXml StandardXml { get; set; }
        private StandardXml StandardInternXml { get; set; }

        /// <summary>
        /// The first successful read is cached; a missing file gives null, and null is not cached,
        /// so later calls try to read the file again.
        /// </summary>
        public StandardXml GetStandardXmlData() =>
            StandardXml ?? (StandardXml = XmlRepository.ReadAndValidate(Locator.GetStandardXmlFullFileName(), false));

        public StandardXml GetStandardInternXmlData() =>
            StandardInternXml ?? (StandardInternXml = XmlRepository.ReadAndValidate(Locator.GetInternXmlFullFileName(), false));

        /// <summary>
        /// No caching here, so each call sees the file's current content.
        /// </summary>
        public StandardXml GetDatenExtrafieldXmlData()
        {
            var dataExtraXmlFile = Locator.GetDatenXmlFullFileName();
            return XmlRepository.ReadAndValidate(dataExtraXmlFile, true);
        }

        public StandardXml GetMandantExtrafieldXmlData(string mandantFolderName)
        {
            var mandantFile = Locator.GetMandantXmlFullFileName(mandantFolderName);

            return XmlRepository.ReadAndValidate(mandantFile, true);
        }

        /// <summary>
        /// When Mandant.xml does not exist, this returns a new StandardXml with empty blobkey,
        /// table and script lists, so callers can add entries without null checks.
        /// </summary>
        public StandardXml GetOrCreateMandantExtrafieldXmlData(string mandantFolderName) =>
            GetMandantExtrafieldXmlData(mandantFolderName)
            ?? new StandardXml
            {
                Blobkeys = new Blobkeys(),
                Tabellen = new Tabellen(),
                SqlSkripte = new SqlSkripte(),
            };


        public string[] ReadSkript(string skriptName) => XmlRepository.GetScriptStatement(skriptName);
    }
}
