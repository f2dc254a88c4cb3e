/*
 * Registers and removes handlers that return a Task, unlike the changed dispatcher's plain Action
 * handlers.
 */
using System;
using System.Threading.Tasks;

namespace IxveNor.Abstractions.Dispatcher
{
    public interface IMandantUndJahrChangingDispatcher
    {
        void Add(Func<Task> eventHandler);

        void Remove(Func<Task> eventHandler);
    }
}
