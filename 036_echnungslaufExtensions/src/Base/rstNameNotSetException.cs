/// <summary>
/// Declares an empty exception type and an empty Lauf class.
/// </summary>
public class rstNameNotSetException : global::System.Exception
{
}

namespace echnungslaufExtensions
{
    public class Lauf
    {
    }
}
