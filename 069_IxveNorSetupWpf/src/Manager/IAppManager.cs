using IxveNor.Setup.Controls.ViewModels;

namespace IxveNor.Setup.Wpf.Manager
{
    /// <summary>
    /// The installer's navigation between its pages and the lock on closing the window.
    /// </summary>
    public interface IAppManager
    {
        void NavigateTo<T>() where T : BaseViewModel;

        void NavigateToPreviousView();

        void CanCloseApp(bool canCloseApp);
    }
}
