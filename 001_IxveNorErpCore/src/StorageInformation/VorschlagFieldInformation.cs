/*
 * Names one column through ColumnName; TableInformation keeps a list of these.
 */
namespace IxveNor.Erp.Core.StorageInformation
{
    public class VorschlagFieldInformation
    {
        public VorschlagFieldInformation(string columnName)
        {
            this.ColumnName = columnName;
        }

        public string ColumnName { get; }
    }
}
