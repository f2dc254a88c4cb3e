/*
 * Lets callers register and remove parameterless Action handlers with a dispatcher.
 */
using System;

namespace IxveNor.Abstractions.Dispatcher
{
    public interface IMandantUndJahrChangedDispatcher
    {
        void Add(Action eventHandler);
        void Remove(Action eventHandler);
    }
}
