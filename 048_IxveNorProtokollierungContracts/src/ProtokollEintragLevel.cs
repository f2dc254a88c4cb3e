/*
 * Severity levels for log entries, with explicit values 0 to 4.
 */
namespace IxveNor.Protokollierung.Contracts;

public enum ProtokollEintragLevel
{
    Kein = 0,
    Hinweis = 1,
    Warnung = 2,
    Fehler = 3,
    KritischerFehler = 4
}
