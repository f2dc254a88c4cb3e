/*
 * Marker attribute read by TableEntityProperty.IsPrimary; it has no usage restriction.
 */
using System;

namespace IxveNor.Erp.Core.Attributes
{
	public class PrimaryAttribute : Attribute
	{
		public PrimaryAttribute()
		{
		}
	}
}
