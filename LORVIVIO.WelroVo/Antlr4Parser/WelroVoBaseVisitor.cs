using System;
using Antlr4.Runtime;
using Antlr4.Runtime.Atn;
using Antlr4.Runtime.Misc;
using DFA = Antlr4.Runtime.Dfa.DFA;
using IParseTreeListener = Antlr4.Runtime.Tree.IParseTreeListener;
using IToken = Antlr4.Runtime.IToken;
using IWritableToken = Antlr4.Runtime.IWritableToken;

namespace LORVIVIO.WelroVo.Antlr4Parser {
[System.CLSCompliant(false)]
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.4.1-SNAPSHOT")]
public class WelroVoBaseVisitor<Result> : Antlr4.Runtime.Tree.AbstractParseTreeVisitor<Result>, IWelroVoVisitor<Result> {

	public virtual Result VisitProgram([NotNull] WelroVoParser.ProgramContext context) { return VisitChildren(context); }
	public virtual Result VisitScriptSection([NotNull] WelroVoParser.ScriptSectionContext context) { return VisitChildren(context); }
	public virtual Result VisitOptStruct([NotNull] WelroVoParser.OptStructContext context) { return VisitChildren(context); }
	public virtual Result VisitOptDeclList([NotNull] WelroVoParser.OptDeclListContext context) { return VisitChildren(context); }
	public virtual Result VisitDeclList([NotNull] WelroVoParser.DeclListContext context) { return VisitChildren(context); }
	public virtual Result VisitDecl([NotNull] WelroVoParser.DeclContext context) { return VisitChildren(context); }
	public virtual Result VisitProcDecl([NotNull] WelroVoParser.ProcDeclContext context) { return VisitChildren(context); }
	public virtual Result VisitDebugProc([NotNull] WelroVoParser.DebugProcContext context) { return VisitChildren(context); }
	public virtual Result VisitFuncDecl([NotNull] WelroVoParser.FuncDeclContext context) { return VisitChildren(context); }
	public virtual Result VisitDebugFunc([NotNull] WelroVoParser.DebugFuncContext context) { return VisitChildren(context); }
	public virtual Result VisitStructDecl([NotNull] WelroVoParser.StructDeclContext context) { return VisitChildren(context); }
	public virtual Result VisitEnumDecl([NotNull] WelroVoParser.EnumDeclContext context) { return VisitChildren(context); }
	public virtual Result VisitConstDecl([NotNull] WelroVoParser.ConstDeclContext context) { return VisitChildren(context); }
	public virtual Result VisitConstKeywords([NotNull] WelroVoParser.ConstKeywordsContext context) { return VisitChildren(context); }
	public virtual Result VisitVarDecl([NotNull] WelroVoParser.VarDeclContext context) { return VisitChildren(context); }
	public virtual Result VisitOptBlockIndex([NotNull] WelroVoParser.OptBlockIndexContext context) { return VisitChildren(context); }
	public virtual Result VisitEnumOrStrictEnum([NotNull] WelroVoParser.EnumOrStrictEnumContext context) { return VisitChildren(context); }
	public virtual Result VisitUsingStatement([NotNull] WelroVoParser.UsingStatementContext context) { return VisitChildren(context); }
	public virtual Result VisitStmt([NotNull] WelroVoParser.StmtContext context) { return VisitChildren(context); }
	public virtual Result VisitIntexpr([NotNull] WelroVoParser.IntexprContext context) { return VisitChildren(context); }
	public virtual Result VisitFloatexpr([NotNull] WelroVoParser.FloatexprContext context) { return VisitChildren(context); }
	public virtual Result VisitOptFormalList([NotNull] WelroVoParser.OptFormalListContext context) { return VisitChildren(context); }
	public virtual Result VisitOptFormalOrVarargsList([NotNull] WelroVoParser.OptFormalOrVarargsListContext context) { return VisitChildren(context); }
	public virtual Result VisitOptGuid([NotNull] WelroVoParser.OptGuidContext context) { return VisitChildren(context); }
	public virtual Result VisitFormalList([NotNull] WelroVoParser.FormalListContext context) { return VisitChildren(context); }
	public virtual Result VisitFormal([NotNull] WelroVoParser.FormalContext context) { return VisitChildren(context); }
	public virtual Result VisitOptStep([NotNull] WelroVoParser.OptStepContext context) { return VisitChildren(context); }
	public virtual Result VisitEnumerantList([NotNull] WelroVoParser.EnumerantListContext context) { return VisitChildren(context); }
	public virtual Result VisitEnumerant([NotNull] WelroVoParser.EnumerantContext context) { return VisitChildren(context); }
	public virtual Result VisitStructMemberList([NotNull] WelroVoParser.StructMemberListContext context) { return VisitChildren(context); }
	public virtual Result VisitStructMember([NotNull] WelroVoParser.StructMemberContext context) { return VisitChildren(context); }
	public virtual Result VisitSvarDeclList([NotNull] WelroVoParser.SvarDeclListContext context) { return VisitChildren(context); }
	public virtual Result VisitSvarDecl([NotNull] WelroVoParser.SvarDeclContext context) { return VisitChildren(context); }
	public virtual Result VisitEnumExpr([NotNull] WelroVoParser.EnumExprContext context) { return VisitChildren(context); }
	public virtual Result VisitLvarDeclList([NotNull] WelroVoParser.LvarDeclListContext context) { return VisitChildren(context); }
	public virtual Result VisitGvarDeclList([NotNull] WelroVoParser.GvarDeclListContext context) { return VisitChildren(context); }
	public virtual Result VisitLvarDecl([NotNull] WelroVoParser.LvarDeclContext context) { return VisitChildren(context); }
	public virtual Result VisitOptAssignment([NotNull] WelroVoParser.OptAssignmentContext context) { return VisitChildren(context); }
	public virtual Result VisitGvarDecl([NotNull] WelroVoParser.GvarDeclContext context) { return VisitChildren(context); }
	public virtual Result VisitFoptArrays([NotNull] WelroVoParser.FoptArraysContext context) { return VisitChildren(context); }
	public virtual Result VisitOptArraysOrDefaultValue([NotNull] WelroVoParser.OptArraysOrDefaultValueContext context) { return VisitChildren(context); }
	public virtual Result VisitOptArrays([NotNull] WelroVoParser.OptArraysContext context) { return VisitChildren(context); }
	public virtual Result VisitOptGlobalOrStaticAssignment([NotNull] WelroVoParser.OptGlobalOrStaticAssignmentContext context) { return VisitChildren(context); }
	public virtual Result VisitOptElses([NotNull] WelroVoParser.OptElsesContext context) { return VisitChildren(context); }
	public virtual Result VisitScopedStmtList([NotNull] WelroVoParser.ScopedStmtListContext context) { return VisitChildren(context); }
	public virtual Result VisitOptStmtList([NotNull] WelroVoParser.OptStmtListContext context) { return VisitChildren(context); }
	public virtual Result VisitStmtList([NotNull] WelroVoParser.StmtListContext context) { return VisitChildren(context); }
	public virtual Result VisitPrimaryExpr([NotNull] WelroVoParser.PrimaryExprContext context) { return VisitChildren(context); }
	public virtual Result VisitArgExprList([NotNull] WelroVoParser.ArgExprListContext context) { return VisitChildren(context); }
	public virtual Result VisitExprOrDefaultList([NotNull] WelroVoParser.ExprOrDefaultListContext context) { return VisitChildren(context); }
	public virtual Result VisitExprOrDefault([NotNull] WelroVoParser.ExprOrDefaultContext context) { return VisitChildren(context); }
	public virtual Result VisitLvalue([NotNull] WelroVoParser.LvalueContext context) { return VisitChildren(context); }
	public virtual Result VisitRvalue([NotNull] WelroVoParser.RvalueContext context) { return VisitChildren(context); }
	public virtual Result VisitArrayReference([NotNull] WelroVoParser.ArrayReferenceContext context) { return VisitChildren(context); }
	public virtual Result VisitUnaryExpr([NotNull] WelroVoParser.UnaryExprContext context) { return VisitChildren(context); }
	public virtual Result VisitMultExpr([NotNull] WelroVoParser.MultExprContext context) { return VisitChildren(context); }
	public virtual Result VisitAddExpr([NotNull] WelroVoParser.AddExprContext context) { return VisitChildren(context); }
	public virtual Result VisitRelExpr([NotNull] WelroVoParser.RelExprContext context) { return VisitChildren(context); }
	public virtual Result VisitEqualityExpr([NotNull] WelroVoParser.EqualityExprContext context) { return VisitChildren(context); }
	public virtual Result VisitBitAndExpr([NotNull] WelroVoParser.BitAndExprContext context) { return VisitChildren(context); }
	public virtual Result VisitBitXorExpr([NotNull] WelroVoParser.BitXorExprContext context) { return VisitChildren(context); }
	public virtual Result VisitBitOrExpr([NotNull] WelroVoParser.BitOrExprContext context) { return VisitChildren(context); }
	public virtual Result VisitLogAndExpr([NotNull] WelroVoParser.LogAndExprContext context) { return VisitChildren(context); }
	public virtual Result VisitLogOrExpr([NotNull] WelroVoParser.LogOrExprContext context) { return VisitChildren(context); }
	public virtual Result VisitConditionalExpr([NotNull] WelroVoParser.ConditionalExprContext context) { return VisitChildren(context); }
	public virtual Result VisitExpr([NotNull] WelroVoParser.ExprContext context) { return VisitChildren(context); }
}
} // namespace LORVIVIO.WelroVo.Antlr4Parser
