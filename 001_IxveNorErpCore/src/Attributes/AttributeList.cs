/*
 * Holds attributes added at runtime, grouped by property name, so callers can add, query and
 * remove them without touching the reflected metadata.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace IxveNor.Erp.Core.Attributes
{
	public class AttributeList
	{
		public AttributeList()
		{
			RuntimeAttributes = new Dictionary<string, List<Attribute>>();
		}

		/// <summary>
		/// Each key maps to a list kept in insertion order, and duplicates are allowed.
		/// </summary>
		private Dictionary<string, List<Attribute>> RuntimeAttributes { get; }

		public void AddAttribute(string propertyName, Attribute attribute)
		{
			// The list for a name is created on the first add and is kept even after all of its
			// attributes are removed.
			if (!RuntimeAttributes.ContainsKey(propertyName))
			{
				RuntimeAttributes.Add(propertyName, new List<Attribute>());
			}
			RuntimeAttributes[propertyName].Add(attribute);
		}

		public bool ContainsAttribute(string propertyName, Type attributeType)
		{
			// Compares exact runtime types, so an attribute that derives from attributeType does
			// not count.
			return RuntimeAttributes.TryGetValue(propertyName, out var attributes) 
			       && attributes.Any(attribute => attribute.GetType() == attributeType);
		}

		public void RemoveAttribute(string propertyName, Type attributeType)
		{
			if (!RuntimeAttributes.TryGetValue(propertyName, out var attributes))
			{
				return;
			}
			// Removes every attribute of that exact type, duplicates included.
			attributes.RemoveAll(attribute => attribute.GetType() == attributeType);
		}

		public IEnumerable<Attribute> GetAttributes(string propertyName)
		{
			if (RuntimeAttributes.ContainsKey(propertyName))
			{
				// Returns the stored list itself, so later additions appear in it; an unknown name
				// gets a fresh empty list that is not stored.
				return RuntimeAttributes[propertyName];
			}
			else
			{
				return new List<Attribute>();
			}
		}
	}
}
