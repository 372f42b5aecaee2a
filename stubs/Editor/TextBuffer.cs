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

        public event EventHandler<TextContentChangedEventArgs> Changed;

        public IContentType ContentType => throw new NotSupportedException();
        public bool EditInProgress => false;
        public event EventHandler<SnapshotSpanEventArgs> ReadOnlyRegionsChanged { add { } remove { } }
        public event EventHandler<TextContentChangedEventArgs> ChangedLowPriority { add { } remove { } }
        public event EventHandler<TextContentChangedEventArgs> ChangedHighPriority { add { } remove { } }
        public event EventHandler<TextContentChangingEventArgs> Changing { add { } remove { } }
        public event EventHandler PostChanged { add { } remove { } }
        public event EventHandler<ContentTypeChangedEventArgs> ContentTypeChanged { add { } remove { } }
        public void ChangeContentType(IContentType newContentType, object editTag) => throw new NotSupportedException();
        public bool CheckEditAccess() => false;
        public void TakeThreadOwnership() { }
        public ITextEdit CreateEdit(EditOptions options, int? reiteratedVersionNumber, object editTag) => throw new NotSupportedException();
        public ITextEdit CreateEdit() => throw new NotSupportedException();
        public IReadOnlyRegionEdit CreateReadOnlyRegionEdit() => throw new NotSupportedException();
        public ITextSnapshot Insert(int position, string text) => throw new NotSupportedException();
        public ITextSnapshot Delete(Span deleteSpan) => throw new NotSupportedException();
        public ITextSnapshot Replace(Span replaceSpan, string replaceWith) => throw new NotSupportedException();
        public bool IsReadOnly(int position) => true;
        public bool IsReadOnly(int position, bool isEdit) => true;
        public bool IsReadOnly(Span span) => true;
        public bool IsReadOnly(Span span, bool isEdit) => true;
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
                int breakLength = text[i] == '\r' && i + 1 < text.Length && text[i + 1] == '\n' ? 2 : (text[i] == '\r' || text[i] == '\n' ? 1 : 0);
                if (breakLength > 0)
                {
                    _lines.Add(new TextSnapshotLine(this, _lines.Count, start, i - start, breakLength));
                    i += breakLength - 1;
                    start = i + 1;
                }
            }
            _lines.Add(new TextSnapshotLine(this, _lines.Count, start, text.Length - start, 0));
        }

        public ITextBuffer TextBuffer { get; }
        public int Length => _text.Length;
        public int LineCount => _lines.Count;
        public IEnumerable<ITextSnapshotLine> Lines => _lines;
        public char this[int position] => _text[position];
        public string GetText(Span span) => _text.Substring(span.Start, span.Length);
        public string GetText(int startIndex, int length) => _text.Substring(startIndex, length);
        public string GetText() => _text;
        public char[] ToCharArray(int startIndex, int length) => _text.ToCharArray(startIndex, length);
        public void CopyTo(int sourceIndex, char[] destination, int destinationIndex, int count) => _text.CopyTo(sourceIndex, destination, destinationIndex, count);

        public ITextSnapshotLine GetLineFromLineNumber(int lineNumber) => _lines[lineNumber];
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

        public IContentType ContentType => throw new NotSupportedException();
        public ITextVersion Version => throw new NotSupportedException();
        public ITrackingPoint CreateTrackingPoint(int position, PointTrackingMode trackingMode) => throw new NotSupportedException();
        public ITrackingPoint CreateTrackingPoint(int position, PointTrackingMode trackingMode, TrackingFidelityMode trackingFidelity) => throw new NotSupportedException();
        public ITrackingSpan CreateTrackingSpan(Span span, SpanTrackingMode trackingMode) => throw new NotSupportedException();
        public ITrackingSpan CreateTrackingSpan(Span span, SpanTrackingMode trackingMode, TrackingFidelityMode trackingFidelity) => throw new NotSupportedException();
        public ITrackingSpan CreateTrackingSpan(int start, int length, SpanTrackingMode trackingMode) => throw new NotSupportedException();
        public ITrackingSpan CreateTrackingSpan(int start, int length, SpanTrackingMode trackingMode, TrackingFidelityMode trackingFidelity) => throw new NotSupportedException();
        public void Write(TextWriter writer, Span span) => writer.Write(GetText(span));
        public void Write(TextWriter writer) => writer.Write(_text);
    }

    public class TextSnapshotLine : ITextSnapshotLine
    {
        private readonly int _start;

        public TextSnapshotLine(ITextSnapshot snapshot, int lineNumber, int start, int length, int lineBreakLength)
        {
            Snapshot = snapshot;
            LineNumber = lineNumber;
            _start = start;
            Length = length;
            LineBreakLength = lineBreakLength;
        }

        public ITextSnapshot Snapshot { get; }
        public int LineNumber { get; }
        public int Length { get; }
        public int LineBreakLength { get; }
        public int LengthIncludingLineBreak => Length + LineBreakLength;
        public SnapshotPoint Start => new SnapshotPoint(Snapshot, _start);
        public SnapshotPoint End => new SnapshotPoint(Snapshot, _start + Length);
        public SnapshotPoint EndIncludingLineBreak => new SnapshotPoint(Snapshot, _start + LengthIncludingLineBreak);
        public SnapshotSpan Extent => new SnapshotSpan(Snapshot, _start, Length);
        public SnapshotSpan ExtentIncludingLineBreak => new SnapshotSpan(Snapshot, _start, LengthIncludingLineBreak);
        public string GetText() => Snapshot.GetText(_start, Length);
        public string GetTextIncludingLineBreak() => Snapshot.GetText(_start, LengthIncludingLineBreak);
        public string GetLineBreakText() => Snapshot.GetText(_start + Length, LineBreakLength);
    }
}
