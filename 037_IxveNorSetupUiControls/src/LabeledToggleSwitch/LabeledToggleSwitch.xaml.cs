/*
 * Toggle switch control whose IsChecked state moves an inner slider, shows the On or Off label and
 * colors the borders. A click sets userChangedIsChecked before flipping IsChecked, so the property
 * callback animates the slider. Any other change to IsChecked snaps slider, labels and colors
 * straight to the new state. Either way, IsCheckedChanged is raised afterwards. A disabled control
 * has transparent borders, and enabling it again restores the colors of the current state.
 */
namespace IxveNor.Setup.Ui.Controls.LabeledToggleSwitch
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    public partial class LabeledToggleSwitch : UserControl
    {
        #region DependencyProperties

        /// <summary>
        /// Defaults to true; the callback runs only when the value actually changes, so assigning
        /// the current value raises no IsCheckedChanged.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
            "IsChecked",
            typeof(bool),
            typeof(LabeledToggleSwitch),
            new PropertyMetadata(true, OnIsCheckedCallback));

        public static readonly DependencyProperty OnTextProperty = DependencyProperty.Register(
            "OnText",
            typeof(string),
            typeof(LabeledToggleSwitch),
            new PropertyMetadata("On"));

        public static readonly DependencyProperty OffTextProperty = DependencyProperty.Register(
            "OffText",
            typeof(string),
            typeof(LabeledToggleSwitch),
            new PropertyMetadata("Off"));

        #endregion

        /// <summary>
        /// Set by a mouse release and cleared by the next IsChecked change, it marks that change as
        /// a user click to animate.
        /// </summary>
        private bool userChangedIsChecked;

        public LabeledToggleSwitch()
        {
            this.userChangedIsChecked = false;

            this.InitializeComponent();
        }

        /// <summary>
        /// Handlers receive only the control and read IsChecked for the new state.
        /// </summary>
        public delegate void IsCheckedChangedEventHandler(object sender);

        public event IsCheckedChangedEventHandler IsCheckedChanged;

        public bool IsChecked
        {
            get { return (bool)this.GetValue(IsCheckedProperty); }
            set { this.SetValue(IsCheckedProperty, value); }
        }

        public string OnText
        {
            get { return this.GetValue(OnTextProperty) as string; }
            set { this.SetValue(OnTextProperty, value); }
        }

        public string OffText
        {
            get { return this.GetValue(OffTextProperty) as string; }
            set { this.SetValue(OffTextProperty, value); }
        }

        protected virtual void OnIsCheckedChanged()
        {
            if (this.userChangedIsChecked)
            {
                // Cleared before animating so a later programmatic change snaps instead of
                // animating.
                this.userChangedIsChecked = false;
                this.AnimateSlider();
            }
            else
            {
                // Removing animations from Margin first lets the assigned Margin show instead of a
                // value held by an earlier slide.
                this.Slider.BeginAnimation(MarginProperty, null);
                // Margin 0 when checked and -293 when unchecked, the same two positions
                // AnimateSlider moves to.
                this.Slider.Margin = new Thickness(this.IsChecked ? 0 : -293, 0, 0, 0);

                if (this.IsChecked)
                {
                    this.OnElement.Opacity = 1;
                    this.OffElement.Opacity = 0;

                    // Colors are applied only while enabled; a disabled switch keeps its borders
                    // unchanged.
                    if (this.IsEnabled)
                    {
                        this.OuterBorder.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#009FDA");
                        this.OuterBorder.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#0090c5");
                        this.InnerBorder.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#0090c5");
                    }
                }
                else
                {
                    this.OnElement.Opacity = 0;
                    this.OffElement.Opacity = 1;

                    if (this.IsEnabled)
                    {
                        this.OuterBorder.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#b9b9b9");
                        this.OuterBorder.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#f4f4f4");
                        this.InnerBorder.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#f4f4f4");
                    }
                }
            }

            // Raised after both the animated and the snapped path.
            this.IsCheckedChanged?.Invoke(this);
        }

        private static void OnIsCheckedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as LabeledToggleSwitch)?.OnIsCheckedChanged();
        }

        private void AnimateSlider()
        {
            // Both labels stay visible while the slider moves; StoryboardOnCompleted hides the
            // inactive one.
            this.OnElement.Opacity = 1;
            this.OffElement.Opacity = 1;

            var thicknessAnimation = new ThicknessAnimation(
                new Thickness(this.IsChecked ? 0 : -293, 0, 0, 0),
                new TimeSpan(0, 0, 0, 0, 200));

            var storyboard = new Storyboard { Children = new TimelineCollection { thicknessAnimation } };

            Storyboard.SetTarget(thicknessAnimation, this.Slider);
            Storyboard.SetTargetProperty(thicknessAnimation, new PropertyPath(MarginProperty));
            storyboard.Completed += this.StoryboardOnCompleted;

            storyboard.Begin();

            // Border colors change at once, not at the end of the slide.
            if (this.IsEnabled)
            {
                if (this.IsChecked)
                {
                    this.OuterBorder.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#009FDA");
                    this.OuterBorder.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#0090c5");
                    this.InnerBorder.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#0090c5");
                }
                else
                {
                    this.OuterBorder.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#b9b9b9");
                    this.OuterBorder.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#f4f4f4");
                    this.InnerBorder.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#f4f4f4");
                }
            }
        }

        private void StoryboardOnCompleted(object sender, EventArgs eventArgs)
        {
            // IsChecked is read when the slide finishes, so a state changed during the 200 ms
            // decides which label stays visible.
            if (this.IsChecked)
            {
                this.OnElement.Opacity = 1;
                this.OffElement.Opacity = 0;
            }
            else
            {
                this.OnElement.Opacity = 0;
                this.OffElement.Opacity = 1;
            }
        }

        private void LabeledToggleSwitch_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Set before flipping IsChecked, because SetValue runs the change callback right away
            // and that callback reads the flag.
            this.userChangedIsChecked = true;
            this.IsChecked = !this.IsChecked;

            this.Focus();

            e.Handled = true;
        }

        private void LabeledToggleSwitch_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The press is marked handled so ancestors do not react to it; the toggle itself
            // happens on release.
            e.Handled = true;
        }

        private void LabeledToggleSwitch_OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When enabled, the current state's colors come back; when disabled, all three border
            // brushes become transparent.
            if (this.IsEnabled)
            {
                if (this.IsChecked)
                {
                    this.OuterBorder.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#009FDA");
                    this.OuterBorder.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#0090c5");
                    this.InnerBorder.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#0090c5");
                }
                else
                {
                    this.OuterBorder.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#b9b9b9");
                    this.OuterBorder.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#f4f4f4");
                    this.InnerBorder.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#f4f4f4");
                }
            }
            else
            {
                this.OuterBorder.BorderBrush = Brushes.Transparent;
                this.OuterBorder.Background = Brushes.Transparent;
                this.InnerBorder.BorderBrush = Brushes.Transparent;
            }
        }
    }
}
