/*
 * Checks that WawiHolidayCalendarEntriesConverter.Convert maps a Feiertage XML string to an object
 * with one Feiertag item per element, and that it returns null for blank input.
 */
using IxveNor.Erp.HolidayCalendarXMLModule;
using Xunit;

namespace IxveNor.Tests.Erp.HolidayCalendar
{
    public class WawiHolidayCalendarEntriesConverterTests
    {
        [Fact]
        public void ConvertReadsFeiertageAndGivesNullForBlankText()
        {
            // The Id is an attribute and the rest are child elements; the second entry leaves out
            // Aktiv and Schweiz.
            var xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><Feiertage>"
                + "<Feiertag Id=\"1\"><Bezeichnung>Neujahr</Bezeichnung><Aktiv>1</Aktiv><Datum>01.01.</Datum><Schweiz>1</Schweiz></Feiertag>"
                + "<Feiertag Id=\"22\"><Bezeichnung>Nationalfeiertag</Bezeichnung><Datum>01.08.</Datum><Österreich>0</Österreich></Feiertag>"
                + "</Feiertage>";

            var feiertage = WawiHolidayCalendarEntriesConverter.Convert(xml);

            Assert.Equal(2, feiertage.Feiertag.Length);
            Assert.Equal("Neujahr", feiertage.Feiertag[0].Bezeichnung);
            // Aktiv and Schweiz are read as numbers, not as text.
            Assert.Equal(1, feiertage.Feiertag[0].Aktiv);
            Assert.Equal(1, feiertage.Feiertag[0].Schweiz);
            // The Id attribute is parsed into an integer.
            Assert.Equal(22, feiertage.Feiertag[1].Id);
            // Datum stays the text day.month. with no year.
            Assert.Equal("01.08.", feiertage.Feiertag[1].Datum);
            // Input of only whitespace gives null rather than an exception.
            Assert.Null(WawiHolidayCalendarEntriesConverter.Convert("  "));
        }
    }
}
