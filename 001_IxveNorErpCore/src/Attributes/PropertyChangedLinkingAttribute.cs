/*
 * Links a property to another property by name; it may be applied several times, and it carries a
 * settable entity reference.
 */
using System;
using IxveNor.Erp.Core.BaseEntities;

namespace IxveNor.Erp.Core.Attributes
{
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	public class PropertyChangedLinkingAttribute : Attribute
	{
		public PropertyChangedLinkingAttribute(string propertyName)
		{
			PropertyName = propertyName;
		}

		public BaseEntity Entity { get; set; }

		public string PropertyName { get; }
	}
}
