/*
 * Records the outcome of one installation step: a success flag, two flags that control logging,
 * and an Id. The Id comes from the package or, for an external product, from its alternative
 * display name. Anzeigename resolves Id through the translation helper and stays null when the
 * flag-only constructor leaves Id unset.
 */
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Ui.Controls.Helper;

namespace IxveNor.Setup.Ui.Models
{
    public class Installationsergebnis
    {
        public Installationsergebnis(Package package, ExternesProdukt produkt, bool erfolgreich, bool nurInProtokoll = false, bool nichtProtokollieren = false)
        {
            // The alternative display name takes precedence; package.Id is used only when it is
            // null.
            Id = produkt.AlternativerAnzeigename ?? package.Id;
            Erfolgreich = erfolgreich;
            NurInProtokoll = nurInProtokoll;
            NichtProtokollieren = nichtProtokollieren;
        }

        public Installationsergebnis(Package package, bool erfolgreich, bool nurInProtokoll = false, bool nichtProtokollieren = false)
        {
            Id = package.Id;
            Erfolgreich = erfolgreich;
            NurInProtokoll = nurInProtokoll;
            NichtProtokollieren = nichtProtokollieren;
        }

        public Installationsergebnis(bool erfolgreich, bool nurInProtokoll = false, bool nichtProtokollieren = false)
        {
            Erfolgreich = erfolgreich;
            NurInProtokoll = nurInProtokoll;
            NichtProtokollieren = nichtProtokollieren;
        }

        public bool Erfolgreich { get; set; }

        public bool NurInProtokoll { get; set; }

        /// <summary>
        /// Fixed at construction, unlike Erfolgreich and NurInProtokoll, which can still be
        /// changed.
        /// </summary>
        public bool NichtProtokollieren { get; }

        public string Id { get; }

        public string Anzeigename => Id == null ? null : UebersetzungsHelper.HoleAnzeigename(Id);
    }
}
