using System;

namespace IxveNor.Common.Exceptions;

/// <summary>
/// Thrown when a context is not of the kind the caller works with.
/// </summary>
public class UnknownContextException : Exception
{
   public UnknownContextException()
   {
   }
}
