using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using IxveNor.Wpf.Dialog.MessageHandler;

namespace IxveNor.HelpIntegration.Wpf
{
    public static class HelpProviderEx
    {
        public static readonly DependencyProperty HelpTopicProperty =
            DependencyProperty.RegisterAttached("HelpTopic",
                typeof(HelpContext?), typeof(HelpProviderEx));

        static HelpProviderEx()
        {
            CommandManager.RegisterClassCommandBinding(
                typeof(FrameworkElement),
                new CommandBinding(ApplicationCommands.Help,
                    new ExecutedRoutedEventHandler(Executed),
                    new CanExecuteRoutedEventHandler(CanExecute)));
        }

        private static bool IsDebug
        {
#if DEBUG
            get
            {
                return true;
            }
#else
            get
            {
                return false;
            }
#endif
        }

        public static HelpProvider HelpProvider { get; set; } = null;

        public static bool ShowDebugInformation { get; set; } = GetDefaultShowDebugInformation();

        private static bool GetDefaultShowDebugInformation()
        {
            if (IsDebug)
            {
                return true;
            }

            if (Environment.GetCommandLineArgs().Any(parameter => string.Equals(@"HilfeNr", parameter.TrimStart('-'), StringComparison.OrdinalIgnoreCase)))
            {
                return true;
            }

            return false;
        }

        public static void SetHelpTopic(DependencyObject obj, HelpContext value)
        {
            obj.SetValue(HelpTopicProperty, value);
        }

        private static void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }

            if (element.GetValue(HelpTopicProperty) != null)
            {
                e.CanExecute = true;
                return;
            }

            if (HelpContextAttribute.GetAttribute(element.DataContext?.GetType()) != null)
            {
                e.CanExecute = true;
                return;
            }

            if (VisualTreeHelper.GetParent(element) == null)
            {
                e.CanExecute = true;
                return;
            }
        }

        private static HelpContext GetHelpTopicFromPropertyOrAttribute(DependencyObject dependencyObject)
        {
            {
                var helpTopicProperty = dependencyObject.GetValue(HelpTopicProperty);
                if (helpTopicProperty != null)
                {
                    var value = (HelpContext)helpTopicProperty;
                    if (value != HelpContext.DEFAULT_VALUE)
                    {
                        return value;
                    }
                }
            }
            {
                var element = dependencyObject as FrameworkElement;
                if (element != null)
                {
                    var attribute = HelpContextAttribute.GetAttribute(element.DataContext?.GetType());
                    if (attribute != null)
                    {
                        return attribute.Topic;
                    }
                }
            }

            return HelpContext.DEFAULT_VALUE;
        }

        private static void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var topic = GetHelpTopicFromPropertyOrAttribute(sender as DependencyObject);
            if (ShowDebugInformation)
            {
                if (HelpDebugInfo.Show(sender, topic) != MessageHandlerResult.ButtonNo)
                {
                    return;
                }
            }

            var topicId = GetTopicId(topic);
            HelpProvider?.ShowTopicAsync(topicId);
        }

        internal static int GetTopicId(HelpContext topic)
        {
            return (int)topic;
        }
    }
}
