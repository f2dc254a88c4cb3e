using IxveNor.Setup.Share.Interfaces.Builder;

namespace IxveNor.Setup.Share.Interfaces
{
    /// <summary>
    /// Definiert die Datenbankeinstellungen des IxveNor.DataHub.Builders.
    /// </summary>
    public interface IDatenbankEinstellungen : IBuilderDatenbankEinstellungen
    {
        /// <summary>
        /// Das vom Benutzer geänderte SQL-Passwort.
        /// </summary>
        string GeaendertesSqlPasswortVomNutzer { get; set; }

        /// <summary>
        /// Die Systemsprache, die für die Installation gewählt wird.
        /// </summary>
        string Systemsprache { get; set; }

        /// <summary>
        /// Legt fest, ob die Systemsprache der Installation angepasst wurde.
        /// </summary>
        bool SystemspracheFuerInstallationGeandert { get; set; }

        /// <summary>
        /// Legt fest, ob es bereits eine Installation gibt.
        /// </summary>
        bool IstBereitsInstalliert { get; set; }
    }
}
