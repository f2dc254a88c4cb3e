/*
 * Plain data for a product entry: name, position as text, icon path, and display names and
 * descriptions as KeyValuePair lists.
 */
using System.Collections.Generic;
using IxveNor.Setup.Share.Models.Serialisierung;

namespace IxveNor.Setup.Share.Models.Setup
{
    public class DummyProdukt
    {
        public string Name { get; set; }

        public string Position { get; set; }

        public ComparablePath IconPfad { get; set; }

        public List<KeyValuePair> Anzeigenamen { get; set; }

        public List<KeyValuePair> Beschreibungen { get; set; }
    }
}
