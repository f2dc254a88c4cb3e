/*
 * Maps a SQL Server column type onto the IDataType model. Character types need a length the enum
 * cannot carry, so the GetStringLength delegate is called for them and must be set first; other
 * types never call it. SqlDbType values without a case throw ArgumentOutOfRangeException.
 */
using System;
using System.Data;
using System.Linq;

namespace IxveNor.Erp.Core.DataTypes
{
    public class DataTypeConverter
    {
        /// <summary>
        /// Unset when a character type is converted, the call throws NullReferenceException.
        /// </summary>
        public Func<int> GetStringLength { get; set; }
        public IDataType ConvertToDataType(SqlDbType databaseType)
        {
            switch (databaseType)
            {
                case SqlDbType.Char:
                case SqlDbType.NChar:
                case SqlDbType.NText:
                case SqlDbType.NVarChar:
                case SqlDbType.Text:
                case SqlDbType.VarChar:
                    // A positive length gives StringType, e.g. 50 gives StringType(50); zero or a
                    // negative length gives MemoType.
                    var length = this.GetStringLength();
                    if (length > 0)
                        return new StringType(length);
                    return new MemoType();
                // Integer widths are stored in bits: TinyInt 8, SmallInt 16, Int 32, BigInt 64.
                case SqlDbType.TinyInt:
                    return new IntegerType(8);
                case SqlDbType.SmallInt:
                    return new IntegerType(16);
                case SqlDbType.Int:
                    return new IntegerType(32);
                case SqlDbType.BigInt:
                    return new IntegerType(64);
                // Real maps to Single and Float to Double, while Decimal stays a FloatType with
                // Decimal accuracy.
                case SqlDbType.Real:
                    return new FloatType(FloatType.AccuracyKind.Single);
                case SqlDbType.Float:
                    return new FloatType(FloatType.AccuracyKind.Double);
                case SqlDbType.Decimal:
                    return new FloatType(FloatType.AccuracyKind.Decimal);
                case SqlDbType.Time:
                    return new TimeType();
                case SqlDbType.Date:
                    return new DateType();
                // All date-and-time variants, including DateTimeOffset, collapse into one
                // DateTimeType with no further settings.
                case SqlDbType.DateTime:
                case SqlDbType.SmallDateTime:
                case SqlDbType.DateTime2:
                case SqlDbType.DateTimeOffset:
                    return new DateTimeType();
                case SqlDbType.Binary:
                case SqlDbType.Image:
                case SqlDbType.VarBinary:
                    return new BinaryType();
                case SqlDbType.Xml:
                    return new XmlType();
                case SqlDbType.UniqueIdentifier:
                    return new GuidType();
                case SqlDbType.Bit:
                    return new BooleanType();
                case SqlDbType.Money:
                case SqlDbType.SmallMoney:
                    return new CurrencyType();
                case SqlDbType.Timestamp:
                    return new TimeStampType();
                // These keep the raw SqlDbType inside OtherType.
                case SqlDbType.Variant:
                case SqlDbType.Structured:
                    return new OtherType(databaseType);
                default:
                    throw new ArgumentOutOfRangeException(nameof(databaseType), databaseType.ToString());
            }
        }
    }
}
