using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.XML;
using LiteDB;

namespace IxveNor.Setup.Models.Setup
{
	/// <summary>
	/// Informationen und erstellte Dateien die sich innerhalb eines einzelnen installierten Paketes befinden.
	/// </summary>
	/// <remarks>
	/// Instanzen dieser Klasse werden auch durch die Datenbank serialisiert.
	/// </remarks>
	[XmlRoot(ElementName = "PackageInformationen")]
	[BsonField("PackageInformationen")]
	public class PackageInfo
	{
		/// <summary>
		/// Datenbank-Schlüssel.
		/// </summary>
		public string Id { get; set; }

		/// <remarks>
		/// Wird über die Eigenschaft '<see cref="VersionString"/>' serialisiert.
		/// </remarks>
		[XmlIgnore]
		[BsonIgnore]
		public Version Version => new Version(VersionString ?? "0.0.0");

		/// <remarks>
		/// Wird über die Eigenschaft '<see cref="InternVersionString"/>' serialisiert.
		/// </remarks>
		[XmlIgnore]
		[BsonIgnore]
		public Version InternVersion => new Version(InternVersionString ?? "0.0.0");

		/// <summary>
		/// Version im Format 'L.v.m.p'.
		/// </summary>
		[XmlElement(ElementName = "Version")]
		[BsonField("Version")]
		public string VersionString { get; set; }

		/// <summary>
		/// Interne Version im Format 'L.v.m.p'.
		/// </summary>
		[XmlElement(ElementName = "InterneVersion")]
		[BsonField("InterneVersion")]
		public string InternVersionString { get; set; }

		/// <summary>
		/// Die im Registry gespeicherte MSI-Einzelbezeichnung dieses Paketes.
		/// </summary>
		[XmlElement(ElementName = "SuiteKeyName")]
		[BsonField("SuiteKeyName")]
		public string SingleInstanceInstallationRegistryKeyName { get; set; }

		/// <summary>
		/// Gibt an ob das Paket installiert ist.
		/// </summary>
		[XmlElement(ElementName = "Installiert")]
		[BsonField("Installiert")]
		public bool IsInstalled { get; set; }

		/// <remarks>
		/// Diese sollte nur für Layer mit der das Paket abläuft zugänglich sein
		/// </remarks>
		private Func<InstalledFile, IComparablePath> GetFullFilePath { get; set; } = e => e.Path;

		/// <summary>
		/// Generiert für jedes Objekt den kompletten Pfad zur Datei.
		/// </summary>
		/// <remarks>Die Pfade werden über <see cref="SetInstallationpaths"/> festgelegt.</remarks>
		[XmlIgnore]
		[BsonIgnore]
		public IEnumerable<IComparablePath> InstalledFilesFullPath => InstalledFiles?.Select(e => GetFullFilePath(e)) ?? Enumerable.Empty<IComparablePath>();

		
		/// <summary>
		/// Gibt an ob das Paket automatisch zur Installation hinzugefügt wird.
		/// </summary>
		/// <remarks>Eigenschaft wird nicht serialisiert.</remarks>
		[XmlIgnore]
		[BsonIgnore]
		public bool AutomaticallyAddToInstallation { get; set; } = false;
		
		/// <summary>
		/// Liste der Dateien und Ordner die durch ein Paket erstellt wurden.
		/// </summary>
		[XmlArray("ErstellteDateien")]
		[BsonField("ErstellteDateien")]
		public List<InstalledFile> InstalledFiles { get; set; } = new List<InstalledFile>();

		/// <summary>
		/// Liste der Registry-Einträge die durch ein Paket erstellt wurden.
		/// </summary>
		[XmlArray("ErstellteRegistryEintraege")]
		[BsonField("ErstellteRegistryEintraege")]
		public List<RegistryValue> CreatedRegistryEntries { get; set; } = new List<RegistryValue>();

		/// <summary>
		/// Gibt an ob das Paket in der Produktauflistung angezeigt wird.
		/// </summary>
		[XmlElement(ElementName = "AnzeigeInProduktAuflistung")]
		[BsonField("AnzeigeInProduktAuflistung")]
		public bool IsVisible { get; set; }
		
		/// <summary>
		/// Legt die Basispfade fest, aus denen die vollständigen Pfade der installierten Dateien ermittelt werden.
		///<para/>Muss nach dem Deserialisieren der DB-Werte aufgerufen werden.
		/// </summary>
		public void SetInstallationpaths(IComparablePath installationPath, IComparablePath appDataPath)
		{
			// Replaces the default mapping, which returns the stored path unchanged. It is not
			// serialized, so after loading from the database or XML it has to be set again. Until
			// then InstalledFilesFullPath and GetFileInfoForFullPath work on the relative paths.
			// The two base paths are captured, so calling it again replaces the earlier mapping
			// completely.
			GetFullFilePath = file =>
							  {
								  // Picks the base path by PathType. AppData and Installation
								  // entries are combined with their base path. Any other type is
								  // taken as already complete and returned as stored.
								  switch (file.PathType)
								  {
									  case InstalledFilePathType.AppData:
										  // When appDataPath is null, the result is null rather
										  // than the relative path. That null then shows up in
										  // InstalledFilesFullPath, and GetFileInfoForFullPath
										  // throws when it calls Equals on it.
										  return appDataPath?.Combine(file.Path);
									  case InstalledFilePathType.Installation:
										  // Same rule for installationPath: a null base path gives
										  // a null full path instead of falling back to the stored
										  // relative path.
										  return installationPath?.Combine(file.Path);
									  default:
										  return file.Path;
								  }
							  };
		}

		/// <summary>
		/// Gibt die Datei für den vollen Pfad aus.
		/// </summary>
		public InstalledFile GetFileInfoForFullPath(IComparablePath fullPath) => this.InstalledFiles?.FirstOrDefault(x => this.GetFullFilePath(x).Equals(fullPath));
	}
}
