/*
 * Keeps the parsed model of one WelroVo source file and answers editor queries from it. Once a
 * text view is attached, buffer edits restart a 300 ms timer. Its handler lexes and parses the
 * current text with ANTLR, replaces the root scope, reports syntax errors through a helper kept on
 * the view, and rebuilds a table that maps declared names to token colours before asking for a
 * recolour. Lookups for quick info, go-to-definition, references, completions and the navigation
 * bar walk the scope tree by buffer position, then the files reached through using declarations.
 * The timer handler and the edit handler share the parse flags. Caret-based queries read the view
 * directly, while line-based helpers fall back to defaults when no view is attached.
 */
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.TextManager.Interop;
using LORVIVIO.WelroVo.Antlr4Parser;
using LORVIVIO.WelroVo.Antlr4Parser.Nodes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace LORVIVIO.WelroVo
{
	public class SourceFile
	{
		/// <summary>
		/// Token type that the lexer's tokens are compared against wherever this class picks
		/// identifier tokens out of a single re-lexed line.
		/// </summary>
		private const int IdentifierTokenType = 5;

		private IWpfTextView _textView;
		private bool _isHeader;
		private Project _project;
		/// <summary>
		/// Starts as an empty scope and is replaced as a whole by each parse; readers copy it into
		/// a local before walking it.
		/// </summary>
		private RootScope _rootScope;
		/// <summary>
		/// _parsing guards against overlapping parses, and _dirty records edits that arrive while a
		/// parse runs; both are touched from the timer's thread and from the buffer's Changed
		/// handler.
		/// </summary>
		private bool _parsing;
		private bool _dirty;

		/// <summary>
		/// The Elapsed handler stops the timer before parsing, so each Start leads to at most one
		/// parse even though the timer would otherwise repeat.
		/// </summary>
		private System.Timers.Timer _updateTimer;

		private IWelroVoSource _welroVoSource;
		/// <summary>
		/// Built fresh by RefreshColorCache and swapped in with one assignment, so GetCachedColor
		/// never sees a half-filled table.
		/// </summary>
		private Dictionary<string, WelroVoTokenColor> _colorCache;
		private string _filePath;
		/// <summary>
		/// Set at the start of every parse, even when that parse later throws.
		/// </summary>
		private bool _initialized;

		public bool IsHeader
		{
			get
			{
				return _isHeader;
			}
		}

		public IWelroVoSource WelroVoSource
		{
			get
			{
				return _welroVoSource;
			}
			set
			{
				_welroVoSource = value;
			}
		}

		public IWpfTextView TextView
		{
			get { return _textView; }
			set
			{
				_textView = value;
				// Assigning a view subscribes to its events and starts the timer, so the first
				// parse of an opened file runs about 300 ms later.
				textView_Opened();
			}
		}

		public bool Initialized
		{
			get { return _initialized; }
		}

		public string FilePath
		{
			get
			{
				return _filePath;
			}
		}

		public string FileName
		{
			get
			{
				// Lower-cased, so comparisons on FileName ignore case while FilePath keeps the
				// original text.
				return Path.GetFileName(_filePath).ToLower();
			}
		}

		public bool HasFocus
		{
			get
			{
				if(_textView == null)
					return false;

				return _textView.HasAggregateFocus;
			}
		}

		public RootScope RootScope
		{
			get { return _rootScope; }
			set { _rootScope = value; }
		}

		public SourceFile(Project project, string filePath)
		{
			_project = project;
			_filePath = filePath;

			var ext = Path.GetExtension(filePath);
			// Only an exact, case-sensitive ".sch" extension marks a header; "a.SCH" is not one.
			_isHeader = ext == ".sch";

			_colorCache = new Dictionary<string, WelroVoTokenColor>();

			_updateTimer = new System.Timers.Timer();
			_updateTimer.Interval = 300;
			_updateTimer.Elapsed += (sender, args) => {
				_updateTimer.Stop();
				TryParse();
			};

			_initialized = false;
			_parsing = false;
			_dirty = false;

			// An empty root lets queries that run before the first parse find nothing instead of
			// dereferencing null.
			_rootScope = new RootScope();
		}

		private void textView_Opened()
		{
			_textView.TextBuffer.Changed += TextBuffer_Changed;
			_textView.Closed +=  textView_Closed;
			_textView.GotAggregateFocus += _textView_GotAggregateFocus;
			_textView.LostAggregateFocus += _textView_LostAggregateFocus;
			// The first parse runs about 300 ms after the view is attached, with no edit needed.
			_updateTimer.Start();
		}

		void _textView_LostAggregateFocus(object sender, EventArgs e)
		{
		}

		void _textView_GotAggregateFocus(object sender, EventArgs e)
		{
		}

		private void textView_Closed(object sender, EventArgs e)
		{
			// The timer is stopped before the handlers are detached and the view is dropped; any
			// later Parse call reads the file from disk.
			_updateTimer.Stop();
			_textView.TextBuffer.Changed -= TextBuffer_Changed;
			_textView.Closed -= textView_Closed;
			_textView.GotAggregateFocus -= _textView_GotAggregateFocus;
			_textView.LostAggregateFocus -= _textView_LostAggregateFocus;
			_textView = null;
		}

		/// <summary>
		/// Acts as a debounce: each edit restarts the 300 ms wait, so edits typed 100 ms apart lead
		/// to a single parse 300 ms after the last one.
		/// </summary>
		private void TextBuffer_Changed(object sender, TextContentChangedEventArgs e)
		{
			_dirty = true;
			// The fence pairs with the one in TryParse: the flag written here and the one read
			// there are seen in order, so either this edit restarts the timer or the parse does.
			System.Threading.Thread.MemoryBarrier();
			// While a parse is running, the timer is left alone; the _dirty flag set above makes
			// TryParse start it again once it finishes.
			if(!_parsing)
			{
				_updateTimer.Stop();
				_updateTimer.Start();
			}
		}

		private void TryParse()
		{
			// The flag check keeps two timer callbacks from parsing at once.
			if(!_parsing)
			{
				_parsing = true;
				// Cleared before parsing, so any edit made during the parse sets it again and is
				// not lost.
				_dirty = false;
				try
				{
					Parse(true);
				}				
				catch(Exception)
				{

				}
				// Any exception from Parse is discarded, so the flag is always reset here and
				// later edits can still schedule a parse.
				_parsing = false;
				System.Threading.Thread.MemoryBarrier();
				// Edits that came in while parsing get one more parse after the usual delay.
				if(_dirty)
					_updateTimer.Start();
			}
		}

		/// <summary>
		/// The public entry point never refreshes colours, so it also works when no WelroVoSource
		/// has been assigned.
		/// </summary>
		public void Parse()
		{
			Parse(false);
		}

		/// <summary>
		/// Reads the view's current snapshot, or the file on disk when no view is attached. It
		/// lexes and parses the text into a fresh scope tree, installs that tree as the root, and
		/// replaces the view's error list. When saveTree is set, it also rebuilds the colour table
		/// and triggers a recolour.
		/// </summary>
		private void Parse(bool saveTree)
		{
			_initialized = true;
			var sw = new Stopwatch();
			sw.Start();
			var watchText = new System.Collections.Generic.List<string>();
			watchText.Add( string.Format( "Parsing file {0}", this.FilePath ));

			var sourceText = "";
			if(_textView == null)
			{
				// File is not open in visual studio atm, read from file
				sourceText = File.ReadAllText(this.FilePath);
			}
			else
			{
				sourceText = _textView.TextSnapshot.GetText();
			}
			var inputStream = new NoCaseInputStream( sourceText );

			var lexer = new WelroVoLexer( inputStream );
			var tokenStream = new Antlr4.Runtime.CommonTokenStream( lexer );
			var parser = new WelroVoParser( tokenStream );
			var errorListener = new ErrorListener();
			parser.AddErrorListener( errorListener );

			// SLL prediction is the faster ANTLR mode. The errors reported below come from this
			// single SLL pass, with no second pass in full LL mode.
			parser.Interpreter.PredictionMode = Antlr4.Runtime.Atn.PredictionMode.Sll;

			var visitor = new WelroVoVisitor( tokenStream );
			// The visitor walks the program parse tree and builds the scope tree for this file
			// path, which is read back through visitor.Root.
			visitor.Visit( parser.program(), this.FilePath );

			// One reference assignment, so readers holding the old root keep a consistent tree
			// while the new one takes over.
			_rootScope = visitor.Root;


			// The file's old errors are cleared before the new ones are added; without a view,
			// neither step does anything.
			ClearErrors();
			foreach(var error in errorListener.Errors)
			{
				AddError(error.Message, error.Position, error.Line, error.Col);
			}

			if(saveTree)
			{
				RefreshColorCache(_rootScope);
			}

			watchText.Add( string.Format( "Total {0} ms", sw.ElapsedMilliseconds ));
		}

		private void AddError(string message, int position, int line, int col)
		{
			if(_textView != null)
			{
				// The ErrorHelper lives in the view's property bag as a singleton, so every call
				// for the same view shares one instance.
				var handler = _textView.Properties.GetOrCreateSingletonProperty(() => new ErrorHelper());
				handler.AddError(FilePath, position, line, col, message);
			}
		}

		private void ClearErrors()
		{
			if(_textView != null)
			{
				var handler = _textView.Properties.GetOrCreateSingletonProperty(() => new ErrorHelper());
				handler.ClearErrors(FilePath);
			}
		}

		private void RefreshColorCache(Scope rootScope)
		{
			// Maps each top-level name to a colour: native declarations get NativeIdentifier and
			// others get GlobalIdentifier. This file's declarations are added first, then those of
			// the files it uses, and the first entry for a name wins. For example, "Foo" declared
			// here and declared native in an included file stays GlobalIdentifier.
			var dict = new Dictionary<string, WelroVoTokenColor>();
			foreach(var node in rootScope.Declarations)
			{
				WelroVoTokenColor color = WelroVoTokenColor.GlobalIdentifier;
				if(node.IsNative)
					color = WelroVoTokenColor.NativeIdentifier;

				if(!dict.ContainsKey(node.Identifier))
					dict.Add(node.Identifier, color);
			}

			foreach(var file in GetUsingFiles(false))
			{
				foreach(var node in file.RootScope.Declarations)
				{
					WelroVoTokenColor color = WelroVoTokenColor.GlobalIdentifier;
					if(node.IsNative)
						color = WelroVoTokenColor.NativeIdentifier;

					if(!dict.ContainsKey(node.Identifier))
						dict.Add(node.Identifier, color);
				}
			}

			_colorCache = dict;

			// Needs WelroVoSource to be set; the two -1 arguments ask for every line to be
			// recoloured.
			this.WelroVoSource.Recolorize( -1, -1 );
		}

		private WelroVoTokenColor GetCachedColor(string identifier)
		{
			var colorCache = _colorCache;
			WelroVoTokenColor value;
			// Lookup is exact and case-sensitive, and any name not declared at the top level of
			// this file or a used file falls back to the plain Identifier colour.
			if ( !colorCache.TryGetValue( identifier, out value ) )
				value = WelroVoTokenColor.Identifier;
			return value;
		}

		/// <summary>
		/// Colour depends only on the token text; the position argument is not consulted.
		/// </summary>
		public WelroVoTokenColor GetTokenColor(int position, string text)
		{
			return GetCachedColor(text);
		}

		public List<SourceFile> GetUsingFiles(bool includeSelf)
		{
			List<SourceFile> result = new List<SourceFile>();
			GetUsingFiles(includeSelf, result);

			return result;
		}

		/// <summary>
		/// Depth-first walk over using declarations, in which each file is added before the files
		/// it uses. The result list doubles as the visited set, so a file already in it is not
		/// walked again.
		/// </summary>
		private void GetUsingFiles(bool includeSelf, List<SourceFile> result)
		{
			if(result.Contains(this))
				return;

			if(includeSelf)
				result.Add(this);

			foreach(var file in _rootScope.UsingFiles)
			{
				file.GetUsingFiles(true, result);
			}
		}

		public List<string> GetUsingFilePaths(bool includeSelf)
		{
			var files = GetUsingFiles(includeSelf);
			List<string> filePaths = new List<string>();
			foreach(var file in files)
			{
				filePaths.Add(file.FilePath);
			}
			return filePaths;
		}

		public List<SourceFile> GetUsedInFiles(bool includeSelf)
		{
			List<SourceFile> result = new List<SourceFile>();
			GetUsedInFiles(includeSelf, result);
			return result;
		}

		/// <summary>
		/// Scans every project file and adds those whose using chain reaches this file's path.
		/// IsUsing follows the chain transitively, so indirect users are found without recursing
		/// here.
		/// </summary>
		public void GetUsedInFiles(bool includeSelf, List<SourceFile> result)
		{
			if(result.Contains(this))
				return;

			if(includeSelf)
				result.Add(this);

			foreach(var file in _project.GetSourceFiles())
			{
				if(file.IsUsing(this.FilePath))
				{
					result.Add(file);
				}
			}
		}

		public List<string> GetUsedInFilePaths(bool includeSelf)
		{
			var files = GetUsedInFiles(includeSelf);
			var filePaths = new List<string>();
			foreach(var file in files)
			{
				filePaths.Add(file.FilePath);
			}
			return filePaths;
		}

		/// <summary>
		/// Compares full paths as exact, case-sensitive strings against every file reachable
		/// through using declarations.
		/// </summary>
		public bool IsUsing(string filePath)
		{
			var filePaths = GetUsingFilePaths(false);
			foreach(var path in filePaths)
			{
				if(path == filePath)
					return true;
			}
			return false;
		}

		public bool IsIdentifier(int position)
		{
			IdentifierNode dummy; // Not used
			return IsIdentifier(position, out dummy);
		}

		/// <summary>
		/// When no identifier lies at the position, the out value is a fresh empty node rather than
		/// null, and the method returns false.
		/// </summary>
		public bool IsIdentifier(int position, out IdentifierNode resultNode)
		{
			resultNode = new IdentifierNode();

			bool result = false;
			var identifierNode = FindNodeAtPosition(position);
			if(identifierNode != null)
			{
				resultNode = identifierNode as IdentifierNode;
				if(resultNode != null)
					result = true;
			}
			return result;
		}

		public bool CaretIsIdentifier()
		{
			IdentifierNode dummy; // Not used
			return CaretIsIdentifier(out dummy);
		}

		/// <summary>
		/// Same as IsIdentifier, but at the caret's buffer position; it needs an attached view.
		/// </summary>
		public bool CaretIsIdentifier(out IdentifierNode resultNode)
		{
			resultNode = new IdentifierNode();

			bool result = false;
			var identifierNode = FindNodeAtCaret();
			if(identifierNode != null)
			{
				resultNode = identifierNode as IdentifierNode;
				if(resultNode != null)
					result = true;
			}
			return result;
		}

		/// <summary>
		/// Resolves the identifier at the caret to its declaration (member-aware), finds the
		/// SourceFile that declares it, and then scans that file and every file using it. Each
		/// identifier with the same text is collected, whatever its scope. The occurrence whose
		/// span and file match the declaration gets the declaration's icon, and all others get the
		/// reference icon.
		/// </summary>
		public List<IdentifierContainer> FindAllReferences()
		{
			var result = new List<IdentifierContainer>();

			IdentifierNode identifierNode;
			var isIdentifier = CaretIsIdentifier(out identifierNode);
			if(!isIdentifier)
				return result;

			DeclarationContainer declaration;
			var hasDeclaration = FindDeclaration(identifierNode, out declaration);
			if(!hasDeclaration)
				return result;

			SourceFile declarationFile;
			if(!_project.GetSourceFileFromFilePath(declaration.FilePath, out declarationFile))
				return result;

			List<SourceFile> usedInFiles = declarationFile.GetUsedInFiles(true);
			foreach(var file in usedInFiles)
			{
				var identifiers = file.RootScope.GetAllIdentifiers();
				foreach(var ident in identifiers)
				{
					if(ident.Identifier == identifierNode.Identifier)
					{
						var occurrence = new IdentifierContainer(file.FilePath, identifierNode.Identifier, ident.Span.TextSpan);

						if(Equal(ident.Span.TextSpan, declaration.Span) && file.FilePath == declarationFile.FilePath)
						{
							occurrence.Icon = Utils.DeclarationTypeToIconImageIndex(declaration.Type);
						}
						else
						{
							occurrence.Icon = Utils.IconImageIndex.Reference;
						}
						result.Add(occurrence);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Field-by-field comparison of the four span coordinates; two spans are equal only if all
		/// four match.
		/// </summary>
		private bool Equal(TextSpan a, TextSpan b)
		{
			if(a.iStartLine != b.iStartLine)
				return false;
			if(a.iEndLine != b.iEndLine)
				return false;
			if(a.iStartIndex != b.iStartIndex)
				return false;
			if(a.iEndIndex != b.iEndIndex)
				return false;
			return true;
		}

		/// <summary>
		/// Collects matching identifiers from this scope, then recurses into child scopes depth
		/// first, tagging every hit with this file's path.
		/// </summary>
		private void FindAllReferences(string identifierName, Scope scope, List<IdentifierContainer> result)
		{
			foreach(var ident in scope.Identifiers)
			{
				if(ident.Identifier == identifierName)
				{
					var occurrence = new IdentifierContainer(this.FilePath, identifierName, ident.Span.TextSpan);
					result.Add(occurrence);
				}
			}

			foreach(var subScope in scope.Children)
			{
				FindAllReferences(identifierName, subScope, result);
			}
		}

		/// <summary>
		/// Walks from the identifier's own scope outwards through the parents, so an inner
		/// declaration shadows an outer one with the same name.
		/// </summary>
		private DeclarationNode FindDeclaration(IdentifierNode identifier)
		{
			for(var scope = identifier.Scope; scope != null; scope = scope.Parent)
			{
				var declaration = FindDeclaration(identifier, scope);
				if(declaration != null)
					return declaration;
			}

			return null;
		}

		private DeclarationNode FindDeclaration(IdentifierNode identifier, Scope scope)
		{
			foreach(var declaration in scope.Declarations)
			{
				if(declaration.Identifier == identifier.Identifier)
					return declaration;
			}

			return null;
		}

		/// <summary>
		/// The line and col arguments are used only by the using-directive pass; the declaration
		/// lookup uses the caret. When no declaration is found, each using node for which
		/// Utils.InRange gives 0 sets filePath to the file it names, and the last such node wins.
		/// In that case the span is left empty and the method returns false.
		/// </summary>
		public bool GoToDefinition(int line, int col, out TextSpan span, out string filePath)
		{
			span = new TextSpan();
			filePath = "";
			var node = FindNodeAtCaret();
			if(node != null)
			{
				var identifier = node as IdentifierNode;
				if(identifier != null)
				{
					DeclarationContainer declaration;
					if(FindDeclaration(identifier, out declaration))
					{
						span = declaration.Span;
						filePath = declaration.FilePath;
						return true;
					}
				}
			}

			foreach(var usingNode in _rootScope.UsingNodes)
			{
				var result = Utils.InRange(usingNode.Span, line, col);
				if(result == 0)
				{
					filePath = usingNode.SourceFile.FilePath;
				}
			}

			return false;
		}

		/// <summary>
		/// Re-lexes just the caret's line. After col is decremented, it finds the token covering
		/// the character before the caret. For "a.b" with the caret at column 3 (assuming a and b
		/// lex with IdentifierTokenType), col 2 hits "b", the step back hits ".", and the scan then
		/// returns "a". Index 0 doubles as "not found", so a caret on the line's first token also
		/// gives false.
		/// </summary>
		private bool IsAtMemberCompletion ( int line, int col, out Antlr4.Runtime.IToken memberOf)
		{
			memberOf = null;

			string lineText = "";
			if(_textView != null)
			{
				var snapshot = _textView.TextBuffer.CurrentSnapshot;
				var lineSnapshot = snapshot.GetLineFromLineNumber(line);
				lineText = lineSnapshot.GetText();
			}
			else
			{
				return false;
			}

			var tokens = ParserWrapper.GetTokens(lineText);

			int index = 0;
			col--;
			for(var i = 0; i < tokens.Count(); i++)
			{
				var token = tokens[i];
				if(col >= token.StartIndex && col <= token.StopIndex)
				{
					index = i;
					break;
				}
			}

			if(index == 0)
			{
				return false;
			}

			var node = tokens[index];
			if(node.Type == IdentifierTokenType)
			{
				// We might have a member style search
				index--;
				if(index == 0)
				{
					return false;
				}
			}

			node = tokens[index];
			if(node.Text == ".")
			{
				// Walking back skips whole bracketed groups. For "arr[i].x", the scan from "."
				// passes "]", "i" and "[" and returns "arr". Other non-identifier tokens are
				// skipped as well.
				bool inIndexGroup = false;
				while(0 <= --index)
				{
					node = tokens[index];
					if(inIndexGroup)
					{
						if(node.Text == "[")
							inIndexGroup = false;
						continue;
					}

					if(node.Text == "]")
					{
						inIndexGroup = true;
						continue;
					}

					if(node.Type != IdentifierTokenType)
						continue;

					// We might have a member style search
					memberOf = node;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Passes the identifier's own start column, so after the decrement inside
		/// IsAtMemberCompletion the covering token is the one just before it, for example the "."
		/// in "a.b". The object's node is then found at the line start plus the object token's
		/// offset in the line.
		/// </summary>
		private bool IsMember(IdentifierNode node, out IdentifierNode prevIdentifier)
		{
			Antlr4.Runtime.IToken memberOf;
			if(IsAtMemberCompletion(node.Span.Line, node.Span.Column, out memberOf))
			{
				prevIdentifier = FindNodeAtPosition(GetPosition(node.Span.Line, memberOf.StartIndex));
				if(prevIdentifier == null)
				{
					// Intellisense is not working sufficiently
					return false;
				}
				return true;
			}
			prevIdentifier = null;
			return false;
		}

		/// <summary>
		/// Needs a non-null view, since the caret's buffer position is read directly.
		/// </summary>
		private LanguageNode FindNodeAtCaret()
		{
			return FindNodeAtPosition(_textView.Caret.Position.BufferPosition.Position);
		}

		/// <summary>
		/// Copies the root into a local so that a parse swapping the field mid-walk cannot change
		/// the tree being searched.
		/// </summary>
		private IdentifierNode FindNodeAtPosition(int position)
		{
			var rootScope = _rootScope;
			if(rootScope != null)
			{
				return FindNodeAtPosition(rootScope, position);
			}
			return null;
		}

		/// <summary>
		/// Descends only into scopes for which Utils.InRange gives 0 at the position, and checks
		/// child scopes before the scope's own identifiers. As a result, the innermost matching
		/// identifier is returned.
		/// </summary>
		private IdentifierNode FindNodeAtPosition(Scope scope, int position)
		{
			if(Utils.InRange(scope.Span, position) == 0)
			{
				foreach(var subScope in scope.Children)
				{
					var result = FindNodeAtPosition(subScope, position);
					if(result != null)
					{
						return result;
					}
				}

				foreach(var ident in scope.Identifiers)
				{
					if(Utils.InRange(ident.Span, position) == 0)
					{
						return ident;
					}
				}
			}
			return null;
		}

		private Scope FindScopeAtCaret()
		{
			return FindScopeAtPosition(_textView.Caret.Position.BufferPosition.Position);
		}

		private Scope FindScopeAtPosition(int position)
		{
			var rootScope = _rootScope;
			if(rootScope != null)
			{
				return FindScopeAtPosition(rootScope, position);
			}
			return null;
		}

		/// <summary>
		/// A child contains the position when it lies between Position and EndPosition, with both
		/// ends inclusive. The first such child is followed, and when no child matches, the current
		/// scope is returned, so the root is the fallback.
		/// </summary>
		private Scope FindScopeAtPosition(Scope scope, int position)
		{
			foreach(var subScope in scope.Children)
			{
				if(position >= subScope.Span.Position && position <= subScope.Span.EndPosition)
				{
					return FindScopeAtPosition(subScope, position);
				}
			}
			return scope;
		}

		/// <summary>
		/// Returns the declaration's description and the identifier's span. If either the
		/// identifier or its declaration is missing, it returns null and an empty span.
		/// </summary>
		public string GetQuickInfo(int position, out TextSpan span)
		{
			IdentifierNode node;
			if(IsIdentifier(position, out node))
			{
				span = node.Span.TextSpan;
				DeclarationContainer declaration;
				if(FindDeclaration(node, out declaration))
				{
					return declaration.Description;
				}
			}
			span = new TextSpan();
			return null;
		}

		/// <summary>
		/// An identifier written after a dot is resolved as a struct member, and anything else by
		/// name through the scope chain and then through used files.
		/// </summary>
		private bool FindDeclaration(IdentifierNode identifier, out DeclarationContainer declaration)
		{
			IdentifierNode memberOf;
			if(IsMember(identifier, out memberOf))
			{
				return FindMemberDeclaration(identifier, memberOf, out declaration);
			}
			else
			{
				return FindNonMemberDeclaration(identifier, out declaration);
			}
		}

		/// <summary>
		/// Declarations visible in this file win over same-named top-level declarations in used
		/// files, and local hits are marked non-global.
		/// </summary>
		private bool FindNonMemberDeclaration(IdentifierNode identifier, out DeclarationContainer declaration)
		{
			DeclarationNode declarationNode;
			var found = FindLocalNonMemberDeclaration(identifier, out declarationNode);
			
			if(found)
			{
				declaration = new DeclarationContainer(declarationNode, this.FilePath);
				declaration.IsGlobal = false;
				return true;
			}

			return FindExternalNonMemberDeclaration(identifier, out declaration);
		}

		public bool FindLocalNonMemberDeclaration(IdentifierNode identifier, out DeclarationNode declaration)
		{
			for(var scope = identifier.Scope; scope != null; scope = scope.Parent)
			{
				foreach(var dec in scope.Declarations)
				{
					if(dec.Identifier == identifier.Identifier)
					{
						declaration = dec;
						return true;
					}
				}
			}
			declaration = null;
			return false;
		}

		/// <summary>
		/// Only top-level declarations of used files are searched, in GetUsingFiles order, and the
		/// first name match wins. The root check guards only on this file's own root.
		/// </summary>
		private bool FindExternalNonMemberDeclaration(IdentifierNode identifier, out DeclarationContainer declaration)
		{
			var scope = _rootScope;
			if(scope != null)
			{
				foreach(var file in GetUsingFiles(false))
				{
					foreach(var dec in file.RootScope.Declarations)
					{
						if(dec.Identifier == identifier.Identifier)
						{
							declaration = new DeclarationContainer(dec, file.FilePath);
							return true;
						}
					}
				}
			}
			declaration = new DeclarationContainer();
			return false;
		}

		/// <summary>
		/// Resolves the object before the dot through FindDeclaration, which recurses, so a chain
		/// like a.b.c resolves b through a first. The struct named by the object's TypeName is then
		/// searched in this file, then in used files.
		/// </summary>
		private bool FindMemberDeclaration(IdentifierNode member, IdentifierNode memberOf, out DeclarationContainer result)
		{
			DeclarationContainer declaration;
			if(FindDeclaration(memberOf, out declaration))
			{
				if(FindLocalMemberDeclaration(member, declaration.TypeName, out result))
				{
					return true;
				}
				else if(FindExternalMemberDeclaration(member, declaration.TypeName, out result))
				{
					return true;
				}
			}

			result = new DeclarationContainer();
			return false;
		}

		/// <summary>
		/// Copies the matching struct member's fields into a new container by hand, with this
		/// file's path and IsGlobal false.
		/// </summary>
		private bool FindLocalMemberDeclaration(IdentifierNode member, string structName, out DeclarationContainer result)
		{
			var scope = _rootScope;
			if(scope != null)
			{
				StructDeclarationNode structDeclaration;
				if(scope.GetStructDeclaration(structName, out structDeclaration))
				{
					foreach(var arg in structDeclaration.MemberList)
					{
						if(arg.Identifier == member.Identifier)
						{
							result = new DeclarationContainer();
							result.Description = arg.Description;
							result.FilePath = this.FilePath;
							result.Span = arg.Span.TextSpan;
							result.Identifier = arg.Identifier;
							result.StructName = arg.StructName;
							result.TypeName = arg.TypeName;
							result.IsGlobal = false;
							result.IsNative = arg.IsNative;
							return true;
						}
					}
				}
			}

			result = new DeclarationContainer();
			return false;
		}

		/// <summary>
		/// The first used file whose root holds a struct member with this struct and member name
		/// wins, and its result is marked global.
		/// </summary>
		private bool FindExternalMemberDeclaration(IdentifierNode member, string structName, out DeclarationContainer result)
		{
			StructMemberDeclarationNode memberDeclaration;
			foreach(var file in GetUsingFiles(false))
			{
				if(file.RootScope.GetStructMember(structName, member.Identifier, out memberDeclaration))
				{
					result = new DeclarationContainer(memberDeclaration, file.FilePath);
					result.IsGlobal = true;
					return true;
				}
			}

			result = new DeclarationContainer();
			return false;
		}

		/// <summary>
		/// Converts a buffer offset into a line number and an offset within that line. Without a
		/// view, it returns 0, 0.
		/// </summary>
		private void GetLineCol(int position, out int line, out int col)
		{
			if(_textView != null)
			{
				var snapshot = _textView.TextBuffer.CurrentSnapshot;
				var lineSnapshot = snapshot.GetLineFromPosition(position);
				line = lineSnapshot.LineNumber;
				col = position - lineSnapshot.Start.Position;
			}
			else
			{
				line = 0;
				col = 0;
			}
		}

		/// <summary>
		/// The inverse of GetLineCol: the line's start offset plus the column. Without a view, it
		/// returns -1.
		/// </summary>
		private int GetPosition(int line, int col)
		{
			if(_textView != null)
			{
				var snapshot = _textView.TextBuffer.CurrentSnapshot;
				var lineSnapshot = snapshot.GetLineFromLineNumber(line);
				return lineSnapshot.Start.Position + col;
			}
			else
			{
				return -1;
			}
		}

		/// <summary>
		/// In a member context, lists the members of the object's struct type, unfiltered and
		/// tagged STRUCTMEMBER. Otherwise it lists declarations visible from the caret's scope that
		/// start before position, plus every top-level declaration of the used files. It keeps
		/// those whose name contains the word at the cursor, ignoring case: "cnt" keeps "MaxCnt".
		/// An empty word keeps everything, since an empty string is found at index 0.
		/// </summary>
		public List<DeclarationContainer> GetRelevantCompletions(int position)
		{
			var list = new List<DeclarationContainer>();

			int line, col;
			GetLineCol(position, out line, out col);
			Antlr4.Runtime.IToken memberOf;
			if(IsAtMemberCompletion(line, col, out memberOf))
			{
				var memberList = GetMemberCompletions(position);

				foreach(var entry in memberList)
				{
					var dec = new DeclarationContainer();
					dec.Identifier = entry.Key;
					dec.Description = entry.Value;
					dec.Type = DeclarationType.STRUCTMEMBER;
					list.Add(dec);
				}
				return list;
			}
			else
			{
				var scope = FindScopeAtCaret();
				if(scope != null)
				{
					GetRelevantDeclarations(position, scope, list);
				}

				foreach(var file in GetUsingFiles(false))
				{
					foreach(var dec in file.RootScope.Declarations)
					{
						list.Add(new DeclarationContainer(dec, file.FilePath));
					}
				}

				var identifierText = this.GetCurrentIdentifier(line, col);
				var culture = System.Globalization.CultureInfo.InvariantCulture;
				return list.Where(dec => culture.CompareInfo.IndexOf(dec.Identifier, identifierText, System.Globalization.CompareOptions.IgnoreCase) >= 0).ToList();
			}
		}

		/// <summary>
		/// Uses the same column rule as IsAtMemberCompletion, but with -1 as "not found". It
		/// returns the text of the token before the caret only when that token is an identifier,
		/// and an empty string otherwise.
		/// </summary>
		private string GetCurrentIdentifier(int line, int col)
		{
			string lineText = "";
			if(_textView == null)
			{
				return "";
			}

			var snapshot = _textView.TextBuffer.CurrentSnapshot;
			var lineSnapshot = snapshot.GetLineFromLineNumber(line);
			lineText = lineSnapshot.GetText();

			var tokens = ParserWrapper.GetTokens(lineText);

			int index = -1;
			col--;
			for(var i = 0; i < tokens.Count(); i++)
			{
				var token = tokens[i];
				if(col >= token.StartIndex && col <= token.StopIndex)
				{
					index = i;
					break;
				}
			}

			if(index < 0)
			{
				return "";
			}

			var node = tokens[index];
			if(node.Type == IdentifierTokenType)
			{
				return node.Text;
			}

			return "";
		}

		/// <summary>
		/// Gathers functions from the caret's scope chain that are declared before position, then
		/// every function declared at the top level of the used files. The casts assume that FUNC
		/// declarations are FuncDeclarationNode instances.
		/// </summary>
		public List<FunctionDeclarationContainer> GetRelevantFunctions(int position)
		{
			var list = new List<FunctionDeclarationContainer>();

			var scope = FindScopeAtCaret();
			if(scope != null)
			{
				GetRelevantFunctions(position, scope, list);
			}

			foreach(var file in GetUsingFiles(false))
			{
				foreach(var dec in file.RootScope.GetDeclarationNodes(DeclarationType.FUNC))
				{
					var container = new FunctionDeclarationContainer((FuncDeclarationNode)dec, file.FilePath);
					list.Add(container);
				}
			}

			return list;
		}

		/// <summary>
		/// Walks from the given scope up to the root, innermost first, with no removal of duplicate
		/// names.
		/// </summary>
		public void GetRelevantFunctions(int position, Scope scope, List<FunctionDeclarationContainer> result)
		{
			foreach(var dec in scope.Declarations)
			{
				if(dec.Type == DeclarationType.FUNC && dec.Span.Position < position)
				{
					result.Add(new FunctionDeclarationContainer((FuncDeclarationNode)dec, this.FilePath));
				}
			}

			if(scope.Parent != null)
			{
				GetRelevantFunctions(position, scope.Parent, result);
			}
		}

		public Dictionary<string, string> GetMemberCompletions(int position)
		{
			var list = new Dictionary<string, string>();

			int line, col;
			GetLineCol(position, out line, out col);
			Antlr4.Runtime.IToken memberOf;
			if(IsAtMemberCompletion(line, col, out memberOf))
			{
				var ident = new IdentifierNode();
				ident.Identifier = memberOf.Text;
				// position minus col gives the buffer offset where the line starts; the token's
				// start in the line is added to it to get the identifier's buffer position, while
				// the span's columns stay within the line.
				var lineStart = position - col;
				ident.Span = new SourceSpan();
				ident.Span.TextSpan.iStartLine = line;
				ident.Span.TextSpan.iEndLine = line;
				ident.Span.TextSpan.iStartIndex = memberOf.Column;
				ident.Span.TextSpan.iEndIndex = ident.Span.TextSpan.iStartIndex + memberOf.Text.Length;
				// For example, position 120 with col 8 gives lineStart 112, and a token starting
				// at offset 2 in the line gets Position 114.
				ident.Span.Position = lineStart + memberOf.StartIndex;
				// The scope comes from the cursor position, so the object's name resolves through
				// the scope chain visible there.
				ident.Scope = FindScopeAtPosition(position);

				DeclarationContainer decContainer;
				if(FindDeclaration(ident, out decContainer))
				{
					foreach(var file in GetUsingFiles(true))
					{
						StructDeclarationNode node;
						if(file.RootScope.GetStructDeclaration( decContainer.TypeName, out node))
						{
							foreach(var arg in node.MemberList)
							{
								// A member name given twice, as while it is being edited, keeps
								// the last description.
								list[arg.Identifier] = arg.Description;
							}
							return list;
						}
					}
				}
			}

			return list;
		}

		/// <summary>
		/// Adds declarations whose start offset is before position, then repeats for each parent up
		/// to the root, innermost scope first.
		/// </summary>
		private void GetRelevantDeclarations(int position, Scope scope, List<DeclarationContainer> result)
		{
			foreach(var dec in scope.Declarations)
			{
				if(dec.Span.Position < position)
				{
					result.Add(new DeclarationContainer(dec, this.FilePath));
				}
			}

			if(scope.Parent != null)
			{
				GetRelevantDeclarations(position, scope.Parent, result);
			}
		}

		/// <summary>
		/// Fills every entry of colors with 1, whatever the line and length, and always returns
		/// true.
		/// </summary>
		public bool GetLineColors(int line, int length, uint[] colors)
		{
			for(int i = 0; i < colors.Length; i++)
			{
				colors[i] = 1u;
			}

			return true;
		}

		/// <summary>
		/// Fills the navigation bar. The first type entry is the file name spanning the whole root,
		/// followed by each struct and enum. The members list holds the members of the struct or
		/// enum whose outer span contains position, or otherwise the top-level declarations other
		/// than struct members and enumerants. For the selected member, it picks the first entry
		/// for which Utils.InRange gives a value below 1.
		/// </summary>
		public void GetDropDownTypesAndMembers(
			ArrayList types,
			ArrayList members,
			int position,
			int line,
			ref int selectedType,
			ref int selectedMember)
		{
			var scope = _rootScope;
			if(scope != null)
			{
				var fileName = Path.GetFileNameWithoutExtension(this.FilePath);
				var dropDownType = new Microsoft.VisualStudio.Package.DropDownMember(fileName, scope.Span.TextSpan, 0, DROPDOWNFONTATTR.FONTATTR_PLAIN);
				types.Add(dropDownType);

				var matchedDropDownMember = dropDownType;
				Microsoft.VisualStudio.Package.DropDownMember matchedDropDownMemberMember = null;
				// Turns false once position falls inside a struct or enum, so globals declared
				// after it are not added to the members list.
				var globalInScope = true;
				var memberFound = false;
				foreach(var dec in scope.Declarations)
				{
					if(dec.Type == DeclarationType.STRUCT)
					{
						var structDropDownType = new Microsoft.VisualStudio.Package.DropDownMember(dec.NavigationBarText, dec.Span.TextSpan, (int)Utils.IconImageIndex.Struct, DROPDOWNFONTATTR.FONTATTR_PLAIN);
						types.Add(structDropDownType);

						if(Utils.InRange(dec.OuterSpan, position) == 0)
						{
							matchedDropDownMember = structDropDownType;
							globalInScope = false;
							// Entering a struct or enum discards any globals gathered so far, and any
							// one selected among them, and globalInScope stops any more from being added.
							members.Clear();
							memberFound = false;
							var structDec = (StructDeclarationNode)dec;
							foreach(var member in structDec.MemberList)
							{
								var memberDropDownType = new Microsoft.VisualStudio.Package.DropDownMember(member.NavigationBarText, member.Span.TextSpan, (int)Utils.IconImageIndex.Variable, DROPDOWNFONTATTR.FONTATTR_PLAIN);
								members.Add(memberDropDownType);

								if(!memberFound)
								{
									var inRange = Utils.InRange(member.Span, position);
									if(inRange < 1)
									{
										matchedDropDownMemberMember = memberDropDownType;
										memberFound = true;
									}
								}
							}
						}
					}
					else if(dec.Type == DeclarationType.ENUM)
					{
						var enumDropDownType = new Microsoft.VisualStudio.Package.DropDownMember(dec.NavigationBarText, dec.Span.TextSpan, (int)Utils.IconImageIndex.Enum, DROPDOWNFONTATTR.FONTATTR_PLAIN);
						types.Add(enumDropDownType);

						if(Utils.InRange(dec.OuterSpan, position) == 0)
						{
							matchedDropDownMember = enumDropDownType;
							globalInScope = false;
							members.Clear();
							memberFound = false;
							var enumDec = (EnumDeclarationNode)dec;
							foreach(var member in enumDec.Enumerants)
							{
								var memberDropDownType = new Microsoft.VisualStudio.Package.DropDownMember(member.NavigationBarText, member.Span.TextSpan, (int)Utils.IconImageIndex.EnumMember, DROPDOWNFONTATTR.FONTATTR_PLAIN);
								members.Add(memberDropDownType);

								if(!memberFound)
								{
									var inRange = Utils.InRange(member.Span, position);
									if(inRange < 1)
									{
										matchedDropDownMemberMember = memberDropDownType;
										memberFound = true;
									}
								}
							}
						}
					}
					else if(globalInScope && (dec.Type != DeclarationType.STRUCTMEMBER && dec.Type != DeclarationType.ENUMERANT))
					{
						var memberDropDownType = new Microsoft.VisualStudio.Package.DropDownMember(dec.NavigationBarText, dec.Span.TextSpan, (int)Utils.DeclarationTypeToIconImageIndex(dec.Type), DROPDOWNFONTATTR.FONTATTR_PLAIN);
						members.Add(memberDropDownType);

						if(!memberFound)
						{
							// Globals are matched by the span of the declaration's scope, not by
							// the declaration's own span.
							var inRange = Utils.InRange(dec.Scope.Span, position);
							if(inRange < 1)
							{
								matchedDropDownMemberMember = memberDropDownType;
								memberFound = true;
							}
						}
					}
				}

				var comparer = new LabelComparer();
				// Sorting moves entries, so the selected indices are taken with IndexOf after each
				// sort rather than recorded while the lists are built.
				types.Sort(comparer);
				if(matchedDropDownMember != null)
					selectedType = types.IndexOf(matchedDropDownMember);

				members.Sort(comparer);
				if(matchedDropDownMemberMember != null)
					selectedMember = members.IndexOf(matchedDropDownMemberMember);
			}
		}
	}
}
