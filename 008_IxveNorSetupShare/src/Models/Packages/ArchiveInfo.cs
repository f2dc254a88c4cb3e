/*
 * Holds the executable paths, product files, byte size, product type and database identifier of
 * one archive. Add folds another archive's figures into this one.
 */
using IxveNor.Setup.Share.Models.Archive;
using IxveNor.Setup.Share.Models.Setup;
using System.Collections.Generic;

namespace IxveNor.Setup.Share.Models.Packages
{
	public class ArchiveInfo
	{
		public List<ComparablePath> AusfuehrbareDateien { get; set; } = new List<ComparablePath>();

		public List<ProductFile> Dateien { get; set; } = new List<ProductFile>();

		public ArchiveInfo()
		{

		}


		public ArchiveInfo(string produktTyp)
		{
			ProduktTyp = produktTyp;
		}

		/// <summary>
		/// Gibt den Produkttypen an
		/// </summary>
		public string ProduktTyp { get; set; }

		/// <summary>
		/// Die Archivgröße
		/// </summary>
		public long Groesse { get; set; }

		public string DatabaseIdentifier { get; set; }

		/// <summary>
		/// Sizes add and both lists are appended without removing duplicates, so sizes 100 and 250
		/// give 350. A null argument throws on the first access.
		/// </summary>
		public void Add(ArchiveInfo archiveInfo)
		{
			Groesse += archiveInfo.Groesse;
			AusfuehrbareDateien.AddRange(archiveInfo.AusfuehrbareDateien);
			Dateien.AddRange(archiveInfo.Dateien);
		}
	}
}
