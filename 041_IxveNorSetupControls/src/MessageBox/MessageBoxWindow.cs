/*
 * A modal WPF window that shows a titled message with a chosen button set and system icon, and
 * reports which button closed it. The static Show methods build a window, hide unneeded buttons
 * with SetButtons and set the icon with SetIcon. They then block in ShowDialog and read _result.
 * Answer buttons set _result directly. Escape and the close button go through CloseWindow, which
 * picks the result that dismissing implies for the current button set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using IxveNor.Setup.Controls.Properties;
using MessageBox = System.Windows.MessageBox;

namespace IxveNor.Setup.Controls.MessageBox
{
	/// <summary>
	/// Interaction logic for MessageBoxWindow.xaml
	/// </summary>
	public partial class MessageBoxWindow : Window
	{
		public MessageBoxWindow()
		{
			InitializeComponent();

			MouseDown += MessageBoxWindow_MouseDown;
			KeyDown += MessageBoxWindow_KeyDown;
			OkButton.Click += ButtonHandler;
			CancelButton.Click += ButtonHandler;
			YesButton.Click += ButtonHandler;
			NoButton.Click += ButtonHandler;
			CloseButton.Click += CloseButtonClick;
		}

		public static MessageBoxResult ShowMessageBox(string message, string title, MessageBoxButton buttons, MessageBoxImage icon, double? height = null) {
			MessageBoxWindow messageBox = new MessageBoxWindow {
				TitleText = {Text = title},
				MessageText = {Text = message}
			};


			// A given height replaces the current height of both the window and MainBorder.
			// Otherwise both keep their existing sizes.
			if(height!=null)
				messageBox.Height = messageBox.MainBorder.Height = (double)height;

			messageBox.SetButtons(buttons);
			messageBox.SetIcon(icon);

			messageBox.ShowDialog();

			// Stays None if the window closes by any way other than an answer button, Escape or
			// the close button.
			return messageBox._result;
		}

		public static MessageBoxResult ShowMultiLineMessage(IEnumerable<string> lines, string title, MessageBoxButton buttons, MessageBoxImage icon, double? height = null) {
			MessageBoxWindow messageBox = GetMultilineMessageBox(title, lines);

			if(height!=null)
				messageBox.Height = messageBox.MainBorder.Height = (double)height;

			messageBox.SetButtons(buttons);
			messageBox.SetIcon(icon);

			messageBox.ShowDialog();

			return messageBox._result;
		}
		public static void ShowMultiLineMessage(IEnumerable<string> lines, string title, IEnumerable<MessageBoxAdditionalButton> additionalButtons = null) {
			MessageBoxWindow messageBox = GetMultilineMessageBox(title, lines);

			// The child count is taken once before inserting, so every extra button goes in at the
			// same index. Each lands ahead of the last two original children and ahead of earlier
			// extra buttons: with children a,b,c,d, inserting X then Y yields a,b,Y,X,c,d. This
			// needs at least two existing children.
			var i = messageBox.ButtonStackPanel.Children.Count;

			if(additionalButtons!=null)
				foreach(MessageBoxAdditionalButton additionalButton in additionalButtons) {
					Button button = new Button {
						Margin = new Thickness(0,0,7,0),
						Style = messageBox.TryFindResource("StandardButtonLayout") as System.Windows.Style,
						Padding = new Thickness(16,0,16,0),
						FontSize = 13,
						Content = additionalButton.Text,
						Command = additionalButton.Command
					};

					messageBox.ButtonStackPanel.Children.Insert(i-2, button);
				}

            // Only OK stays visible and no result is returned, so additional buttons act through
            // their Commands alone.
            messageBox.SetButtons(MessageBoxButton.OK);
			messageBox.SetIcon(MessageBoxImage.None);

			messageBox.ShowDialog();
		}

		void SetButtons(MessageBoxButton buttons) {
			// Stored so CloseWindow can pick the matching dismiss result.
			_buttons = buttons;

			switch(_buttons) {
				case MessageBoxButton.YesNoCancel:
					OkButton.Visibility = Visibility.Collapsed;
					break;
				case MessageBoxButton.OK:
					YesButton.Visibility = Visibility.Collapsed;
					NoButton.Visibility = Visibility.Collapsed;
					CancelButton.Visibility = Visibility.Collapsed;
					break;
				case MessageBoxButton.OKCancel:
					YesButton.Visibility = Visibility.Collapsed;
					NoButton.Visibility = Visibility.Collapsed;
					break;
				case MessageBoxButton.YesNo:
					OkButton.Visibility = Visibility.Collapsed;
					CancelButton.Visibility = Visibility.Collapsed;
					break;
			}
		}

		void SetIcon(MessageBoxImage icon) {
			IntPtr systemIcon;

			// Error and Stop share Hand's value, Warning shares Exclamation's and Information
			// shares Asterisk's, so these four cases cover every image except None. None returns
			// with MessageIcon unchanged.
			switch(icon) {
				case MessageBoxImage.Hand:
					systemIcon = System.Drawing.SystemIcons.Error.Handle;
					break;
				case MessageBoxImage.Question:
					systemIcon = System.Drawing.SystemIcons.Question.Handle;
					break;
				case MessageBoxImage.Exclamation:
					systemIcon = System.Drawing.SystemIcons.Warning.Handle;
					break;
				case MessageBoxImage.Asterisk:
					systemIcon = System.Drawing.SystemIcons.Information.Handle;
					break;
				default:
					return;
			}

			// Converts the GDI icon handle into a WPF bitmap at the icon's own size.
			MessageIcon.Source = Imaging.CreateBitmapSourceFromHIcon(systemIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
		}

		/// <summary>
		/// Maps a dismissal to the answer it implies: OK for OK, No for YesNo, and Cancel for
		/// OKCancel and YesNoCancel.
		/// </summary>
		void CloseWindow() {
			switch(_buttons) {
				case MessageBoxButton.OK:
					_result = MessageBoxResult.OK;
					break;
				case MessageBoxButton.YesNo: 
					_result = MessageBoxResult.No;
					break;
				case MessageBoxButton.OKCancel: 
				case MessageBoxButton.YesNoCancel: 
					_result = MessageBoxResult.Cancel;
					break;
			}

			Close();
		}

		/// <summary>
		/// Requires Application.Current.MainWindow to be set. For an 800 by 600 main window, the
		/// box is 700 by 500 and its border 680 by 480, centered on the main window.
		/// </summary>
		static MessageBoxWindow GetMultilineMessageBox(string title, IEnumerable<string> lines) {
			MessageBoxWindow messageBox = new MessageBoxWindow {
				Owner = Application.Current.MainWindow,
				WindowStartupLocation = WindowStartupLocation.CenterOwner,
				Width = Application.Current.MainWindow.Width-100,
				Height = Application.Current.MainWindow.Height-100,
				MainBorder = {
					Width = Application.Current.MainWindow.Width-120,
					Height = Application.Current.MainWindow.Height-120
				},
				TitleText = {Text = title},
				TextLines = {
					Visibility = Visibility.Visible,
					Text = string.Join("\n", lines)
				}
			};
			return messageBox;
		}

		void ButtonHandler(object sender, RoutedEventArgs e) {
			if(sender.Equals(OkButton))
				_result = MessageBoxResult.OK;
			else if(sender.Equals(CancelButton))
				_result = MessageBoxResult.Cancel;
			else if(sender.Equals(YesButton))
				_result = MessageBoxResult.Yes;
			else if(sender.Equals(NoButton))
				_result = MessageBoxResult.No;

			Close();
		}

		void CloseButtonClick(object sender, RoutedEventArgs e) { CloseWindow(); }

		void MessageBoxWindow_MouseDown(object sender, MouseButtonEventArgs e) {
			try {
				// DragMove throws when the left mouse button is not the one pressed, as on a right
				// click, so those exceptions are swallowed.
				DragMove();
			} catch( Exception ) {
				//Ignore
			}
		}

		void MessageBoxWindow_KeyDown(object sender, KeyEventArgs e) {
			if(e.Key == Key.Escape)
				CloseWindow();
		}

		MessageBoxResult _result = MessageBoxResult.None;
		MessageBoxButton _buttons;
	}
}
