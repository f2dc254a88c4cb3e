/*
 * Exposes SourceResourceKeyBinding, an attached property whose value serves as the resource key
 * for an element's Image.Source. It comes with the Set and Get accessors XAML needs to use it.
 */
using System.Windows;

namespace IxveNor.Setup.Ui.Controls.Helper.ResourceKeyBinding
{
    public static class ResourceKeyBindings
    {
        public static DependencyProperty SourceResourceKeyBindingProperty =
            ResourceKeyBindingPropertyFactory.CreateResourceKeyBindingProperty(
                System.Windows.Controls.Image.SourceProperty,
                typeof(ResourceKeyBindings));

        public static void SetSourceResourceKeyBinding(DependencyObject dp, object resourceKey)
        {
            dp.SetValue(SourceResourceKeyBindingProperty, resourceKey);
        }

        public static object GetSourceResourceKeyBinding(DependencyObject dp)
        {
            return dp.GetValue(SourceResourceKeyBindingProperty);
        }
    }
}
