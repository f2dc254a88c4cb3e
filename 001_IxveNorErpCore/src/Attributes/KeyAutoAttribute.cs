/*
 * Marker attribute for properties, read by TableEntityProperty.IsKeyAuto.
 */
using System;

namespace IxveNor.Erp.Core.Attributes
{
	[AttributeUsage(AttributeTargets.Property)]
	public class KeyAutoAttribute : Attribute
	{
		public KeyAutoAttribute()
		{
		}
	}
}
