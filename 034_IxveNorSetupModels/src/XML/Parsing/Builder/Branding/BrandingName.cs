namespace IxveNor.Setup.Models.XML.Parsing.Builder.Branding {
  /// <summary>
  /// Name of the branding group a branding belongs to.
  /// </summary>
  public class BrandingName {
    public BrandingName(string name) {
      Name = name;
    }

    public string Name { get; }

    public override string ToString() => Name;
  }
}
