/*
 * Thrown when the Mandantenland provider yields no value; carries a fixed message.
 */
namespace IxveNor.Waehrung.Modul.Rechnungswesen.Net.Tageskurse;

internal class MandantenlandNichtGesetztException : Exception
{
    public MandantenlandNichtGesetztException()
        : base("Mandantenland nicht gesetzt")
    {
    }
}
