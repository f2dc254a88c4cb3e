/*
 * Extends the WPF ListBox so its owner hears when an item's IstAusgewaehlt changes. Each time
 * ItemsSource is replaced, it unhooks the old items that implement INotifyPropertyChanged and
 * hooks the new ones. It then passes on only notifications for that one property.
 */
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

namespace IxveNor.Setup.Ui.Controls.SlListBox
{
    /// <summary>
    /// List of the setup's entries. It raises EintragIstAusgewaehltChanged with the entry whenever
    /// an entry's IstAusgewaehlt changes.
    /// </summary>
    public class SlListBox : ListBox
    {
        public delegate void EintragIstAusgewaehltChangedEventHandler(object sender);

        public event EintragIstAusgewaehltChangedEventHandler EintragIstAusgewaehltChanged;

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);

            // Unhooking first stops entries of a replaced source from raising the event. A null
            // source counts as empty, and items without INotifyPropertyChanged are skipped.
            foreach (var eintrag in (oldValue ?? new object[0]).OfType<INotifyPropertyChanged>())
            {
                eintrag.PropertyChanged -= EintragPropertyChanged;
            }

            foreach (var eintrag in (newValue ?? new object[0]).OfType<INotifyPropertyChanged>())
            {
                eintrag.PropertyChanged += EintragPropertyChanged;
            }
        }

        private void EintragPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Matched by exact string, so other property changes of an entry are ignored.
            if (e.PropertyName == "IstAusgewaehlt")
            {
                EintragIstAusgewaehltChanged?.Invoke(sender);
            }
        }
    }
}
