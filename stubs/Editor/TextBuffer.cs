// Stand-in for the editor's text model (the IDE hands in the real one): a buffer of fixed text with
// its property bag and Changed event, its snapshot and snapshot lines. Only the members that the
// outlining parts and SnapshotPoint/SnapshotSpan call do work; the others throw NotSupportedException.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Utilities;

namespace WelroVo.EditorStandIn
{
    public class TextBuffer : ITextBuffer
    {
        public TextBuffer(string text)
        {
            CurrentSnapshot = new TextSnapshot(this, text);
        }

        public PropertyCollection Properties { get; } = new PropertyCollection();
        public ITextSnapshot CurrentSnapshot { get; }

        /// <summary>
        /// Changed is never raised, because every edit method throws; the real buffer raises it
        /// after each edit.
        /// </summary>
        public event EventHandler<TextContentChangedEventArgs> Changed;

        public IContentType ContentType => throw new NotSupportedException();
        public bool EditInProgress => throw new NotSupportedException();
        public event EventHandler<SnapshotSpanEventArgs> ReadOnlyRegionsChanged { add { } remove { } }
        public event EventHandler<TextContentChangedEventArgs> ChangedLowPriority { add { } remove { } }
        public event EventHandler<TextContentChangedEventArgs> ChangedHighPriority { add { } remove { } }
        public event EventHandler<TextContentChangingEventArgs> Changing { add { } remove { } }
        public event EventHandler PostChanged { add { } remove { } }
        public event EventHandler<ContentTypeChangedEventArgs> ContentTypeChanged { add { } remove { } }
        public void ChangeContentType(IContentType newContentType, object editTag) => throw new NotSupportedException();
        public bool CheckEditAccess() => throw new NotSupportedException();
        public void TakeThreadOwnership() => throw new NotSupportedException();
        public ITextEdit CreateEdit(EditOptions options, int? reiteratedVersionNumber, object editTag) => throw new NotSupportedException();
        public ITextEdit CreateEdit() => throw new NotSupportedException();
        public IReadOnlyRegionEdit CreateReadOnlyRegionEdit() => throw new NotSupportedException();
        public ITextSnapshot Insert(int position, string text) => throw new NotSupportedException();
        public ITextSnapshot Delete(Span deleteSpan) => throw new NotSupportedException();
        public ITextSnapshot Replace(Span replaceSpan, string replaceWith) => throw new NotSupportedException();
        public bool IsReadOnly(int position) => throw new NotSupportedException();
        public bool IsReadOnly(int position, bool isEdit) => throw new NotSupportedException();
        public bool IsReadOnly(Span span) => throw new NotSupportedException();
        public bool IsReadOnly(Span span, bool isEdit) => throw new NotSupportedException();
        public NormalizedSpanCollection GetReadOnlyExtents(Span span) => throw new NotSupportedException();
    }

    public class TextSnapshot : ITextSnapshot
    {
        private readonly string _text;
        private readonly List<TextSnapshotLine> _lines = new List<TextSnapshotLine>();

        public TextSnapshot(ITextBuffer buffer, string text)
        {
            TextBuffer = buffer;
            _text = text;
            int start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                // Only "\r\n", a lone '\r' and a lone '\n' end a line here. The real text model
                // also breaks lines at U+0085, U+2028 and U+2029, so text holding those characters
                // has fewer lines in this stub.
                int breakLength = text[i] == '\r' && i + 1 < text.Length && text[i + 1] == '\n' ? 2 : (text[i] == '\r' || text[i] == '\n' ? 1 : 0);
                if (breakLength > 0)
                {
                    _lines.Add(new TextSnapshotLine(this, _lines.Count, start, i - start));
                    i += breakLength - 1;
                    start = i + 1;
                }
            }
            _lines.Add(new TextSnapshotLine(this, _lines.Count, start, text.Length - start));
        }

        public ITextBuffer TextBuffer { get; }
        public int Length => _text.Length;
        public string GetText(Span span) => _text.Substring(span.Start, span.Length);
        public string GetText(int startIndex, int length) => _text.Substring(startIndex, length);
        public string GetText() => _text;
        public ITextSnapshotLine GetLineFromPosition(int position) => _lines[GetLineNumberFromPosition(position)];

        public int GetLineNumberFromPosition(int position)
        {
            if (position < 0 || position > _text.Length)
                throw new ArgumentOutOfRangeException(nameof(position));
            int line = 0;
            while (line + 1 < _lines.Count && _lines[line + 1].Start.Position <= position)
                line++;
            return line;
        }

        public int LineCount => throw new NotSupportedException();
        public IEnumerable<ITextSnapshotLine> Lines => throw new NotSupportedException();
        public char this[int position] => throw new NotSupportedException();
        public char[] ToCharArray(int startIndex, int length) => throw new NotSupportedException();
        public void CopyTo(int sourceIndex, char[] destination, int destinationIndex, int count) => throw new NotSupportedException();
        public ITextSnapshotLine GetLineFromLineNumber(int lineNumber) => throw new NotSupportedException();
        public IContentType ContentType => throw new NotSupportedException();
        public ITextVersion Version => throw new NotSupportedException();
        public ITrackingPoint CreateTrackingPoint(int position, PointTrackingMode trackingMode) => throw new NotSupportedException();
        public ITrackingPoint CreateTrackingPoint(int position, PointTrackingMode trackingMode, TrackingFidelityMode trackingFidelity) => throw new NotSupportedException();
        public ITrackingSpan CreateTrackingSpan(Span span, SpanTrackingMode trackingMode) => throw new NotSupportedException();
        public ITrackingSpan CreateTrackingSpan(Span span, SpanTrackingMode trackingMode, TrackingFidelityMode trackingFidelity) => throw new NotSupportedException();
        public ITrackingSpan CreateTrackingSpan(int start, int length, SpanTrackingMode trackingMode) => throw new NotSupportedException();
        public ITrackingSpan CreateTrackingSpan(int start, int length, SpanTrackingMode trackingMode, TrackingFidelityMode trackingFidelity) => throw new NotSupportedException();
        public void Write(TextWriter writer, Span span) => throw new NotSupportedException();
        public void Write(TextWriter writer) => throw new NotSupportedException();
    }

    public class TextSnapshotLine : ITextSnapshotLine
    {
        private readonly int _start;

        public TextSnapshotLine(ITextSnapshot snapshot, int lineNumber, int start, int length)
        {
            Snapshot = snapshot;
            LineNumber = lineNumber;
            _start = start;
            Length = length;
        }

        public ITextSnapshot Snapshot { get; }
        public int LineNumber { get; }
        public int Length { get; }
        public SnapshotPoint Start => new SnapshotPoint(Snapshot, _start);
        public string GetText() => Snapshot.GetText(_start, Length);
        public int LineBreakLength => throw new NotSupportedException();
        public int LengthIncludingLineBreak => throw new NotSupportedException();
        public SnapshotPoint End => throw new NotSupportedException();
        public SnapshotPoint EndIncludingLineBreak => throw new NotSupportedException();
        public SnapshotSpan Extent => throw new NotSupportedException();
        public SnapshotSpan ExtentIncludingLineBreak => throw new NotSupportedException();
        public string GetTextIncludingLineBreak() => throw new NotSupportedException();
        public string GetLineBreakText() => throw new NotSupportedException();
    }
}
