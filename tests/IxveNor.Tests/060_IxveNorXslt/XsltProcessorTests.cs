/*
 * Tests XsltProcessor, created through the AddXsltTools service registration and directly. It
 * checks that by default the output has an XML declaration and keeps namespace declarations from
 * the stylesheet. With options, namespaces and declaration are dropped and the output is indented.
 */
using System;
using System.Xml.Linq;
using IxveNor.Xslt;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace IxveNor.Tests.Xslt
{
    public class XsltProcessorTests
    {
        /// <summary>
        /// The stylesheet declares a namespace x that nothing uses; it shows whether namespace
        /// declarations reach the output.
        /// </summary>
        private const string Stylesheet =
            "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\" xmlns:x=\"urn:unbenutzt\">" +
            "<xsl:template match=\"/\"><ergebnis><name><xsl:value-of select=\"liste/artikel\"/></name></ergebnis></xsl:template>" +
            "</xsl:stylesheet>";

        /// <summary>
        /// A new document for each call, so no call sees the state of another.
        /// </summary>
        private static XDocument Liste() => XDocument.Parse("<liste><artikel nr=\"1\">Tisch</artikel></liste>");

        [Fact]
        public void ProcessTransformsWithXsltString()
        {
            // AddXsltTools registers XsltProcessor so it can be resolved from the service
            // provider.
            var processor = new ServiceCollection().AddXsltTools().BuildServiceProvider().GetRequiredService<XsltProcessor>();

            var result = processor.Process(Liste(), Stylesheet);

            Assert.StartsWith("<?xml", result);
            Assert.Contains("<name>Tisch</name>", result);
            // Without options even an unused namespace declaration from the stylesheet is kept in
            // the output.
            Assert.Contains("urn:unbenutzt", result);
            // The cast picks the overload that takes the stylesheet as a string, and a null
            // stylesheet throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => processor.Process(Liste(), (string)null));
        }

        [Fact]
        public void OptionsReformatAndRemoveNamespaces()
        {
            var processor = new XsltProcessor();

            var plain = processor.Process(Liste(), Stylesheet, new XsltProcessOptions { RemoveNamespaces = true });
            var formatted = processor.Process(Liste(), Stylesheet, new XsltProcessOptions { RemoveNamespaces = true, FormatOutputXml = true });

            // With RemoveNamespaces the XML declaration is gone as well, leaving only the
            // elements.
            Assert.Equal("<ergebnis><name>Tisch</name></ergebnis>", plain);
            // FormatOutputXml indents by two spaces and breaks lines with Environment.NewLine.
            Assert.Equal("<ergebnis>" + Environment.NewLine + "  <name>Tisch</name>" + Environment.NewLine + "</ergebnis>", formatted);
        }
    }
}
