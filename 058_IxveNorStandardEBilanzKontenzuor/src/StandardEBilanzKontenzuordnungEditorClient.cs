/*
 * Start shows the editor's main view, resolving it from the service provider inside a delegate
 * handed to the user interface's Invoke.
 */
using Microsoft.Extensions.DependencyInjection;

using IxveNor.StandardEBilanzKontenzuordnungEditor.Presentation.Core;

using IxveNor.Wpf.Core.Interfaces;

namespace IxveNor.StandardEBilanzKontenzuordnungEditor.Modul;

/// <summary>
/// Initializes application user interface.
/// </summary>
public class StandardEBilanzKontenzuordnungEditorClient
{
    public StandardEBilanzKontenzuordnungEditorClient(IUserInterface userInterface, IServiceProvider serviceProvider)
    {
        UserInterface = userInterface;
        ServiceProvider = serviceProvider;
    }

    private IUserInterface UserInterface { get; }
    private IServiceProvider ServiceProvider { get; }

    public void Start()
    {
        // Resolution and Show both run inside the delegate, so they happen wherever and whenever
        // Invoke runs it; WPF windows need their UI thread.
        UserInterface.Invoke(() =>
        {
            // GetRequiredService throws if the view type is not registered.
            var mainWindow = ServiceProvider.GetRequiredService<StandardEBilanzKontenzuordnungEditorView>();
            mainWindow.Show();
        });
    }
}
