/*
 * Runs the DataAnnotations attributes attached to an entity property and keeps the resulting
 * violations per property name. Each run first clears that property's stored violations. It then
 * evaluates either all attributes or only the simple ones, converts the failures through
 * ValidationAttributeToViolationConverter, stores them and raises PropertyValidationChanged. A
 * property already under validation is skipped rather than entered twice. One lock guards both the
 * in-progress set and the violation dictionary, and empty strings are checked as null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using IxveNor.Erp.Core.Attributes;
using IxveNor.Erp.Core.BaseEntities;

namespace IxveNor.Erp.Core.Validation
{
	public class EntityValidator
	{
		/// <summary>
		/// Names of properties whose validation is running; a nested or parallel run for the same
		/// name returns early.
		/// </summary>
		private HashSet<string> PropertyValidationCheck { get; } = new HashSet<string>();

		public EntityValidator()
		{
			PropertyValidationMessages = new Dictionary<string, List<ValidationViolation>>();
		}

		private Dictionary<string, List<ValidationViolation>> PropertyValidationMessages { get; }

		public bool HasValidationMessages => PropertyValidationMessages?.Count > 0;

		public IEnumerable<ValidationViolation> GetValidationMessages()
		{
			return PropertyValidationMessages.SelectMany(x => x.Value);
		}

		public IEnumerable<ValidationViolation> GetValidationMessagesByProperty(string propertyName)
		{
			// A blank name returns every stored violation rather than none.
			if (string.IsNullOrWhiteSpace(propertyName))
			{
				return PropertyValidationMessages.SelectMany(x => x.Value);
			}
			return PropertyValidationMessages.ContainsKey(propertyName)
				? PropertyValidationMessages[propertyName]
				: new List<ValidationViolation>();
		}

		public static bool IsBaseModelPropertyValid(IBaseEntityProperty baseEntityProperty, object value)
		{
			// An empty string is checked as null, so attributes treat it like a missing value;
			// StringLengthAttribute, for example, accepts null.
			if (value is string stringValue && string.IsNullOrEmpty(stringValue))
			{
				value = null;
			}
			// Stateless check: nothing is stored and no event is raised.
			return !GetInvalidAttributes(GetAllValidationAttributes(baseEntityProperty), value).Any();
		}

		public void ExecuteSimplePropertyValidations(IBaseEntityProperty property)
		{
			ExecutePropertyValidations(property, GetSimpleValidationAttributes(property));
		}

		public void ExecuteAllPropertyValidations(IBaseEntityProperty property)
		{
			ExecutePropertyValidations(property, GetAllValidationAttributes(property));
		}

		/// <summary>
		/// Invoked with the property name after every store, including runs that found no
		/// violations.
		/// </summary>
		public Action<string> PropertyValidationChanged;

		private object PropertyValidationCheckLock = new object();

		private void ExecutePropertyValidations(IBaseEntityProperty property,
			IEnumerable<ValidationAttribute> attributes)
		{
			lock (PropertyValidationCheckLock)
			{
				// HashSet.Add returns false when the name is already present, so the second call
				// returns without validating.
				if (!PropertyValidationCheck.Add(property.Name))
				{
					return;
				}
			}

			try
			{
				object value = property.Value;

				if (value is string stringValue && string.IsNullOrEmpty(stringValue))
				{
					value = null;
				}
				// Clearing first makes each run replace the property's earlier violations instead
				// of adding to them.
				ClearStoredValidationMessages(property.Name);
				var validationMessages = GetValidationMessages(attributes, property.Name, value);
				StoreValidationMessages(property.Name, validationMessages.ToArray());
			}
			finally
			{
				// Inside finally, so an exception from a validator still frees the name for later
				// runs.
				lock (PropertyValidationCheckLock)
				{
					PropertyValidationCheck.Remove(property.Name);
				}
			}
		}

		private void StoreValidationMessages(string propertyName, params ValidationViolation[] validationMessages)
		{
			// Empty results add no dictionary entry, so HasValidationMessages counts only
			// properties with at least one violation.
			if (validationMessages.Any())
			{
				lock (PropertyValidationCheckLock)
				{
					if (PropertyValidationMessages.ContainsKey(propertyName))
					{
						// Appends, which is how AddValidationViolation adds to violations left by
						// an earlier run.
						PropertyValidationMessages[propertyName].AddRange(validationMessages);
					}
					else
					{
						PropertyValidationMessages.Add(propertyName, new List<ValidationViolation>(validationMessages));
					}
				}
			}
			PropertyValidationChanged?.Invoke(propertyName);
		}

		private static IEnumerable<ValidationAttribute> GetInvalidAttributes(
			IEnumerable<ValidationAttribute> validationAttributes, object value)
		{
			return validationAttributes.Where(x => !x.IsValid(value));
		}

		private static IEnumerable<ValidationAttribute> GetAllValidationAttributes(IBaseEntityProperty property)
		{
			return property.Attributes.Where(validation => validation is ValidationAttribute).Cast<ValidationAttribute>();
		}

		private static IEnumerable<ValidationAttribute> GetSimpleValidationAttributes(IBaseEntityProperty property)
		{
			// Attributes without IValidationComplexity count as simple; only those declaring a
			// complexity other than Simple are left out.
			return GetAllValidationAttributes(property).Where(validation =>
				(!(validation is IValidationComplexity validationComplexity))
				|| (validationComplexity.Complexity == ValidationComplexity.Simple));
		}

		private static IEnumerable<ValidationViolation> GetValidationMessages(IEnumerable<ValidationAttribute> validationAttributes,
			string propertyName, object value)
		{
			return GetInvalidAttributes(validationAttributes, value)
				.Select(x => ValidationAttributeToViolationConverter.Convert(x, propertyName));
		}

		private void ClearStoredValidationMessages(string propertyName)
		{
			lock (PropertyValidationCheckLock)
			{
				if (PropertyValidationMessages.ContainsKey(propertyName))
				{
					PropertyValidationMessages.Remove(propertyName);
				}
			}
		}

		public void AddValidationViolation(string propertyName, ValidationViolation violation)
		{
			StoreValidationMessages(propertyName, violation);
		}
	}
}
