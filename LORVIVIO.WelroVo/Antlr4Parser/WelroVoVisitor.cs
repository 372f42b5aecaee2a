/*
 * Walks an ANTLR parse tree of one source file and builds its Scope tree, turning function,
 * procedure, struct, constant, variable and enum declarations into declaration nodes and recording
 * every identifier token in whichever scope is current when it is visited. currentScope acts as a
 * stack pointer: StartScope pushes a child scope for function bodies, script sections and scoped
 * statement lists, and EndScope pops back once the children are visited. Callers go through
 * Visit(tree, filePath), which resets the root, and then read Root. Positions are converted from
 * ANTLR token coordinates to TextSpan coordinates, and doc comments are read from hidden tokens in
 * the token stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;

using LORVIVIO.WelroVo.Antlr4Parser.Nodes;

namespace LORVIVIO.WelroVo.Antlr4Parser
{
    class WelroVoVisitor : WelroVoBaseVisitor<bool>
    {
        /// <summary>
        /// Token type number compared against each terminal's symbol type in VisitTerminal to
        /// decide which tokens are recorded as identifiers.
        /// </summary>
        private const int IdentifierTokenType = 111;

        private RootScope rootScope;
        private Scope currentScope;
        /// <summary>
        /// Kept so GetLeadingComments can read hidden-channel tokens, which do not appear in the
        /// parse tree.
        /// </summary>
        private CommonTokenStream tokenStream;

        public WelroVoVisitor(CommonTokenStream tokenStream)
        {
            this.tokenStream = tokenStream;
        }

        public RootScope Root
        {
            get { return rootScope; }
        }

        /// <summary>
        /// Creates a fresh RootScope on every call, so one visitor can be run again. The root span
        /// runs from position 0 to int.MaxValue so that every position falls inside it. Any
        /// exception thrown during the walk is swallowed and reported as false, leaving Root with
        /// whatever was built up to that point.
        /// </summary>
        public bool Visit(IParseTree tree, string filePath)
        {
            rootScope = new RootScope();
            rootScope.FilePath = filePath;
            rootScope.Span.Position = 0;
            rootScope.Span.EndPosition = int.MaxValue;
            rootScope.Span.TextSpan.iStartLine = 0;
            rootScope.Span.TextSpan.iStartIndex = 0;
            rootScope.Span.TextSpan.iEndLine = int.MaxValue;
            rootScope.Span.TextSpan.iEndIndex = 0;

            // Every later declaration and identifier is attached to currentScope, so it has to
            // point at the root before the walk begins.
            currentScope = rootScope;

            bool result = false;
            try
            {
                result = this.Visit(tree);
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        public override bool Visit(IParseTree tree)
        {
            return base.Visit(tree);
        }

        /// <summary>
        /// Each matching token becomes an IdentifierNode in the innermost open scope, so an
        /// occurrence's scope is decided by visit order.
        /// </summary>
        public override bool VisitTerminal(ITerminalNode node)
        {
            if (node.Symbol.Type == IdentifierTokenType)
            {
                IdentifierNode identNode = new IdentifierNode();
                identNode.Identifier = node.Symbol.Text;
                identNode.Span = ToSourceSpan(node);
                currentScope.AddIdentifier(identNode);
            }

            return base.VisitTerminal(node);
        }

        #region declarations

        /// <summary>
        /// Resolves a using statement to a project source file by bare file name. Quotes and
        /// backslashes are trimmed from both ends of the literal, and if a path separator remains
        /// only the last path component is kept, so a literal holding dir/name is looked up as
        /// name. Names the project does not know produce no node at all.
        /// </summary>
        public override bool VisitUsingStatement(WelroVoParser.UsingStatementContext context)
        {
            string usingString = context.STRLIT().Symbol.Text;
            usingString = usingString.TrimStart('\\', '\"');
            usingString = usingString.TrimEnd('\\', '\"');
            if (usingString.Contains("\\") || usingString.Contains("/"))
            {
                usingString = Path.GetFileName(usingString);
            }

            SourceFile file;
            if (Project.Instance.GetSourceFileFromFileName(usingString, out file))
            {
                // Only usings met while the root scope is current go into UsingFiles, while
                // UsingNodes receives every resolved using regardless of nesting.
                if (currentScope == rootScope)
                {
                    rootScope.UsingFiles.Add(file);
                }

                UsingNode usingNode = new UsingNode();
                usingNode.UsingString = usingString;
                usingNode.SourceFile = file;
                usingNode.Span = ToSourceSpan(context);
                rootScope.UsingNodes.Add(usingNode);
            }
            
            return base.VisitUsingStatement(context);
        }

        /// <summary>
        /// Records a function in the enclosing scope, then opens a FUNCTION scope for its body. The
        /// first VAR_REF is taken as the return type name and the second as the function name. When
        /// debugFunc is absent the method returns at once, so nothing is recorded and the children
        /// are not visited.
        /// </summary>
        public override bool VisitFuncDecl(WelroVoParser.FuncDeclContext context)
        {
            FuncDeclarationNode funcDeclaration = new FuncDeclarationNode();

            var nativeNode = context.NATIVE();
            if (nativeNode != null)
            {
                funcDeclaration.IsNative = true;
            }

            var debugFunc = context.debugFunc();
            if (debugFunc == null)
            {
                return true;
            }

            var typeNode = context.VAR_REF(0);
            if (typeNode != null)
            {
                funcDeclaration.TypeName = typeNode.Symbol.Text;
            }

            var varNode = context.VAR_REF(1);
            if (varNode != null)
            {
                funcDeclaration.Identifier = varNode.Symbol.Text;
                funcDeclaration.Span = ToSourceSpan(varNode);
            }

            // Native functions take their parameters through optFormalOrVarargsList and others
            // through optFormalList; both fill the same ParameterList.
            if (!funcDeclaration.IsNative)
            {
                var optFormalList = context.optFormalList();
                if (optFormalList != null)
                {
                    GetParameters(optFormalList, funcDeclaration.ParameterList);
                }
            }
            else
            {
                var optFormalOrVarargsList = context.optFormalOrVarargsList();
                if (optFormalOrVarargsList != null)
                {
                    GetParameters(optFormalOrVarargsList, funcDeclaration.ParameterList);
                }
            }

            funcDeclaration.CommentText = GetLeadingComments(context);

            // Added before StartScope so that the function's own name lives in the outer scope,
            // while its parameters below go into the function's own scope.
            currentScope.AddDeclaration(funcDeclaration);

            StartScope(ScopeType.FUNCTION, context);
            foreach (VariableDeclarationNode varDec in funcDeclaration.ParameterList)
            {
                currentScope.AddDeclaration(varDec);
            }

            // Children are visited with the function scope current, so identifiers and nested
            // declarations in the body land there; EndScope must follow to restore the outer
            // scope.
            base.VisitFuncDecl(context);
            EndScope();
            return true;
        }

        /// <summary>
        /// Handled like VisitFuncDecl, except that a procedure has a single VAR_REF, its name, and
        /// no return type; a missing debugProc likewise skips recording and visiting.
        /// </summary>
        public override bool VisitProcDecl(WelroVoParser.ProcDeclContext context)
        {
            FuncDeclarationNode funcDeclaration = new FuncDeclarationNode();

            var nativeNode = context.NATIVE();
            if (nativeNode != null)
            {
                funcDeclaration.IsNative = true;
            }

            var debugProc = context.debugProc();
            if (debugProc == null)
            {
                return true;
            }

            var varNode = context.VAR_REF();
            if (varNode != null)
            {
                funcDeclaration.Identifier = varNode.Symbol.Text;
                funcDeclaration.Span = ToSourceSpan(varNode);
            }

            if (!funcDeclaration.IsNative)
            {
                var optFormalList = context.optFormalList();
                if (optFormalList != null)
                {
                    this.GetParameters(optFormalList, funcDeclaration.ParameterList);
                }
            }
            else
            {
                var optFormalOrVarargsList = context.optFormalOrVarargsList();
                if (optFormalOrVarargsList != null)
                {
                    GetParameters(optFormalOrVarargsList, funcDeclaration.ParameterList);
                }
            }

            funcDeclaration.CommentText = GetLeadingComments(context);

            currentScope.AddDeclaration(funcDeclaration);

            StartScope(ScopeType.FUNCTION, context);
            foreach (VariableDeclarationNode varDec in funcDeclaration.ParameterList)
            {
                currentScope.AddDeclaration(varDec);
            }

            base.VisitProcDecl(context);
            EndScope();
            return true;
        }

        /// <summary>
        /// Unwraps the varargs-capable list to its optFormalList; when that is absent, no
        /// parameters are added.
        /// </summary>
        private void GetParameters(WelroVoParser.OptFormalOrVarargsListContext context, List<VariableDeclarationNode> parameterList)
        {
            var optFormalList = context.optFormalList();
            if (optFormalList != null)
            {
                GetParameters(optFormalList, parameterList);
            }
        }

        /// <summary>
        /// Indexes formal(i) upward until the generated accessor returns null past the last
        /// parameter, appending one VariableDeclarationNode per parameter in source order.
        /// </summary>
        private void GetParameters(WelroVoParser.OptFormalListContext context, List<VariableDeclarationNode> parameterList)
        {
            var formalList = context.formalList();
            if (formalList != null)
            {
                int i = 0;
                while (true)
                {
                    WelroVoParser.FormalContext paramContext = formalList.formal(i);
                    if (paramContext == null)
                    {
                        break;
                    }
                    ++i;

                    VariableDeclarationNode param = GetParameter(paramContext);
                    parameterList.Add(param);
                }
            }
        }

        /// <summary>
        /// With no VAR_REF the node is returned with only IsReference set; with one VAR_REF that
        /// token is used as the name and no type name or span is set; with two, the first is the
        /// type and the second the name.
        /// </summary>
        private VariableDeclarationNode GetParameter(WelroVoParser.FormalContext context)
        {
            VariableDeclarationNode param = new VariableDeclarationNode();

            var refNode = context.REF();
            if (refNode != null)
            {
                param.IsReference = true;
            }

            var typeNode = context.VAR_REF(0);
            if (typeNode == null)
            {
                return param;
            }

            var varNode = context.VAR_REF(1);
            if (varNode == null)
            {
                param.Identifier = typeNode.Symbol.Text;
                return param;
            }
            param.TypeName = typeNode.Symbol.Text;
            param.Identifier = varNode.Symbol.Text;
            param.Span = ToSourceSpan(varNode);

            // When optArraysOrDefaultValue is present it decides both flags: array brackets make
            // the parameter an array and suppress the default, otherwise its text becomes
            // DefaultValueString.
            var optArraysOrDefaultValue = context.optArraysOrDefaultValue();
            if (optArraysOrDefaultValue != null)
            {
                param.IsArray = IsArray(optArraysOrDefaultValue);

                if (!param.IsArray)
                {
                    param.DefaultValueString = GetValue(optArraysOrDefaultValue);
                }

                return param;
            }

            // no arrays and no default value
            var fOptArraysContext = context.foptArrays();
            if (fOptArraysContext != null)
            {
                param.IsArray = IsArray(fOptArraysContext);

                return param;
            }

            return param;
        }

        /// <summary>
        /// Returns an empty string whenever an optArrays child exists, even an empty one, so a
        /// parameter with an empty optArrays gets IsArray false and an empty DefaultValueString.
        /// </summary>
        private string GetValue(WelroVoParser.OptArraysOrDefaultValueContext context)
        {
            var optArraysContext = context.optArrays();
            if (optArraysContext != null)
            {
                return "";
            }

            return context.GetText();
        }

        /// <summary>
        /// An optArrays node counts as an array only if it matched at least one child; an empty
        /// match returns false.
        /// </summary>
        private bool IsArray(WelroVoParser.OptArraysOrDefaultValueContext context)
        {
            var optArraysContext = context.optArrays();
            if (optArraysContext != null && optArraysContext.ChildCount > 0)
            {
                return true;
            }

            return false;
        }

        private bool IsArray(WelroVoParser.FoptArraysContext context)
        {
            if (context.ChildCount > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Forward declarations return false without recording a node or visiting children, so only
        /// the full definition is stored. Span covers the struct's name token and OuterSpan the
        /// whole declaration.
        /// </summary>
        public override bool VisitStructDecl(WelroVoParser.StructDeclContext context)
        {
            var forward = context.FORWARD();
            if (forward != null)
            {
                // it is a forward declaration
                return false;
            }

            StructDeclarationNode structDeclaration = new StructDeclarationNode();

            var structVar = context.VAR_REF();
            if (structVar == null)
            {
                return false;
            }
            structDeclaration.Identifier = structVar.Symbol.Text;
            structDeclaration.Span = ToSourceSpan(structVar);
            structDeclaration.OuterSpan = ToSourceSpan(context);

            var structMemberList = context.structMemberList();
            GetStructMembers(structMemberList, structDeclaration.MemberList);
            // Members are stamped with the struct's name after collection, so each one can be
            // traced back to its owner.
            foreach (StructMemberDeclarationNode memberDecl in structDeclaration.MemberList)
            {
                memberDecl.StructName = structDeclaration.Identifier;
            }

            currentScope.AddDeclaration(structDeclaration);

            return base.VisitStructDecl(context);
        }

        /// <summary>
        /// Flattens a struct's member list into one node per declared name; a structMember may
        /// declare several names after one type, and each gets that type. typeName carries over
        /// between iterations, so a structMember without its own VAR_REF reuses the previous
        /// member's type, or the empty string if it is the first.
        /// </summary>
        private void GetStructMembers(WelroVoParser.StructMemberListContext context, List<StructMemberDeclarationNode> structMembers)
        {
            string typeName = "";
            int i = 0;
            while (true)
            {
                WelroVoParser.StructMemberContext structMemberContext = context.structMember(i);
                if (structMemberContext == null)
                {
                    break;
                }
                ++i;

                var varTypeNode = structMemberContext.VAR_REF();
                if (varTypeNode != null)
                {
                    typeName = varTypeNode.Symbol.Text;
                }

                var svarDeclList = structMemberContext.svarDeclList();
                int j = 0;
                while (true)
                {
                    var svarDecl = svarDeclList.svarDecl(j);
                    if (svarDecl == null)
                    {
                        break;
                    }
                    ++j;

                    StructMemberDeclarationNode structMember = new StructMemberDeclarationNode();
                    structMember.TypeName = typeName;

                    var varNode = svarDecl.VAR_REF();
                    if (varNode != null)
                    {
                        structMember.Identifier = varNode.Symbol.Text;
                        structMember.Span = ToSourceSpan(varNode);
                    }

                    // Default values of struct members are not stored; only the array flag is
                    // read.
                    var optArraysOrDefaultValue = svarDecl.optArraysOrDefaultValue();
                    if (optArraysOrDefaultValue != null)
                    {
                        structMember.IsArray = IsArray(optArraysOrDefaultValue);
                    }

                    structMembers.Add(structMember);
                }
            }
        }

        /// <summary>
        /// Records a constant only when both the const keywords and a name are present; otherwise
        /// it returns false and does not visit children. The keyword text itself serves as
        /// TypeName.
        /// </summary>
        public override bool VisitConstDecl(WelroVoParser.ConstDeclContext context)
        {
            var constKeywords = context.constKeywords();
            if (constKeywords == null)
            {
                return false;
            }

            var varNode = context.VAR_REF(0);
            if (varNode == null)
            {
                return false;
            }

            ConstDeclarationNode constDeclaration = new ConstDeclarationNode();
            constDeclaration.TypeName = context.constKeywords().GetText();
            constDeclaration.Identifier = varNode.Symbol.Text;
            constDeclaration.Value = GetValue(context);
            constDeclaration.Span = ToSourceSpan(varNode);

            currentScope.AddDeclaration(constDeclaration);

            return base.VisitConstDecl(context);
        }

        /// <summary>
        /// Checks, in this order, a second VAR_REF, an integer literal, a float expression and a
        /// general expression; the first one present supplies the value text, and an empty string
        /// results when none is.
        /// </summary>
        private string GetValue(WelroVoParser.ConstDeclContext context)
        {
            var varRef = context.VAR_REF(1);
            if (varRef != null)
            {
                return varRef.Symbol.Text;
            }

            var intLit = context.INTLIT();
            if (intLit != null)
            {
                return intLit.Symbol.Text;
            }

            var floatExpr = context.floatexpr();
            if (floatExpr != null)
            {
                return floatExpr.GetText();
            }

            var expr = context.expr();
            if (expr != null)
            {
                return expr.GetText();
            }

            return "";
        }

        /// <summary>
        /// A native variable yields a single declaration whose type name is the literal NATIVE.
        /// Otherwise the first VAR_REF is the shared type, and each gvarDecl becomes one
        /// declaration of that type, added to the current scope in source order.
        /// </summary>
        public override bool VisitVarDecl(WelroVoParser.VarDeclContext context)
        {
            var nativeNode = context.NATIVE();
            if (nativeNode != null)
            {
                var nativeVarDec = new VariableDeclarationNode();
                nativeVarDec.IsNative = true;
                nativeVarDec.TypeName = "NATIVE";
                var varRefNode = context.VAR_REF(0);
                nativeVarDec.Identifier = varRefNode.Symbol.Text;
                nativeVarDec.Span = ToSourceSpan(varRefNode);
                currentScope.AddDeclaration(nativeVarDec);
            }
            else
            {
                string typeName = context.VAR_REF(0).Symbol.Text;
                var gvarDeclList = context.gvarDeclList();

                int i = 0;
                while (true)
                {
                    var gvarDecl = gvarDeclList.gvarDecl(i);
                    if (gvarDecl == null)
                    {
                        break;
                    }
                    ++i;

                    var varRefNode = gvarDecl.VAR_REF();
                    var varDec = new VariableDeclarationNode();
                    varDec.TypeName = typeName;
                    varDec.Identifier = varRefNode.Symbol.Text;
                    varDec.Span = ToSourceSpan(varRefNode);
                    currentScope.AddDeclaration(varDec);
                }
            }
            return base.VisitVarDecl(context);
        }

        /// <summary>
        /// Returns false without a node when the enum has no name. Each named enumerant is added
        /// both to the enum's Enumerants list and to the current scope as a declaration of its own,
        /// so enumerants come before the enum itself in Declarations.
        /// </summary>
        public override bool VisitEnumDecl(WelroVoParser.EnumDeclContext context)
        {
            EnumDeclarationNode enumDeclaration = new EnumDeclarationNode();
            var enumIdentifier = context.VAR_REF();
            if (enumIdentifier == null)
            {
                return false;
            }
            enumDeclaration.Identifier = enumIdentifier.Symbol.Text;
            enumDeclaration.Span = ToSourceSpan(enumIdentifier);
            enumDeclaration.OuterSpan = ToSourceSpan(context);
            
            var enumerantList = context.enumerantList();
            if (enumerantList != null)
            {
                int i = 0;
                while (true)
                {
                    var enumerant = enumerantList.enumerant(i);
                    if (enumerant == null)
                    {
                        break;
                    }
                    ++i;

                    var enumVarNode = enumerant.VAR_REF();
                    if (enumVarNode != null)
                    {
                        var enumerantNode = new EnumerantDeclarationNode();
                        enumerantNode.TypeName = enumDeclaration.Identifier;
                        enumerantNode.Identifier = enumVarNode.Symbol.Text;
                        enumerantNode.Span = ToSourceSpan(enumVarNode);
                        var enumExprNode = enumerant.enumExpr();
                        if (enumExprNode != null)
                        {
                            // Value keeps the leading equals sign with the expression text, so an
                            // enumerant assigned 5 holds ' = 5'; enumerants without an expression
                            // leave Value unset.
                            enumerantNode.Value = String.Format(" = {0}", enumExprNode.GetText());
                        }
                        enumDeclaration.Enumerants.Add(enumerantNode);
                        currentScope.AddDeclaration(enumerantNode);
                    }
                }
            }

            currentScope.AddDeclaration(enumDeclaration);

            return base.VisitEnumDecl(context);
        }

        #endregion

        #region scopes

        /// <summary>
        /// Script sections and scoped statement lists each push a scope around their children and
        /// pop it afterwards, so nested blocks form nested Scope nodes.
        /// </summary>
        public override bool VisitScriptSection(WelroVoParser.ScriptSectionContext context)
        {
            StartScope(ScopeType.SCRIPT_SECTION, context);
            base.VisitScriptSection(context);
            EndScope();

            return true;
        }

        public override bool VisitScopedStmtList(WelroVoParser.ScopedStmtListContext context)
        {
            StartScope(ScopeType.SCOPED_STATEMENT_LIST, context);
            base.VisitScopedStmtList(context);
            EndScope();

            return true;
        }

        /// <summary>
        /// Links the new scope into the tree with the same effect as AddChild and makes it current;
        /// each call must be paired with EndScope after the children are visited.
        /// </summary>
        private void StartScope(ScopeType type, ParserRuleContext context)
        {
            Scope scope = new Scope(type);
            scope.Span = this.ToSourceSpan(context);
            scope.Parent = currentScope;
            currentScope.Children.Add(scope);
            currentScope = scope;
        }

        /// <summary>
        /// Pops to the parent. If an exception escapes between StartScope and EndScope, the pointer
        /// stays on the inner scope until Visit(tree, filePath) resets it on the next run.
        /// </summary>
        private void EndScope()
        {
            currentScope = currentScope.Parent;
        }
        #endregion

        private string GetLeadingComments(ParserRuleContext context)
        {
            var hiddenTokens = tokenStream.GetHiddenTokensToLeft(context.Start.TokenIndex);
            if (hiddenTokens == null || hiddenTokens.Count == 0)
            {
                return "";
            }

            int lastLineNo = hiddenTokens[hiddenTokens.Count - 1].Line;
            if (lastLineNo != context.Start.Line - 1)
            {
                return "";
            }
            int lineNo = lastLineNo;

            char[] charsToTrim = { '\\', '/', '*' };
            List<string> comments = new List<string>();
            foreach (var token in hiddenTokens.Reverse())
            {
                if (token.Line < lineNo - 1)
                {
                    break;
                }
                lineNo = token.Line;

                string comment = token.Text.Trim(charsToTrim);
                comments.Add(comment);
            }

            // The comments were gathered bottom-up, so reversing restores source order before they
            // are joined with newlines.
            return string.Join("\n", comments.Reverse<string>());
        }
        
        /// <summary>
        /// ANTLR lines are 1-based while TextSpan lines are 0-based, hence the minus one; columns
        /// are already 0-based. The end column is the start column of the rule's last token, while
        /// the character range runs from the first token's start index to the last token's stop
        /// index.
        /// </summary>
        private SourceSpan ToSourceSpan(ParserRuleContext context)
        {
            return new SourceSpan(
                new Microsoft.VisualStudio.TextManager.Interop.TextSpan()
                {
                    iStartLine = context.Start.Line - 1,
                    iStartIndex = context.Start.Column,
                    iEndLine = context.Stop.Line - 1,
                    iEndIndex = context.Stop.Column, 
                },
                context.Start.StartIndex,
                context.Stop.StopIndex );
        }

        private SourceSpan ToSourceSpan(ITerminalNode node)
        {
            return new SourceSpan(
                new Microsoft.VisualStudio.TextManager.Interop.TextSpan()
                {
                    iStartLine = node.Symbol.Line - 1,
                    iStartIndex = node.Symbol.Column,
                    iEndLine = node.Symbol.Line - 1,
                    iEndIndex = node.Symbol.Column + node.Symbol.Text.Length
                },
                node.Symbol.StartIndex,
                node.Symbol.StopIndex);
        }
    }
}
