/*
 * Tests whether a name equals the provider's Daten database name, ignoring case; two null names
 * also compare equal.
 */
using System;

namespace IxveNor.Abstractions
{
	public static class IDatenDatabaseNameProviderExtensions
	{
		public static bool IsDatenDatabaseName(this IDatenDatabaseNameProvider databaseNameProvider, string databaseName)
		{
			return string.Equals(databaseNameProvider.DatenDatabaseName, databaseName, StringComparison.OrdinalIgnoreCase);
		}
	}
}
