/*
 * Logging sink the translation classes accept. Every use goes through a null-conditional call, so
 * it may be left unset. Trace returns an IDisposable, and CallerMemberName fills in the calling
 * member's name when that argument is omitted.
 */
using System;
using System.Runtime.CompilerServices;

namespace IxveNor.Translation.Logger
{
    public interface ITranslationLogger
    {
        IDisposable Trace(string message = null, object additionalData = null, [CallerMemberName] string callerMemberName = null);

        void Debug(string message, object additionalData = null);

        void Info(string message, object additionalData = null);

        void Warn(string message, object additionalData = null);

        void Error(string message, object additionalData = null);

        void Error(Exception exception, object additionalData = null);

        void Fatal(string message, object additionalData = null);

        void Fatal(Exception exception, object additionalData = null);
    }
}
