/*
 * Marker attribute for properties, read by TableEntityProperty.IsIdentity.
 */
using System;

namespace IxveNor.Erp.Core.Attributes
{
	[AttributeUsage(AttributeTargets.Property)]
	public class IdentityAttribute : Attribute
	{
		public IdentityAttribute()
		{
		}
	}
}
