/*
 * Reads the provider's current Mandant database name and returns it, throwing
 * InvalidOperationException instead when that value is null, empty or only whitespace.
 */
using System;

namespace IxveNor.Abstractions
{
    public static class ICurrentMandantDatabaseNameProviderExtensions
    {
        public static string GetRequiredMandantDatabaseName(this ICurrentMandantDatabaseNameProvider currentMandantDatabaseNameProvider)
        {
            if (string.IsNullOrWhiteSpace(currentMandantDatabaseNameProvider.MandantDatabaseName))
            {
                throw new InvalidOperationException("Es wird eine aktuelle Mandanten-Datenbank benötigt");
            }

            return currentMandantDatabaseNameProvider.MandantDatabaseName;
        }
    }
}
