using System;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Interfaces
{
    /// <summary>
    /// Setup log whose file starts out in a temporary location and can later be moved next to the
    /// installation.
    /// </summary>
    public interface ILogging
    {
        ComparablePath LogFilePfad { get; }

        void Log(string text);

        /// <summary>
        /// setzt Ordnername der Logdatei.
        /// Wenn die Datei mit einem Archiv übertragen werden soll, muss eine Datei und ein Ordnername übergeben werden
        /// (erstellt werden wenn noch nicht vorhanden).
        /// Wenn die Datei ausserhalb des Archivs bestehen soll, reicht der Dateiname.
        /// </summary>
        void SetzeLoggingOrdnerUndDateinamen(ComparablePath ordnerName, ComparablePath fileName = null);

        /// <summary>
        /// verschiebt Logfile aus dem Temp-Ordner in den installationsspezifischen Ordner unterhalb von AppData
        /// </summary>
        /// <param name="ordner"></param>
        void VerschiebeLoggingDateiNachOrdner(ComparablePath ordner);

        /// <summary>
        /// Exception logs the error text; ExceptionWithStackTrace also keeps the stack trace for
        /// deeper diagnosis.
        /// </summary>
        void Exception(string text, Exception exception);

        void ExceptionWithStackTrace(string text, Exception exception);

        /// <summary>
        /// Buffer flushen
        /// </summary>
        void Flush();
    }
}
