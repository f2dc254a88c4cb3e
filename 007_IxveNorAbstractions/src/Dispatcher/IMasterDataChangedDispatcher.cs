/*
 * Registers and removes handlers that each receive a MasterDataIdentifier with a table identifier
 * and an integer record identifier.
 */
using System;

namespace IxveNor.Abstractions.Dispatcher
{
    public interface IMasterDataChangedDispatcher
    {
        void Add(Action<MasterDataIdentifier> eventHandler);
        void Remove(Action<MasterDataIdentifier> eventHandler);
    }
}
