/*
 * Describes a foreign key to a primary table with its delete action, an inactive flag and its
 * field pairs. FeldpaareSpecified makes XmlSerializer write the pairs only when the list holds at
 * least one item.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace IxveNor.StandardXmlReader.Models
{
    public class Fremdschluessel
    {
        public string Name { get; set; }
        public string Primaertabelle { get; set; }
        public string DeleteAction { get; set; }
        [DefaultValue(false)] public bool Inaktiv { get; set; }

        public List<Feldpaar> Feldpaare { get; set; }

        public bool FeldpaareSpecified => Feldpaare?.Count > 0;
    }
}
