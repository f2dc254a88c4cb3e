namespace IxveNor.Erp.Core.DataTypes
{
    /// <summary>
    /// Used for xml columns.
    /// </summary>
    public class XmlType : IDataType
    {
        public XmlType()
        {
        }
    }
}
