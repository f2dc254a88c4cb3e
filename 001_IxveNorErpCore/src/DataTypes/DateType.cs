namespace IxveNor.Erp.Core.DataTypes
{
    /// <summary>
    /// Used for date columns (without time).
    /// </summary>
    public class DateType : IDataType
    {
        public DateType()
        {
        }
    }
}
