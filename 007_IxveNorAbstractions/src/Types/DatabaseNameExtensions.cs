/*
 * Turns a possibly null DatabaseName into a one-element array, or an empty array when it is null.
 */
using System;

namespace IxveNor.Abstractions.Types
{
    public static class DatabaseNameExtensions
    {
        public static DatabaseName[] ToDatabaseNameList(this DatabaseName databaseName)
        {
            if (databaseName != null)
            {
                return new[] { databaseName };
            }

            return Array.Empty<DatabaseName>();
        }
    }
}
