/*
 * Shows a debug dialog naming the element that raised the help command, its type and DataContext,
 * plus the resolved help topic and its numeric id. HelpProviderEx.Executed calls Show when debug
 * info is enabled, and opens the help topic only if the dialog returns ButtonNo.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using IxveNor.Wpf.Dialog;
using IxveNor.Wpf.Dialog.MessageHandler;

namespace IxveNor.HelpIntegration.Wpf
{
    public static class HelpDebugInfo
    {
        static HelpDebugInfo()
        {
            // One handler is built once per process and shared by every Show call.
            MessageHandler = new MessageHandler(new UiDependency(), "", null);
        }

        private static IMessageHandler MessageHandler { get; }

        public static MessageHandlerResult Show(object sender, HelpContext topic)
        {
            string sSendertext = "Parent Element: ";
            var element = sender as FrameworkElement;
            if (element == null)
            {
                sSendertext += "null";
            }
            else
            {
                sSendertext += GetElementInfo(element);
            }

            var messagetext = sSendertext + Environment.NewLine + Environment.NewLine
                              + "Help Topic: "
                              + topic.ToString()
                              + " TopicId: "
                              + HelpProviderEx.GetTopicId(topic).ToString();

            // With no HelpProvider set, this label becomes a warning, because the caller's
            // null-conditional ShowTopicAsync call would then open nothing.
            var neinMessage = HelpProviderEx.HelpProvider == null ? "HelpProvider wurde nicht gesetzt!" : "Hilfedatei öffnen";
            return MessageHandler.ShowQuestion("Debug Info", messagetext, null, neinMessage, "Beenden",
                DialogIcons.Information);
        }

        private static string GetElementInfo(FrameworkElement element)
        {
            return element?.ToString() + Environment.NewLine
                   + Environment.NewLine
                   + "Typ: " + element.GetType() + Environment.NewLine + Environment.NewLine
                   + "DataContext: " + element.DataContext;
        }


        private sealed class UiDependency : IUserInterfaceDependency
        {
            void IUserInterfaceDependency.Invoke(Action action)
            {
                // Runs the action synchronously on the dispatcher of whichever thread calls
                // Invoke.
                Dispatcher.CurrentDispatcher.Invoke(action);
            }
        }
    }
}
