using System.Collections.Generic;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Interfaces.Builder
{
    /// <summary>
    /// Setup model used by the builder; it adds the variant, payload and server options to the
    /// installer settings.
    /// </summary>
    public interface IBuilderSetup : IInstallerSetup, ISetup
    {
        /// <summary>
        /// Name der jeweiligen Produktvariante (bspw. 'Handel' oder 'Industrie')
        /// </summary>
        string VariantenName { get; set; }

        /// <summary>
        /// Whether this build is for a server installation.
        /// </summary>
        bool ServerInstallation { get; set; }

        /// <summary>
        /// Payloads für DVD
        /// </summary>
        List<Payload> Payloads { get; set; }

        /// <summary>
        /// Überträgt die Information, ob es sich um eine Einzelinstallation handelt und ermöglicht eine entsprechende Deinstallation
        /// </summary>
        bool IstEinzelInstallation { get; set; }

        /// <summary>
        /// Name der Installation, der in der Software und im Uninstaller angezeigt wird
        /// </summary>
        string EinzelInstallationsName { get; set; }

        bool OffeneProzessePruefen { get; set; }

        /// <summary>
        /// Im Master-Setup kann definiert werden, ob die Setup-Dateien auf den Server kopiert werden.
        /// <para>
        /// Bei Merge der Setups gilt:
        /// true || false = false;
        /// true || true = true;
        /// </para> 
        /// <para>Da die Datei durch die Übertragung in der Datenbank auch im IO angelegt wird auch beim Server-Setup vorhanden ist,
        /// besteht die Möglichkeit sie im Master.xml auf false zu setzen um das versehentliche Kopieren der Datei auf der Server zu verhindern.
        /// </para>
        /// </summary>
        bool KopiereSetupExeBeiServerinstallation { get; set; }
    }
}
