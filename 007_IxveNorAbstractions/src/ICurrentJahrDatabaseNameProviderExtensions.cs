/*
 * Reads the provider's current Jahr database name and returns it, throwing
 * InvalidOperationException instead when that value is null, empty or only whitespace.
 */
using System;

namespace IxveNor.Abstractions
{
    public static class ICurrentJahrDatabaseNameProviderExtensions
    {
        public static string GetRequiredJahrDatabaseName(this ICurrentJahrDatabaseNameProvider currentJahrDatabaseNameProvider)
        {
            if (string.IsNullOrWhiteSpace(currentJahrDatabaseNameProvider.JahrDatabaseName))
            {
                throw new InvalidOperationException("Es wird eine aktuelle Jahres-Datenbank benötigt");
            }

            return currentJahrDatabaseNameProvider.JahrDatabaseName;
        }
    }
}
