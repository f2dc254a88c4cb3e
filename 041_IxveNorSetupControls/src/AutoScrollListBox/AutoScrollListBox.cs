/*
 * Keeps a list box scrolled to the end: after loading, it finds the ScrollViewer in its own visual
 * tree and scrolls to the bottom whenever the content grows taller.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IxveNor.Setup.Controls.AutoScrollListBox
{
    public class AutoScrollListBox : ListBox
    {
        public AutoScrollListBox()
        {
            this.Loaded += new RoutedEventHandler(this.AutoScrollListBox_Loaded);
        }

        /// <summary>
        /// The search runs on Loaded, after the template has been applied; if no ScrollViewer is
        /// found, the list scrolls normally.
        /// </summary>
        private void AutoScrollListBox_Loaded(object sender, RoutedEventArgs e)
        {
            ScrollViewer scrollViewer = FindScrollViewer(this);

            if (scrollViewer != null)
            {
                scrollViewer.ScrollChanged += (o, args) =>
                {
                    // Only a growing extent triggers this, so removing items or scrolling by hand
                    // does not jump to the end.
                    if (args.ExtentHeightChange > 0)
                        scrollViewer.ScrollToBottom();
                };
            }
        }
        /// <summary>
        /// Searches breadth-first, starting with root itself, so the shallowest ScrollViewer wins;
        /// returns null if there is none.
        /// </summary>
        private ScrollViewer FindScrollViewer(DependencyObject root)
        {
            Queue<DependencyObject> toBeExamined = new Queue<DependencyObject>(new[] { root });
            do
            {
                DependencyObject obj = toBeExamined.Dequeue();
                if (obj is ScrollViewer)
                    return obj as ScrollViewer;
                else
                {
                    for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); ++i)
                        toBeExamined.Enqueue(VisualTreeHelper.GetChild(obj, i));
                }
            } while (toBeExamined.Count > 0);
            return null;
        }
    }
}
