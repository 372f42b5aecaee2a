/*
 * Checks the editor-facing classes of the language service and the project system. It covers the
 * line scanner's colours, types and triggers, quick info through ParseSource, and the sorted
 * declaration and method lists of an authoring scope. It also covers the factory's property page
 * list and the two property pages writing settings that a real build then uses. Scan drives a
 * scanner one line at a time, as the colorizer does, carrying the state between lines. Bind hands
 * a page one Debug ProjectConfig through SetObjects, which makes the page read the project file;
 * Apply writes the edited values back.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using LORVIVIO.WelroVo;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using WelroVo.Project;
using WelroVo.Project.Library;
using Xunit;

namespace WelroVo.Tests
{
    public class LanguageServiceTests
    {
        /// <summary>
        /// Scans lines one after the other as the colorizer does, carrying the state.
        /// </summary>
        static (TokenInfo info, string text)[][] Scan(WelroVoScanner scanner, params string[] lines)
        {
            // A single state variable is shared across all lines, which is how a block comment
            // opened on one line continues on the next.
            int state = 0;
            return lines.Select(line =>
            {
                ((IScanner)scanner).SetSource(line, 0);
                var tokens = new System.Collections.Generic.List<(TokenInfo, string)>();
                var info = new TokenInfo();
                string text;
                while (scanner.ScanTokenAndProvideInfoAboutIt(info, ref state, out text))
                {
                    tokens.Add((info, text));
                    // Each token gets a new TokenInfo, so entries already stored are not
                    // overwritten by the next scan.
                    info = new TokenInfo();
                }
                return tokens.ToArray();
            }).ToArray();
        }

        [Fact]
        public void ScannerColoursAndTypesTokensAndCarriesBlockComments()
        {
            var scanner = new WelroVoScanner("a.sc");
            var lines = Scan(scanner, "#IF x while 12 \"s\" /* open", "still */ y");

            var first = lines[0];
            Assert.Equal(new[] { "#IF", "x", "while", "12", "\"s\"", "/*", "open" }, first.Select(t => t.text).ToArray());
            // (TokenColor)8 is the colour the #IF directive gets, compared as a raw number.
            Assert.Equal(new[] { (TokenColor)8, TokenColor.Identifier, TokenColor.Keyword, TokenColor.Number, TokenColor.String, TokenColor.Comment, TokenColor.Comment },
                first.Select(t => t.info.Color).ToArray());
            Assert.Equal(new[] { TokenType.Keyword, TokenType.Identifier, TokenType.Keyword, TokenType.Literal, TokenType.String, TokenType.Comment, TokenType.Comment },
                first.Select(t => t.info.Type).ToArray());
            // Indexes count from the line start and are inclusive: "s" with its quotes covers
            // offsets 15 to 17.
            Assert.Equal(15, first[4].info.StartIndex);
            Assert.Equal(17, first[4].info.EndIndex);

            // The comment opened on the first line goes on until its close on the second.
            Assert.Equal(new[] { TokenColor.Comment, TokenColor.Comment, TokenColor.Identifier }, lines[1].Select(t => t.info.Color).ToArray());
        }

        [Fact]
        public void ScannerMarksMemberSelectAndParameterHelp()
        {
            var scanner = new WelroVoScanner("a.sc");
            // The tokens are p . x = F ( a , b ) with no whitespace tokens, so index 1 is the dot,
            // 5 the open parenthesis, 7 the comma and 9 the close.
            var tokens = Scan(scanner, "p.x = F(a, b)")[0];

            Assert.Equal(TokenTriggers.MemberSelect, tokens[1].info.Trigger);
            Assert.Equal(TokenTriggers.ParameterStart, tokens[5].info.Trigger);
            Assert.Equal(TokenTriggers.ParameterNext, tokens[7].info.Trigger);
            Assert.Equal(TokenTriggers.ParameterEnd, tokens[9].info.Trigger);
            // LastLine holds eight entries for the ten tokens, and the parameter states mark the
            // call to F; entry 2 is F, and entry 3 starts at offset 7, the '(' after F.
            Assert.Equal(new[] { StartState.StartName, StartState.StartName, StartState.StartName, StartState.StartParameters, StartState.StartName, StartState.NextParameter, StartState.StartName, StartState.EndParameters },
                scanner.LastLine.Select(e => e.StartState).ToArray());
            Assert.Equal("F", scanner.LastLine[2].Text);
            Assert.Equal(7, scanner.LastLine[3].StartIndex);
        }

        [Fact]
        public void QuickInfoRequestGivesTheDataTipOfAName()
        {
            var (header, source) = LanguageModelTests.AddProjectFiles("CONST_INT LIMIT 3\n", "USING \"{0}\"\nSCRIPT\n  INT n = LIMIT\nENDSCRIPT\n");
            var service = new WelroVoLibraryManager(new WelroVoLibrary());
            var text = File.ReadAllText(source.FilePath);
            var request = new ParseRequest(2, 12, new TokenInfo(), text, source.FilePath, ParseReason.QuickInfo, null, new WelroVoAuthoringSink(ParseReason.QuickInfo, 2, 12, 10), true);

            var scope = service.ParseSource(request);

            TextSpan span;
            Assert.Equal("CONST_INT LIMIT 3", scope.GetDataTipText(2, 12, out span));
            Assert.Equal(10, span.iStartIndex);
            // Column 3 of that line falls on the keyword INT, which has no tip.
            Assert.Null(scope.GetDataTipText(2, 3, out span));
        }

        [Fact]
        public void DeclarationsAreSortedAndAnswerOutOfRangeIndexes()
        {
            var scope = new WelroVoAuthoringScope(new WelroVoLibraryManager(new WelroVoLibrary()));
            scope.AddDeclaration(new WelroVoDeclaration("b", 138, "INT b"));
            scope.AddDeclaration(new WelroVoDeclaration("B", 72, "PROC B()"));
            scope.AddDeclaration(new WelroVoDeclaration("Ba", 6, "CONST_INT Ba 1"));

            var declarations = scope.GetDeclarations(null, 0, 0, null, ParseReason.CompleteWord);

            // B, Ba, b is ordinal order; a case-insensitive sort would put "b" ahead of "Ba".
            Assert.Equal(new[] { "B", "Ba", "b" }, Enumerable.Range(0, declarations.GetCount()).Select(declarations.GetName).ToArray());
            // The glyph is the number the declaration was built with: 6 for Ba.
            Assert.Equal(6, declarations.GetGlyph(1));
            Assert.Equal("INT b", declarations.GetDescription(2));
            // Index 3 is past the three entries and -1 is before them: names and display text give
            // null, the glyph gives -1 and the description an empty string.
            Assert.Null(declarations.GetName(3));
            Assert.Null(declarations.GetDisplayText(-1));
            Assert.Equal(-1, declarations.GetGlyph(3));
            Assert.Equal("", declarations.GetDescription(3));
        }

        [Fact]
        public void MethodsAreFoundByName()
        {
            var scope = new WelroVoAuthoringScope(new WelroVoLibraryManager(new WelroVoLibrary()));
            var wait = new FunctionDeclarationContainer { Identifier = "WAIT", TypeName = "" };
            wait.AddParameter("INT", "ms");
            scope.AddMethod(wait);
            scope.AddMethod(new FunctionDeclarationContainer { Identifier = "GET_TIME", TypeName = "INT" });

            var methods = scope.GetMethods(0, 0, "WAIT");

            Assert.Equal(1, methods.GetCount());
            Assert.Equal(1, methods.GetParameterCount(0));
            string name, display, description;
            methods.GetParameterInfo(0, 0, out name, out display, out description);
            Assert.Equal("INT ms", display);
            // Method names are matched exactly, so "wait" finds nothing.
            Assert.Equal(0, scope.GetMethods(0, 0, "wait").GetCount());
        }

        [Fact]
        public void ProjectNodeOfTheFactoryListsBothPages()
        {
            // Creates the project through the factory, as the IDE would, and reads back the root's
            // configuration page list. That list is a string of braced CLSIDs joined with ';',
            // split here back into GUIDs in page order.
            IVsProjectFactory factory = new WelroVoProjectFactory(new WelroVoProjectPackage());
            var iid = VSConstants.IID_IUnknown;
            IntPtr unknown;
            int canceled;
            factory.CreateProject(new ScriptProject().ProjectFile, null, null, 0, ref iid, out unknown, out canceled);
            object pages;
            ((IVsHierarchy)Marshal.GetObjectForIUnknown(unknown)).GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID2.VSHPROPID_CfgPropertyPagesCLSIDList, out pages);

            Assert.Equal(new[] { typeof(WelroVoBuildPropertyPage).GUID, typeof(BuildEventPropertyPage).GUID }, ((string)pages).Split(';').Select(id => new Guid(id)));
        }

        /// <summary>
        /// Binds the page to the project's Debug configuration through SetObjects, so it reads the
        /// current values.
        /// </summary>
        static T Bind<T>(T page, ScriptProject project) where T : SettingsPage
        {
            ((IPropertyPage)page).SetObjects(1, new object[] { new ProjectConfig(project.ProjectFile, "Debug") });
            return page;
        }

        [Fact]
        public void BuildPageWritesTheSettingsTheBuildUses()
        {
            var project = new ScriptProject();
            project.Write("src/main.sc", "SCRIPT\nENDSCRIPT\n");
            // An unconditioned value before the configuration's group: MSBuild takes the later one.
            project.Write("scripts.scproj", File.ReadAllText(project.ProjectFile).Replace("</Configuration>", "</Configuration><OutputPath>other/</OutputPath>"));

            var page = Bind(new WelroVoBuildPropertyPage(), project);
            Assert.Equal("bin/", page.OutputPath);
            Assert.Equal(new[] { "include" }, page.IncludeDirectories);
            // Binding leaves the page clean; the setters below mark it dirty, and Apply returns 0
            // and clears the flag.
            Assert.False(page.IsDirty);
            page.OutputPath = "out/";
            page.PreviewFolderPath = "preview/";
            page.IncludeDirectories = new[] { "include", "more" };
            page.TreatWarningsAsErrors = true;
            Assert.True(page.IsDirty);
            Assert.Equal(0, ((IPropertyPage)page).Apply());
            Assert.False(page.IsDirty);

            // A second page bound to the same file sees what Apply wrote; EnableHsm was never set
            // and reads false.
            var again = Bind(new WelroVoBuildPropertyPage(), project);
            Assert.Equal("out/", again.OutputPath);
            Assert.Equal(new[] { "include", "more" }, again.IncludeDirectories);
            Assert.True(again.TreatWarningsAsErrors);
            Assert.False(again.EnableHsm);

            // The build then honours the written OutputPath and PreviewFolderPath, leaving
            // out/main.sco and preview/main.sco.
            Assert.Equal(0, project.Build("-t:Preview").exitCode);
            Assert.True(File.Exists(project.Path_("out/main.sco")));
            Assert.True(File.Exists(project.Path_("preview/main.sco")));
        }

        [Fact]
        public void BuildEventPageWritesTheCommandsTheBuildRuns()
        {
            var project = new ScriptProject();
            project.Write("src/main.sc", "SCRIPT\nENDSCRIPT\n");

            var page = Bind(new BuildEventPropertyPage(), project);
            // The page is given a literal '>', whereas BuildTests writes '&gt;' into the project
            // XML by hand.
            page.PreCommandLine = "echo pre > pre.txt";
            page.UsePreInBuild = true;
            page.PostCommandLine = "echo post > post.txt";
            page.UsePostInBuild = true;
            ((IPropertyPage)page).Apply();

            var again = Bind(new BuildEventPropertyPage(), project);
            Assert.Equal("echo pre > pre.txt", again.PreCommandLine);
            Assert.True(again.UsePreInBuild);
            Assert.Equal("echo post > post.txt", again.PostCommandLine);
            Assert.True(again.UsePostInBuild);

            // Both steps are switched on, so the build leaves both pre.txt and post.txt.
            Assert.Equal(0, project.Build().exitCode);
            Assert.True(File.Exists(project.Path_("pre.txt")));
            Assert.True(File.Exists(project.Path_("post.txt")));
        }
    }
}
