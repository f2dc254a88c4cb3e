/*
 * Holds a product entry's name, position, icon path and localized display names and descriptions,
 * each persisted by LiteDB under its BsonField name.
 */
using System.Collections.Generic;
using LiteDB;
using IxveNor.Setup.Models.Extensions;
using IxveNor.Setup.Models.XML;

namespace IxveNor.Setup.Models.Installation
{
    public class DummyProduct
    {
        [BsonField("Name")]
        public string Name { get; set; }

        /// <summary>
        /// Kept as a string here, while ExternProduct stores Position as an int.
        /// </summary>
        [BsonField("Position")]
        public string Position { get; set; }

        [BsonField("IconPfad")]
        public ComparablePath IconPath { get; set; }

        [BsonField("Anzeigenamen")]
        public List<XML.KeyValuePair> DisplayNames { get; set; }

        [BsonField("Beschreibungen")]
        public List<XML.KeyValuePair> Descriptions { get; set; }
    }
}
