/*
 * Installer-level setup model on top of ISetup: own, external and dummy package lists, database
 * settings, the installation folder and data directory, version constraints, selection options and
 * single-installation flags.
 */
using System;
using System.Collections.Generic;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Interfaces
{
    public interface IInstallerSetup : ISetup
    {
        List<ExternesProdukt> ExternePackages { get; set; }

        List<DummyProdukt> DummyPackages { get; set; }

        List<PackageEinstellungen> Packages { get; set; }

        DatenbankEinstellungen DatenbankEinstellungen { get; set; }

        ComparablePath Installationsordner { get; set; }

        string IniDatenverzeichnis { get; set; }

        string MindestVersionStandardXml { get; set; }

        bool IstUnabhaengigesSetup { get; set; }

        string StandardXmlVersion { get; set; }

        string UnterstuetzteElsterVersion { get; set; }

        bool DbcheckerStartbar { get; set; }

        bool ServerEinplatzWaehlbar { get; set; }

        bool ZusatzOptionenWaehlbar { get; set; }

        string KompatibleSetupVersion { get; set; }

        string MindestVersionText { get; set; }

        /// <summary>
        /// Takes any Action&lt;string&gt;, so the caller decides where the values are written.
        /// </summary>
        void LogValues(Action<string> action);

        /// <summary>
        /// These four members match IBuilderSetup, which inherits this interface and redeclares
        /// them.
        /// </summary>
        bool IstEinzelInstallation { get; set; }

        string EinzelInstallationsName { get; set; }

        bool OffeneProzessePruefen { get; set; }

        bool KopiereSetupExeBeiServerinstallation { get; set; }

        Windowsversion Windowsversion { get; set; }
    }
}
