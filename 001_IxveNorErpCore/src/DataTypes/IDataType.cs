namespace IxveNor.Erp.Core.DataTypes
{
    /// <summary>
    /// Marks the data type of a column or property; the types carry their own details.
    /// </summary>
    public interface IDataType
    {
    }
}
