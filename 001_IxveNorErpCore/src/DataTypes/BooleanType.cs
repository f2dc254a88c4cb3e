namespace IxveNor.Erp.Core.DataTypes
{
    /// <summary>
    /// Used for bit columns.
    /// </summary>
    public class BooleanType : IDataType
    {
        public BooleanType()
        {
        }
    }
}
