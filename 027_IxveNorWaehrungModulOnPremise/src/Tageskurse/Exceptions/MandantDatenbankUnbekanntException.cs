/*
 * Exception raised when a tenant database name has no matching tenant record; the message carries
 * that name.
 */
using System;

namespace IxveNor.Waehrung.Modul.OnPremise.Tageskurse.Exceptions;

internal class MandantDatenbankUnbekanntException : Exception
{
    public MandantDatenbankUnbekanntException(string tenantDatabaseName)
        : base($"the database \"{tenantDatabaseName}\" is invalid or missing")
    {
    }
}
