/*
 * Turns an XML string into a Feiertage object with XmlSerializer, or returns null for null, empty
 * or whitespace-only input.
 */
namespace IxveNor.Erp.HolidayCalendarXMLModule
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Thin wrapper around the generated XML serialization code.
    /// </summary>
    public static class WawiHolidayCalendarEntriesConverter
    {
        public static Feiertage Convert(string xmlText)
        {
            if (string.IsNullOrWhiteSpace(xmlText))
            {
                return null;
            }

            XmlSerializer serializer = new XmlSerializer(typeof(Feiertage));
            using (XmlReader reader = XmlReader.Create(new StringReader(xmlText)))
            {
                // Malformed XML makes Deserialize throw an InvalidOperationException, while the as
                // cast yields null instead of throwing if the result is not a Feiertage.
                return serializer.Deserialize(reader) as Feiertage;
            }
        }
    }
}
