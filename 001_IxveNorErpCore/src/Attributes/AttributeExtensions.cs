/*
 * Two reflection helpers: one reads the first attribute of a given type from an enum member, and
 * the other reads the StringLength maximum of a named property.
 */
using System;
using System.Reflection;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace IxveNor.Erp.Core.Attributes
{
	public static class AttributeExtensions
	{
		public static T GetAttributeOfType<T>(this Enum enumVal) where T : Attribute
		{
			// Looks up the member named by the enum value and searches only that member, not
			// inherited attributes, so the default of null comes back when it has none.
			object[] attributes = enumVal.GetType().GetMember(enumVal.ToString())[0].GetCustomAttributes(typeof(T), false);
			if (attributes.Length == 0)
			{
				return default;
			}
			else
			{
				return (T)attributes[0];
			}
		}

		public static int GetStringLength(Type type, string propertyName)
		{
			var property = type.GetProperty(propertyName);
			if (property == null)
			{
				// -1 means the property is missing or has no StringLengthAttribute; callers cannot
				// tell these two cases apart.
				return -1;
			}

			StringLengthAttribute stringLengthAttribute = property.GetCustomAttributes(typeof(StringLengthAttribute), true).Cast<StringLengthAttribute>().FirstOrDefault();
			return stringLengthAttribute?.MaximumLength ?? -1;
		}
	}
}
