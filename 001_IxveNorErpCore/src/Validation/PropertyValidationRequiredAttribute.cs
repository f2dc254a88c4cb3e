/*
 * Required check whose violation is reported under ItemLabel instead of the validated property's
 * name.
 */
using System.ComponentModel.DataAnnotations;

namespace IxveNor.Erp.Core.Validation
{
	public class PropertyValidationRequiredAttribute : RequiredAttribute
	{
		public PropertyValidationRequiredAttribute(string itemLabel)
		{
			ItemLabel = itemLabel;
		}

		public string ItemLabel { get; }
	}
}
