/*
 * Lazily enumerates every descendant of a visual element that is of a given type, depth-first with
 * each parent before its children; the parent passed in is not included.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace IxveNor.Setup.Controls.Extensions
{
    /// <summary>
    /// Shares its name with System.Windows.Media.VisualTreeHelper, which is why the calls below are
    /// fully qualified.
    /// </summary>
    public static class VisualTreeHelper
    {
        public static IEnumerable<T> GetControlsOfType<T>(DependencyObject parent)
            where T : class
        {
            if (parent == null)
                yield break;
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                var typedChild = child as T;
                if (typedChild != null)
                    yield return typedChild;

                foreach (var childOfChild in GetControlsOfType<T>(child))
                    yield return childOfChild;
            }
        }
    }
}
