/*
 * Describes one entity property: its name, value and type, plus flags derived from attributes.
 * TableEntityProperty answers these flags from the PropertyInfo.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using IxveNor.Erp.Core.DataTypes;

namespace IxveNor.Erp.Core.BaseEntities
{
	/// <summary>
	/// Contains the attributes and methods of an entity property.
	/// </summary>
	public interface IBaseEntityProperty
	{
		object Entity { get; }

		string Name { get; }

		string AlternativeName { get; }

		object Value { get; set; }

		Type Type { get; }

		IDataType DataType { get; }

		bool IsIdentity { get; }

		bool IsPrimary { get; }

		bool IsKeyAuto { get; }

		bool IsTimestamp { get; }

		/// <summary>
		/// For TableEntityProperty this is also true when the property is calculated.
		/// </summary>
		bool IsReadOnly { get; }

		bool IsCalculated { get; }

		bool IsUserDefaultValueAllowed { get; }

		IEnumerable<Attribute> Attributes { get; }
	}
}
