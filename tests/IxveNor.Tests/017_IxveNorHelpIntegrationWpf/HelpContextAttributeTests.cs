/*
 * Tests that HelpContextAttribute.GetAttribute reads the help topic from a type, also finds it on
 * a derived type, and returns null for a type without the attribute or for null.
 */
using IxveNor.HelpIntegration.Wpf;
using Xunit;

namespace IxveNor.Tests.HelpIntegration.Wpf
{
    public class HelpContextAttributeTests
    {
        [HelpContext(HelpContext.DEFAULT_VALUE)]
        private class MitHilfeViewModel
        {
        }

        private class AbgeleitetesViewModel : MitHilfeViewModel
        {
        }

        [Fact]
        public void GetAttributeFindsTopicOnViewModelTypeOnly()
        {
            Assert.Equal(HelpContext.DEFAULT_VALUE, HelpContextAttribute.GetAttribute(typeof(MitHilfeViewModel)).Topic);
            // The attribute is found on the base class through inheritance.
            Assert.NotNull(HelpContextAttribute.GetAttribute(typeof(AbgeleitetesViewModel)));
            Assert.Null(HelpContextAttribute.GetAttribute(typeof(HelpContextAttributeTests)));
            Assert.Null(HelpContextAttribute.GetAttribute(null));
        }
    }
}
