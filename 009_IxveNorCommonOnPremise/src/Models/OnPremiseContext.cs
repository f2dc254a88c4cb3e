/*
 * Holds the on-premise context's three database names and access level, settable only during
 * object initialization.
 */
using IxveNor.Common.Interfaces;

namespace IxveNor.Common.OnPremise.Models;

public class OnPremiseContext : IContext
{
   public string DatenDatabaseName { get; init; }
   public string TenantDatabaseName { get; init; }
   public string YearDatabaseName { get; init; }
   public string AccessLevel { get; init; }
}
