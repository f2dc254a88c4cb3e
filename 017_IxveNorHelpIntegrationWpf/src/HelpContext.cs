namespace IxveNor.HelpIntegration.Wpf
{
    /// <summary>
    /// Help topics; the integer value is the topic id handed to the help provider. DEFAULT_VALUE
    /// means no topic was set.
    /// </summary>
    public enum HelpContext
    {
        DEFAULT_VALUE = 0,
    }
}
