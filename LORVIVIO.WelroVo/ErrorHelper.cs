/*
 * Reports parse errors in two places: as an error tag on the text view's buffer and as an
 * ErrorTask in the Error List. AddError builds the task and wires its Navigate event to
 * OpenDocumentAndNavigateTo. It then tags from the given position to the end of the line, and only
 * after that adds and shows the task. ClearErrors removes the tags and the tasks for one file. The
 * parameterless constructor leaves every field null, so AddError then does nothing.
 */
namespace LORVIVIO.WelroVo {
    using System;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.OLE.Interop;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.VisualStudio.Text;
    using Microsoft.VisualStudio.Text.Editor;
    using Microsoft.VisualStudio.Text.Tagging;
    using Microsoft.VisualStudio.Text.Adornments;
    using Microsoft.VisualStudio.Text.Operations;
    using Microsoft.VisualStudio.TextManager.Interop;
    using Microsoft.VisualStudio.Utilities;

    public class ErrorHelper
    {
        private SimpleTagger<ErrorTag> _errorTagger;
        private ErrorListProvider _provider;
        private IWpfTextView _textView;

        public ErrorHelper()
        {
        }

        public ErrorHelper(IWpfTextView textView, IErrorProviderFactory errorProviderFactory, System.IServiceProvider serviceProvider)
        {
            _textView = textView;
            _provider = new ErrorListProvider(serviceProvider);

            _errorTagger = errorProviderFactory.GetErrorTagger(_textView.TextBuffer);
        }

        public void AddError(string file, int position, int line, int col, string message)
        {
            if (_provider != null)
            {
                // Any exception inside is swallowed, so a failed lookup adds neither tag nor task.
                try
                {
                    ErrorTask errorTask = new ErrorTask()
                    {
                        ErrorCategory = TaskErrorCategory.Error,
                        Category      = TaskCategory.BuildCompile,
                        Text          = message,
                        Document      = file,
                        Line          = line,
                        Column        = col,
                    };

                    // Activating the task in the Error List raises Navigate. The handler reads the
                    // task's own Document, Line and Column rather than the values captured here.
                    errorTask.Navigate += (sender, e) =>
                    {
                        TaskListItem task = sender as TaskListItem;
                        if (task == null)
                            throw new ArgumentException("sender");
                        OpenDocumentAndNavigateTo(task.Document, task.Line, task.Column);
                    };

                    // Looks the line up in the view's snapshot, so line is zero-based and must
                    // exist there; otherwise the call throws and the error is dropped.
                    ITextSnapshotLine lineSnapshot = _textView.TextSnapshot.GetLineFromLineNumber(line);
                    // Example: a 40-character line with col 10 gives a 30-character span from
                    // position. A col past the line's end makes length negative, and the error is
                    // dropped before any task is added.
                    int length = lineSnapshot.Length - col;

                    if (length < 0) return;

                    // EdgeInclusive lets the tagged span widen when text is typed at either edge.
                    ITrackingSpan tracking = _textView.TextBuffer.CurrentSnapshot.CreateTrackingSpan(position, length, SpanTrackingMode.EdgeInclusive);
                    _errorTagger.CreateTagSpan(tracking, new ErrorTag("Parse error:", message));

                    _provider.Tasks.Add(errorTask);
                    _provider.Show();
                }
                catch (Exception)
                {
                }
            }
        }

        public void ClearErrors(string file)
        {
            // The predicate accepts every tag, so all error tags in this buffer are removed,
            // whatever file is passed.
            _errorTagger.RemoveTagSpans((x) => { return true; });

            // Removing at i shifts later tasks down, so i steps back to visit the task that moved
            // into slot i.
            for (int i = 0; i < _provider.Tasks.Count; ++i)
            {
                ErrorTask task = _provider.Tasks[i] as ErrorTask;

                if (task != null && task.Document == file)
                {
                    _provider.Tasks.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Opens the file in its code view through its project, gets the document's text buffer
        /// directly or through IVsTextBufferProvider, and moves the caret there. Each failed step
        /// returns quietly, except a failing GetTextBuffer, which throws.
        /// </summary>
        public static void OpenDocumentAndNavigateTo(string path, int line, int column)
        {
            // Get the open document service
            IVsUIShellOpenDocument openDoc =
                Package.GetGlobalService(typeof(IVsUIShellOpenDocument))
                as IVsUIShellOpenDocument;
            if (openDoc == null)
                return;

            // Open the source file
            Guid viewGuid = VSConstants.LOGVIEWID_Code; // Open file using the code view
            IVsWindowFrame frame;
            Microsoft.VisualStudio.OLE.Interop.IServiceProvider provider;
            IVsUIHierarchy hierarchy;
            uint itemID;
            if (ErrorHandler.Failed(
                openDoc.OpenDocumentViaProject(path, ref viewGuid, out provider,
                out hierarchy, out itemID, out frame)) || frame == null)
            {
                return;
            }

            // Open the source text buffer
            object source;
            frame.GetProperty((int)__VSFPROPID.VSFPROPID_DocData, out source);
            VsTextBuffer buffer = source as VsTextBuffer;
            if (buffer == null)
            {
                // Get the text buffer
                IVsTextBufferProvider textBufferProvider = source as IVsTextBufferProvider;
                if (textBufferProvider != null)
                {
                    IVsTextLines textLines;
                    ErrorHandler.ThrowOnFailure(textBufferProvider.GetTextBuffer(out textLines));
                    buffer = textLines as VsTextBuffer;
                    if (buffer == null)
                    {
                        return;
                    }
                }
            }

            // Still null when the document data is neither a VsTextBuffer nor a buffer provider.
            if (buffer == null)
                return;

            // Navigate to the position
            IVsTextManager mgr =
                Package.GetGlobalService(typeof(VsTextManagerClass))
                as IVsTextManager;
            if (mgr == null)
                return;
            // Start and end are the same point, so the caret lands there with nothing selected.
            mgr.NavigateToLineAndColumn(buffer, ref viewGuid,
                line, column, line, column);
        }
    }
}
