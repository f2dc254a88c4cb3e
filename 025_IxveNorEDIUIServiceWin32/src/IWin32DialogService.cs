namespace IxveNor.EDI.Client.Core
{
    /// <summary>
    /// File dialogs for the EDI client: each returns true only when the user chose a path, which
    /// then stands in dateipfad.
    /// </summary>
    public interface IWin32DialogService
    {
        bool DateiSpeichernPfadAuswählen(string titel, string filter, string dateiname, string standarddateiendung, out string dateipfad);

        bool DateiÖffnenPfadAuswählen(string titel, string filter, out string dateipfad);
    }
}
