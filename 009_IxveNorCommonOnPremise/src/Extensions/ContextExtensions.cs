/*
 * Narrows a general IContext to the on-premise context so callers can read its database settings.
 */
using IxveNor.Common.Exceptions;
using IxveNor.Common.Interfaces;
using IxveNor.Common.OnPremise.Models;

namespace IxveNor.Common.OnPremise.Extensions;

public static class ContextExtensions
{
   public static OnPremiseContext AsOnPremiseContext( this IContext context )
   {
      // A null context also fails this type test, so it throws too.
      return context is not OnPremiseContext onPremiseContext
         ? throw new UnknownContextException()
         : onPremiseContext;
   }
}
