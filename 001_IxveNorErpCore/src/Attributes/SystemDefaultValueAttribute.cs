/*
 * Declares a default value for a property, plus a flag saying whether that value should be
 * translated.
 */
using System;

namespace IxveNor.Erp.Core.Attributes
{
	[AttributeUsage(AttributeTargets.Property)]
	public class SystemDefaultValueAttribute : Attribute
	{
		public SystemDefaultValueAttribute(object defaultValue, bool translateDefaultValue = false)
		{
			DefaultValue = defaultValue;
			TranslateDefaultValue = translateDefaultValue;
		}

		public object DefaultValue { get; }

		public bool TranslateDefaultValue { get; }
	}
}
