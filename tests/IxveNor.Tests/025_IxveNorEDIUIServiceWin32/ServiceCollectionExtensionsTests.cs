/*
 * Tests that AddEDIWin32UIDialogService registers IWin32DialogService, checked by the name of the
 * resolved type.
 */
using IxveNor.EDI.Client.Core;
using IxveNor.EDI.UIService.Win32;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace IxveNor.Tests.EDI.UIService.Win32
{
    public class ServiceCollectionExtensionsTests
    {
        [Fact]
        public void AddEDIWin32UIDialogServiceRegistersTheDialogService()
        {
            var provider = new ServiceCollection().AddEDIWin32UIDialogService().BuildServiceProvider();

            Assert.Equal("Win32DialogService", provider.GetRequiredService<IWin32DialogService>().GetType().Name);
        }
    }
}
