using IxveNor.Setup.Controls.ViewModels;

namespace IxveNor.Uninstaller.Wpf.Manager
{
    /// <summary>
    /// What the pages may do with the uninstaller window: show another page, allow or block closing.
    /// </summary>
    public interface IAppManager
    {
        void NavigateTo<T>() where T : BaseViewModel;
        void CanCloseApp(bool canCloseApp);
    }
}
