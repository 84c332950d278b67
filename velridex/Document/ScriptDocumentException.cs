/*
 * Exception that carries its problems as a list of document errors.
 */
using System;
using System.Collections.Generic;

namespace velridex.Document {
    public class ScriptDocumentException : Exception
    {
        public List<ScriptDocumentError> Errors;
    }
}
