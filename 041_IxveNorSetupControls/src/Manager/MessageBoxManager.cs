/*
 * Shows message boxes for the setup code through MessageBoxWindow, or suppresses them when no
 * Dispatcher is set. SetDispatcher turns display on and SetSilent turns it off. While display is
 * off, every Show method logs and either returns its silentResult argument or returns with nothing
 * shown. The Sync methods open the window directly on the calling thread. The async ones queue the
 * window on the stored Dispatcher and keep WaitingForUserInteraction set until it closes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.MessageBox;
using IxveNor.Setup.Models.Interfaces;

namespace IxveNor.Setup.Controls.Manager
{
	public class MessageBoxManager: ISyncMessageBoxManager, IMessageBoxManager, ISimpleMessageBoxManager
	{
		/// <summary>
		/// Null means silent mode. Every Show method checks it first, and it stays null until
		/// SetDispatcher is called.
		/// </summary>
		Dispatcher Dispatcher { get; set; }
		ILogger Logger { get; set; }
		/// <summary>
		/// Only the async Show methods set this, around the dispatched dialog. It is read through
		/// IsWaitingForInteraction.
		/// </summary>
		bool WaitingForUserInteraction { get; set; }

		public MessageBoxManager(ILogger logger)
		{
			Logger = logger;
		}

		public void SetDispatcher(Dispatcher dispatcher)
		{
			Logger.LogDebug("Setze Dispatcher für MessageBoxen");
			Dispatcher = dispatcher;
		}

		public void SetSilent() {
			Logger.LogDebug("Setze Silent für MessageBoxen");
			Dispatcher = null;
		}

		public MessageBoxResult ShowSync(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult silentResult) {
			Logger.LogDebug("Zeige Sync Messagebox an Caption: '{caption}' Text: '{messageBoxText}'", caption, messageBoxText);

			if(Dispatcher==null) {
				Logger.LogDebug("Gebe Silent Ergebnis zurück: {silentResult}", silentResult);
				return silentResult;
			}

			// Runs on the caller's thread and blocks until the modal window closes.
			MessageBoxResult result = MessageBoxWindow.ShowMessageBox(messageBoxText, caption, button, icon);
			Logger.LogDebug("Benutzer wählt Ergebnis: {result}", result);
			return result;
		}

		public void ShowMultiLineMessageSync(IEnumerable<string> lines, string caption, IEnumerable<MessageBoxAdditionalButton> additionalButtons = null) {
			Logger.LogDebug("Zeige Sync MultiLineMessagebox an Caption: '{caption}' Text: '{lines}'", caption, string.Join("\r\n", lines));
			if(Dispatcher==null) {
				Logger.LogDebug("Fenster wurde unterdrückt da Silent");
				return;
			}

			MessageBoxWindow.ShowMultiLineMessage(lines, caption, additionalButtons);
		}

		/// <summary>
		/// A given height is passed on to the window, which applies it to both the window and its
		/// border.
		/// </summary>
		public async Task<MessageBoxResult> Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult silentResult, double? height = null) {
			Logger.LogDebug("Zeige Messagebox an Caption: '{caption}' Text: '{messageBoxText}'", caption, messageBoxText);
			if(Dispatcher==null) {
				Logger.LogDebug("Gebe Silent Ergebnis zurück: {silentResult}", silentResult);
				return silentResult;
			}

			WaitingForUserInteraction = true;
			MessageBoxResult result = silentResult;

			// BeginInvoke returns a DispatcherOperation, and awaiting it resumes only after the
			// action, including the modal ShowDialog, has finished. So result holds the user's
			// choice by the time it is returned.
			await Dispatcher.BeginInvoke(new Action(() => {
				result = MessageBoxWindow.ShowMessageBox(messageBoxText, caption, button, icon, height);
				Logger.LogDebug("Benutzer wählt Ergebnis: {result}", result);
			}));

			WaitingForUserInteraction = false;

			return result;
		}

		public bool IsWaitingForInteraction() {
			// In silent mode this reports false even if the flag was left set.
			if(Dispatcher==null) return false;

			return WaitingForUserInteraction;
		}

		public async Task ShowMultiLineMessage(IEnumerable<string> lines, string caption, IEnumerable<MessageBoxAdditionalButton> additionalButtons = null) {
			Logger.LogDebug("Zeige MultiLineMessagebox an Caption: '{caption}' Text: '{lines}'", caption, string.Join("\r\n", lines));
			if(Dispatcher==null) {
				Logger.LogDebug("Fenster wurde unterdrückt da Silent");
				return;
			}

			WaitingForUserInteraction = true;

			// This overload ignores the window's result. Only waiting for the window to close
			// matters here.
			await Dispatcher.BeginInvoke(new Action(() => {
				MessageBoxWindow.ShowMultiLineMessage(lines, caption, additionalButtons);
			}));

			WaitingForUserInteraction = false;
		}

		public async Task<MessageBoxResult> ShowMultiLineMessage(IEnumerable<string> lines, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult silentResult, double? height = null) {
			Logger.LogDebug("Zeige Messagebox an Caption: '" + caption + "' Text: '" + string.Join("\r\n", lines) + "'");

			if(Dispatcher==null)
			{
				Logger.LogDebug($"Gebe Silent Ergebnis zurück: {silentResult}");
				return silentResult;
			}

			WaitingForUserInteraction = true;
			MessageBoxResult result = silentResult;

			await Dispatcher.BeginInvoke(new Action(() => {
				result = MessageBoxWindow.ShowMultiLineMessage(lines, caption, button, icon, height);
				Logger.LogDebug($"Benutzer wählt Ergebnis: {result}");
			}));

			WaitingForUserInteraction = false;

			return result;
		}
	}
}
