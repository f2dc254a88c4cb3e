namespace IxveNor.Erp.Core.DataTypes
{
    /// <summary>
    /// Used for text columns without a positive length (max or text types).
    /// </summary>
    public class MemoType : IDataType
    {
        public MemoType()
        {
        }
    }
}
