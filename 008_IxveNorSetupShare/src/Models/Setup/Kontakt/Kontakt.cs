/*
 * Parses and writes a contact bar string in which '$' separates text rows from icons, '&'
 * separates items and '|' separates fields. For example, "A|x&B|y&$u|p|h&" yields rows A/x and B/y
 * plus one icon with URL u, path p and hover path h.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxveNor.Setup.Share.Helper;

namespace IxveNor.Setup.Share.Models.Setup.Kontakt
{
	public class Kontakt
	{
		public Kontakt()
		{
			Zeilen = new List<Kontaktzeile>();
			Icons = new List<KontaktIcon>();
		}

		/// <summary>
		/// A null kontaktString throws on Split.
		/// </summary>
		public Kontakt(string kontaktString) : this()
		{
			string[] _kontaktZeile = kontaktString.Split('$');

			if (_kontaktZeile.Any())
			{
				// Zeilen eintragen
				string[] textelement = _kontaktZeile[0].Split('&');

				// Trailing '&' separators produce empty items, and these are skipped.
				textelement.Where(x => !string.IsNullOrEmpty(x)).ToList().ForEach(x =>
				{
					string[] teile = x.Split('|');
					// A row item needs at least two '|' fields, otherwise the index access throws.
					Zeilen.Add(new Kontaktzeile(teile[0], teile[1]));
				});

				if (_kontaktZeile.Count() > 1)
				{
					textelement = _kontaktZeile[1].Split('&');
					textelement.Where(x => !string.IsNullOrEmpty(x)).ToList().ForEach(x =>
					{
						string[] url = x.Split('|');
						// An icon item needs three fields: URL, path and hover path.
						Icons.Add(new KontaktIcon(url[0], new ComparablePath(url[1]), new ComparablePath(url[2])));
					});
				}

			}
		}

		/// <summary>
		/// Zeilen mit Text und eventl. Url
		/// </summary>
		public List<Kontaktzeile> Zeilen { get; set; }

		/// <summary>
		/// Die Url-Icons ganz unten
		/// </summary>
		public List<KontaktIcon> Icons { get; set; }


		/// <summary>
		/// The icon part is built from PayloadPfad and PayloadHoverPfad, not from Pfad and
		/// HoverPfad. A null payload path or URL becomes an empty field.
		/// </summary>
		public override string ToString()
		{
			string toString = string.Empty;

			Zeilen.ForEach(zeile =>
			{
				toString += zeile.Text + "|" + zeile.Url + "&";
			});

			toString += "$";

			Icons.ForEach(icon =>
			{
				toString += icon.Url + "|" + icon.PayloadPfad?.ToString() + "|" + icon.PayloadHoverPfad?.ToString() + "&";
			});


			return toString;
		}
	}

	public class KontaktIcon
	{
		private KontaktIcon()
		{

		}

		public KontaktIcon(string url, ComparablePath pfad, ComparablePath hoverpfad)
		{
			Url = url;
			Pfad = pfad;
			HoverPfad = hoverpfad;
		}

		public string Url { get; set; }

		public ComparablePath Pfad { get; set; }

		public ComparablePath HoverPfad { get; set; }

		public ComparablePath PayloadPfad { get; set; }

		public ComparablePath PayloadHoverPfad { get; set; }
	}
	
	public class Kontaktzeile
	{
		private Kontaktzeile()
		{

		}

		public Kontaktzeile(string text, string url = null)
		{
			Text = text;
			Url = url;
		}

		public string Text { get; set; }

		public string Url { get; set; }
	}
}
