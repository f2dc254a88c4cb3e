namespace IxveNor.Erp.Core.BaseEntities
{
    /// <summary>
    /// the class for parent memo entities with extra fields
    /// </summary>
    public class MemoParentExtraFieldEntity : ExtraFieldEntity
    {
        /// <summary>
        /// the memo extra entity
        /// </summary>
        public MemoExtraFieldEntity MemoExtraEntityInternal { get; set; }

        /// <summary>
        /// whether or not this entity has extra fields
        /// </summary>
        public bool HasMemoExtraFields => MemoExtraEntityInternal?.HasTableExtraFields == true;

        protected override bool GetHasExtraFields()
        {
            // If the memo entity is null, only the entity's own extra fields count.
            return base.GetHasExtraFields() || HasMemoExtraFields;
        }
    }
}
