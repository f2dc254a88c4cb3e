/*
 * Turns each log category into its display text through one switch. The cases are listed in a
 * different order from the enum, which a switch does not rely on.
 */
using System;

namespace IxveNor.Protokollierung.Contracts;

public static class ProtokollKategorieExtension
{
    public static string ToBezeichnung(this ProtokollKategorie kategorie)
    {
        switch (kategorie)
        {
            case ProtokollKategorie.Belege:
                return "Belege";
            case ProtokollKategorie.Sonstiges:
                return "Sonstiges";
            case ProtokollKategorie.Druckvorlage:
                return "Druckvorlage";
            case ProtokollKategorie.Artikel:
                return "Artikel";
            case ProtokollKategorie.Stammdaten:
                return "Stammdaten";
            case ProtokollKategorie.CRM:
                return "CRM";
            case ProtokollKategorie.WebShop:
                return "WebShop";
            case ProtokollKategorie.Inventur:
                return "Inventur";
            case ProtokollKategorie.Lager:
                return "Lager";
            case ProtokollKategorie.Projekte:
                return "Projekte";
            case ProtokollKategorie.Schnittstellen:
                return "Schnittstellen";
            // Display text can differ from the member name, for example by adding spaces as here,
            // so callers cannot parse the text back into the enum.
            case ProtokollKategorie.OffenePosten:
                return "Offene Posten";
            case ProtokollKategorie.Konten:
                return "Konten";
            case ProtokollKategorie.Anlagen:
                return "Anlagen";
            case ProtokollKategorie.Auswertungen:
                return "Auswertungen";
            case ProtokollKategorie.Buchungen:
                return "Buchungen";
            case ProtokollKategorie.Kostenrechnung:
                return "Kostenrechnung";
            case ProtokollKategorie.Bankassistent:
                return "Bankassistent";
            case ProtokollKategorie.TreuhandModul:
                return "TreuhandModul";
            case ProtokollKategorie.Lohn:
                return "Lohn";
            case ProtokollKategorie.Transferformate:
                return "Transferformate";
            case ProtokollKategorie.DatenAktualisierung:
                // The text has a lowercase a, unlike the member name.
                return "Datenaktualisierung";
            case ProtokollKategorie.Webupdate:
                return "Webupdate";
            case ProtokollKategorie.TableConvert:
                return "TableConvert";
            case ProtokollKategorie.RMA:
                return "RMA";
            // The text uses the plural Lizenzen, unlike the member name.
            case ProtokollKategorie.LizenzErstellen:
                return "Lizenzen erstellen";
            // The text uses its own spelling with the umlaut ü, not the ASCII member name.
            case ProtokollKategorie.UStIdMassenpruefung:
                return "USt-ID Massenprüfung";
            case ProtokollKategorie.Jahreswechsel:
                return "Jahreswechsel";
            // ERechnung shows as ZUGFeRD-Dateien while ERechnungImport below shows as
            // E-Rechnung-Import, so these two related categories read quite differently in any
            // list.
            case ProtokollKategorie.ERechnung:
                return "ZUGFeRD-Dateien";
            case ProtokollKategorie.Fertigungsauftrag:
                return "Fertigungsauftrag";
            case ProtokollKategorie.DigitaleBelege:
                return "Digitale Belege";
            case ProtokollKategorie.MahnBelege:
                return "Mahnbelege";
            case ProtokollKategorie.ERechnungImport:
                return "E-Rechnung-Import";
            // Every member declared in ProtokollKategorie has a case, so this is reached only by
            // cast integers outside 0 to 32, or by a member added to the enum without a matching
            // case here.
            default:
                throw new ArgumentOutOfRangeException(nameof(ProtokollKategorie));
        }
    }
}
