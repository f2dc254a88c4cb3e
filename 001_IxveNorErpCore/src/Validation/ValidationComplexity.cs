/*
 * Two complexity levels used by IValidationComplexity to rank validation rules.
 */
namespace IxveNor.Erp.Core.Validation
{
	public enum ValidationComplexity
	{
		Simple,
		Complex
	}
}
