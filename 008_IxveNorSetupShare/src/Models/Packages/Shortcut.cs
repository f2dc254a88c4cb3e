/*
 * Describes a shortcut by name, target, description and working directory, plus flags for desktop
 * and start menu.
 */
using System.Xml.Serialization;

namespace IxveNor.Setup.Share.Models.Packages
{
	public class Shortcut
	{
		public Shortcut()
		{
		}

		public Shortcut(string name, string ziel, string beschreibung, string arbeitsverzeichnis)
		{
			Name = name;
			Target = ziel;
			Description = beschreibung;
			WorkingDirectory = arbeitsverzeichnis;
		}

		/// <summary>
		/// These two flags have no XmlAttribute, so XmlSerializer writes them as child elements.
		/// </summary>
		public bool FuerDesktop { get; set; }
		public bool FuerStartmenu { get; set; }
		[XmlAttribute] public string Name { get; set; }
		[XmlAttribute] public string Target { get; set; }
		[XmlAttribute] public string Description { get; set; }
		[XmlAttribute] public string WorkingDirectory { get; set; }
		/// <summary>
		/// Marked XmlIgnore, so the condition is never written to or read from XML.
		/// </summary>
		[XmlIgnore] public string Condition { get; set; }
	}
}
