using System.Collections.Generic;

namespace IxveNor.Erp.Core.ChangeTracking
{
    /// <summary>
    /// Liste des type del 'ListChangeTrackerChange'
    /// </summary>
    public class ListChangeTrackerChange : ChangeTrackerChange
    {
        /// <summary>
        /// Liste des changement à implemanter par le 'ChangeTrackerChange'
        /// </summary>
        public enum ListChangeTypes
        {
            /// <summary>
            /// Ajouté
            /// </summary>
            Added = 0,
            /// <summary>
            /// Enlevé
            /// </summary>
            Removed = 1
        }

        /// <summary>
        /// Gets the type of the change.
        /// </summary>
        /// <value>
        /// The type of the change.
        /// </value>
        public ListChangeTypes ListChangeType { get; internal set; }
        /// <summary>
        /// Gets the list.
        /// </summary>
        /// <value>
        /// The list.
        /// </value>
        public List<object> List
        {
            // The list is stored in the base Parent. This cast throws if Parent was set to
            // anything other than a List<object>.
            get { return (List<object>)Parent; }
            internal set { Parent = value; }
        }
    }
}
