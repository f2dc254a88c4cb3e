namespace IxveNor.Setup.Models.XML.Parsing.Builder.Branding {
  /// <summary>
  /// Name of a product as a dictionary key: two instances with the same name are equal.
  /// </summary>
  public class ProductName {
    public ProductName(string name) {
      Name = name;
    }

    public string Name { get; }

    public override bool Equals(object obj) => obj is ProductName other && other.Name == Name;

    public override int GetHashCode() => Name?.GetHashCode() ?? 0;

    public override string ToString() => Name;
  }
}
