/*
 * Violation for a failed file name check; unlike the others, it has no property name.
 */
namespace IxveNor.Erp.Core.Validation
{
	public class FileNameValidationViolation : ValidationViolation
	{
	}
}
