/*
 * Categories that a log can be filed under.
 */
namespace IxveNor.Protokollierung.Contracts;

public enum ProtokollKategorie
{
    Sonstiges = 0,
    Druckvorlage = 1,
    Belege = 2,
    Artikel = 3,
    Stammdaten = 4,
    /// <summary>
    /// From here the values are implicit: CRM is 5 and each following member is one higher, ending
    /// at ERechnungImport = 32, so inserting a member renumbers every member after it.
    /// </summary>
    CRM,
    WebShop,
    Inventur,
    Lager,
    Projekte,
    Schnittstellen,
    OffenePosten,
    Konten,
    Anlagen,
    Auswertungen,
    Buchungen,
    Kostenrechnung,
    Bankassistent,
    TreuhandModul,
    Lohn,
    Transferformate,
    DatenAktualisierung,
    Webupdate,
    TableConvert,
    RMA,
    LizenzErstellen,
    UStIdMassenpruefung,
    Jahreswechsel,
    ERechnung,
    Fertigungsauftrag,
    DigitaleBelege,
    MahnBelege,
    ERechnungImport
}
