/*
 * Parses compiler output lines of the form tag, path, parenthesised line number, colon, message
 * into LogErrorData. TryParseError strips the tag, cuts the path after its source or header
 * extension, reads the number between the parentheses and keeps the text after the next colon as
 * the message. A line that does not match, or any exception while parsing, gives null.
 */
using System;
using System.Collections.Generic;

using Microsoft.Build.Utilities;
using Microsoft.Build.Framework;

namespace WelroVo.CompilerTask
{
    public class LoggingUtility
    {
        /// <summary>
        /// Prefix for all error messages
        /// </summary>
        public string ErrorTag { get { return _errorTag; } private set { _errorTag = value; } }

        public LogErrorData TryParseError(string line)
        {
            try
            {
                if (line.StartsWith(_errorTag))
                {
                    line = line.Substring(_errorTag.Length);

                    // Get the path portion.
                    int index = -1;
                    string path = "";
                    // ".sch" is checked first because ".sc" is its prefix. Checking ".sc" first
                    // would cut a header path one character short. It counts only where it is the
                    // first ".sc", so a header named in the message does not cut a source path.
                    if ((index = line.IndexOf(".sch")) >= 0 && index == line.IndexOf(".sc"))
                    {
                        path = line.Substring(0, index + 4);
                        line = line.Substring(index + 4);
                    }
                    else if ((index = line.IndexOf(".sc")) >= 0)
                    {
                        path = line.Substring(0, index + 3);
                        line = line.Substring(index + 3);
                    }
                    else
                    {
                        return null;
                    }

                    // Get the line number.
                    index = line.IndexOf(")");
                    string lineNumberSection = line.Substring(0, index + 1);
                    lineNumberSection = lineNumberSection.Replace("(", "");
                    lineNumberSection = lineNumberSection.Replace(")", "");
                    int lineNumber = 0;
                    // A non-numeric section leaves the line number at 0 instead of rejecting the
                    // line.
                    int.TryParse(lineNumberSection, out lineNumber);

                    line = line.Substring(index + 1);
                    // Only the first colon is removed; without one the line is not treated as an
                    // error.
                    index = line.IndexOf(":");
                    if (index >= 0)
                    {
                        line = line.Remove(index, 1);
                        string message = line.Trim();

                        var results = new LogErrorData(path, lineNumber, message);
                        return results;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }

            return null;
        }

        /// <summary>
        /// Static and compared case-sensitively, so the tag is shared by every instance.
        /// </summary>
        private static string _errorTag = "Error: ";
    }

    public class LogErrorData
    {
        public string FilePath { get { return _filePath; } }
        public int LineNumber { get { return _lineNumber; } }
        public string Message { get { return _message; } }
        private string _filePath;
        private int _lineNumber;
        private string _message;

        public LogErrorData(string filePath, int lineNumber, string message)
        {
            this._message = message;
            this._lineNumber = lineNumber;
            this._filePath = filePath;
        }
    }
}
