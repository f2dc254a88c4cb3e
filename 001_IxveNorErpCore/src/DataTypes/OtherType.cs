/*
 * Fallback data type that keeps the raw SqlDbType for columns without their own type.
 */
using System.Data;

namespace IxveNor.Erp.Core.DataTypes
{
    public struct OtherType : IDataType
    {
        public OtherType(SqlDbType databaseType)
        {
            this.DatabaseType = databaseType;
        }

        public SqlDbType DatabaseType { get; }
    }
}
