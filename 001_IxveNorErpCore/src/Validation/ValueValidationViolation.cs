/*
 * Violation for a failed ValueValidationAttribute, holding its user message and last result; the
 * converter passes the attribute's ItemLabel as the property name.
 */
namespace IxveNor.Erp.Core.Validation
{
	public class ValueValidationViolation : PropertyValidationViolation
	{
		public ValueValidationViolation(string propertyName, string userErrorMessage,
			ValueValidationAttribute.ValueValidationResult lastValidationResult) : base(propertyName)
		{
			UserErrorMessage = userErrorMessage;
			LastValidationResult = lastValidationResult;
		}

		public string UserErrorMessage { get; }
		public ValueValidationAttribute.ValueValidationResult LastValidationResult { get; }
	}
}
