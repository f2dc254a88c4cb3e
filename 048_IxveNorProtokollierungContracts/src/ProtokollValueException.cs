/*
 * Exception type that carries only a message, which it passes to the base Exception.
 */
using System;

namespace IxveNor.Protokollierung.Contracts
{
    public class ProtokollValueException : Exception
    {
        public ProtokollValueException(string message) : base(message)
        {
        }
    }
}
