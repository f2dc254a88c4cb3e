/*
 * Maps a failed DataAnnotations attribute to a matching violation type. It tests the attribute's
 * runtime type in a fixed order and takes the first match. Each result carries the attribute's
 * error message, formatted with the property name. An attribute that matches none of the tests
 * becomes a DefaultValidationViolation.
 */
using System.ComponentModel.DataAnnotations;
using IxveNor.Erp.Core.Attributes;

namespace IxveNor.Erp.Core.Validation
{
	public static class ValidationAttributeToViolationConverter
	{
		public static ValidationViolation Convert(ValidationAttribute attribute, string propertyName)
		{
			var stringLengthAttribute = GetAttribute<StringLengthAttribute>(attribute);
			if (stringLengthAttribute != null)
			{
				return new StringLengthValidationViolation(propertyName, stringLengthAttribute.MinimumLength, stringLengthAttribute.MaximumLength)
				{
					Message = attribute.FormatErrorMessage(propertyName)
				};
			}

			var decimalPrecisionAttribute = GetAttribute<DecimalPrecisionAttribute>(attribute);
			if (decimalPrecisionAttribute != null)
			{
				return new DecimalPrecisionValidationViolation(propertyName, decimalPrecisionAttribute.Precision,
					decimalPrecisionAttribute.Scale)
				{
					Message = attribute.FormatErrorMessage(propertyName)
				};
			}

			var emailAddressAttribute = GetAttribute<EmailAddressAttribute>(attribute);
			if (emailAddressAttribute != null)
			{
				return new MailAddressValidationViolation(propertyName)
				{
					Message = attribute.FormatErrorMessage(propertyName)
				};
			}

			var fileNameValidationAttribute = GetAttribute<FileNameValidationAttribute>(attribute);
			if (fileNameValidationAttribute != null)
			{
				return new FileNameValidationViolation
				{
					Message = attribute.FormatErrorMessage(propertyName)
				};
			}

			// Must stay ahead of the RequiredAttribute test, because this subclass would also
			// match there and lose its ItemLabel.
			var propertyValidationRequiredAttribute = GetAttribute<PropertyValidationRequiredAttribute>(attribute);
			if (propertyValidationRequiredAttribute != null)
			{
				// Keyed by the item label, not the property name, so HasPropertyName(propertyName)
				// matches only if the label equals that name ignoring case.
				return new RequiredFieldValidationViolation(propertyValidationRequiredAttribute.ItemLabel)
				{
					Message = attribute.FormatErrorMessage(propertyName)
				};
			}

			var requiredAttribute = GetAttribute<RequiredAttribute>(attribute);
			if (requiredAttribute != null)
			{
				return new RequiredFieldValidationViolation(propertyName)
				{
					Message = attribute.FormatErrorMessage(propertyName)
				};
			}

			var valueValidationAttribute = GetAttribute<ValueValidationAttribute>(attribute);
			if (valueValidationAttribute != null)
			{
				// Reads the result of the attribute's most recent IsValid call, so conversion must
				// follow that check before the same attribute instance validates another value.
				return new ValueValidationViolation(valueValidationAttribute.ItemLabel, valueValidationAttribute.UserErrorMessage,
					valueValidationAttribute.LastValidationResult)
				{
					Message = attribute.FormatErrorMessage(propertyName)
				};
			}

			return new DefaultValidationViolation(propertyName, attribute.FormatErrorMessage(propertyName));
		}

		/// <summary>
		/// A plain as-cast, so subclasses match too: a subclass of StringLengthAttribute takes the
		/// first branch.
		/// </summary>
		private static TAttribute GetAttribute<TAttribute>(ValidationAttribute attribute) where TAttribute : ValidationAttribute
		{
			return attribute as TAttribute;
		}
	}
}
