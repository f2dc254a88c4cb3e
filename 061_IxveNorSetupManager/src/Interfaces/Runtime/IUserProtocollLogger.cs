using System;
using System.Collections.Generic;
using IxveNor.Setup.Models;

namespace IxveNor.Setup.Manager.Interfaces.Runtime
{
    /// <summary>
    /// The protocol shown to the user: each entry is a message factory, so it is translated when
    /// it is read.
    /// </summary>
    public interface IUserProtocollLogger
    {
        void LogProtocoll(Func<string> message, Exception exception);
        void LogProtocoll(Func<string> message, bool onlyProtocolAtTheEnd = false);
        List<Func<string>> GetUserProtocoll();
        ComparablePath GetProtocollPath();
        void SetAddProtocoll(Action<Func<string>> viewModelLoggingFunction);
    }
}
