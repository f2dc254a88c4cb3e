namespace IxveNor.Xslt
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Xsl;

    /// <summary>
    /// XSLT processor class.
    /// </summary>
    public class XsltProcessor
    {
        /// <summary>
        /// Transforms the given <see cref="XDocument"/> by using the provided XSLT.
        /// </summary>
        /// <param name="xml">Xml to transform.</param>
        /// <param name="xsltContent">Xslt to use.</param>
        /// <param name="options">Transformation options.</param>
        /// <returns>Transformed data.</returns>
        public string Process(XDocument xml, string xsltContent, XsltProcessOptions options = null)
        {
            if (xsltContent == null)
            {
                throw new ArgumentNullException(nameof(xsltContent));
            }

            var compiledXslt = new XslCompiledTransform();
            var stringReader = new StringReader(xsltContent);
            // The stylesheet is compiled on every call; callers reusing one stylesheet can pass a
            // compiled transform to the other overload.
            compiledXslt.Load(XmlReader.Create(stringReader));

            return this.Process(xml, compiledXslt, options);
        }

        /// <summary>
        /// Transforms the given <see cref="XDocument"/> by using the provided <see cref="XslCompiledTransform"/>.
        /// </summary>
        /// <param name="xml">Xml to transform.</param>
        /// <param name="compiledXslt">Compiled Xslt to use.</param>
        /// <param name="options">Transformation options.</param>
        /// <returns>Transformed data.</returns>
        public string Process(XDocument xml, XslCompiledTransform compiledXslt, XsltProcessOptions options = null)
        {
            if (xml == null)
            {
                throw new ArgumentNullException(nameof(xml));
            }

            var stringWriter = new StringWriter();
            var xmlWriter = XmlWriter.Create(stringWriter);

            xmlWriter.Flush();

            // A null compiledXslt is not checked here and fails at this call.
            compiledXslt.Transform(xml.CreateReader(), xmlWriter);

            var result = stringWriter.ToString();

            // Post-processing re-parses the whole result, so it costs a second pass over the
            // output.
            if (options != null)
            {
                // Without options, the raw writer output is returned as is, including its XML
                // declaration.
                result = this.PostProcessXml(result, options.RemoveNamespaces, options.FormatOutputXml);
            }

            return result;
        }

        private string PostProcessXml(string input, bool removeNamespaces, bool formatOutput)
        {
            try
            {
                var xml = XDocument.Parse(input);

                if (removeNamespaces)
                {
                    // Only the xmlns attributes are removed; element and attribute names keep
                    // their namespaces, so re-serialization may emit new prefixes.
                    xml.Descendants().Attributes().Where(x => x.IsNamespaceDeclaration).Remove();
                }

                return xml.ToString(formatOutput ? SaveOptions.None : SaveOptions.DisableFormatting);
            }
            catch (Exception)
            {
                // Any output that is not a single well-formed XML document, such as plain text or
                // HTML fragments, is returned unchanged, so options silently have no effect there.
                return input;
            }
        }
    }
}
