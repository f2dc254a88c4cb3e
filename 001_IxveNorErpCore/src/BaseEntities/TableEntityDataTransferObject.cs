/*
 * Flattens a TableEntity into named new/old value pairs plus created and delete flags, and replays
 * them onto another entity. The outgoing side collects reflected and extra-field properties,
 * honours ShouldSerialize methods, reads old values from the change tracker and maps enums to
 * plain values. FillEntity writes the pre-change values, marks the entity loaded or created, and
 * then writes the new values over them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxveNor.Converters;
using IxveNor.EnumMapping;

namespace IxveNor.Erp.Core.BaseEntities
{
	public class TableEntityDataTransferObject
	{
		public bool IsCreated { get; set; }

		public bool IsMarkedAsDelete { get; set; }

		public List<DataTransferProperty> Properties { get; } = new();

		public TableEntityDataTransferObject(TableEntity entity)
		{
			// A null entity gives an empty object with both flags false.
			if (entity == null)
			{
				return;
			}

			IsCreated = entity.EntityState == EntityState.New;
			IsMarkedAsDelete = entity.EntityState == EntityState.Delete;
			AddPropertiesFromEntity(entity);
		}

		private void AddPropertiesFromEntity(TableEntity entity)
		{
			var properties = entity
				.GetType()
				.GetProperties()
				.Select(pi => entity.GetProperty(pi.Name))
				.ToList();
			if (entity is ExtraFieldEntity extraFieldEntity)
			{
				var extraFieldEntityProperties = extraFieldEntity
					.Properties.Where(p => p is ExtraFieldEntityProperty);
				properties.AddRange(extraFieldEntityProperties);
			}

			foreach (var p in properties)
			{
				if (p == null)
				{
					continue;
				}

				// is this a "ShouldSerialize<NAME>" method?
				var name = p.Name;
				var shouldSerializeMethod = entity.GetType().GetMethod($"ShouldSerialize{name}");
				// will serialize when method is not existing or the method returns true
				var doSerialize = shouldSerializeMethod?.Invoke(entity, null);
				// Only an explicit false skips the property; a missing method gives null, so the
				// property is serialized.
				if (doSerialize != null && !(bool)doSerialize)
				{
					continue;
				}

				var value = p.Value;
				var oldValue = value;
				// An unchanged property keeps oldValue equal to its value but sends null as
				// OldValue.
				var valuesAreEqual = !entity.ChangeTracker.IsPropertyChanged(name);
				if (!valuesAreEqual)
				{
					oldValue = entity.ChangeTracker.GetOldOrDefaultValue(name, (object)null);
				}

				if (p.Type.IsEnum)
				{
					// Enums are sent as their mapped values; when the mapper finds none, null is
					// sent instead.
					if (!EnumMapper.TryGetValueByEnumItem(value as Enum, out value))
					{
						value = null;
					}

					if (!EnumMapper.TryGetValueByEnumItem(oldValue as Enum, out oldValue))
					{
						oldValue = null;
					}
				}

				var property = new DataTransferProperty
				{
					Name = name,
					NewValue = value,
					OldValue = valuesAreEqual ? null : oldValue,
					NewValueIsNull = value == null,
					OldValueIsNull = (!valuesAreEqual) && (oldValue == null),
					ValuesAreEqual = valuesAreEqual
				};
				Properties.Add(property);
			}
		}

		public void FillEntity(TableEntity entity)
		{
			var extraFieldEntityProperties = (entity as ExtraFieldEntity)?
				.Properties.Where(p => p is ExtraFieldEntityProperty);
			if (IsCreated)
			{
				EntityStateChanger.SetEntityAsCreated(entity);
			}
			else
			{
				foreach (var p in Properties)
				{
					// First pass restores the pre-change value: the new value if unchanged,
					// otherwise the old value.
					var value = p.ValuesAreEqual ? p.NewValue : p.OldValue;
					var isNull = p.ValuesAreEqual ? p.NewValueIsNull : p.OldValueIsNull;
					var property = GetNormalOrExtraFieldProperty(entity, extraFieldEntityProperties, p.Name);
					if (property != null)
					{
						FillEntityProperty(property, value, isNull);
					}
				}

				// The old values are written before SetEntityAsLoaded, and the new values only
				// afterwards, in the second pass.
				EntityStateChanger.SetEntityAsLoaded(entity);
			}

			foreach (var p in Properties)
			{
				var property = GetNormalOrExtraFieldProperty(entity, extraFieldEntityProperties, p.Name);
				if (property != null)
				{
					FillEntityProperty(property, p.NewValue, p.NewValueIsNull);
				}
			}

			// Delete marking happens last, after all values are in place.
			if (IsMarkedAsDelete)
			{
				entity.SetEntityStateDelete();
			}
		}

		private static IBaseEntityProperty GetNormalOrExtraFieldProperty(TableEntity entity, IEnumerable<IBaseEntityProperty> extraFieldEntityProperties, string name)
		{
			var result = entity.GetProperty(name);
			if (result == null)
			{
				// Extra fields are matched case-insensitively, and only when no regular property
				// has that name.
				result = extraFieldEntityProperties?.FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
			}

			return result;
		}

		private static void FillEntityProperty(IBaseEntityProperty property, object value, bool isNull)
		{
			object resultValue = null;
			// If isNull is set or the value is null, the property is set to null.
			if (!isNull && value != null)
			{
				if (property.Type.IsTypeOrNullableType(value.GetType()))
				{
					resultValue = value;
				}
				else if (property.Type == typeof(byte[]))
				{
					// Byte arrays travel as Base64; for example, "AQID" becomes the bytes 1, 2, 3.
					resultValue = Convert.FromBase64String(value.ToString());
				}
				else
				{
					// Any other type mismatch goes through ValueConverter to reach the property
					// type.
					resultValue = ValueConverter.ConvertValue(property.Type, value);
				}
			}

			property.Value = resultValue;
		}
	}
}
