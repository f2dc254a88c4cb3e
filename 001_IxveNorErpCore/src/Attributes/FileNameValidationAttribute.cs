/*
 * Validates a file name string: null or empty input passes only when EmptyAllowed is set, and
 * otherwise the value must be accepted by Path.GetFullPath.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;

namespace IxveNor.Erp.Core.Attributes
{
	public class FileNameValidationAttribute : ValidationAttribute
	{
		public bool EmptyAllowed { get; set; }

		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{
			if (value == null || (value as string) == string.Empty)
			{
				return EmptyAllowed ? ValidationResult.Success : new ValidationResult("FileName is empty.");
			}

			try
			{
				// A path that GetFullPath rejects throws, and the catch turns that into a
				// validation failure. A value that is not a string also throws here, because of
				// the cast.
				string filePath = Path.GetFullPath((string)value);
				return EmptyAllowed || !string.IsNullOrEmpty(filePath) ? ValidationResult.Success : new ValidationResult("FileName is empty.");
			}
			catch (Exception)
			{
				return new ValidationResult("FileName is not allowed.");
			}
		}
	}
}
