namespace IxveNor.Xslt
{
    /// <summary>
    /// Options for XSLT processing.
    /// </summary>
    public class XsltProcessOptions
    {
        /// <summary>
        /// Gets or sets a value indicating whether to format resulting xml output or not.
        /// </summary>
        public bool FormatOutputXml { get; set; } = false;

        /// <summary>
        /// Gets or sets a value indicating whether to remove namespaces from the output or not.
        /// </summary>
        public bool RemoveNamespaces { get; set; } = false;
    }
}
