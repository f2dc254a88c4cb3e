using IxveNor.Setup.Models.XML.Parsing.Builder.MultiProduct;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    /// <summary>
    /// An empty subclass that exists only so the item name "Produkt" can select a distinct type
    /// inside XmlTexts lists, beside XmlTypName for "Typ".
    /// </summary>
    public class XmlArtName : XmlTexts
    {
    }
}
