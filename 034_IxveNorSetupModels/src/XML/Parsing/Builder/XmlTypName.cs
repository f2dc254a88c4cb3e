/*
 * Empty XmlTexts subtype that marks Typ items in Features and Requires.
 */
using System.Xml.Serialization;
using IxveNor.Setup.Models.XML.Parsing.Builder.MultiProduct;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    public class XmlTypName : XmlTexts
    {
    }
}
