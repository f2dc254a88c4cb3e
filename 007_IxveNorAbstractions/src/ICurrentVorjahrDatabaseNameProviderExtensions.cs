/*
 * Reads the provider's current Vorjahr database name and returns it, throwing
 * InvalidOperationException instead when that value is null, empty or only whitespace.
 */
using System;

namespace IxveNor.Abstractions
{
    public static class ICurrentVorjahrDatabaseNameProviderExtensions
    {
        public static string GetRequiredVorjahrDatabaseName(this ICurrentVorjahrDatabaseNameProvider currentVorjahrDatabaseNameProvider)
        {
            if (string.IsNullOrWhiteSpace(currentVorjahrDatabaseNameProvider.VorjahrDatabaseName))
            {
                throw new InvalidOperationException("Es wird eine aktuelle Vorjahres-Datenbank benötigt");
            }

            return currentVorjahrDatabaseNameProvider.VorjahrDatabaseName;
        }
    }
}
