using System.ComponentModel;
using System.Runtime.CompilerServices;
using IxveNor.Setup.Ui.Controls.Helper;
using WPFLocalizeExtension.Engine;

namespace IxveNor.Setup.Ui.Controls.Models
{
    /// <summary>
    /// One line of the installation log: a translation key and the values for its placeholders.
    /// Text is the translated line; it changes with the parameters and the culture.
    /// </summary>
    public class ProtokollEintragViewModel : INotifyPropertyChanged
    {
        private object[] parameter;

        public ProtokollEintragViewModel(string key, params object[] parameter)
        {
            Key = key;
            this.parameter = parameter;

            LocalizeDictionary.Instance.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "Culture")
                {
                    OnPropertyChanged(nameof(Text));
                }
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Key { get; }

        public object[] Parameter
        {
            get { return parameter; }
            set
            {
                parameter = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Text));
            }
        }

        public string Text => string.Format(UebersetzungsHelper.Uebersetzung(Key), Parameter ?? new object[0]);

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
