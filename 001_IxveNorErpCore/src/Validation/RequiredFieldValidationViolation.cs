/*
 * Violation for a failed required check, keyed by the property name or an item label.
 */
namespace IxveNor.Erp.Core.Validation
{
	public class RequiredFieldValidationViolation : PropertyValidationViolation
	{
		public RequiredFieldValidationViolation(string propertyName) : base(propertyName)
		{
		}
	}
}
