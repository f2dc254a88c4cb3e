/*
 * Supplies the whole holiday list through one read call.
 */
namespace IxveNor.Erp.HolidayCalendarXMLModule
{
    public interface IWawiHolidayCalendarRepository
    {
        Feiertage ReadFeiertage();
    }
}
