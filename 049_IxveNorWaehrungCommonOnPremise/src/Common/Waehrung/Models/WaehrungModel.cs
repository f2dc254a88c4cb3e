namespace IxveNor.Waehrung.Common.Waehrung.Models;

/// <summary>
/// Shared currency model: code, ISO code, name, rate and decimal places, plus the accounts and
/// calculation unit the on-premise model sets.
/// </summary>
public class WaehrungModel
{
    public WaehrungModel(string waehrungscode, string isoWaehrungsCode, string bezeichnung, double umrechnungskurs, byte stelligkeit)
    {
        Waehrungscode = waehrungscode;
        ISOWaehrungsCode = isoWaehrungsCode;
        Bezeichnung = bezeichnung;
        Umrechnungskurs = umrechnungskurs;
        Stelligkeit = stelligkeit;
    }

    public string Waehrungscode { get; set; }
    public string ISOWaehrungsCode { get; set; }
    public string Bezeichnung { get; set; }
    public double Umrechnungskurs { get; set; }
    public byte Stelligkeit { get; set; }
    public string DifferenzGewinnKonto { get; set; }
    public string DifferenzVerlustKonto { get; set; }
    public int Kalkulationseinheit { get; set; }
}
