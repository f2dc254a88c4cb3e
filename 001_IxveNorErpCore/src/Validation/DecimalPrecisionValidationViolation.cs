namespace IxveNor.Erp.Core.Validation
{
	/// <summary>
	/// Carries the precision and scale of the decimal rule so the message can quote them.
	/// </summary>
	public class DecimalPrecisionValidationViolation : PropertyValidationViolation
	{
		public DecimalPrecisionValidationViolation(string propertyName, byte precision, byte scale) : base(propertyName)
		{
			Precision = precision;
			Scale = scale;
		}

		public byte Precision { get; }
		public byte Scale { get; }
	}
}
