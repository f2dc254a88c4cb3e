namespace IxveNor.Erp.Core.DataTypes
{
    /// <summary>
    /// Used for binary, varbinary and image columns.
    /// </summary>
    public class BinaryType : IDataType
    {
        public BinaryType()
        {
        }
    }
}
