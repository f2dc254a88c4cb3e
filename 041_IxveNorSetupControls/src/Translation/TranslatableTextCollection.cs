using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace IxveNor.Setup.Controls.Translation
{
    /// <summary>
    /// The texts of a page's log. Each entry keeps the function that builds its text, so
    /// ReTranslate can build every text again in the language now chosen. The collection belongs
    /// to the thread that created it (the UI thread); Add from another thread is handed to that
    /// thread's dispatcher.
    /// </summary>
    public class TranslatableTextCollection : ObservableCollection<string>
    {
        private readonly List<Func<string>> textFunctions = new List<Func<string>>();
        private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

        public void Add(Func<string> textFunction)
        {
            OnUiThread(() =>
            {
                textFunctions.Add(textFunction);
                Add(textFunction());
            });
        }

        public void ReTranslate()
        {
            OnUiThread(() =>
            {
                for (var i = 0; i < textFunctions.Count; i++)
                {
                    this[i] = textFunctions[i]();
                }
            });
        }

        private void OnUiThread(Action action)
        {
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
            }
        }
    }
}
