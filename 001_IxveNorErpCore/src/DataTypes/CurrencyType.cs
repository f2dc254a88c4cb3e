namespace IxveNor.Erp.Core.DataTypes
{
    /// <summary>
    /// Used for money and smallmoney columns.
    /// </summary>
    public class CurrencyType : IDataType
    {
        public CurrencyType()
        {
        }
    }
}
