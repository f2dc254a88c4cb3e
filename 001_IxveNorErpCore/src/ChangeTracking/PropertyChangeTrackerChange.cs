namespace IxveNor.Erp.Core.ChangeTracking
{
    /// <summary>
    /// Représentation des changement de properté.
    /// </summary>
    public class PropertyChangeTrackerChange : ChangeTrackerChange
    {
        /// <summary>
        /// Gets the entity.
        /// </summary>
        /// <value>
        /// The entity.
        /// </value>
        public object Entity
        {
            // Entity shares storage with Parent, so setting either one changes the other.
            get { return Parent; }
            internal set { Parent = value; }
        }
    }
}
