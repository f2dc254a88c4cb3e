namespace IxveNor.Erp.Core.DataTypes
{
    /// <summary>
    /// Used for uniqueidentifier columns.
    /// </summary>
    public class GuidType : IDataType
    {
        public GuidType()
        {
        }
    }
}
