/*
 * Defines the sample entities the ERP core tests work on. Artikel derives from ExtraFieldEntity
 * and has one property per attribute the tests exercise: identity, row version, primary key,
 * required and length-limited text, system default values, decimal precision, file name validation
 * and a calculated column. Every property but Summe stores its field and then calls
 * OnPropertyChanged, which is how change tracking and validation in the tests see the value. Beleg
 * is a TableEntity whose Detail is another Beleg, for nested error checks.
 */
using System;
using System.ComponentModel.DataAnnotations;
using IxveNor.EnumMapping;
using IxveNor.Erp.Core.Attributes;
using IxveNor.Erp.Core.BaseEntities;

namespace IxveNor.Tests.ErpCore
{
    /// <summary>
    /// EnumMapper gives the text each member maps to; SystemDefaultValue("AT") on Herkunft and the
    /// transfer tests rely on AT mapping to Oesterreich.
    /// </summary>
    public enum Herkunft
    {
        [EnumMapper(Value = "CH")] Schweiz = 0,
        [EnumMapper(Value = "AT")] Oesterreich = 2
    }

    /// <summary>Sample table entity as the ERP entities are written: fields plus OnPropertyChanged.</summary>
    public class Artikel : ExtraFieldEntity
    {
        private int _id;
        private byte[] _ts;
        private string _nummer;
        private string _name;
        private string _bemerkung;
        private Herkunft _herkunft;
        private int _menge;
        private decimal _preis;
        private string _datei;
        private DateTime _datum;
        private Guid _schluessel;
        private DateTime? _angelegtAm;
        private string _angelegtVon;

        [Identity] public int Id { get => _id; set { _id = value; OnPropertyChanged(); } }
        [Timestamp] public byte[] Ts { get => _ts; set { _ts = value; OnPropertyChanged(); } }
        [Primary] public string Nummer { get => _nummer; set { _nummer = value; OnPropertyChanged(); } }
        /// <summary>
        /// StringLength(10) is what the eleven-character "Elf Zeichen" in EntityTests breaks.
        /// </summary>
        [Required, StringLength(10)] public string Name { get => _name; set { _name = value; OnPropertyChanged(); } }
        [SystemDefaultValue("Leerstring")] public string Bemerkung { get => _bemerkung; set { _bemerkung = value; OnPropertyChanged(); } }
        [SystemDefaultValue("AT")] public Herkunft Herkunft { get => _herkunft; set { _herkunft = value; OnPropertyChanged(); } }
        public int Menge { get => _menge; set { _menge = value; OnPropertyChanged(); } }
        [DecimalPrecision(5, 2)] public decimal Preis { get => _preis; set { _preis = value; OnPropertyChanged(); } }
        [FileNameValidation(EmptyAllowed = true)] public string Datei { get => _datei; set { _datei = value; OnPropertyChanged(); } }
        [SystemDefaultValue("heute")] public DateTime Datum { get => _datum; set { _datum = value; OnPropertyChanged(); } }
        [SystemDefaultValue("NeueGuid()")] public Guid Schluessel { get => _schluessel; set { _schluessel = value; OnPropertyChanged(); } }
        public DateTime? AngelegtAm { get => _angelegtAm; set { _angelegtAm = value; OnPropertyChanged(); } }
        public string AngelegtVon { get => _angelegtVon; set { _angelegtVon = value; OnPropertyChanged(); } }
        /// <summary>
        /// Summe is an auto property with no change notification; the writer test expects it to be
        /// left out of the insert columns.
        /// </summary>
        [Calculated] public int Summe { get; set; }
    }

    /// <summary>Entity with a detail of its own type, so trees of any depth can be built.</summary>
    public class Beleg : TableEntity
    {
        private string _name;
        private Beleg _detail;

        [Required] public string Name { get => _name; set { _name = value; OnPropertyChanged(); } }
        public Beleg Detail { get => _detail; set { _detail = value; OnPropertyChanged(); } }
    }
}
