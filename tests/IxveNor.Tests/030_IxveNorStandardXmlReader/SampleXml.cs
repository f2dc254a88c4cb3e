/*
 * Builds disposable test fixtures for the standard XML reader: a unique temp folder with a Daten
 * subfolder for a locator, plus XML strings for a schema, its info file and its script list.
 * SampleFolder creates the folder when constructed and deletes it recursively on Dispose, so tests
 * wrap it in using. Schema joins the blobkey, table and script fragments into one DBSchema
 * document. Standard combines two tables with the sample blobkeys and scripts.
 */
using System;
using System.IO;
using IxveNor.StandardXmlReader;

namespace IxveNor.Tests.StandardXmlReader
{
    /// <summary>The host hands in the locator; here it points at a temp folder "Daten".</summary>
    public class TestLocator : XmlLocator
    {
        /// <summary>
        /// DataDirectory is a get-only auto property, so the constructor is the only place it can
        /// be assigned. The folder it names is not created here.
        /// </summary>
        public TestLocator(string root) { DataDirectory = new DirectoryInfo(Path.Combine(root, "Daten")); }
        public override DirectoryInfo DataDirectory { get; }
    }

    public sealed class SampleFolder : IDisposable
    {
        public SampleFolder()
        {
            // A GUID in N format (32 hex digits, no dashes) gives each instance its own folder, so
            // concurrent fixtures never share files.
            Root = Path.Combine(Path.GetTempPath(), "sxml" + Guid.NewGuid().ToString("N"));
            Locator = new TestLocator(Root);
            // Creating Daten\Update\Skripte also creates Daten, because CreateDirectory makes
            // every missing parent.
            Directory.CreateDirectory(Path.Combine(Locator.DataDirectory.FullName, "Update", "Skripte"));
        }

        public string Root { get; }
        public TestLocator Locator { get; }

        public string Write(string fileName, string content)
        {
            // The parent folder is created first so any path below Root can be written. fileName
            // must therefore contain a directory part.
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            File.WriteAllText(fileName, content);
            return fileName;
        }

        /// <summary>
        /// The recursive delete removes everything written below Root, including files placed
        /// outside Daten.
        /// </summary>
        public void Dispose() => Directory.Delete(Root, true);

        /// <summary>
        /// Two blobkeys: KU has SQL options and DE has none. The mapping test expects DE to end up
        /// holding KU's options object.
        /// </summary>
        public const string Blobkeys =
            "<Blobkeys>" +
            "<Blobkey><Name>KU</Name><Tabelle>KUNDEN</Tabelle><Datenbank>MANDANT</Datenbank>" +
            "<Programmnamen><Programmname>FAKT</Programmname><Programmname>REWE</Programmname></Programmnamen>" +
            "<OptionenSQL><Key><KeyFeldnamen><Feldname>NR</Feldname></KeyFeldnamen></Key><KeyAuto>true</KeyAuto><ListForm>true</ListForm></OptionenSQL></Blobkey>" +
            "<Blobkey><Name>DE</Name><Tabelle>DEBITOREN</Tabelle><Datenbank>MANDANT</Datenbank>" +
            "<Programmnamen><Programmname>ALLE DB</Programmname></Programmnamen></Blobkey>" +
            "</Blobkeys>";

        /// <summary>
        /// One top-level script for MANDANT and FAKT, with one dependent script nested inside it.
        /// The merge test expects only the top-level name in the schema's script list.
        /// </summary>
        public const string Skripte =
            "<SqlSkripte><SqlSkript Position=\"1\"><Name>Kunden.list</Name><SkriptTyp>1</SkriptTyp>" +
            "<Datenbanken><Datenbank>MANDANT</Datenbank></Datenbanken><Programmnamen><Programmname>FAKT</Programmname></Programmnamen>" +
            "<AbhaengigeSkripte><SqlSkript Position=\"2\"><Name>Kunden.sub</Name><SkriptTyp>99</SkriptTyp>" +
            "<Datenbanken><Datenbank>MANDANT</Datenbank></Datenbanken></SqlSkript></AbhaengigeSkripte></SqlSkript></SqlSkripte>";

        /// <summary>
        /// Every table gets a unique PRIMARY index on NR. felder replaces the default single NR
        /// string field.
        /// </summary>
        public static string Table(string name, string felder = "<Feld><Name>NR</Name><Datentyp>String</Datentyp><Laenge>10</Laenge></Feld>") =>
            "<Tabelle><Name>" + name + "</Name><Felder>" + felder + "</Felder>" +
            "<Indizes><Index><Name>PRIMARY</Name><IstEindeutig>true</IstEindeutig><Feldnamen><Feldname>NR</Feldname></Feldnamen></Index></Indizes></Tabelle>";

        /// <summary>
        /// skripte defaults to empty, so a schema built here has no script list unless one is
        /// passed.
        /// </summary>
        public static string Schema(string tabellen, string blobkeys = Blobkeys, string skripte = "") =>
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><DBSchema xmlns=\"http://www.ixvenor.de\" version=\"3\">" +
            blobkeys + "<Tabellen>" + tabellen + "</Tabellen>" + skripte + "</DBSchema>";

        /// <summary>
        /// KUNDEN gets a Boolean AKTIV field with default 1. The validation test contrasts this
        /// with the rejected default ja.
        /// </summary>
        public static readonly string Standard = Schema(
            Table("KUNDEN", "<Feld><Name>NR</Name><Datentyp>String</Datentyp><Laenge>10</Laenge></Feld>" +
                            "<Feld><Name>AKTIV</Name><Datentyp>Boolean</Datentyp><Vorgabewert>1</Vorgabewert></Feld>") +
            Table("DEBITOREN"), Blobkeys, Skripte);

        /// <summary>
        /// Matched to Standard by table, field and blobkey name. It adds an API name and a value
        /// list to KUNDEN.AKTIV and a display name to KU.
        /// </summary>
        public const string StandardInfo =
            "<DBSchema xmlns=\"http://www.ixvenor.de\"><Tabellen><Tabelle><Name>KUNDEN</Name><Felder>" +
            "<Feld><Name>AKTIV</Name><ApiName>IsActive</ApiName><Feldwerte>JaNein</Feldwerte></Feld></Felder></Tabelle></Tabellen>" +
            "<Blobkeys><Blobkey><Name>KU</Name><Bezeichnung>Kunde</Bezeichnung></Blobkey></Blobkeys>" +
            "<Feldwertedefinitionen><Feldwerte><Feldwertname>JaNein</Feldwertname></Feldwerte></Feldwertedefinitionen></DBSchema>";
    }
}
