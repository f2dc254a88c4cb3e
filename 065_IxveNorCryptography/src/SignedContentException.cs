/*
 * Defines an exception type that carries a message and an optional inner exception.
 */
using System;

namespace IxveNor.Cryptography
{
    public class SignedContentException : Exception
    {
        public SignedContentException(string message, Exception exception = null)
            : base(message, exception)
        {
        }
    }
}
