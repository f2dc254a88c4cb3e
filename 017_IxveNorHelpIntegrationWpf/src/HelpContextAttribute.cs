using System;

namespace IxveNor.HelpIntegration.Wpf
{
    /// <summary>
    /// Names the help topic of a view model; HelpProviderEx reads it from an element's DataContext.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class HelpContextAttribute : Attribute
    {
        public HelpContextAttribute(HelpContext topic)
        {
            Topic = topic;
        }

        public HelpContext Topic { get; }

        /// <summary>
        /// Null when the type is null (an element without DataContext) or carries no attribute.
        /// </summary>
        public static HelpContextAttribute GetAttribute(Type type)
        {
            if (type == null)
            {
                return null;
            }

            return (HelpContextAttribute)GetCustomAttribute(type, typeof(HelpContextAttribute));
        }
    }
}
