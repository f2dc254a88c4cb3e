/*
 * Adds to IExternalMethods a way to hand in the build logging callback.
 */
using System;
using IxveNor.Setup.Share.Enum;

namespace IxveNor.Setup.Share.Interfaces.Builder
{
    public interface IBuilderExternalMethods : IExternalMethods
    {
        void SetLogging(Action<string, LogLevel> buildLoggingAction);
    }
}
