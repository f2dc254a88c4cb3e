using System;
using System.Collections.Generic;
using IxveNor.Setup.Share.Models.Helper;
using IxveNor.Setup.Share.Models.Packages;
using LiteDB;

namespace IxveNor.Setup.Share.Interfaces.Packages
{
    /// <summary>
    /// Settings of one package, as read from the master definition and stored with the
    /// installation.
    /// </summary>
    public interface IPackageEinstellungen
    {
        /// <summary>
        /// When null, no merge mode is set for this package.
        /// </summary>
        Enum.Builder.FileMergeMode? DateiMergeMode { get; set; }

        PackageSetupEinstellungen Einstellungen { get; set; }

        string Typ { get; set; }

        string SuiteKeyName { get; set; }

        /// <summary>
        /// Registry values the package writes on install.
        /// </summary>
        List<RegistryValue> RegistryKeys { get; set; }

        string Art { get; set; }

        /// <summary>
        /// Components that must be present before the package is installed.
        /// </summary>
        List<BenoetigteKomponente> PreRequisits { get; set; }

        List<XmlVariable> Variablen { get; set; }

        /// <summary>
        /// Type changes from an earlier package type to this one.
        /// </summary>
        List<Typwechsel> Typwechsel { get; set; }

        /// <summary>
        /// Parsed into Version; the field must be a valid version string.
        /// </summary>
        string VersionString { get; set; }

        string InterneVersionString { get; set; }

        /// <summary>
        /// (Kommagetrennte) Liste von Namen des externen Variables-Tags, denen der Name der ersten
        /// Produktsektion in der Master.xml-Datei zugewiesen wird.
        ///
        /// Wenn nposetup.exe in einem Ordner gestartet wird, aus dem nicht mehr das neue NPOSetup-DVD-Image besteht,
        /// sondern aus dem alten NPOSetup-DVD-Image stammt, das mit der alten Master.xml-Datei erstellt wurde, muss
        /// der Produktname in die Variable &lt;variable name="Produkt" value=""/&gt; gesetzt werden.
        /// </summary>
        List<string> ZuweisungDerProduktnamenFuerAlteSetups { get; set; }

        List<IniFileDefinition> IniFiles { get; set; }

        List<Shortcut> ShortCuts { get; set; }

        /// <summary>
        /// (Kommagetrennte) Liste von variable-Werten mit Dateieintrag
        /// </summary>
        Dictionary<string, string> SetzeVerzeichnisse { get; set; }

        ArchiveInfo ArchivInfo { get; set; }

        List<Dateisammlung.Datei> Dateien { get; set; }

        /// <summary>
        /// Liste der Sprachversionen, in denen das Produkt enthalten sein wird.
        /// Ist die Liste leer, ist das Produkt in allen Sprachversionen verfügbar.
        /// </summary>
        List<string> InSprachversionen { get; set; }

        /// <summary>
        /// Liste der Setupvarianten, in denen das Produkt enthalten sein wird.
        /// Ist die Liste leer, ist das Produkt in allen Varianten verfügbar.
        /// </summary>
        List<string> InSetupVarianten { get; set; }

        /// <summary>
        /// Derived from VersionString and not stored in LiteDB.
        /// </summary>
        [BsonIgnore]
        Version Version { get; }

        /// <summary>
        /// Derived from InterneVersionString and not stored in LiteDB.
        /// </summary>
        [BsonIgnore]
        Version InterneVersion { get; }
    }
}
