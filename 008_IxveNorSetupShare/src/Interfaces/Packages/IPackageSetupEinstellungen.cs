using System.Collections.Generic;
using IxveNor.Setup.Share.Helper.Funktionen;
using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Serialisierung;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Interfaces.Packages
{
    /// <summary>
    /// Install-time behaviour of a package: display, order, dependencies and actions run during
    /// install and uninstall.
    /// </summary>
    public interface IPackageSetupEinstellungen
    {
        /// <summary>
        /// Pfad und Name des Icon-Files, das für dieses Package im Installationsverlauf des Setup-Programms angezeigt wird.
        /// </summary>
        ComparablePath Icon { get; set; }

        /// <summary>
        /// Anzeigename des Package im Installationsverlauf.
        /// Wird kein Anzeigename vergeben, wird der Typ verwendet.
        /// </summary>
        List<KeyValuePair> Anzeigenamen { get; set; }


        /// <summary>
        /// Wird im Installationsverlauf mit Leben gefüllt.
        /// </summary>
        List<KeyValuePair> Beschreibungen { get; set; }

        /// <summary>
        /// Zur Steuerung des internen Ablaufs
        /// Im Standard-Setup wird die File-Database auch in nposetup.exe eingebunden.
        /// Wenn aber bspw. eine neue .Net-Version installiert wird, ist es nicht mehr möglich, die Prozessklasse zu aktualisieren.
        /// Deswegen kann hier angegeben werden, ob ein Package installiert werden soll oder ein externes Setup ausgeführt werden soll,
        /// das alle Dateien, Registrierungsdatenbank usw. installiert.<para/>
        /// Beispiel:<para/>
        /// <para>&lt;einstellungen einstellung="ausblendenBeiStartparameter"&gt;/q;MELDEMODUS_USER&lt;/einstellungen&gt;</para>
        ///
        /// Es können ein oder mehrere Startparameter angegeben werden, bei die das Package nicht eingebunden wird
        /// (sowohl bei der Package-Installation als auch beim Uninstaller)
        /// Ist dieses Feld nicht gefüllt, wird das Package beim Setup und Uninstaller immer eingebunden (Standard).
        /// </summary>
        string AusblendenBeiStartparameter { get; set; }

        /// <summary>
        /// gibt die Installations-Reihenfolge an (je niedriger der Wert, desto eher wird installiert)
        /// </summary>
        string Position { get; set; }

        /// <summary>
        /// Packages that must be installed together with this one.
        /// </summary>
        List<string> Requires { get; set; }

        List<string> Features { get; set; }

        /// <summary>
        /// Ist dieses Feld auf false, wird das Package nicht in der Produktauswahl angezeigt und immer automatisch installiert
        /// </summary>
        bool WirdInProduktauflistungAngezeigt { get; set; }

        /// <summary>
        /// zeigt, ob das Package für Com-Serveralias verwendet werden können soll
        /// </summary>
        bool ComServerFaehig { get; set; }

        /// <summary>
        /// zeigt, ob und welche Net-Framework-Version das Package benötigt
        /// </summary>
        string ErforderlicheNetFrameworkVersion { get; set; }

        /// <summary>
        /// Settings for a separate product instance of this package.
        /// </summary>
        EigeneProduktInstanz EigeneProduktInstanz { get; set; }

        /// <summary>
        /// Setup functions run for this package.
        /// </summary>
        List<SetupFunktion> Funktionen { get; set; }

        List<WindowsServiceAktion> WindowsServiceAktionen { get; set; }

        List<RegistriereDll> RegistriereDll { get; set; }

        List<RegistriereAssembly> RegistriereAssembly { get; set; }

        List<PruefeXmlVersion> PruefeXmlVersion { get; set; }

        List<FuehreDateiAus> FuehreDateiAus { get; set; }

        List<EntferneOrdner> EntferneOrdner { get; set; }

        List<EntferneDatei> EntferneDatei { get; set; }

        List<DeregistriereDll> DeregistriereDll { get; set; }

        /// <summary>
        /// File name of the license shown for this package.
        /// </summary>
        ComparablePath LizenzDateiName { get; set; }

        string AbhaengigeInstallation { get; set; }

        /// <summary>
        /// When true, the package is always updated.
        /// </summary>
        bool MussAktualisiertWerden { get; set; }

        /// <summary>
        /// When true, the package determines its own installation state.
        /// </summary>
        bool HatEigeneStatusErkennung { get; set; }

        bool OffeneProzessePruefen { get; set; }
    }
}
