/*
 * Keeps the outlining regions of one buffer current and serves them to the editor. Each buffer
 * change restarts a 300 ms timer; when it fires on a timer thread, ReParse scans the current
 * snapshot, groups comment tokens into blocks and builds code regions through
 * OutliningRegion.ParseTokens. It then stores the new list with its snapshot and raises
 * TagsChanged over the affected span. GetTags reads the last stored list and snapshot.
 */
using System;
using System.Linq;
using System.Timers;
using Antlr4.Runtime;
using LORVIVIO.WelroVo.Antlr4Parser;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Tagging;
using Microsoft.VisualStudio.Utilities;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Editor.OptionsExtensionMethods;

namespace WelroVo.EditorExtensions.Outlining
{
    internal sealed class OutliningTagger : ITagger<IOutliningRegionTag>, IDisposable
    {
        #region Constructor

        /// <summary>
        /// The timer is started at once, so the first parse runs about 300 ms after the tagger is
        /// created.
        /// </summary>
        public OutliningTagger(ITextBuffer buffer, IEditorOptions editorOptions)
        {
            _buffer = buffer;
            _snapshot = buffer.CurrentSnapshot;
            _regions = new List<OutliningRegion>();
            _buffer.Changed += BufferChanged;
            editorOptions.OptionChanged += EditorOptionsChanged;
            _tabSize = editorOptions.GetTabSize();

            _updateTimer = new Timer();
            _updateTimer.Interval = 300.0;
            _updateTimer.Elapsed += (object sender, ElapsedEventArgs args) => {
                // The timer repeats by default, so it is stopped here; otherwise it would fire
                // again every 300 ms while parsing.
                _updateTimer.Stop();
                ReParse();
            };

            _isParsing = false;
            _updateTimer.Start();
        }

        #endregion

        #region Events
        public event EventHandler<SnapshotSpanEventArgs> TagsChanged;
        #endregion

        #region Properties

        public int TabSize {
            get { return _tabSize; }
            private set { _tabSize = value; }
        }
        #endregion

        #region Public Methods

        public IEnumerable<ITagSpan<IOutliningRegionTag>> GetTags(NormalizedSnapshotSpanCollection spans)
        {
            if (spans.Count == 0) {
                yield break;
            }

            // ReParse replaces this reference rather than changing the list, so the local copy
            // stays fixed while this enumeration runs.
            List<OutliningRegion> currentRegions = _regions;
            // The requested lines are taken in the snapshot the regions were parsed from.
            ITextSnapshot snapshot = _snapshot;

            var span = new SnapshotSpan(spans[0].Start, spans[spans.Count - 1].End);
            span = span.TranslateTo(snapshot, SpanTrackingMode.EdgeExclusive);

            int startLine = span.Start.GetContainingLine().LineNumber;
            int endLine = span.End.GetContainingLine().LineNumber;

            foreach (OutliningRegion region in currentRegions) {
                if (region.StartLine.LineNumber > endLine || region.EndLine.LineNumber < startLine) {
                    continue;
                }

                yield return region.AsOutliningRegionTag();
            }
        }
        #endregion

        #region Private Methods
        private void BufferChanged(object sender, TextContentChangedEventArgs e)
        {
            // Restarting the countdown means a parse runs only after 300 ms pass with no further
            // edits.
            _updateTimer.Stop();
            _updateTimer.Start();
        }

        private void ReParse()
        {
            // While a parse is running, the timer is restarted so the parse is retried later
            // instead of two running at once.
            if (_isParsing) {
                _updateTimer.Start();
                return;
            }

            _isParsing = true;

            try {

                ITextSnapshot snapshot = _buffer.CurrentSnapshot;
                List<OutliningRegion> newRegions = new List<OutliningRegion>();

                var inputStream = new NoCaseInputStream(snapshot.GetText());
                var tokenSource = new WelroVoLineScanner(inputStream);

                var token = tokenSource.NextToken();
                List<IToken> noCommentsTokens = new List<IToken>();
                List<List<IToken>> commentBlocks = new List<List<IToken>>();

                List<IToken> commentTokens = null;

                // Comment tokens are split off into blocks and every other token goes to the
                // keyword stream. Consecutive single-line comments share one block until any other
                // token ends it.
                while (token != null && token.Type != WelroVoLineScanner.Eof)
                {
                    switch (token.Type)
                    {
                        case WelroVoLineScanner.MultiLineComment:
                            List<IToken> multiLineComment = new List<IToken>();
                            multiLineComment.Add(token);
                            commentBlocks.Add(multiLineComment);
                            commentTokens = null;
                            break;
                        case WelroVoLineScanner.MultiLineCommentBegin:
                            List<IToken> multiLineCommentToken = new List<IToken>();
                            multiLineCommentToken.Add(token);
                            IToken endToken;

                            // Every token up to the end token, or the end of input, joins this
                            // block, so keywords inside the comment never reach the parser.
                            do {
                                endToken = tokenSource.NextToken();
                                multiLineCommentToken.Add(endToken);
                            }
                            while (endToken.Type != WelroVoLineScanner.MultiLineCommentEnd && endToken.Type != WelroVoLineScanner.Eof);

                            commentBlocks.Add(multiLineCommentToken);
                            commentTokens = null;
                            break;
                        case WelroVoLineScanner.SingleLineComment:
                            if (commentTokens == null) {
                                commentTokens = new List<IToken>();
                                commentBlocks.Add(commentTokens);
                            }

                            commentTokens.Add(token);
                            break;
                        default:
                            commentTokens = null;
                            // Adds the token to the stream
                            noCommentsTokens.Add(token);
                            break;
                    }

                    token = tokenSource.NextToken();
                }

                FindHiddenRegions(commentBlocks, noCommentsTokens, newRegions, snapshot);

                // Old regions are moved into the new snapshot so both sets can be compared; the
                // difference holds the areas that were regions before and are not now.
                List<Span> oldSpans = _regions.ConvertAll(r => r.AsSnapshotSpan().TranslateTo(snapshot, SpanTrackingMode.EdgeExclusive).Span);
                List<Span> newSpans = newRegions.ConvertAll(r => r.AsSnapshotSpan().Span);

                NormalizedSpanCollection oldSpanCollection = new NormalizedSpanCollection(oldSpans);
                NormalizedSpanCollection newSpanCollection = new NormalizedSpanCollection(newSpans);

                NormalizedSpanCollection removed = NormalizedSpanCollection.Difference(oldSpanCollection, newSpanCollection);

                // The changed range runs from the first to the last removed span and is widened by
                // the first and last new spans. Removed [100,200) with new spans starting at 50
                // and ending at 180 gives 50 to 200. With nothing removed and no new regions,
                // start stays above end and no event is raised.
                int changeStart = int.MaxValue;
                int changeEnd = -1;

                if (removed.Count > 0) {
                    changeStart = removed[0].Start;
                    changeEnd = removed[removed.Count - 1].End;
                }

                if (newSpans.Count > 0) {
                    changeStart = Math.Min(changeStart, newSpans[0].Start);
                    changeEnd = Math.Max(changeEnd, newSpans[newSpans.Count - 1].End);
                }

                // The state is stored before the event so handlers that call GetTags see the new
                // regions.
                _snapshot = snapshot;
                _regions = newRegions;

                if(changeStart < changeEnd && TagsChanged != null)
                {
                    var span = new SnapshotSpan(_snapshot, Span.FromBounds(changeStart, changeEnd));
                    var spanArgs = new SnapshotSpanEventArgs(span);
                    TagsChanged(this, spanArgs);
                }
            } catch(Exception) {
            }

            // This line is reached after an exception too, so a failed parse does not block later
            // ones; an exception thrown before the swap leaves the previous regions in place.
            _isParsing = false;
        }

        /// <summary>
        /// Comment regions are added first and code regions from the keyword tree after them, so
        /// the list is not sorted by position.
        /// </summary>
        void FindHiddenRegions(List<List<IToken>> commentBlocks, List<IToken> tokens, List<OutliningRegion> regions, ITextSnapshot snapshot)
        {
            foreach (List<IToken> block in commentBlocks) {
                int start = block[0].StartIndex;

                OutliningRegion newRegion = new OutliningRegion();
                newRegion.StartPoint = new SnapshotPoint(snapshot, start);

                // It's single line so check if it has a line break
                if (block.Count == 1) {
                    string[] split = block[0].Text.Split(new string[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);

                    // A one-token block whose text has no line break gets no region.
                    if (split.Length == 1) {
                        continue;
                    }

                    // StopIndex is the token's last character, so the end lies just past it: a
                    // comment from 10 to 25 spans [10, 26).
                    start = block[0].StopIndex + 1;
                }
                else {
                    start = block.Last().StopIndex + 1;
                }

                newRegion.EndPoint = new SnapshotPoint(snapshot, start);
                newRegion.IsComment = true;
                newRegion.Tagger = this;
                regions.Add(newRegion);
            }


            OutliningRegion tree = new OutliningRegion();

            // ParseTokens drains the token list while building the tree under a root that is never
            // itself returned.
            OutliningRegion.ParseTokens(tokens, snapshot, tree);
            regions.AddRange(GetRegionList(tree));
        }

        /// <summary>
        /// Works depth-first, adding each region before its descendants. Only regions that have an
        /// end on a later line than their start are kept, yet the children of dropped regions are
        /// still searched.
        /// </summary>
        private List<OutliningRegion> GetRegionList(OutliningRegion tree) 
        {
            // Regions that visual studio should be collapsing on.
            List<OutliningRegion> regionsOutput = new List<OutliningRegion>(tree.Children.Count);

            foreach (OutliningRegion region in tree.Children) {
                if (region.IsComplete && region.StartLine.LineNumber != region.EndLine.LineNumber) {
                    regionsOutput.Add(region);
                }

                if (region.Children.Count == 0) {
                    continue;
                }

                regionsOutput.AddRange(GetRegionList(region));
            }

            foreach (OutliningRegion region in regionsOutput) {
                region.Tagger = this;
            }

            return regionsOutput;
        }

        public void Dispose()
        {
            _updateTimer.Stop();
            _buffer.Changed -= BufferChanged;
        }

        private void EditorOptionsChanged(object sender, EditorOptionChangedEventArgs e) {
            IEditorOptions editorOptions = sender as IEditorOptions;

            if (editorOptions == null) {
                return;
            }

            // Tags are built on each GetTags call, so the new size applies from the next request.
            _tabSize = editorOptions.GetTabSize();
        }
        #endregion

        #region Member Variables

        private ITextBuffer _buffer;
        private ITextSnapshot _snapshot;
        private List<OutliningRegion> _regions;
        private System.Timers.Timer _updateTimer;
        private bool _isParsing;
        private int _tabSize;

        #endregion
    }
}
