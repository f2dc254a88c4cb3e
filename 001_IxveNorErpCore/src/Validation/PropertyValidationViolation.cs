/*
 * Base for violations tied to one property; HasPropertyName compares that name ignoring case, and
 * two nulls also count as equal.
 */
using System;

namespace IxveNor.Erp.Core.Validation
{
	public abstract class PropertyValidationViolation : ValidationViolation
	{
		protected PropertyValidationViolation(string propertyName)
		{
			PropertyName = propertyName;
		}

		public string PropertyName { get; }

		public bool HasPropertyName(string propertyName) =>
			string.Equals(PropertyName, propertyName, StringComparison.OrdinalIgnoreCase);
	}
}
