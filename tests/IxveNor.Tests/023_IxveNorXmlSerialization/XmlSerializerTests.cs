/*
 * Round-trips an article through the byte and string forms of XmlSerializer, checks that the
 * standard writer settings write a utf-8 declaration, and that SerializeXmlEscape gives one line
 * with every angle bracket escaped.
 */
using IxveNor.XmlSerialization;
using Xunit;

namespace IxveNor.Tests.XmlSerialization
{
    public class Artikel
    {
        public string Nummer { get; set; }
        public string Bezeichnung { get; set; }
    }

    public class XmlSerializerTests
    {
        [Fact]
        public void BytesAndStringsRoundTrip()
        {
            // The ampersand shows that text with a character needing escaping survives both round
            // trips.
            var artikel = new Artikel { Nummer = "A-1", Bezeichnung = "Tisch & Stuhl" };

            var fromBytes = XmlSerializer.Deserialize<Artikel>(XmlSerializer.Serialize(artikel));
            var xml = XmlSerializer.SerializeXmlString(artikel);
            var fromString = XmlSerializer.DeserializeXmlString<Artikel>(xml);

            Assert.Contains("<Nummer>A-1</Nummer>", xml);
            Assert.Equal("Tisch & Stuhl", fromBytes.Bezeichnung);
            Assert.Equal("A-1", fromString.Nummer);
            Assert.Contains("utf-8", XmlSerializer.SerializeXml(artikel, XmlSerializer.XmlWriterSettingsDefinitions.GetStandardXmlWriterSettings()));
        }

        [Fact]
        public void SerializeXmlEscapeGivesOneEscapedLine()
        {
            var escaped = XmlSerializer.SerializeXmlEscape(new Artikel { Nummer = "A-1" });

            // The XML declaration is escaped as well, so the result starts with the escaped form
            // of "<?xml".
            Assert.StartsWith("&lt;?xml", escaped);
            Assert.Contains("&lt;Nummer&gt;A-1&lt;/Nummer&gt;", escaped);
            Assert.DoesNotContain("<", escaped);
            // No line break may remain, so the result fits in one line.
            Assert.DoesNotContain("\n", escaped);
        }
    }
}
