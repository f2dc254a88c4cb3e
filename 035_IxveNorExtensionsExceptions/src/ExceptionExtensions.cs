/*
 * Walks an exception and its InnerException chain to find the first one assignable to T, with a
 * Try-style wrapper.
 */
using System;

namespace IxveNor.Extensions.Exceptions
{
    public static class ExceptionExtensions
    {
        public static bool TryGetInnerExceptionOfType<T>(this Exception exception, out T exceptionOfType) where T : Exception
        {
            // The search returns null when nothing matches, so the bool only reports whether a
            // match was found.
            exceptionOfType = exception.GetInnerExceptionOfType<T>();

            return exceptionOfType != null;
        }

        public static T GetInnerExceptionOfType<T>(this Exception exception) where T : Exception
        {
            // The starting exception is tested before its inner ones, so the result can be the
            // exception itself, and a null start gives null.
            var currentException = exception;

            while (currentException != null)
            {
                // The as cast also matches subclasses, so asking for T = Exception returns the
                // starting exception.
                var exceptionAsT = currentException as T;

                if (exceptionAsT != null)
                {
                    return exceptionAsT;
                }

                currentException = currentException.InnerException;
            }

            return null;
        }
    }
}
