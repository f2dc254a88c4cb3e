/*
 * Holds five boolean settings flags with no constructor of its own.
 */
namespace IxveNor.Kostenrechnung.Common.OnPremise.Einstellungen.Model
{
    public class KosteneinstellungenModel
    {
        /// <summary>
        /// Each flag is declared required, so every object initializer creating this model must set
        /// all five.
        /// </summary>
        public required bool IstKostenrechnungAktiv { get; set; }
        public required bool IstKostenstelleUndTraegerErlaubt { get; set; }
        public required bool KostenartAutomatischAnlegen { get; set; }
        public required bool KostenstellenTrägerEingabePflicht { get; set; }
        public required bool KostenrechnungFürPersonenkontenErlaubt { get; set; }
    }
}
