/*
 * Registers and removes parameterless Action handlers, the same shape as
 * IMandantUndJahrChangedDispatcher.
 */
using System;

namespace IxveNor.Abstractions.Dispatcher
{
    public interface IShutdownDispatcher
    {
        void Add(Action eventHandler);
        void Remove(Action eventHandler);
    }
}
