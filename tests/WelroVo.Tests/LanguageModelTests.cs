/*
 * Checks the language model on parsed text. It covers quick info and navigation-bar lists for
 * names in a header and in a source that uses it, the scope tree, the line tokens, and where a
 * syntax error lands. AddProjectFiles writes both files under unique names into a fresh folder,
 * registers them with the shared Project.Instance, and parses the header before the source. The
 * quick-info and navigation helpers then find their position by searching the file's text.
 * TestFiles gives every test its own temporary folder.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Antlr4.Runtime;
using LORVIVIO.WelroVo;
using LORVIVIO.WelroVo.Antlr4Parser;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.TextManager.Interop;
using Xunit;

namespace WelroVo.Tests
{
    public class LanguageModelTests
    {
        /// <summary>
        /// Holds one of each declaration kind: a constant, a global, a struct with fields, an enum,
        /// and two natives, one of them with a comment above it.
        /// </summary>
        const string Header = @"// Largest number of players
CONST_INT MAX_PLAYERS 32
INT g_count = 0

STRUCT PLAYER_DATA
    INT health
    FLOAT speed, armour
ENDSTRUCT

ENUM WEAPON
    WEAPON_PISTOL = 1,
    WEAPON_RIFLE
ENDENUM

// Waits for the given time
NATIVE PROC WAIT(INT ms)
NATIVE FUNC INT GET_GAME_TIMER()
";

        /// <summary>
        /// {0} is replaced by the header's file name, so the USING resolves to the header written
        /// beside the source.
        /// </summary>
        const string Source = @"USING ""{0}""

PROC UPDATE(PLAYER_DATA &data, INT amount)
    INT local = amount + MAX_PLAYERS
    data.health = local
    WAIT(local)
    g_count = GET_GAME_TIMER()
ENDPROC

SCRIPT
    PLAYER_DATA player
    WEAPON weapon = WEAPON_RIFLE
    UPDATE(player, 3)
ENDSCRIPT
";

        /// <summary>
        /// Writes a header and a source that uses it, adds both to Project as the language service
        /// adds a project's files, and parses them.
        /// </summary>
        internal static (SourceFile header, SourceFile source) AddProjectFiles(string headerText, string sourceText)
        {
            var dir = TestFiles.NewFolder();
            // GUIDs in the names keep these files apart from any that earlier tests registered in
            // the shared Project.
            var headerName = "hdr_" + Guid.NewGuid().ToString("N") + ".sch";
            var headerPath = Path.Combine(dir, headerName);
            var sourcePath = Path.Combine(dir, "main_" + Guid.NewGuid().ToString("N") + ".sc");
            File.WriteAllText(headerPath, headerText);
            File.WriteAllText(sourcePath, string.Format(sourceText, headerName));
            var header = LORVIVIO.WelroVo.Project.Instance.AddSourceFile(headerPath);
            var source = LORVIVIO.WelroVo.Project.Instance.AddSourceFile(sourcePath);
            header.Parse();
            source.Parse();
            return (header, source);
        }

        /// <summary>
        /// Finds the match of text numbered by occurrence, counting from 0, and asks for quick info
        /// one character into it. For example, "amount" with occurrence 1 skips the parameter list
        /// and lands on "amount + MAX_PLAYERS".
        /// </summary>
        static string QuickInfo(SourceFile file, string text, int occurrence)
        {
            var all = File.ReadAllText(file.FilePath);
            int position = -1;
            for (int i = 0; i <= occurrence; i++)
                position = all.IndexOf(text, position + 1, StringComparison.Ordinal);
            TextSpan span;
            // Adding 1 puts the position inside the name rather than on its first character.
            return file.GetQuickInfo(position + 1, out span);
        }

        [Fact]
        public void QuickInfoDescribesEachKindOfNameFromItsUse()
        {
            var (header, source) = AddProjectFiles(Header, Source);

            // Occurrence 1 of each local name is its use after the declaration, so each answer
            // comes from looking the name up.
            Assert.Equal("INT amount", QuickInfo(source, "amount", 1));
            Assert.Equal("INT local", QuickInfo(source, "local", 1));
            Assert.Equal("PLAYER_DATA& data", QuickInfo(source, "data", 1));
            Assert.Equal("PROC UPDATE(PLAYER_DATA& data, INT amount)", QuickInfo(source, "UPDATE", 1));
            Assert.Equal("PLAYER_DATA player", QuickInfo(source, "player", 1));
            // From the USING file.
            Assert.Equal("CONST_INT MAX_PLAYERS 32", QuickInfo(source, "MAX_PLAYERS", 0));
            Assert.Equal("INT g_count", QuickInfo(source, "g_count", 0));
            // Occurrence 0 of PLAYER_DATA is in UPDATE's parameter list; occurrence 1 is the
            // "PLAYER_DATA player" line.
            Assert.Equal("STRUCT PLAYER_DATA", QuickInfo(source, "PLAYER_DATA", 1));
            Assert.Equal("ENUM WEAPON", QuickInfo(source, "WEAPON", 0));
            // An enum member is described with its enum type, here WEAPON.
            Assert.Equal("WEAPON WEAPON_RIFLE", QuickInfo(source, "WEAPON_RIFLE", 0));
            Assert.Equal("NATIVE FUNC INT GET_GAME_TIMER()", QuickInfo(source, "GET_GAME_TIMER", 0));
            // The comment above a declaration is its documentation.
            Assert.Equal("NATIVE PROC WAIT(INT ms)\n Waits for the given time", QuickInfo(source, "WAIT", 0));
            // A keyword is no name.
            Assert.Null(QuickInfo(source, "ENDPROC", 0));
        }

        /// <summary>
        /// Calls GetDropDownTypesAndMembers with the offset of the first match of at and 0. It
        /// returns both lists and the labels of the selected entries, or null for a label whose
        /// index stays -1.
        /// </summary>
        static (ArrayList types, ArrayList members, string type, string member) NavigationBar(SourceFile file, string at)
        {
            var types = new ArrayList();
            var members = new ArrayList();
            int selectedType = -1, selectedMember = -1;
            var position = File.ReadAllText(file.FilePath).IndexOf(at, StringComparison.Ordinal);
            file.GetDropDownTypesAndMembers(types, members, position, 0, ref selectedType, ref selectedMember);
            return (types, members,
                selectedType >= 0 ? ((DropDownMember)types[selectedType]).Label : null,
                selectedMember >= 0 ? ((DropDownMember)members[selectedMember]).Label : null);
        }

        static string[] Labels(ArrayList list)
        {
            return list.Cast<DropDownMember>().Select(m => m.Label).ToArray();
        }

        [Fact]
        public void NavigationBarListsTypesAndMembersAndSelectsTheEnclosingOne()
        {
            var (header, source) = AddProjectFiles(Header, Source);
            // The file's own entry is labelled with its name without the extension.
            var fileName = Path.GetFileNameWithoutExtension(header.FilePath);

            var inStruct = NavigationBar(header, "speed");
            // The file comes first in the types, then the struct and the enum; members come sorted
            // by name, so "armour" leads although it is declared last.
            Assert.Equal(new[] { fileName, "PLAYER_DATA", "WEAPON" }, Labels(inStruct.types));
            Assert.Equal("PLAYER_DATA", inStruct.type);
            Assert.Equal(new[] { "armour", "health", "speed" }, Labels(inStruct.members));
            // The struct comes after globals: its own member is selected, not a global.
            Assert.Equal("health", NavigationBar(header, "health").member);

            var inEnum = NavigationBar(header, "WEAPON_RIFLE");
            Assert.Equal("WEAPON", inEnum.type);
            Assert.Equal(new[] { "WEAPON_PISTOL", "WEAPON_RIFLE" }, Labels(inEnum.members));
            // Enum members carry the EnumMember glyph index.
            Assert.Equal((int)Utils.IconImageIndex.EnumMember, ((DropDownMember)inEnum.members[0]).Glyph);

            // Outside the struct and the enum, the file is selected and its globals are the members.
            var atNative = NavigationBar(header, "NATIVE PROC");
            Assert.Equal(fileName, atNative.type);
            // Functions are labelled with their parameter list, while globals and constants show
            // their name alone; g_count sorts ahead of GET_GAME_TIMER().
            Assert.Equal(new[] { "g_count", "GET_GAME_TIMER()", "MAX_PLAYERS", "WAIT(INT ms)" }, Labels(atNative.members));

            // Inside a PROC of the source, the file is the selected type and the enclosing
            // function is the selected member.
            var inProc = NavigationBar(source, "WAIT(local)");
            Assert.Equal(Path.GetFileNameWithoutExtension(source.FilePath), inProc.type);
            Assert.Equal("UPDATE(PLAYER_DATA& data, INT amount)", inProc.member);
        }

        [Fact]
        public void ScopeTreeHoldsTheFunctionAndScriptScopes()
        {
            var root = ParserWrapper.GetScopeTree("a.sc", "PROC A(INT x)\n  IF x\n    x = 1\n  ENDIF\nENDPROC\nSCRIPT\n  A(2)\nENDSCRIPT\n");

            Assert.Equal(ScopeType.ROOT, root.Type);
            Assert.Equal("a.sc", ((RootScope)root).FilePath);
            // The parameter x belongs to the function scope, the IF body is a nested scoped
            // statement list, and the name A itself is declared at the root.
            Assert.Equal(new[] { ScopeType.FUNCTION, ScopeType.SCRIPT_SECTION }, root.Children.Select(s => s.Type).ToArray());
            Assert.Equal("x", root.Children[0].Declarations.Single().Identifier);
            Assert.Equal(ScopeType.SCOPED_STATEMENT_LIST, root.Children[0].Children.Single().Type);
            Assert.Equal("A", root.Declarations.Single().Identifier);
            // Empty text still gives a root, with no children.
            Assert.Empty(ParserWrapper.GetScopeTree("a.sc", "").Children);
        }

        [Fact]
        public void LineTokensCarryTheScannerNumbers()
        {
            // This line gives five tokens, and their types are compared as the scanner's raw
            // numbers.
            var tokens = ParserWrapper.GetTokens("#if x /* 12 \"s\"");
            Assert.Equal(new[] { 13, 5, 11, 2, 4 }, tokens.Select(t => t.Type).ToArray());
            Assert.Equal("#if", tokens[0].Text);

            // A block comment closed on its line is one comment token.
            Assert.Equal(new[] { 12, 1, 3, 10, 10 }, ParserWrapper.GetTokens("*/ while 1.5 /* c */ // d").Select(t => t.Type).ToArray());
            // Empty text gives no tokens at all.
            Assert.Empty(ParserWrapper.GetTokens(""));
        }

        [Fact]
        public void SyntaxErrorIsReportedAtItsLineAndColumn()
        {
            // "INT x =" has no value, so the parser fails at ENDPROC at the start of the third
            // line.
            var parser = new WelroVoParser(new CommonTokenStream(new WelroVoLexer(new NoCaseInputStream("PROC A()\n  INT x = \nENDPROC\n"))));
            var errors = new ErrorListener();
            parser.RemoveErrorListeners();
            parser.AddErrorListener(errors);
            parser.program();

            Assert.True(errors.HasErrors);
            var error = errors.Errors[0];
            // Line is zero-based, Col is 0 at the line start, and Position is the character
            // offset: "PROC A()\n" is 9 characters and "  INT x = \n" is 11, so ENDPROC begins at
            // 20.
            Assert.Equal(2, error.Line);
            Assert.Equal(0, error.Col);
            Assert.Equal(20, error.Position);
        }
    }

    static class TestFiles
    {
        /// <summary>
        /// A new lower-case folder under the temporary folder.
        /// </summary>
        public static string NewFolder()
        {
            // The GUID keeps folders apart; "welrovo_" and the "N" format are lower case.
            var dir = Path.Combine(Path.GetTempPath(), "welrovo_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
