/*
 * Maps one product reference inside a Produkte group: its name, the NurBeiSetup and NichtBeiSetup
 * filters, the dummy product flag and AsVariant, all kept as raw text.
 */
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    public class XmlSetupProduct
    {
        [XmlAttribute("Name")] public string Name { get; set; }

        [XmlAttribute("NurBeiSetup")] public string OnlyWithSetup { get; set; }

        [XmlAttribute("NichtBeiSetup")]
        public string NotWithSetup { get; set; }

        [XmlAttribute("IstDummyProdukt")] public string IsDummyProduct { get; set; }

        [XmlAttribute("AsVariant")]
        public string AsVariant { get; set; }
    }
}
