/*
 * Reflection-like access to an object's type, and to its property types, attributes, read-only
 * state and values, by property name.
 */
using System;

namespace IxveNor.Erp.Core
{
	public interface IObjectDescriptor
	{
		Type GetObjectType();

		Type GetPropertyType(string propertyName);

		bool IsReadOnlyProperty(string propertyName);

		Attribute[] GetPropertyAttributes(string propertyName);

		object GetPropertyValue(string propertyName);

		void SetValue(string propertyName, object value);
	}
}
