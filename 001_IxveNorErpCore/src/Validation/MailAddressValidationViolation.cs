/*
 * Violation created when an EmailAddressAttribute fails for the named property.
 */
namespace IxveNor.Erp.Core.Validation
{
	public class MailAddressValidationViolation : PropertyValidationViolation
	{
		public MailAddressValidationViolation(string propertyName) : base(propertyName)
		{
		}
	}
}
