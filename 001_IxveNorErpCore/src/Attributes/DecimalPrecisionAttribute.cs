/*
 * Validates that a decimal property fits a SQL decimal(precision, scale): null passes, and
 * non-decimal values fail.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data.SqlTypes;

namespace IxveNor.Erp.Core.Attributes
{
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class DecimalPrecisionAttribute : ValidationAttribute
	{
		public DecimalPrecisionAttribute(byte precision, byte scale)
		{
			Precision = precision;
			Scale = scale;
		}

		public byte Precision { get; }

		public byte Scale { get; }

		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{
			if (value == null)
			{
				return ValidationResult.Success;
			}
			if (value is decimal)
			{
				var decimalValue = new SqlDecimal((decimal)value);
				// Example with precision 5 and scale 2: 123.45 has 3 integer digits and 2
				// decimals, so it passes; 1234.5 has 4 integer digits, which is more than 3, so it
				// fails.
				if (decimalValue.Precision - decimalValue.Scale <= Precision - Scale && decimalValue.Scale <= Scale)
				{
					return ValidationResult.Success;
				}
			}
			return new ValidationResult("Value is not allowed");
		}
	}
}
