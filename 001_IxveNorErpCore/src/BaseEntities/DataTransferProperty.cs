namespace IxveNor.Erp.Core.BaseEntities
{
    /// <summary>
    /// this class is used for sending diffs between two different entities in a rest api.
    /// </summary>
    public class DataTransferProperty
    {
        /// <summary>
        /// the field or property name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// the new value
        /// </summary>
        public object NewValue { get; set; }

        /// <summary>
        /// is the new value null?
        /// </summary>
        public bool NewValueIsNull { get; set; }

        /// <summary>
        /// if the values are not equal, this property will be included in the diff
        /// </summary>
        public bool ShouldSerializeValuesAreEqual()
        {
            // ValuesAreEqual defaults to true, so it is only written when it is false. A receiver
            // that finds it missing must treat the values as equal.
            return !ValuesAreEqual;
        }

        /// <summary>
        /// if "ValuesAreEqual" is true, this indicated that the old and the new value is the same
        /// </summary>
        public bool ValuesAreEqual { get; set; } = true;

        /// <summary>
        /// the old value
        /// </summary>
        public object OldValue { get; set; }

        /// <summary>
        /// if the values are not equal, this property will be included in the diff
        /// </summary>
        public bool ShouldSerializeOldValue()
        {
            // This follows the ShouldSerialize{Name} pattern used by serializers. Old values are
            // dropped for unchanged properties, while Name and NewValue are always sent.
            return !ValuesAreEqual;
        }

        /// <summary>
        /// is the old value null?
        /// </summary>
        public bool OldValueIsNull { get; set; }

        /// <summary>
        /// if the values are not equal, this property will be included in the diff
        /// </summary>
        public bool ShouldSerializeOldValueIsNull()
        {
            return !ValuesAreEqual;
        }
    }
}
