namespace IxveNor.Erp.Core.DataTypes
{
    /// <summary>
    /// Used for time columns.
    /// </summary>
    public class TimeType : IDataType
    {
        public TimeType()
        {
        }
    }
}
