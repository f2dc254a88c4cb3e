using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace IxveNor.Setup.Ui.Controls.TextWrapPanel
{
    /// <summary>
    /// Wrapping text made of plain parts and clickable links, in the order they are added.
    /// </summary>
    public class TextWrapPanel : TextBlock
    {
        public TextWrapPanel()
        {
            TextWrapping = TextWrapping.Wrap;
        }

        public void AddText(string text)
        {
            Inlines.Add(new Run(text));
        }

        public void AddLink(string text, RoutedEventHandler klick)
        {
            var link = new Hyperlink(new Run(text));
            link.Click += klick;
            Inlines.Add(link);
        }
    }
}
