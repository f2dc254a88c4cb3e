/*
 * Marker attribute for properties; it carries no data.
 */
using System;

namespace IxveNor.Erp.Core.Attributes
{
	[AttributeUsage(AttributeTargets.Property)]
	public class TapiAttribute : Attribute
	{
		public TapiAttribute()
		{
		}
	}
}
