namespace IxveNor.Erp.Core.BaseEntities
{
    /// <summary>
    /// the base entity for memo extra fields
    /// </summary>
    public class MemoExtraFieldEntity : ExtraFieldEntity
    {
        /// <summary>
        /// the parent entity
        /// </summary>
        public MemoParentExtraFieldEntity ParentEntity { get; set; }
    }
}
