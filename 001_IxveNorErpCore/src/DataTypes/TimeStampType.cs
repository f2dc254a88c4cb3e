namespace IxveNor.Erp.Core.DataTypes
{
    /// <summary>
    /// Used for timestamp (rowversion) columns.
    /// </summary>
    public class TimeStampType : IDataType
    {
        public TimeStampType()
        {
        }
    }
}
