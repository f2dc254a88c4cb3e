/*
 * Holds a setup's branding and can lay one branding over a fallback. The two-argument constructor
 * takes each value from the given branding and falls back one property at a time: references fall
 * back when null, the three paths when empty or whitespace, and product translations are merged
 * per product name.
 */
using System.Collections.Generic;
using IxveNor.Setup.Models.Installation;

namespace IxveNor.Setup.Models.XML.Parsing.Builder.Branding {
  public class Branding {
    public Branding() {

    }

    /// <summary>
    /// Both arguments and both ProductTranslation dictionaries must be non-null; the dictionary
    /// copy constructor throws on a null fallback dictionary.
    /// </summary>
    public Branding(Branding branding, Branding fallback) {
      // Group has no fallback, so the result keeps the branding's group even when all other values
      // come from the fallback.
      Group = branding.Group;

      // ?? only replaces null: an empty Language in the branding wins over the fallback and makes
      // AllLanguages true.
      Language = branding.Language ?? fallback.Language;

      RegistryKey = branding.RegistryKey ?? fallback.RegistryKey;

      SetupName = branding.SetupName ?? fallback.SetupName;

      SetupNameAddition = branding.SetupNameAddition ?? fallback.SetupNameAddition;

      // Paths start as new ComparablePath instances, so a null test would not catch unset ones;
      // emptiness decides instead.
      AdvertismentDirectory = branding.AdvertismentDirectory.IsEmptyOrWhitespace() ? fallback.AdvertismentDirectory : branding.AdvertismentDirectory;

      IconPath = branding.IconPath.IsEmptyOrWhitespace() ? fallback.IconPath : branding.IconPath;

      // Nested objects are taken whole, and the result shares these instances with its inputs.
      Logo = branding.Logo ?? fallback.Logo;

      Colors = branding.Colors ?? fallback.Colors;

      Help = branding.Help ?? fallback.Help;

      Ai = branding.Ai ?? fallback.Ai;

      Contact = branding.Contact ?? fallback.Contact;

      Database = branding.Database ?? fallback.Database;

      InstallationPath = branding.InstallationPath ?? fallback.InstallationPath;

      CompanyName = branding.CompanyName ?? fallback.CompanyName;

      FullCompanyName = branding.FullCompanyName ?? fallback.FullCompanyName;

      LicenceFilesPath = branding.LicenceFilesPath.IsEmptyOrWhitespace() ? fallback.LicenceFilesPath : branding.LicenceFilesPath;

      #region ProductTranslation merged by ProductName not overwriting the whole group
      // Merge-Logik: Übernimm die PT aus dem Fallback und aktualisiere (oder ergänze) sie nur, wenn für den gleichen ProductName eine PT existiert
      ProductTranslation = new Dictionary<ProductName, ProductTranslation>(fallback.ProductTranslation);
      // The fallback's entries are copied, so the fallback itself stays as it is. An entry for the
      // same product name replaces the fallback's entry, and new names are added.
      foreach (var x in branding.ProductTranslation) {
        // Example: fallback {A: a1, B: b1} and branding {B: b2, C: c2} give {A: a1, B: b2, C: c2};
        // the Remove is needed because Add throws on an existing key.
        if (ProductTranslation.ContainsKey(x.Key)) {
          ProductTranslation.Remove(x.Key);
        }
        ProductTranslation.Add(x.Key, x.Value);
      }
      #endregion

    }

    public string CompanyName { get; set; }
    public string FullCompanyName { get; set; }
    #region Bisherige Branding-Datei
    public BrandingName Group { get; set; }
    public string Language { get; set; }
    public bool AllLanguages => string.IsNullOrEmpty(Language);
    public string RegistryKey { get; set; }
    public string SetupName { get; set; }
    public string SetupNameAddition { get; set; }
    public Logo Logo { get; set; }
    public Colors Colors { get; set; }
    public Help Help { get; set; }
    public Ai Ai { get; set; }
    public Contact Contact { get; set; }
    #endregion
    #region Neue Branding-Datei
    public ComparablePath AdvertismentDirectory { get; set; } = new ComparablePath();
    public ComparablePath IconPath { get; set; } = new ComparablePath();
    public ComparablePath LicenceFilesPath { get; set; } = new ComparablePath();
    public SqlDatabaseSettings Database { get; set; }
    public string InstallationPath { get; set; }
    #endregion
    #region ProductTranslation
    /// <summary>
    /// An empty dictionary by default, so the merge loop also works on brandings built with the
    /// parameterless constructor.
    /// </summary>
    public Dictionary<ProductName, ProductTranslation> ProductTranslation { get; set; } = new Dictionary<ProductName, ProductTranslation>();
    #endregion
  }
}
