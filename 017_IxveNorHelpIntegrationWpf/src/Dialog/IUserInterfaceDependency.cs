using System;

namespace IxveNor.Wpf.Dialog
{
    /// <summary>
    /// Runs dialog code on the user interface thread.
    /// </summary>
    public interface IUserInterfaceDependency
    {
        void Invoke(Action action);
    }
}
