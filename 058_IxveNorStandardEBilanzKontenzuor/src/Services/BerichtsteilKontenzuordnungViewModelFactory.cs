/*
 * Builds BerichtsteilKontenzuordnungViewModel instances for
 * IBerichtsteilKontenzuordnungViewModelFactory callers by resolving them from the injected service
 * provider on each request.
 */
using Microsoft.Extensions.DependencyInjection;

using IxveNor.StandardEBilanzKontenzuordnungEditor.Presentation.BerichtsteilKontenzuordnung;
using IxveNor.StandardEBilanzKontenzuordnungEditor.Presentation.BerichtsteilKontenzuordnung.Interfaces;

namespace IxveNor.StandardEBilanzKontenzuordnungEditor.Modul.Services;

public class BerichtsteilKontenzuordnungViewModelFactory : IBerichtsteilKontenzuordnungViewModelFactory
{
    public BerichtsteilKontenzuordnungViewModelFactory(IServiceProvider serviceProvider)
    {
        ServiceProvider = serviceProvider;
    }

    private IServiceProvider ServiceProvider { get; }

    public BerichtsteilKontenzuordnungViewModel CreateBerichtsanzeigeViewModel()
    {
        // GetRequiredService throws if the view model is not registered; whether each call returns
        // a new instance depends on its registered lifetime.
        return ServiceProvider.GetRequiredService<BerichtsteilKontenzuordnungViewModel>();
    }
}
