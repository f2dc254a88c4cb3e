/*
 * An IDataType with no settings, which DataTypeConverter never returns.
 */
namespace IxveNor.Erp.Core.DataTypes
{
    public class UndefinedDataType : IDataType
    {
        public UndefinedDataType()
        {
        }
    }
}
