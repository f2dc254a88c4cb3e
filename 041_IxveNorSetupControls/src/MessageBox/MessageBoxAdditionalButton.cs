using System.Windows.Input;

namespace IxveNor.Setup.Controls.MessageBox
{
    /// <summary>
    /// An extra button of a multi-line message box: its caption and the command it runs.
    /// </summary>
    public class MessageBoxAdditionalButton
    {
        public string Text { get; set; }
        public ICommand Command { get; set; }
    }
}
