namespace IxveNor.Erp.Core.Validation
{
	/// <summary>
	/// Fallback for validation attributes that the converter does not map to a specific violation.
	/// </summary>
	public class DefaultValidationViolation : PropertyValidationViolation
	{
		public DefaultValidationViolation(string propertyName, string message) : base(propertyName)
		{
			Message = message;
		}
	}
}
