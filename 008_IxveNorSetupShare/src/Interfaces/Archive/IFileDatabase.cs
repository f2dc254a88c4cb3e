namespace IxveNor.Setup.Share.Interfaces.Archive
{
    /// <summary>
    /// Marks the classes that read or write one of the setup's LiteDB files.
    /// </summary>
    public interface IFileDatabase
    {
    }
}
