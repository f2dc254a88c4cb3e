/*
 * Builds the created and edited date and user fields that accompany an entity write, following an
 * AngelegtBearbeitetSetMode. The entity supplies the column names, and in Manual mode also the
 * values. Automatic mode uses the current local time and the user abbreviation passed to the
 * constructor. Ignore mode yields no fields.
 */
using System;
using System.Collections.Generic;

namespace IxveNor.Erp.Core.BaseEntities
{
	public class TableEntityAngelegtBearbeitetValues
	{
		public TableEntityAngelegtBearbeitetValues(AngelegtBearbeitetSetMode setMode, TableEntity entity, string benutzerKuerzel)
		{
			SetMode = setMode;
			Entity = entity;
			// Computed once, at construction; if all four names are blank, every call yields
			// nothing.
			EntityHasAngelegtBearbeitetProperties = GetHasAngelegtBearbeitetProperties(entity);
			BenutzerKuerzel = benutzerKuerzel;
		}

		private AngelegtBearbeitetSetMode SetMode { get; }

		private TableEntity Entity { get; }

		private bool EntityHasAngelegtBearbeitetProperties { get; }

		private string BenutzerKuerzel { get; }

		public bool IsAngelegtBearbeitetProperty(string propertyName)
		{
			// Lets callers recognise these columns among ordinary properties; it is always false
			// when the entity defines none of the four names.
			return EntityHasAngelegtBearbeitetProperties && (propertyName == Entity.AngelegtAmName || propertyName == Entity.AngelegtVonName || propertyName == Entity.BearbeitetAmName || propertyName == Entity.BearbeitetVonName);
		}

		public static DateTime GetAngelegtBearbeitetAmDefaultValue()
		{
			// Uses local time, not UTC.
			return DateTime.Now;
		}

		public IEnumerable<DataField> GetAngelegtValues()
		{
			return GetAmVonValues(Entity.AngelegtAmName, Entity.AngelegtVonName);
		}

		public IEnumerable<DataField> GetBearbeitetValues()
		{
			return GetAmVonValues(Entity.BearbeitetAmName, Entity.BearbeitetVonName);
		}

		private static bool GetHasAngelegtBearbeitetProperties(TableEntity entity)
		{
			return !string.IsNullOrWhiteSpace(entity.AngelegtAmName) ||
			       !string.IsNullOrWhiteSpace(entity.AngelegtVonName) ||
			       !string.IsNullOrWhiteSpace(entity.BearbeitetAmName) ||
			       !string.IsNullOrWhiteSpace(entity.BearbeitetVonName);
		}

		private IEnumerable<DataField> GetAmVonValues(string amName, string vonName)
		{
			var result = new List<DataField>();
			// Ignore mode, or an entity without any of these names, returns an empty list.
			if (SetMode == AngelegtBearbeitetSetMode.Ignore || !EntityHasAngelegtBearbeitetProperties)
			{
				return result;
			}

			if (!string.IsNullOrWhiteSpace(amName))
			{
				// The Angelegt name is checked first, so if both names are the same column,
				// GetBearbeitetValues also returns the Angelegt field and its value.
				if (Entity.AngelegtAmName == amName)
				{
					// Example: in Automatic mode, GetAngelegtValues returns AngelegtAm set to
					// DateTime.Now and AngelegtVon set to BenutzerKuerzel; in Manual mode it
					// returns the entity's own values.
					result.Add(new DataField(typeof(DateTime), Entity.AngelegtAmName, SetMode == AngelegtBearbeitetSetMode.Manual ? Entity.AngelegtAmValue : GetAngelegtBearbeitetAmDefaultValue()));
				}
				else if (Entity.BearbeitetAmName == amName)
				{
					result.Add(new DataField(typeof(DateTime), Entity.BearbeitetAmName, SetMode == AngelegtBearbeitetSetMode.Manual ? Entity.BearbeitetAmValue : GetAngelegtBearbeitetAmDefaultValue()));
				}
			}

			if (!string.IsNullOrWhiteSpace(vonName))
			{
				if (Entity.AngelegtVonName == vonName)
				{
					// Each name yields at most one field, so a call returns zero to two
					// DataFields.
					result.Add(new DataField(typeof(string), Entity.AngelegtVonName, SetMode == AngelegtBearbeitetSetMode.Manual ? Entity.AngelegtVonValue : BenutzerKuerzel));
				}
				else if (Entity.BearbeitetVonName == vonName)
				{
					result.Add(new DataField(typeof(string), Entity.BearbeitetVonName, SetMode == AngelegtBearbeitetSetMode.Manual ? Entity.BearbeitetVonValue : BenutzerKuerzel));
				}
			}

			return result;
		}
	}
}
