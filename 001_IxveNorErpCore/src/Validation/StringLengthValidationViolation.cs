/*
 * Violation from a failed StringLengthAttribute, keeping that attribute's minimum and maximum
 * length next to the property name.
 */
namespace IxveNor.Erp.Core.Validation
{
	public class StringLengthValidationViolation : PropertyValidationViolation
	{
		public StringLengthValidationViolation(string propertyName, int minimumLength, int maximumLength) : base(propertyName)
		{
			MinimumLength = minimumLength;
			MaximumLength = maximumLength;
		}

		public int MinimumLength { get; }
		public int MaximumLength { get; }
	}
}
