/*
 * Represents foldable spans as a tree of regions over one snapshot and builds the editor tags for
 * them. ParseTokens takes tokens off the front of a shared list, opening a child region on each
 * start keyword and closing the nearest enclosing region whose expected end keyword matches. The
 * tagger then flattens the tree and calls AsOutliningRegionTag, which reads the tab size through
 * Tagger, so Tagger must be set before any tag is built.
 */
using System;
using System.Collections.Generic;
using Antlr4.Runtime;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Tagging;

namespace WelroVo.EditorExtensions.Outlining
{
    internal class OutliningRegion
    {
        public OutliningRegion() {
            _children = new List<OutliningRegion>();
        }

        public SnapshotPoint StartPoint { 
            get { return _startPoint; } 
            set { _startPoint = value; }
        }

        public SnapshotPoint EndPoint { 
            get { return _endPoint; }
            set { _endPoint = value; }
        }

        public ITextSnapshotLine StartLine {
            get { return StartPoint.GetContainingLine(); }
        }

        public ITextSnapshotLine EndLine {
            get { return EndPoint.GetContainingLine(); }
        }

        public string InnerText {
            get {
                int start = _startPoint.Position;
                // The end character is included: start 4 and end 10 give 7 characters, positions 4
                // through 10.
                int length = (_endPoint.Position - _startPoint.Position) + 1;

                return StartPoint.Snapshot.GetText(start, length);
            }
        }

        /// <summary>
        /// A default SnapshotPoint has no snapshot, so a region counts as complete only after its
        /// EndPoint has been assigned.
        /// </summary>
        public bool IsComplete {
            get { return _endPoint.Snapshot != null; }
        }

        public OutliningTagger Tagger {
            get { return _tagger; }
            set { _tagger = value;  }
        }

        public bool IsComment {
            get { return _isComment; }
            set { _isComment = value; }
        }

        public OutliningRegion Parent {
            get { return _parent; }
            set { _parent = value; }
        }

        public List<OutliningRegion> Children {
            get { return _children; }
            set { _children = value; }
        }

        /// <summary>
        /// The list is mutated and shared by every nested call, so when a nested call returns, the
        /// caller continues with whatever tokens remain. Keyword tests upper-case the token text,
        /// so keywords match in any case.
        /// </summary>
        public static void ParseTokens(IList<IToken> tokens, ITextSnapshot snapshot, OutliningRegion root)
        {
            while (tokens.Count > 0) {
                IToken token = tokens[0];
                tokens.RemoveAt(0);

                if (IsRegionStart(token)) {
                    OutliningRegion region = new OutliningRegion();
                    region.Parent = root;
                    root.Children.Add(region);

                    region.StartPoint = new SnapshotPoint(snapshot, token.StartIndex);
                    region._expectedEndTag = GetEndString(token);
                    // The tokens that follow are parsed as children of the new region until an end
                    // keyword returns from this call or the list runs out.
                    ParseTokens(tokens, snapshot, region);
                }
                else if (IsRegionEnd(token)) {
                    // Walk from the innermost open region outward until one expects this end
                    // keyword. Example: for IF … FOR … ENDIF, the FOR region expects ENDFOR and is
                    // passed over, so ENDIF closes the IF region and the FOR region is left
                    // without an end.
                    OutliningRegion currentRegion = root;
                    bool foundMatchingToken = false;

                    while (currentRegion != null && !foundMatchingToken) {
                        foundMatchingToken = String.Equals(currentRegion._expectedEndTag, token.Text.ToUpper());

                        if (!foundMatchingToken) {
                            currentRegion = currentRegion.Parent;
                        }
                    }
                    
                    // A SnapshotSpan excludes its end point, so the collapsed span stops just
                    // before the end keyword and that keyword stays visible.
                    if (foundMatchingToken) {
                        // The end point is the first character of the end keyword.
                        currentRegion.EndPoint = new SnapshotPoint(snapshot, token.StartIndex);
                    }

                    // A match on a real region returns from this one call only; the caller's loop
                    // then carries on under its own root.
                    if (currentRegion != null && currentRegion.Parent != null) {
                        return;
                    }

                    if (currentRegion != null) {
                        ParseTokens(tokens, snapshot, currentRegion);
                    }
                    else {
                        // An end keyword that no open region expects is skipped, and parsing goes
                        // on under the same root.
                        ParseTokens(tokens, snapshot, root);
                    }
                }
            }        
        }

        public TagSpan<IOutliningRegionTag> AsOutliningRegionTag()
        {
            SnapshotSpan span = AsSnapshotSpan();
            string text = span.GetText();

            // This is the text on the start line before StartPoint. Its trailing whitespace is
            // prepended below so the first line carries its real indentation into the dedent; for
            // "    IF x", the four spaces are added.
            string offset = StartLine.GetText().Substring(0, StartPoint - StartLine.Start);

            // Prepend whitespace in the original string
            for (int i = offset.Length - 1; i >= 0; i--)
            {
                if (!Char.IsWhiteSpace(offset[i]))
                {
                    break;
                }

                text = offset[i] + text;
            }

            // Store the lines
            string[] lines = text.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            // Each tab becomes TabSize spaces rather than advancing to the next tab stop, so
            // GetIndentation counts tabs and spaces in one unit.
            string tabString = new string(' ', Tagger.TabSize);

            // Skip empty lines at the beginning of the text
            int startLine = 0;
            while (startLine < lines.Length && string.IsNullOrWhiteSpace(lines[startLine]))
            {
                startLine++;
            }

            // Get only 25 lines
            string[] lines_subset = new string[Math.Min(lines.Length - startLine, 25)];

            for (int i = 0; i < lines_subset.Length; i++)
            {
                lines_subset[i] = lines[i + startLine].Replace("\t", tabString);
            }

            // Remove whitespace from every line
            int indentation = int.MaxValue;
            foreach (string line in lines_subset)
            {
                indentation = Math.Min(indentation, GetIndentation(line));
            }

            // Copy the lines for output
            System.Text.StringBuilder sb = new System.Text.StringBuilder(text.Length);

            for (int i = 0; i < lines_subset.Length; i++)
            {
                // When lines were cut off, the last kept slot is replaced by an ellipsis, so 40
                // remaining lines give 24 printed lines followed by "...".
                if (i == lines_subset.Length - 1 && lines_subset.Length != (lines.Length - startLine))
                {
                    sb.Append("...");
                }
                else
                {
                    string substr = string.Empty;

                    // Lines no longer than the common indentation, such as blank ones, become
                    // empty lines.
                    if (lines_subset[i].Length > indentation)
                    {
                        substr = lines_subset[i].Substring(indentation);
                    }

                    sb.AppendLine(substr);
                }
            }

            // The collapsed form shows the first kept line trimmed, or a fixed comment marker for
            // comment regions.
            string firstLine = lines_subset[0].Trim();

            if (IsComment)
            {
                firstLine = "/**/";
            }

            string output_text = sb.ToString();
            // The tag is not collapsed by default and is not an implementation region; the
            // dedented lines serve as its hover text.
            var ort = new OutliningRegionTag(false, false, firstLine, output_text);

            return new TagSpan<IOutliningRegionTag>(span, ort);
        }

        public SnapshotSpan AsSnapshotSpan() {
            return new SnapshotSpan(StartPoint, EndPoint);
        }

        #region Private Methods

        private string GetCollapsedText() {
            return "...";
        }

        /// <summary>
        /// Counts leading whitespace: "   x" gives 3, while a line made only of whitespace, or an
        /// empty one, gives int.MaxValue.
        /// </summary>
        private static int GetIndentation(string s)
        {
            int count = 0;

            for (; count < s.Length && Char.IsWhiteSpace(s[count]); count++) ;

            if (count == s.Length)
            {
                return int.MaxValue;
            }

            return count;
        }

        private static bool IsRegionStart(IToken token) {
            return _regionStarts.Contains(token.Text.ToUpper());
        }

        private static bool IsRegionEnd(IToken token) {
            return _regionEnds.Contains(token.Text.ToUpper());
        }

        private static HashSet<string> CreateRegionStarts() {
            return new HashSet<string>() { "SCOPE", "IF", "WHILE", "REPEAT", "FOR", "SWITCH", "SCRIPT", "GLOBALS", "STRUCT", "PROC", "FUNC", "ENUM", "#IF", "#IFDEF" };
        }

        private static HashSet<string> CreateRegionEnds() {
            return new HashSet<string>() { "ENDSCOPE", "ENDIF", "ENDWHILE", "ENDREPEAT", "ENDFOR", "ENDSWITCH", "ENDSCRIPT", "ENDGLOBALS", "ENDSTRUCT", "ENDPROC", "ENDFUNC", "ENDENUM", "#ENDIF" };
        }

        /// <summary>
        /// Both #IF and #IFDEF expect #ENDIF, so the same keyword closes either one.
        /// </summary>
        private static Dictionary<string, string> CreateRegionMap() {
            var dictionary = new Dictionary<string, string>();
            dictionary["SCOPE"] = "ENDSCOPE";
            dictionary["IF"] = "ENDIF";
            dictionary["WHILE"] = "ENDWHILE";
            dictionary["REPEAT"] = "ENDREPEAT";
            dictionary["FOR"] = "ENDFOR";
            dictionary["SWITCH"] = "ENDSWITCH";
            dictionary["SCRIPT"] = "ENDSCRIPT";
            dictionary["GLOBALS"] = "ENDGLOBALS";
            dictionary["STRUCT"] = "ENDSTRUCT";
            dictionary["PROC"] = "ENDPROC";
            dictionary["FUNC"] = "ENDFUNC";
            dictionary["ENUM"] = "ENDENUM";
            dictionary["#IF"] = "#ENDIF";
            dictionary["#IFDEF"] = "#ENDIF";
            return dictionary;
        }

        private static string GetEndString(IToken token) {
            string endString = null;

            if (!_regionMap.TryGetValue(token.Text.ToUpper(), out endString)) {
                return null;
            }

            return endString;
        }

        #endregion

        #region Static Variables

        private static HashSet<string> _regionStarts = CreateRegionStarts();
        private static HashSet<string> _regionEnds = CreateRegionEnds();
        private static Dictionary<string, string> _regionMap = CreateRegionMap();
        
        #endregion

        #region Member Variables

        private SnapshotPoint _startPoint;
        private SnapshotPoint _endPoint;
        private bool _isComment;
        private OutliningTagger _tagger;
        private OutliningRegion _parent;
        private List<OutliningRegion> _children;
        /// <summary>
        /// Holds the upper-cased end keyword that closes this region, set from the start keyword in
        /// ParseTokens. It stays null on the tree root, so no end keyword ever matches the root.
        /// </summary>
        private string  _expectedEndTag; 

        #endregion
    }
}
