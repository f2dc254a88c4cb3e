/*
 * Answers the key, timestamp and read-only flags of an entity property by checking attributes,
 * inherited ones included, on its PropertyInfo each time a flag is read.
 */
using System.Diagnostics;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

using IxveNor.Erp.Core.Attributes;

namespace IxveNor.Erp.Core.BaseEntities
{
	/// <summary>
	/// Contains the attributes and methods of an entity property.
	/// </summary>
	[DebuggerDisplay("TableEntityProperty {Name} = {Value}")]
	public class TableEntityProperty : BaseEntityProperty
	{
		public TableEntityProperty(TableEntity entity, PropertyInfo propertyInfo) : base(entity, propertyInfo)
		{
		}

		public TableEntityProperty(TableEntity entity, BaseEntityProperty baseEntityProperty) : base(entity, baseEntityProperty)
		{
		}

		public override bool IsIdentity => PropertyInfo.IsDefined(typeof(IdentityAttribute), true);

		public override bool IsPrimary => PropertyInfo.IsDefined(typeof(PrimaryAttribute), true);

		public override bool IsKeyAuto => PropertyInfo.IsDefined(typeof(KeyAutoAttribute), true);

		public override bool IsTimestamp => PropertyInfo.IsDefined(typeof(TimestampAttribute), true);

		/// <summary>
		/// Read-only when there is no setter, a ReadOnlyAttribute, or a CalculatedAttribute.
		/// </summary>
		public override bool IsReadOnly => !PropertyInfo.CanWrite || PropertyInfo.IsDefined(typeof(ReadOnlyAttribute), true) || IsCalculated;

		public override bool IsCalculated => PropertyInfo.IsDefined(typeof(CalculatedAttribute), true);

		/// <summary>
		/// Unlike IsReadOnly, a calculated property that has a setter and no ReadOnlyAttribute
		/// still allows a user default value.
		/// </summary>
		public override bool IsUserDefaultValueAllowed => PropertyInfo.CanWrite && !PropertyInfo.IsDefined(typeof(ReadOnlyAttribute), true);
	}
}
