using System;
using IxveNor.Setup.Models.Interfaces;

namespace IxveNor.Setup.Models.Setup
{
	/// <summary>
	/// Generiertes Ergebnis aus der XML-Datei und den jeweils installierten Paketen.
	/// </summary>
	public class OpenProcess
	{
		/// <summary>
		/// Anzeigename des Schrittes.
		/// </summary>
		public string Name { get; set; }
		
		/// <summary>
		/// Optionales Icon.
		/// </summary>
		public string IconName { get; set; }

		/// <summary>
		/// Optionale Beschreibung
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Optionaler Pfad der zum Icon <see cref="IconName"/> führt.
		/// </summary>
		public IComparablePath IconPath { get; set; }

		/// <summary>
		/// Gibt an ob die Beschreibung angezeigt werden soll.
		/// </summary>
		public bool ShowDescription => !String.IsNullOrEmpty(Description);

		/// <summary>
		/// Gibt an ob ein übergeordneter Prozess vorhanden ist.
		/// </summary>
		public bool HasParentProcess { get; set; }
	}
}
