namespace IxveNor.Wpf.Dialog.MessageHandler
{
    public interface IMessageHandler
    {
        /// <summary>
        /// Asks a question with up to three buttons; a null label hides its button. Closing the
        /// window gives ButtonCancel.
        /// </summary>
        MessageHandlerResult ShowQuestion(string title, string text, string yesText, string noText, string cancelText, DialogIcons icon);
    }
}
