/*
 * Enums that are serialized to and from the XML files, covering column data types and the database
 * a table lives in. Each XmlEnum attribute fixes the exact text used in the XML for its member.
 */
using System.Xml.Serialization;

namespace IxveNor.StandardXmlReader.Models
{
    public enum StandardXmlDatenTyp
    {
        /// <summary>
        /// An empty value reads as Unknown. Unknown is also the zero default, so an unset value is
        /// written as empty text.
        /// </summary>
        [XmlEnum(Name = @"")]
        Unknown,

        [XmlEnum(Name = @"AutoInc")]
        AutoInc,

        [XmlEnum(Name = @"Blob")]
        Blob,

        [XmlEnum(Name = @"Bytes")]
        Bytes,

        [XmlEnum(Name = @"Boolean")]
        Boolean,

        [XmlEnum(Name = @"Currency")]
        Currency,

        [XmlEnum(Name = @"Date")]
        Date,

        [XmlEnum(Name = @"DateVeraltet")]
        DateVeraltet,

        [XmlEnum(Name = @"DateTime")]
        DateTime,

        [XmlEnum(Name = @"DateTimeOffset")]
        DateTimeOffset,

        [XmlEnum(Name = @"Float")]
        Float,

        [XmlEnum(Name = @"BigInt")]
        BigInt,

        [XmlEnum(Name = @"Integer")]
        Integer,

        [XmlEnum(Name = @"TinyInt")]
        TinyInt,

        [XmlEnum(Name = @"Memo")]
        Memo,

        [XmlEnum(Name = @"SmallInt")]
        SmallInt,

        [XmlEnum(Name = @"String")]
        String,

        [XmlEnum(Name = @"Time")]
        Time,

        [XmlEnum(Name = @"Timestamp")]
        Timestamp,

        [XmlEnum(Name = @"Image")]
        Image,

        /// <summary>
        /// This is the only data type whose XML text differs from its member name, because the text
        /// is uppercase "XML".
        /// </summary>
        [XmlEnum(Name = @"XML")]
        Xml,

        [XmlEnum(Name = @"Decimal")]
        Decimal,

        [XmlEnum(Name = @"UniqueIdentifier")]
        UniqueIdentifier,

        [XmlEnum(Name = @"Geography")]
        Geography
    }

    /// <summary>
    /// The DataBase property of ModelTableInformation uses this type to record which database holds
    /// a table.
    /// </summary>
    public enum StandardXmlDatenbank
    {
        [XmlEnum(Name = @"")]
        Unknown,

        /// <summary>
        /// The database values in the XML are all uppercase. XmlSerializer matches enum text
        /// case-sensitively, so "Daten" would not be read as Daten.
        /// </summary>
        [XmlEnum(Name = @"DATEN")]
        Daten,

        [XmlEnum(Name = @"MANDANT")]
        Mandant,

        [XmlEnum(Name = @"JAHR")]
        Jahr,

        [XmlEnum(Name = @"PERBENUTZERDB")]
        PerBenutzerDb
    }
}
