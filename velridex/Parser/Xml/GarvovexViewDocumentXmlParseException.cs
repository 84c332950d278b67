/*
 * Exception with a message only, thrown when document XML cannot be read.
 */
using System;

namespace velridex.Parser.Xml
{
    public class GarvovexViewDocumentXmlParseException : Exception
    {
        public GarvovexViewDocumentXmlParseException(string msg) : base(msg) {}
    }
}
