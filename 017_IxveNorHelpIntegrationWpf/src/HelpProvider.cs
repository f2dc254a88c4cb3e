using System.Diagnostics;
using System.Threading.Tasks;

namespace IxveNor.HelpIntegration.Wpf
{
    /// <summary>
    /// Opens the help for a topic id. There is no help viewer, so the configured help file or
    /// address is started through the shell; a "{0}" in it takes the topic id.
    /// </summary>
    public class HelpProvider
    {
        public HelpProvider(string helpFileOrAddress)
        {
            HelpFileOrAddress = helpFileOrAddress;
        }

        public string HelpFileOrAddress { get; }

        public Task ShowTopicAsync(int topicId)
        {
            return Task.Run(() =>
            {
                Process.Start(new ProcessStartInfo(string.Format(HelpFileOrAddress, topicId)) { UseShellExecute = true });
            });
        }
    }
}
