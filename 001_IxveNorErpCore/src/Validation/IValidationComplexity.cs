namespace IxveNor.Erp.Core.Validation
{
	/// <summary>
	/// When a ValidationRule implements this, than previously failing <see cref="ValidationComplexity.Complex"/> rules get ignored if a rule fails with <see cref="ValidationComplexity.Simple"/>
	/// </summary>
	public interface IValidationComplexity
	{
		ValidationComplexity Complexity { get; }
	}
}
