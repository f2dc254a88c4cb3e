/*
 * Maps each severity level to its German display text through one switch, and any value outside
 * the five declared members throws ArgumentOutOfRangeException.
 */
using System;

namespace IxveNor.Protokollierung.Contracts
{
    public static class ProtokollEintragLevelExtension
    {
        public static string ToBezeichnung(this ProtokollEintragLevel level)
        {
            switch (level)
            {
                // Only Kein and KritischerFehler get text that differs from the member name.
                case ProtokollEintragLevel.Kein:
                    return "Kein Fehler";
                case ProtokollEintragLevel.Hinweis:
                    return "Hinweis";
                case ProtokollEintragLevel.Warnung:
                    return "Warnung";
                case ProtokollEintragLevel.Fehler:
                    return "Fehler";
                case ProtokollEintragLevel.KritischerFehler:
                    return "Kritischer Fehler";
                // Reached by cast values such as (ProtokollEintragLevel)5, or by a level added to
                // the enum without a case here.
                default:
                    throw new ArgumentOutOfRangeException(nameof(ProtokollEintragLevel));
            }
        }
    }
}
