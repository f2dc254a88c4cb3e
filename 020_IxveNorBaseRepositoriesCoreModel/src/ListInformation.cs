/*
 * Carries the column descriptions and key column name for a list, filled through the constructor
 * or the settable properties.
 */
using System.Collections.Generic;
using IxveNor.Erp.Core;

namespace IxveNor.BaseRepositories.Core.Models
{
    public class ListInformation
    {
        public ListInformation(IList<TableColumnInformation> columnInformation, string keyColumn)
        {
            ColumnInformation = columnInformation;
            KeyColumn = keyColumn;
        }

        /// <summary>
        /// Leaves both properties null until they are assigned.
        /// </summary>
        public ListInformation()
        {
        }
        
        /// <summary>
        /// Nothing here checks that this name appears in ColumnInformation.
        /// </summary>
        public string KeyColumn { get; set; }
        
        public IList<TableColumnInformation> ColumnInformation { get; set; }

    }
}
