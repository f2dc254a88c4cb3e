/*
 * User control that lists installation path entries supplied through ItemsSource.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using IxveNor.Setup.Ui.Controls.SlListBox.Interface;

namespace IxveNor.Setup.Ui.Controls.Installationspfade
{
    public partial class InstallationspfadeListe : UserControl
    {
        public InstallationspfadeListe()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The registered type is List, so assigned values must be lists; the getter's as-cast
        /// returns null while nothing is set.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(List<ISlListBoxItemViewModel>), typeof(InstallationspfadeListe), new PropertyMetadata());

        public IEnumerable<ISlListBoxItemViewModel> ItemsSource
        {
            get => this.GetValue(ItemsSourceProperty) as IEnumerable<ISlListBoxItemViewModel>;
            set => this.SetValue(ItemsSourceProperty, value);
        }
    }
}
