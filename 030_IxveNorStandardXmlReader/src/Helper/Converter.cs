/*
 * Translates a StandardXmlDatenTyp value into two other forms: an ADO.NET SqlDbType and a CLR
 * Type. A third method gives the full CLR type name for a given SqlDbType. The three methods are
 * independent switches with no shared state. Both enum-based methods reject values they do not
 * list, but they throw different exception types. Their case lists also differ, so a value
 * accepted by one may be rejected by the other.
 */
using System;
using System.Data;
using IxveNor.StandardXmlReader.Models;

namespace IxveNor.StandardXmlReader.Helper
{
    public static class Converter
    {
        /// <summary>
        /// Extension method whose mapping cannot be reversed, because several source types collapse
        /// onto one SqlDbType: Blob, Bytes and Image all give VarBinary, Memo and String give
        /// NVarChar, and AutoInc and Integer give Int.
        /// </summary>
        public static SqlDbType ConvertFeldDatenTypToSqlDbType(this StandardXmlDatenTyp feldDatenTyp)
        {
            switch (feldDatenTyp)
            {
                case StandardXmlDatenTyp.AutoInc:
                    return SqlDbType.Int;
                case StandardXmlDatenTyp.Blob:
                    return SqlDbType.VarBinary;
                case StandardXmlDatenTyp.Bytes:
                    return SqlDbType.VarBinary;
                case StandardXmlDatenTyp.Boolean:
                    return SqlDbType.Bit;
                case StandardXmlDatenTyp.Currency:
                    return SqlDbType.Money;
                case StandardXmlDatenTyp.Date:
                    return SqlDbType.Date;
                case StandardXmlDatenTyp.DateTime:
                    return SqlDbType.DateTime;
                case StandardXmlDatenTyp.DateTimeOffset:
                    return SqlDbType.DateTimeOffset;
                case StandardXmlDatenTyp.Float:
                    return SqlDbType.Float;
                case StandardXmlDatenTyp.Integer:
                    return SqlDbType.Int;
                case StandardXmlDatenTyp.Memo:
                    return SqlDbType.NVarChar;
                case StandardXmlDatenTyp.SmallInt:
                    return SqlDbType.SmallInt;
                case StandardXmlDatenTyp.String:
                    return SqlDbType.NVarChar;
                case StandardXmlDatenTyp.Time:
                    return SqlDbType.Time;
                case StandardXmlDatenTyp.Timestamp:
                    return SqlDbType.Timestamp;
                case StandardXmlDatenTyp.Image:
                    return SqlDbType.VarBinary;
                case StandardXmlDatenTyp.Xml:
                    return SqlDbType.Xml;   
                case StandardXmlDatenTyp.Decimal:
                    return SqlDbType.Decimal;
                case StandardXmlDatenTyp.UniqueIdentifier:
                    return SqlDbType.UniqueIdentifier;
                // Geography maps to Structured, not to a spatial type, while
                // ConvertFeldDatenTypToType returns null for the same value.
                case StandardXmlDatenTyp.Geography:
                    return SqlDbType.Structured;
                case StandardXmlDatenTyp.TinyInt:
                    return SqlDbType.TinyInt;
                case StandardXmlDatenTyp.BigInt:
                    return SqlDbType.BigInt;
                // Any value without a case, DateVeraltet included, throws
                // ArgumentOutOfRangeException here, whereas ConvertFeldDatenTypToType maps
                // DateVeraltet to DateTime.
                default:
                    throw new ArgumentOutOfRangeException(nameof(feldDatenTyp));
            }
        }

        /// <summary>
        /// Gives the CLR type that holds a value of the given type: binary types become byte[],
        /// Time becomes TimeSpan, and Currency shares decimal with Decimal. AutoInc and Timestamp
        /// have no case here, so they reach the default and throw.
        /// </summary>
        public static Type ConvertFeldDatenTypToType(this StandardXmlDatenTyp feldDatenTyp)
        {
            switch (feldDatenTyp)
            {
                case StandardXmlDatenTyp.Memo:
                case StandardXmlDatenTyp.String:
                case StandardXmlDatenTyp.Xml:
                    return typeof(string);
                case StandardXmlDatenTyp.BigInt:
                    return typeof(long);
                case StandardXmlDatenTyp.Integer:
                    return typeof(int);
                case StandardXmlDatenTyp.SmallInt:
                    return typeof(short);
                case StandardXmlDatenTyp.TinyInt:
                    return typeof(byte);
                case StandardXmlDatenTyp.Float:
                    return typeof(double);
                case StandardXmlDatenTyp.Currency:
                case StandardXmlDatenTyp.Decimal:
                    return typeof(decimal);
                case StandardXmlDatenTyp.Time:
                    return typeof(TimeSpan);
                case StandardXmlDatenTyp.Date:
                case StandardXmlDatenTyp.DateVeraltet:
                case StandardXmlDatenTyp.DateTime:
                    return typeof(DateTime);
                case StandardXmlDatenTyp.DateTimeOffset:
                    return typeof(DateTimeOffset);
                case StandardXmlDatenTyp.UniqueIdentifier:
                    return typeof(Guid);
                case StandardXmlDatenTyp.Boolean:
                    return typeof(bool);
                case StandardXmlDatenTyp.Blob:
                case StandardXmlDatenTyp.Bytes:
                case StandardXmlDatenTyp.Image:
                    return typeof(byte[]);
                // Null is a regular result here, so callers have to check for it before using the
                // returned type.
                case StandardXmlDatenTyp.Geography:
                    return null;
                // Unlisted values throw ArgumentException with a German message, not the
                // ArgumentOutOfRangeException thrown by the SqlDbType conversion.
                default:
                    throw new ArgumentException($"FelddatenType '{feldDatenTyp}' kann nicht in .Net Type konvertiert werden.");
            }
        }

        /// <summary>
        /// Not an extension method. Returns the full CLR name of the integer type matching an
        /// integer or bit SqlDbType, for example BigInt gives "System.Int64" and Bit gives
        /// "System.Boolean".
        /// </summary>
        public static string ConvertSqlDbTypeToEnumType(SqlDbType sqlDbType)
        {
            switch (sqlDbType)
            {
                case SqlDbType.BigInt:
                    return typeof(long).FullName;
                case SqlDbType.Bit:
                    return typeof(bool).FullName;
                case SqlDbType.SmallInt:
                    return typeof(short).FullName;
                case SqlDbType.TinyInt:
                    return typeof(byte).FullName;
                // Every other SqlDbType, including non-integer ones such as NVarChar or DateTime,
                // falls back to "System.Int32" instead of throwing.
                default:
                    return typeof(int).FullName;
            }
        }
    }
}
