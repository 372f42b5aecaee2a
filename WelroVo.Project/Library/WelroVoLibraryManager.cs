/*
 * Implements the WelroVo language service. It creates the scanner, colorizer, source, dropdown
 * bars and view filter the editor asks for. It answers parse requests for quick info, completion
 * and method tips by delegating to the SourceFile registered in the shared Project. It listens to
 * solution events so that Project holds the .sc and .sch files of each open project. The first
 * opened project with script files opens one DatabaseMainConnection, which stays open until the
 * solution closes or the service is disposed. Find All References results reach the object library
 * through SetPrecomputedResult.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using LORVIVIO.WelroVo;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace WelroVo.Project.Library
{
    /// <summary>
    /// The WelroVo language service. It hands the editor the scanner, colorizer, source, navigation
    /// bars and view filter of this package, answers parse requests from the project model, and
    /// keeps that model fed with the script files of the open projects, with one intellisense
    /// database for the solution.
    /// </summary>
    [Guid(GuidList.guidWelroVoLanguageString)]
    class WelroVoLibraryManager : LanguageService, IVsSolutionEvents
    {
        /// <summary>
        /// Also serves as the service name and language name in the package's registration
        /// attributes.
        /// </summary>
        public const string LanguageName = "WelroVo";

        private readonly WelroVoLibrary _library;
        /// <summary>
        /// Script file paths found in each open project, kept so that closing the project removes
        /// those paths from Project.
        /// </summary>
        private readonly Dictionary<IVsHierarchy, List<string>> _projects = new Dictionary<IVsHierarchy, List<string>>();
        /// <summary>
        /// Opened by the first project that has script files; set to null again by CloseDatabase.
        /// </summary>
        private DatabaseMainConnection _database;
        private LanguagePreferences _preferences;
        /// <summary>
        /// Dispose unadvises solution events only when this cookie is nonzero.
        /// </summary>
        private uint _solutionEventsCookie;

        /// <summary>
        /// Colours of WelroVoTokenColor 1 to 8, in that order.
        /// </summary>
        private readonly ColorableItem[] _colorableItems =
        {
            new ColorableItem("WelroVo - Keyword", "WelroVo - Keyword", COLORINDEX.CI_BLUE, COLORINDEX.CI_USERTEXT_BK, Color.Empty, Color.Empty, FONTFLAGS.FF_DEFAULT),
            new ColorableItem("WelroVo - Comment", "WelroVo - Comment", COLORINDEX.CI_DARKGREEN, COLORINDEX.CI_USERTEXT_BK, Color.Empty, Color.Empty, FONTFLAGS.FF_DEFAULT),
            new ColorableItem("WelroVo - Identifier", "WelroVo - Identifier", COLORINDEX.CI_SYSPLAINTEXT_FG, COLORINDEX.CI_USERTEXT_BK, Color.Empty, Color.Empty, FONTFLAGS.FF_DEFAULT),
            new ColorableItem("WelroVo - String", "WelroVo - String", COLORINDEX.CI_MAROON, COLORINDEX.CI_USERTEXT_BK, Color.Empty, Color.Empty, FONTFLAGS.FF_DEFAULT),
            new ColorableItem("WelroVo - Number", "WelroVo - Number", COLORINDEX.CI_DARKBLUE, COLORINDEX.CI_USERTEXT_BK, Color.Empty, Color.Empty, FONTFLAGS.FF_DEFAULT),
            new ColorableItem("WelroVo - Global Identifier", "WelroVo - Global Identifier", COLORINDEX.CI_AQUAMARINE, COLORINDEX.CI_USERTEXT_BK, Color.Empty, Color.Empty, FONTFLAGS.FF_DEFAULT),
            new ColorableItem("WelroVo - Native Identifier", "WelroVo - Native Identifier", COLORINDEX.CI_PURPLE, COLORINDEX.CI_USERTEXT_BK, Color.Empty, Color.Empty, FONTFLAGS.FF_DEFAULT),
            new ColorableItem("WelroVo - Preprocessor Keyword", "WelroVo - Preprocessor Keyword", COLORINDEX.CI_DARKGRAY, COLORINDEX.CI_USERTEXT_BK, Color.Empty, Color.Empty, FONTFLAGS.FF_DEFAULT),
        };

        /// <summary>
        /// The package registers this same library with the object manager; SetPrecomputedResult
        /// writes into it.
        /// </summary>
        public WelroVoLibraryManager(WelroVoLibrary library)
        {
            _library = library;
        }

        public override string Name => LanguageName;

        /// <summary>
        /// Every instance reads and writes the one process-wide Project singleton.
        /// </summary>
        public LORVIVIO.WelroVo.Project Project => LORVIVIO.WelroVo.Project.Instance;

        /// <summary>
        /// Subscribes to the solution's events and feeds the projects that are already open. The
        /// package calls it once, when it sites the service.
        /// </summary>
        public void AdviseSolutionEvents()
        {
            // GetService goes through the site, so SetSite must have been called first; without a
            // solution service nothing is subscribed or fed.
            var solution = GetService(typeof(SVsSolution)) as IVsSolution;
            if (solution == null)
                return;
            solution.AdviseSolutionEvents(this, out _solutionEventsCookie);

            IEnumHierarchies projects;
            // An empty type guid combined with EPF_LOADEDINSOLUTION enumerates every loaded
            // project, whatever its type.
            var anyType = Guid.Empty;
            if (ErrorHandler.Failed(solution.GetProjectEnum((uint)__VSENUMPROJFLAGS.EPF_LOADEDINSOLUTION, ref anyType, out projects)))
                return;
            var project = new IVsHierarchy[1];
            uint fetched;
            // Projects that opened before the subscription raise no OnAfterOpenProject, so each
            // one is fed here by hand. The loop stops when Next returns anything other than S_OK
            // or fetches no project.
            while (projects.Next(1, project, out fetched) == VSConstants.S_OK && fetched == 1)
                OnAfterOpenProject(project[0], 0);
        }

        public override void Dispose()
        {
            // Events are unsubscribed before the database closes and the project lists are
            // cleared. SourceFiles already in Project are left there.
            var solution = GetService(typeof(SVsSolution)) as IVsSolution;
            if (solution != null && _solutionEventsCookie != 0)
                solution.UnadviseSolutionEvents(_solutionEventsCookie);
            CloseDatabase();
            _projects.Clear();
            base.Dispose();
        }

        public override LanguagePreferences GetLanguagePreferences()
        {
            // Created and initialized on the first request, then reused.
            if (_preferences == null)
            {
                _preferences = new LanguagePreferences(Site, typeof(WelroVoLibraryManager).GUID, Name);
                _preferences.Init();
            }
            return _preferences;
        }

        public override string GetFormatFilterList()
        {
            return "WelroVo Script (*.sc, *.sch)|*.sc;*.sch";
        }

        public override IScanner GetScanner(IVsTextLines buffer)
        {
            // Each scanner is tied to the file path of its buffer; MarkParameterHelp builds its
            // own scanner the same way.
            return new WelroVoScanner(FilePathUtilities.GetFilePath(buffer));
        }

        public override Colorizer GetColorizer(IVsTextLines buffer)
        {
            // Each colorizer gets a fresh scanner from GetScanner.
            return new WelroVoColorizer(this, buffer, GetScanner(buffer));
        }

        public override Source CreateSource(IVsTextLines buffer)
        {
            var source = new WelroVoSource(this, buffer, GetColorizer(buffer));
            var filePath = FilePathUtilities.GetFilePath(buffer);
            // A source is returned for any buffer, but only script files get a SourceFile in
            // Project. ParseSource then answers other buffers with an empty scope.
            if (LORVIVIO.WelroVo.Project.IsScriptFile(filePath))
                Project.AddSourceFile(filePath).WelroVoSource = source;
            return source;
        }

        public override TypeAndMemberDropdownBars CreateDropDownHelper(IVsTextView forView)
        {
            return new WelroVoTypeAndMemberDropdownBars(this);
        }

        public override ViewFilter CreateViewFilter(CodeWindowManager mgr, IVsTextView newView)
        {
            return new WelroVoViewFilter(Site, mgr, newView, 0, this);
        }

        public override int GetItemCount(out int count)
        {
            // Reports the table's length; GetColorableItem reads that table starting at index 1.
            count = _colorableItems.Length;
            return VSConstants.S_OK;
        }

        public override int GetColorableItem(int index, out IVsColorableItem item)
        {
            // Indexes are 1-based, matching WelroVoTokenColor 1 to 8. Index 1 reads the first
            // entry, and anything outside 1 to the item count gets E_INVALIDARG with a null item.
            if (index < 1 || index > _colorableItems.Length)
            {
                item = null;
                return VSConstants.E_INVALIDARG;
            }
            item = _colorableItems[index - 1];
            return VSConstants.S_OK;
        }

        public override AuthoringScope ParseSource(ParseRequest req)
        {
            // An empty scope is returned for files unknown to Project and for parse reasons not
            // handled below.
            var scope = new WelroVoAuthoringScope(this);
            SourceFile file;
            if (!Project.GetSourceFileFromFilePath(req.FileName, out file))
                return scope;

            // SourceFile methods take a character offset, so the request's line and column are
            // converted first.
            int position = GetPosition(req.Text, req.Line, req.Col);
            switch (req.Reason)
            {
                case ParseReason.QuickInfo:
                    TextSpan span;
                    var description = file.GetQuickInfo(position, out span);
                    // No data tip is added when SourceFile has no description at the position.
                    if (description != null)
                        scope.AddDataTipText(req.Line, req.Col, span, description);
                    break;

                case ParseReason.CompleteWord:
                case ParseReason.DisplayMemberList:
                case ParseReason.MemberSelect:
                case ParseReason.MemberSelectAndHighlightBraces:
                    // DeclarationTypeToIconImageIndex picks the glyph from the declaration's type.
                    // VARIABLE, STRUCTMEMBER and UNKNOWN all fall to its default variable glyph.
                    foreach (var declaration in file.GetRelevantCompletions(position))
                        scope.AddDeclaration(new WelroVoDeclaration(declaration.Identifier, (int)Utils.DeclarationTypeToIconImageIndex(declaration.Type), declaration.Description));
                    break;

                case ParseReason.MethodTip:
                    // The sink learns where names and parameter lists sit on the line before the
                    // candidate methods are added.
                    MarkParameterHelp(req);
                    foreach (var function in file.GetRelevantFunctions(position))
                        scope.AddMethod(function);
                    break;
            }
            return scope;
        }

        /// <summary>
        /// Scans the request's line and tells the sink where method names and their parameter lists
        /// start, go on and end.
        /// </summary>
        private static void MarkParameterHelp(ParseRequest req)
        {
            // Splitting on '\n' alone leaves a trailing '\r' on CRLF lines, which is trimmed
            // before scanning. A line number past the end of the text marks nothing.
            var lines = req.Text.Split('\n');
            if (req.Line >= lines.Length)
                return;

            var scanner = new WelroVoScanner(req.FileName);
            ((IScanner)scanner).SetSource(lines[req.Line].TrimEnd('\r'), 0);
            // Scanning the whole line fills the scanner's LastLine with method-help entries. The
            // TokenInfo of each call is thrown away, so the loop body stays empty.
            int state = 0;
            string text;
            while (scanner.ScanTokenAndProvideInfoAboutIt(new TokenInfo(), ref state, out text))
            {
            }

            foreach (var entry in scanner.LastLine)
            {
                // The span's end is one column past the entry's EndIndex. For example, an entry
                // from 4 to 9 gives iStartIndex 4 and iEndIndex 10.
                var span = new TextSpan { iStartLine = req.Line, iEndLine = req.Line, iStartIndex = entry.StartIndex, iEndIndex = entry.EndIndex + 1 };
                switch (entry.StartState)
                {
                    case StartState.StartName:
                        req.Sink.StartName(span, entry.Text);
                        break;
                    case StartState.StartParameters:
                        req.Sink.StartParameters(span);
                        break;
                    case StartState.NextParameter:
                        req.Sink.NextParameter(span);
                        break;
                    case StartState.EndParameters:
                        req.Sink.EndParameters(span);
                        break;
                }
            }
        }

        /// <summary>
        /// The offset of a line and column in the text.
        /// </summary>
        private static int GetPosition(string text, int line, int col)
        {
            int position = 0;
            for (int i = 0; i < line && position >= 0; i++)
            {
                position = text.IndexOf('\n', position);
                if (position >= 0)
                    position++;
            }
            return position < 0 ? text.Length : position + col;
        }

        public uint GetDocCookie(string filePath)
        {
            // Returns 0 when the running document table service is unavailable.
            var rdt = GetService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
            if (rdt == null)
                return 0;

            IVsHierarchy hierarchy;
            uint itemId, cookie;
            IntPtr docData;
            // RDT_NoLock looks the document up without taking a lock. The returned docData pointer
            // carries a COM reference, which is released at once because only the cookie is kept.
            rdt.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, filePath, out hierarchy, out itemId, out docData, out cookie);
            if (docData != IntPtr.Zero)
                Marshal.Release(docData);
            return cookie;
        }

        public void SetPrecomputedResult(LibraryNode root)
        {
            // WelroVoLibrary.GetList2 fails while this is null, so the result must be set before
            // the Find All References search starts.
            _library.PrecomputedResult = root;
        }

        #region The script files of the open projects

        public int OnAfterOpenProject(IVsHierarchy pHierarchy, int fAdded)
        {
            var files = new List<string>();
            // Walks the whole hierarchy from its root, adding each script file to Project and to
            // this list.
            AddProjectFiles(pHierarchy, VSConstants.VSITEMID_ROOT, files);
            // A project without script files is not recorded and does not open the database.
            if (files.Count == 0)
                return VSConstants.S_OK;

            // Only the first project with script files opens the database, using its own directory
            // and name; later projects share that connection.
            if (_database == null)
            {
                object name, dir;
                pHierarchy.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_Name, out name);
                pHierarchy.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ProjectDir, out dir);
                _database = new DatabaseMainConnection();
                _database.Open((string)dir, (string)name);
            }
            // Opening the same hierarchy again replaces its recorded list.
            _projects[pHierarchy] = files;

            foreach (var filePath in files)
            {
                SourceFile file;
                // Only files not yet initialized are parsed. Exceptions are swallowed, so one
                // failing file does not stop the rest or the project open.
                if (Project.GetSourceFileFromFilePath(filePath, out file) && !file.Initialized)
                {
                    try
                    {
                        file.Parse();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return VSConstants.S_OK;
        }

        public int OnBeforeCloseProject(IVsHierarchy pHierarchy, int fRemoved)
        {
            List<string> files;
            // Only hierarchies recorded by OnAfterOpenProject have paths to remove. The database
            // stays open.
            if (_projects.TryGetValue(pHierarchy, out files))
            {
                _projects.Remove(pHierarchy);
                foreach (var filePath in files)
                    Project.RemoveSourceFile(filePath);
            }
            return VSConstants.S_OK;
        }

        private void CloseDatabase()
        {
            // The field is nulled so that the next project with script files opens a new
            // connection; a second call does nothing.
            if (_database != null)
                _database.Close();
            _database = null;
        }

        private void AddProjectFiles(IVsHierarchy hierarchy, uint itemId, List<string> files)
        {
            string path;
            // Items whose canonical name fails or is not a script file are not added, but their
            // children are still walked.
            if (ErrorHandler.Succeeded(hierarchy.GetCanonicalName(itemId, out path)) && LORVIVIO.WelroVo.Project.IsScriptFile(path))
                OnFileAdded(files, new HierarchyEventArgs(itemId, path));

            object child;
            hierarchy.GetProperty(itemId, (int)__VSHPROPID.VSHPROPID_FirstChild, out child);
            // Depth-first: each child is walked before its next sibling is fetched. The walk ends
            // when the property gives VSITEMID_NIL or a value that is neither int nor uint.
            for (uint childId = ToItemId(child); childId != VSConstants.VSITEMID_NIL; childId = ToItemId(child))
            {
                AddProjectFiles(hierarchy, childId, files);
                hierarchy.GetProperty(childId, (int)__VSHPROPID.VSHPROPID_NextSibling, out child);
            }
        }

        private void OnFileAdded(List<string> files, HierarchyEventArgs args)
        {
            // AddSourceFile returns the existing SourceFile for a known path, so that file keeps
            // its state.
            Project.AddSourceFile(args.Name);
            files.Add(args.Name);
        }

        private static uint ToItemId(object value)
        {
            // Item ids arrive boxed as int or uint. A boxed -1 reinterprets as 0xFFFFFFFF, which
            // is VSITEMID_NIL. Any other value, null included, also becomes VSITEMID_NIL.
            if (value is int)
                return unchecked((uint)(int)value);
            if (value is uint)
                return (uint)value;
            return VSConstants.VSITEMID_NIL;
        }

        /// <summary>
        /// These solution events are acknowledged without any action.
        /// </summary>
        public int OnQueryCloseProject(IVsHierarchy pHierarchy, int fRemoving, ref int pfCancel) => VSConstants.S_OK;
        public int OnAfterLoadProject(IVsHierarchy pStubHierarchy, IVsHierarchy pRealHierarchy) => VSConstants.S_OK;
        public int OnQueryUnloadProject(IVsHierarchy pRealHierarchy, ref int pfCancel) => VSConstants.S_OK;
        public int OnBeforeUnloadProject(IVsHierarchy pRealHierarchy, IVsHierarchy pStubHierarchy) => VSConstants.S_OK;
        public int OnAfterOpenSolution(object pUnkReserved, int fNewSolution) => VSConstants.S_OK;
        public int OnQueryCloseSolution(object pUnkReserved, ref int pfCancel) => VSConstants.S_OK;
        public int OnBeforeCloseSolution(object pUnkReserved) => VSConstants.S_OK;

        public int OnAfterCloseSolution(object pUnkReserved)
        {
            // Closing the solution closes the shared database; the next project with script files
            // opens a new one.
            CloseDatabase();
            return VSConstants.S_OK;
        }

        #endregion
    }
}
