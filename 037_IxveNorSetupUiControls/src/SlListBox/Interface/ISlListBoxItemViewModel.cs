namespace IxveNor.Setup.Ui.Controls.SlListBox.Interface
{
    /// <summary>
    /// An entry of the setup's lists; the last entry is drawn without a separator.
    /// </summary>
    public interface ISlListBoxItemViewModel
    {
        bool IstLetztesElement { get; set; }
    }
}
