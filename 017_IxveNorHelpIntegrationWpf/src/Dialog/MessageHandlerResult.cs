namespace IxveNor.Wpf.Dialog.MessageHandler
{
    /// <summary>
    /// Which button closed the message dialog: yes, no or cancel.
    /// </summary>
    public enum MessageHandlerResult
    {
        ButtonYes,
        ButtonNo,
        ButtonCancel,
    }
}
