using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using IToken = Antlr4.Runtime.IToken;
using ParserRuleContext = Antlr4.Runtime.ParserRuleContext;

namespace LORVIVIO.WelroVo.Antlr4Parser {
/// <summary>
/// This class provides an empty implementation of <see cref="IWelroVoListener"/>,
/// which can be extended to create a listener which only needs to handle a subset
/// of the available methods.
/// </summary>
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.4.1-SNAPSHOT")]
[System.CLSCompliant(false)]
public class WelroVoBaseListener : IWelroVoListener {
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.program"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterProgram([NotNull] WelroVoParser.ProgramContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.program"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitProgram([NotNull] WelroVoParser.ProgramContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.scriptSection"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterScriptSection([NotNull] WelroVoParser.ScriptSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.scriptSection"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitScriptSection([NotNull] WelroVoParser.ScriptSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.optStruct"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOptStruct([NotNull] WelroVoParser.OptStructContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.optStruct"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOptStruct([NotNull] WelroVoParser.OptStructContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.optDeclList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOptDeclList([NotNull] WelroVoParser.OptDeclListContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.optDeclList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOptDeclList([NotNull] WelroVoParser.OptDeclListContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.declList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDeclList([NotNull] WelroVoParser.DeclListContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.declList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDeclList([NotNull] WelroVoParser.DeclListContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.decl"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDecl([NotNull] WelroVoParser.DeclContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.decl"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDecl([NotNull] WelroVoParser.DeclContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.procDecl"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterProcDecl([NotNull] WelroVoParser.ProcDeclContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.procDecl"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitProcDecl([NotNull] WelroVoParser.ProcDeclContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.debugProc"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDebugProc([NotNull] WelroVoParser.DebugProcContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.debugProc"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDebugProc([NotNull] WelroVoParser.DebugProcContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.funcDecl"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFuncDecl([NotNull] WelroVoParser.FuncDeclContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.funcDecl"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFuncDecl([NotNull] WelroVoParser.FuncDeclContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.debugFunc"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDebugFunc([NotNull] WelroVoParser.DebugFuncContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.debugFunc"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDebugFunc([NotNull] WelroVoParser.DebugFuncContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.structDecl"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterStructDecl([NotNull] WelroVoParser.StructDeclContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.structDecl"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitStructDecl([NotNull] WelroVoParser.StructDeclContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.enumDecl"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterEnumDecl([NotNull] WelroVoParser.EnumDeclContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.enumDecl"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitEnumDecl([NotNull] WelroVoParser.EnumDeclContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.constDecl"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterConstDecl([NotNull] WelroVoParser.ConstDeclContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.constDecl"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitConstDecl([NotNull] WelroVoParser.ConstDeclContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.constKeywords"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterConstKeywords([NotNull] WelroVoParser.ConstKeywordsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.constKeywords"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitConstKeywords([NotNull] WelroVoParser.ConstKeywordsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.varDecl"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterVarDecl([NotNull] WelroVoParser.VarDeclContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.varDecl"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitVarDecl([NotNull] WelroVoParser.VarDeclContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.optBlockIndex"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOptBlockIndex([NotNull] WelroVoParser.OptBlockIndexContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.optBlockIndex"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOptBlockIndex([NotNull] WelroVoParser.OptBlockIndexContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.enumOrStrictEnum"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterEnumOrStrictEnum([NotNull] WelroVoParser.EnumOrStrictEnumContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.enumOrStrictEnum"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitEnumOrStrictEnum([NotNull] WelroVoParser.EnumOrStrictEnumContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.usingStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUsingStatement([NotNull] WelroVoParser.UsingStatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.usingStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUsingStatement([NotNull] WelroVoParser.UsingStatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.stmt"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterStmt([NotNull] WelroVoParser.StmtContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.stmt"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitStmt([NotNull] WelroVoParser.StmtContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.intexpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIntexpr([NotNull] WelroVoParser.IntexprContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.intexpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIntexpr([NotNull] WelroVoParser.IntexprContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.floatexpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFloatexpr([NotNull] WelroVoParser.FloatexprContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.floatexpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFloatexpr([NotNull] WelroVoParser.FloatexprContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.optFormalList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOptFormalList([NotNull] WelroVoParser.OptFormalListContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.optFormalList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOptFormalList([NotNull] WelroVoParser.OptFormalListContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.optFormalOrVarargsList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOptFormalOrVarargsList([NotNull] WelroVoParser.OptFormalOrVarargsListContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.optFormalOrVarargsList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOptFormalOrVarargsList([NotNull] WelroVoParser.OptFormalOrVarargsListContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.optGuid"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOptGuid([NotNull] WelroVoParser.OptGuidContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.optGuid"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOptGuid([NotNull] WelroVoParser.OptGuidContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.formalList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFormalList([NotNull] WelroVoParser.FormalListContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.formalList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFormalList([NotNull] WelroVoParser.FormalListContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.formal"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFormal([NotNull] WelroVoParser.FormalContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.formal"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFormal([NotNull] WelroVoParser.FormalContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.optStep"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOptStep([NotNull] WelroVoParser.OptStepContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.optStep"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOptStep([NotNull] WelroVoParser.OptStepContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.enumerantList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterEnumerantList([NotNull] WelroVoParser.EnumerantListContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.enumerantList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitEnumerantList([NotNull] WelroVoParser.EnumerantListContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.enumerant"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterEnumerant([NotNull] WelroVoParser.EnumerantContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.enumerant"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitEnumerant([NotNull] WelroVoParser.EnumerantContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.structMemberList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterStructMemberList([NotNull] WelroVoParser.StructMemberListContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.structMemberList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitStructMemberList([NotNull] WelroVoParser.StructMemberListContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.structMember"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterStructMember([NotNull] WelroVoParser.StructMemberContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.structMember"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitStructMember([NotNull] WelroVoParser.StructMemberContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.svarDeclList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSvarDeclList([NotNull] WelroVoParser.SvarDeclListContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.svarDeclList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSvarDeclList([NotNull] WelroVoParser.SvarDeclListContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.svarDecl"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSvarDecl([NotNull] WelroVoParser.SvarDeclContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.svarDecl"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSvarDecl([NotNull] WelroVoParser.SvarDeclContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.enumExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterEnumExpr([NotNull] WelroVoParser.EnumExprContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.enumExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitEnumExpr([NotNull] WelroVoParser.EnumExprContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.lvarDeclList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLvarDeclList([NotNull] WelroVoParser.LvarDeclListContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.lvarDeclList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLvarDeclList([NotNull] WelroVoParser.LvarDeclListContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.gvarDeclList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterGvarDeclList([NotNull] WelroVoParser.GvarDeclListContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.gvarDeclList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitGvarDeclList([NotNull] WelroVoParser.GvarDeclListContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.lvarDecl"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLvarDecl([NotNull] WelroVoParser.LvarDeclContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.lvarDecl"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLvarDecl([NotNull] WelroVoParser.LvarDeclContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.optAssignment"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOptAssignment([NotNull] WelroVoParser.OptAssignmentContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.optAssignment"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOptAssignment([NotNull] WelroVoParser.OptAssignmentContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.gvarDecl"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterGvarDecl([NotNull] WelroVoParser.GvarDeclContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.gvarDecl"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitGvarDecl([NotNull] WelroVoParser.GvarDeclContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.foptArrays"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFoptArrays([NotNull] WelroVoParser.FoptArraysContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.foptArrays"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFoptArrays([NotNull] WelroVoParser.FoptArraysContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.optArraysOrDefaultValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOptArraysOrDefaultValue([NotNull] WelroVoParser.OptArraysOrDefaultValueContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.optArraysOrDefaultValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOptArraysOrDefaultValue([NotNull] WelroVoParser.OptArraysOrDefaultValueContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.optArrays"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOptArrays([NotNull] WelroVoParser.OptArraysContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.optArrays"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOptArrays([NotNull] WelroVoParser.OptArraysContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.optGlobalOrStaticAssignment"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOptGlobalOrStaticAssignment([NotNull] WelroVoParser.OptGlobalOrStaticAssignmentContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.optGlobalOrStaticAssignment"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOptGlobalOrStaticAssignment([NotNull] WelroVoParser.OptGlobalOrStaticAssignmentContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.optElses"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOptElses([NotNull] WelroVoParser.OptElsesContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.optElses"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOptElses([NotNull] WelroVoParser.OptElsesContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.scopedStmtList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterScopedStmtList([NotNull] WelroVoParser.ScopedStmtListContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.scopedStmtList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitScopedStmtList([NotNull] WelroVoParser.ScopedStmtListContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.optStmtList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOptStmtList([NotNull] WelroVoParser.OptStmtListContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.optStmtList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOptStmtList([NotNull] WelroVoParser.OptStmtListContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.stmtList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterStmtList([NotNull] WelroVoParser.StmtListContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.stmtList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitStmtList([NotNull] WelroVoParser.StmtListContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.primaryExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterPrimaryExpr([NotNull] WelroVoParser.PrimaryExprContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.primaryExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitPrimaryExpr([NotNull] WelroVoParser.PrimaryExprContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.argExprList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterArgExprList([NotNull] WelroVoParser.ArgExprListContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.argExprList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitArgExprList([NotNull] WelroVoParser.ArgExprListContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.exprOrDefaultList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterExprOrDefaultList([NotNull] WelroVoParser.ExprOrDefaultListContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.exprOrDefaultList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitExprOrDefaultList([NotNull] WelroVoParser.ExprOrDefaultListContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.exprOrDefault"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterExprOrDefault([NotNull] WelroVoParser.ExprOrDefaultContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.exprOrDefault"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitExprOrDefault([NotNull] WelroVoParser.ExprOrDefaultContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.lvalue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLvalue([NotNull] WelroVoParser.LvalueContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.lvalue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLvalue([NotNull] WelroVoParser.LvalueContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.rvalue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRvalue([NotNull] WelroVoParser.RvalueContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.rvalue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRvalue([NotNull] WelroVoParser.RvalueContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.arrayReference"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterArrayReference([NotNull] WelroVoParser.ArrayReferenceContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.arrayReference"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitArrayReference([NotNull] WelroVoParser.ArrayReferenceContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.unaryExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUnaryExpr([NotNull] WelroVoParser.UnaryExprContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.unaryExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUnaryExpr([NotNull] WelroVoParser.UnaryExprContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.multExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterMultExpr([NotNull] WelroVoParser.MultExprContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.multExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitMultExpr([NotNull] WelroVoParser.MultExprContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.addExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterAddExpr([NotNull] WelroVoParser.AddExprContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.addExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitAddExpr([NotNull] WelroVoParser.AddExprContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.relExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRelExpr([NotNull] WelroVoParser.RelExprContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.relExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRelExpr([NotNull] WelroVoParser.RelExprContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.equalityExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterEqualityExpr([NotNull] WelroVoParser.EqualityExprContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.equalityExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitEqualityExpr([NotNull] WelroVoParser.EqualityExprContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.bitAndExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBitAndExpr([NotNull] WelroVoParser.BitAndExprContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.bitAndExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBitAndExpr([NotNull] WelroVoParser.BitAndExprContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.bitXorExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBitXorExpr([NotNull] WelroVoParser.BitXorExprContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.bitXorExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBitXorExpr([NotNull] WelroVoParser.BitXorExprContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.bitOrExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBitOrExpr([NotNull] WelroVoParser.BitOrExprContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.bitOrExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBitOrExpr([NotNull] WelroVoParser.BitOrExprContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.logAndExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLogAndExpr([NotNull] WelroVoParser.LogAndExprContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.logAndExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLogAndExpr([NotNull] WelroVoParser.LogAndExprContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.logOrExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLogOrExpr([NotNull] WelroVoParser.LogOrExprContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.logOrExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLogOrExpr([NotNull] WelroVoParser.LogOrExprContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.conditionalExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterConditionalExpr([NotNull] WelroVoParser.ConditionalExprContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.conditionalExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitConditionalExpr([NotNull] WelroVoParser.ConditionalExprContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="WelroVoParser.expr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterExpr([NotNull] WelroVoParser.ExprContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="WelroVoParser.expr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitExpr([NotNull] WelroVoParser.ExprContext context) { }

	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void EnterEveryRule([NotNull] ParserRuleContext context) { }
	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void ExitEveryRule([NotNull] ParserRuleContext context) { }
	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void VisitTerminal([NotNull] ITerminalNode node) { }
	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void VisitErrorNode([NotNull] IErrorNode node) { }
}
}
