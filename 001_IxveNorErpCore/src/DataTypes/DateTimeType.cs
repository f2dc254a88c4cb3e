/*
 * IDataType marker for date-and-time columns, with no further settings.
 */
namespace IxveNor.Erp.Core.DataTypes
{
    public class DateTimeType : IDataType
    {
        public DateTimeType()
        {
        }
    }
}
