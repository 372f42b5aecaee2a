// Does the IDE's part for what runs without its WPF shell, through the entry points the IDE calls:
//   EditorHost <script.sc|.sch>           adds the script project's files to the project model as the
//                                         language service does, then prints the script's coloured
//                                         tokens, outlining regions, navigation bar and quick info.
//   EditorHost --properties <project>     opens the project through the package's project factory and
//                                         shows the configuration pages its node lists, one tab each,
//                                         with one Apply button.
using System;
using System.Collections;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using LORVIVIO.WelroVo;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Tagging;
using Microsoft.VisualStudio.TextManager.Interop;
using WelroVo.EditorStandIn;
using WelroVo.Project;
using WelroVo.Project.Library;

namespace WelroVo.Examples
{
    static class Program
    {
        /// <summary>
        /// The single-threaded apartment is needed by the Windows Forms window and by the COM
        /// property pages that ShowPropertyPages hosts; the script path uses neither but runs on
        /// the same thread.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "--properties")
                return ShowPropertyPages(Path.GetFullPath(args[1]));
            if (args.Length == 1)
                return ShowScript(Path.GetFullPath(args[0]));
            // Any other argument count, including none, prints the usage and exits with 2; the two
            // working paths return 0 or let an exception end the process.
            Console.WriteLine("usage: EditorHost <script> | EditorHost --properties <project>");
            return 2;
        }

        /// <summary>
        /// Every script of the project is added to the shared project model and parsed before
        /// anything is asked. Identifier colours, the navigation bar and quick info can then
        /// resolve names declared in other files. The script's text is read once and then walked by
        /// four views in turn.
        /// </summary>
        static int ShowScript(string scriptPath)
        {
            var model = LORVIVIO.WelroVo.Project.Instance;
            var dir = Path.GetDirectoryName(scriptPath);
            // The project file is looked for in the script's folder, then one level up only. For
            // example, for C:\p\src\a.sc with C:\p\x.scproj, the first search finds nothing and
            // the second finds x.scproj.
            var projectFile = Directory.GetFiles(dir, "*.scproj").FirstOrDefault() ?? Directory.GetFiles(Path.GetDirectoryName(dir), "*.scproj").FirstOrDefault();
            var projectDir = projectFile != null ? Path.GetDirectoryName(projectFile) : dir;
            // The pattern also matches names such as .scproj, so IsScriptFile decides which files
            // count as scripts.
            var files = Directory.GetFiles(projectDir, "*.sc*", SearchOption.AllDirectories).Where(LORVIVIO.WelroVo.Project.IsScriptFile).ToList();
            // The comparison is exact string equality on full paths, so a script outside the
            // project folder, or listed with other casing, is added on its own.
            if (!files.Contains(scriptPath))
                files.Add(scriptPath);
            foreach (var file in files)
                model.AddSourceFile(file);
            // Parsing starts only after every file is added, so each file's parse can see the
            // others.
            foreach (var file in model.GetSourceFiles())
                file.Parse();

            var text = File.ReadAllText(scriptPath);
            // rawLines keep their '\r' so that PositionOf counts the full line break. For
            // "a\r\nbc", rawLines is ["a\r", "bc"] and lines is ["a", "bc"].
            var rawLines = text.Split('\n');
            var lines = rawLines.Select(l => l.TrimEnd('\r')).ToArray();
            var service = new WelroVoLibraryManager(new WelroVoLibrary());

            Console.WriteLine("== Tokens (colour/type)");
            var scanner = new WelroVoScanner(scriptPath);
            // The scanner state is carried from one line to the next, so a construct left open at
            // the end of a line continues on the following one. It starts at 0 for the first line.
            int state = 0;
            var identifiers = new ArrayList();
            for (int line = 0; line < lines.Length; line++)
            {
                ((IScanner)scanner).SetSource(lines[line], 0);
                var info = new TokenInfo();
                string token;
                var printed = new System.Collections.Generic.List<string>();
                while (scanner.ScanTokenAndProvideInfoAboutIt(info, ref state, out token))
                {
                    // Identifiers take their colour from the project model, which knows the names
                    // parsed from every file; all other tokens keep the scanner's colour.
                    var color = info.Color == TokenColor.Identifier ? (TokenColor)model.GetTokenColor(scriptPath, 0, token) : info.Color;
                    printed.Add(string.Format("{0} [{1}/{2}]", token, (WelroVoTokenColor)color, info.Type));
                    // The zero-based line, the start column and the text are kept for the quick
                    // info pass below.
                    if (info.Type == TokenType.Identifier)
                        identifiers.Add(Tuple.Create(line, info.StartIndex, token));
                    // A fresh TokenInfo for each token keeps fields of the previous token from
                    // carrying over.
                    info = new TokenInfo();
                }
                // Lines with no tokens print nothing; printed line numbers are one-based.
                if (printed.Count > 0)
                    Console.WriteLine("{0,3}: {1}", line + 1, string.Join("  ", printed));
            }

            Console.WriteLine();
            Console.WriteLine("== Outlining regions");
            var catalog = new AggregateCatalog(new AssemblyCatalog(Assembly.Load("WelroVo")), new TypeCatalog(typeof(EditorOptionsFactory)));
            var provider = new CompositionContainer(catalog).GetExportedValues<ITaggerProvider>().Single();
            var buffer = new TextBuffer(text);
            var tagger = provider.CreateTagger<IOutliningRegionTag>(buffer);
            var changed = new ManualResetEventSlim();
            // The handler is attached before waiting. The wait ends at the first TagsChanged or
            // after ten seconds, and the tags are read either way.
            tagger.TagsChanged += (sender, e) => changed.Set();
            changed.Wait(TimeSpan.FromSeconds(10));
            var snapshot = buffer.CurrentSnapshot;
            foreach (var region in tagger.GetTags(new NormalizedSnapshotSpanCollection(new SnapshotSpan(snapshot, 0, snapshot.Length))))
                Console.WriteLine("lines {0}-{1}: {2}", region.Span.Start.GetContainingLine().LineNumber + 1, region.Span.End.GetContainingLine().LineNumber + 1, region.Tag.CollapsedForm);

            Console.WriteLine();
            Console.WriteLine("== Navigation bar");
            var types = new ArrayList();
            var members = new ArrayList();
            int selectedType = 0, selectedMember = 0;
            // The first call, at position 0, fills the type list; its member list is replaced per
            // type below.
            model.GetDropDownTypesAndMembers(scriptPath, types, members, 0, 0, ref selectedType, ref selectedMember);
            foreach (DropDownMember type in types.ToArray())
            {
                // The type's line and column are turned into a character offset, with the start of
                // the text kept as 0.
                var position = type.Span.iStartLine == 0 && type.Span.iStartIndex == 0 ? 0 : PositionOf(rawLines, type.Span.iStartLine, type.Span.iStartIndex);
                // members gets a new list on every pass, so members of the previous type do not
                // pile up. The type list from this call is thrown away.
                model.GetDropDownTypesAndMembers(scriptPath, new ArrayList(), members = new ArrayList(), position, type.Span.iStartLine, ref selectedType, ref selectedMember);
                Console.WriteLine("{0}: {1}", type.Label, string.Join(", ", members.Cast<DropDownMember>().Select(m => m.Label)));
            }

            Console.WriteLine();
            Console.WriteLine("== Quick info");
            var seen = new System.Collections.Generic.HashSet<string>();
            foreach (Tuple<int, int, string> identifier in identifiers)
            {
                // A name is marked as seen only once it has produced a tip. A name with no tip at
                // its first use is therefore tried again at later uses.
                if (seen.Contains(identifier.Item3))
                    continue;
                var request = new ParseRequest(identifier.Item1, identifier.Item2, new TokenInfo(), text, scriptPath, ParseReason.QuickInfo, null,
                    new WelroVoAuthoringSink(ParseReason.QuickInfo, identifier.Item1, identifier.Item2, 10), true);
                TextSpan span;
                var tip = service.ParseSource(request).GetDataTipText(identifier.Item1, identifier.Item2, out span);
                if (tip == null)
                    continue;
                seen.Add(identifier.Item3);
                // Continuation lines of a multi-line tip are indented under its first line.
                Console.WriteLine("{0} (line {1}): {2}", identifier.Item3, identifier.Item1 + 1, tip.Replace("\n", "\n    "));
            }
            return 0;
        }

        static int PositionOf(string[] lines, int line, int col)
        {
            return lines.Take(line).Sum(l => l.Length + 1) + col;
        }

        /// <summary>
        /// The IDE's project properties frame: it opens the project through the registered factory,
        /// asks the node for its configuration pages, creates each page from the classes the package
        /// registers, shows it on its own tab bound to the project's configuration, and applies them all.
        /// </summary>
        static int ShowPropertyPages(string projectFile)
        {
            IVsProjectFactory factory = new WelroVoProjectFactory(new WelroVoProjectPackage());
            // Asking for IUnknown lets Marshal turn the returned pointer into the node object
            // below.
            var iid = VSConstants.IID_IUnknown;
            IntPtr unknown;
            int canceled;
            // ThrowOnFailure turns a failing HRESULT into an exception, so a project that cannot
            // be opened ends the program here.
            ErrorHandler.ThrowOnFailure(factory.CreateProject(projectFile, Path.GetDirectoryName(projectFile), Path.GetFileNameWithoutExtension(projectFile), (uint)__VSCREATEPROJFLAGS.CPF_OPENFILE, ref iid, out unknown, out canceled));
            var node = (IVsHierarchy)Marshal.GetObjectForIUnknown(unknown);
            object clsids;
            // The root node answers with a single string of page CLSIDs separated by ';'.
            ErrorHandler.ThrowOnFailure(node.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID2.VSHPROPID_CfgPropertyPagesCLSIDList, out clsids));

            // The value of the first Configuration element anywhere in the project is used, and
            // "Debug" when there is none.
            var configuration = XDocument.Load(projectFile).Descendants().Where(e => e.Name.LocalName == "Configuration").Select(e => e.Value).FirstOrDefault() ?? "Debug";
            // Page classes are found through the ProvideObject attributes on the package and
            // matched to each CLSID by the type's GUID.
            var registered = typeof(WelroVoProjectPackage).GetCustomAttributes(typeof(ProvideObjectAttribute), false).Cast<ProvideObjectAttribute>().Select(a => a.ObjectType).ToList();
            var form = new Form { Text = string.Format("{0} ({1})", Path.GetFileName(projectFile), configuration), Width = 640, Height = 560 };
            var tabs = new TabControl { Dock = DockStyle.Fill };
            var apply = new Button { Text = "Apply", Dock = DockStyle.Bottom };
            form.Controls.Add(tabs);
            form.Controls.Add(apply);
            var pages = new System.Collections.Generic.List<IPropertyPage>();
            foreach (var clsid in ((string)clsids).Split(';').Select(id => new Guid(id)))
            {
                // Single throws when no registered type, or more than one, has that GUID.
                var page = (IPropertyPage)Activator.CreateInstance(registered.Single(type => type.GUID == clsid));
                // Each page gets its own ProjectConfig for the same file and configuration, and
                // that object reads and writes the project file on each call.
                page.SetObjects(1, new object[] { new ProjectConfig(projectFile, configuration) });
                var info = new PROPPAGEINFO[1];
                page.GetPageInfo(info);
                var tab = new TabPage(info[0].pszTitle);
                tabs.TabPages.Add(tab);
                // Activation waits for form.Load, when the window is being shown. Each lambda
                // captures the page and tab of its own iteration.
                form.Load += (sender, e) => page.Activate(tab.Handle, new RECT[1], 0);
                pages.Add(page);
            }
            // Apply calls every page's Apply in order. Closing the form without clicking Apply
            // writes nothing.
            apply.Click += (sender, e) => pages.ForEach(page => page.Apply());
            Application.Run(form);
            return 0;
        }
    }
}
