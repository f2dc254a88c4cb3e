namespace IxveNor.Logging
{
    /// <summary>Enum der ein Level beschreibt, welches aktuell geloggt werden soll.</summary>
    public enum LogLevel
    {
        /// <summary>Beschreibt Nachrichten feinster / genauester Art. Typischerweise für Schrittverfolgung im Code (lines executed, current line tracing)</summary>
        Trace,

        /// <summary>Beschreibt Nachrichten mit Variablen- und Programmzustandsinformation (variable value tracing)</summary>
        Debug,

        /// <summary>Beschreibt Info-Nachrichten, wie z.B. "Kunde wurde angeschaut" oder "Kunde wurde gelöscht"</summary>
        Info,

        /// <summary>Beschreibt Warn-Nachrichten, die noch kompensabel sind.</summary>
        Warn,

        /// <summary>Beschreibt Fehlernachrichten, die nicht-kompensabel sind.</summary>
        Error,

        /// <summary>Beschreibt Fataler-Nachrichten.</summary>
        Fatal,

        /// <summary>Beschreibt kein Logging.</summary>
        Off,
    }
}
