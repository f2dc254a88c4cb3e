/*
 * Marker attribute; TableEntityProperty treats properties carrying it as calculated and read-only.
 */
using System;

namespace IxveNor.Erp.Core.Attributes
{
	public class CalculatedAttribute : Attribute
	{
		public CalculatedAttribute()
		{
		}
	}
}
