/*
 * Names holiday kinds with fixed numeric values from 1 to 22.
 */
namespace IxveNor.Erp.HolidayCalendarXMLModule
{
    public enum WawiHolidayKind
    {
        /// <summary>
        /// Numbering starts at 1, so default(WawiHolidayKind), which is 0, matches no named member;
        /// changing a value changes which name an existing number maps to.
        /// </summary>
        Neujahr = 1,
        Weihnachten = 2,
        ErsterWeihnachtstag = 3,
        ZweiterWeihnachtstag = 4,
        Karfreitag = 5,
        Ostersonntag = 6,
        Ostermontag = 7,
        Himmelfahrt = 8,
        Pfingstsonntag = 9,
        Pfingstmontag = 10,
        Fronleichnam = 11,
        BussUndBettag = 12,
        Heilige3Koenige = 13,
        TagDerArbeit = 14,
        MariaHimmelfahrt = 15,
        TagDerDeutschenEinheit = 16,
        Reformationstag = 17,
        Allerheiligen = 18,
        MariaEmpfaengnis = 19,
        Berchtoldstag = 20,
        StJosef = 21,
        NationalfeiertagSchweiz = 22
    }
}
