// Grammar of the WelroVo script language (.sc sources, .sch headers).
// The input comes through NoCaseInputStream, so every literal below is written in upper case and
// matches keywords in any letter case. Token numbers follow the order of the lexer rules; code
// compares VAR_REF by its number (111), so new tokens go after VAR_REF.
grammar WelroVo;

program : optDeclList EOF ;

scriptSection : SCRIPT optStruct optStmtList ENDSCRIPT ;

// The launch arguments of a script: SCRIPT (ARGS_STRUCT args).
optStruct : ( LPAREN VAR_REF lvarDeclList RPAREN )? ;

optDeclList : declList? ;

declList : decl+ ;

decl
    : usingStatement
    | scriptSection
    | procDecl
    | funcDecl
    | structDecl
    | enumDecl
    | constDecl
    | varDecl
    | TYPEDEF debugFunc VAR_REF VAR_REF optFormalList
    | TYPEDEF debugProc VAR_REF optFormalList
    | GLOBALS optBlockIndex optDeclList ENDGLOBALS
    | ( HASH_IF expr | HASH_IFDEF VAR_REF | HASH_IFNDEF VAR_REF ) optDeclList ( HASH_ELSE optDeclList )? HASH_ENDIF
    ;

procDecl
    : NATIVE debugProc VAR_REF optFormalOrVarargsList optGuid
    | debugProc VAR_REF optFormalList optStmtList ENDPROC
    ;

debugProc : DEBUGONLY? PROC ;

// The first VAR_REF is the return type, the second the name.
funcDecl
    : NATIVE debugFunc VAR_REF VAR_REF optFormalOrVarargsList optGuid
    | debugFunc VAR_REF VAR_REF optFormalList optStmtList ENDFUNC
    ;

debugFunc : DEBUGONLY? FUNC ;

structDecl
    : FORWARD STRUCT VAR_REF
    | STRUCT VAR_REF structMemberList ENDSTRUCT
    ;

enumDecl : enumOrStrictEnum VAR_REF enumerantList? ENDENUM ;

constDecl : constKeywords VAR_REF ( VAR_REF | INTLIT | floatexpr | expr ) ;

constKeywords : CONST_INT | CONST_FLOAT | TWEAK_INT | TWEAK_FLOAT ;

// NATIVE NAME declares a native type, optionally derived from another: NATIVE PED : ENTITY.
varDecl
    : NATIVE VAR_REF ( COLON VAR_REF )?
    | VAR_REF gvarDeclList
    ;

optBlockIndex : INTLIT? ;

enumOrStrictEnum : ENUM | STRICT_ENUM | HASH_ENUM ;

usingStatement : USING STRLIT ;

stmt
    : varDecl
    | lvalue ( EQ | PLUSEQ | MINUSEQ | STAREQ | SLASHEQ | PERCENTEQ | REFEQ | PIPEEQ | CARETEQ ) expr
    | lvalue ( INC | DEC )
    | IF expr scopedStmtList optElses ENDIF
    | WHILE expr scopedStmtList ENDWHILE
    | REPEAT intexpr lvalue scopedStmtList ENDREPEAT
    | FOR lvalue EQ expr TO expr optStep scopedStmtList ENDFOR
    | SWITCH expr ( CASE expr COLON? scopedStmtList | DEFAULT COLON? scopedStmtList )* ENDSWITCH
    | SCOPE scopedStmtList ENDSCOPE
    | RETURN expr?
    | EXIT
    | BREAK
    | BREAKLOOP
    | RELOOP
    | FALLTHRU
    | GOTO VAR_REF
    | THROW ( LPAREN expr? RPAREN )?
    | VAR_REF COLON
    | ( HASH_IF expr | HASH_IFDEF VAR_REF | HASH_IFNDEF VAR_REF ) optStmtList ( HASH_ELSE optStmtList )? HASH_ENDIF
    | primaryExpr
    ;

intexpr : MINUS? INTLIT | VAR_REF ;

floatexpr : MINUS? FLOATLIT ;

optFormalList : LPAREN formalList? RPAREN ;

optFormalOrVarargsList
    : optFormalList
    | LPAREN VARARGS RPAREN
    ;

// A native's hash: NATIVE PROC WAIT(INT ms) = "0x4EDE34FBADD967A6"
optGuid : ( EQ ( STRLIT | INTLIT ) )? ;

formalList : formal ( COMMA formal )* ;

formal
    : VAR_REF REF? VAR_REF optArraysOrDefaultValue
    | VAR_REF REF? VAR_REF foptArrays
    ;

optStep : ( STEP expr )? ;

enumerantList : enumerant ( COMMA enumerant )* COMMA? ;

enumerant : VAR_REF ( EQ enumExpr )? ;

structMemberList : structMember* ;

structMember : VAR_REF svarDeclList ;

svarDeclList : svarDecl ( COMMA svarDecl )* ;

svarDecl : VAR_REF optArraysOrDefaultValue ;

enumExpr : expr ;

lvarDeclList : lvarDecl ( COMMA lvarDecl )* ;

gvarDeclList : gvarDecl ( COMMA gvarDecl )* ;

lvarDecl : VAR_REF optArrays optAssignment ;

optAssignment : ( EQ expr )? ;

gvarDecl : VAR_REF optArrays optGlobalOrStaticAssignment ;

// Array parameters leave out the size: INT &list[]
foptArrays : ( LBRACKET RBRACKET )+ ;

optArraysOrDefaultValue
    : optArrays
    | EQ expr
    ;

optArrays : ( LBRACKET intexpr RBRACKET )* ;

optGlobalOrStaticAssignment : ( EQ expr )? ;

optElses : ( ELIF expr scopedStmtList )* ( ELSE scopedStmtList )? ;

scopedStmtList : optStmtList ;

optStmtList : stmtList? ;

stmtList : stmt+ ;

primaryExpr
    : INTLIT
    | FLOATLIT
    | STRLIT
    | TRUE
    | FALSE
    | NULL
    | LPAREN expr RPAREN
    | VEC_OPEN argExprList VEC_CLOSE
    | ( COUNT_OF | SIZE_OF | ENUM_TO_INT | INT_TO_ENUM | INT_TO_NATIVE | NATIVE_TO_INT ) LPAREN argExprList RPAREN
    | CATCH
    | CALL? VAR_REF LPAREN exprOrDefaultList? RPAREN
    | rvalue
    ;

argExprList : expr ( COMMA expr )* ;

exprOrDefaultList : exprOrDefault ( COMMA exprOrDefault )* ;

exprOrDefault : expr | DEFAULT ;

lvalue : VAR_REF ( arrayReference | DOT VAR_REF )* ;

rvalue : lvalue ;

arrayReference : LBRACKET expr RBRACKET ;

unaryExpr
    : ( MINUS | NOT | REF ) unaryExpr
    | primaryExpr
    ;

multExpr : unaryExpr ( ( STAR | SLASH | PERCENT ) unaryExpr )* ;

addExpr : multExpr ( ( PLUS | MINUS ) multExpr )* ;

relExpr : addExpr ( ( LT | GT | LE | GE ) addExpr )* ;

equalityExpr : relExpr ( ( EQ | NEQ ) relExpr )* ;

bitAndExpr : equalityExpr ( REF equalityExpr )* ;

bitXorExpr : bitAndExpr ( CARET bitAndExpr )* ;

bitOrExpr : bitXorExpr ( PIPE bitXorExpr )* ;

logAndExpr : bitOrExpr ( ( AND | ANDALSO ) bitOrExpr )* ;

logOrExpr : logAndExpr ( ( OR | ORELSE ) logAndExpr )* ;

conditionalExpr : logOrExpr ;

expr : conditionalExpr ;

// Keywords
SCRIPT : 'SCRIPT' ;
ENDSCRIPT : 'ENDSCRIPT' ;
PROC : 'PROC' ;
ENDPROC : 'ENDPROC' ;
FUNC : 'FUNC' ;
ENDFUNC : 'ENDFUNC' ;
NATIVE : 'NATIVE' ;
DEBUGONLY : 'DEBUGONLY' ;
STRUCT : 'STRUCT' ;
ENDSTRUCT : 'ENDSTRUCT' ;
FORWARD : 'FORWARD' ;
ENUM : 'ENUM' ;
STRICT_ENUM : 'STRICT_ENUM' ;
HASH_ENUM : 'HASH_ENUM' ;
ENDENUM : 'ENDENUM' ;
CONST_INT : 'CONST_INT' ;
CONST_FLOAT : 'CONST_FLOAT' ;
TWEAK_INT : 'TWEAK_INT' ;
TWEAK_FLOAT : 'TWEAK_FLOAT' ;
GLOBALS : 'GLOBALS' ;
ENDGLOBALS : 'ENDGLOBALS' ;
USING : 'USING' ;
TYPEDEF : 'TYPEDEF' ;
IF : 'IF' ;
ELIF : 'ELIF' ;
ELSE : 'ELSE' ;
ENDIF : 'ENDIF' ;
WHILE : 'WHILE' ;
ENDWHILE : 'ENDWHILE' ;
REPEAT : 'REPEAT' ;
ENDREPEAT : 'ENDREPEAT' ;
FOR : 'FOR' ;
TO : 'TO' ;
STEP : 'STEP' ;
ENDFOR : 'ENDFOR' ;
SWITCH : 'SWITCH' ;
CASE : 'CASE' ;
DEFAULT : 'DEFAULT' ;
ENDSWITCH : 'ENDSWITCH' ;
SCOPE : 'SCOPE' ;
ENDSCOPE : 'ENDSCOPE' ;
RETURN : 'RETURN' ;
EXIT : 'EXIT' ;
BREAK : 'BREAK' ;
BREAKLOOP : 'BREAKLOOP' ;
RELOOP : 'RELOOP' ;
FALLTHRU : 'FALLTHRU' ;
GOTO : 'GOTO' ;
CALL : 'CALL' ;
CATCH : 'CATCH' ;
THROW : 'THROW' ;
AND : 'AND' ;
OR : 'OR' ;
ANDALSO : 'ANDALSO' ;
ORELSE : 'ORELSE' ;
NOT : 'NOT' ;
TRUE : 'TRUE' ;
FALSE : 'FALSE' ;
NULL : 'NULL' ;
COUNT_OF : 'COUNT_OF' ;
SIZE_OF : 'SIZE_OF' ;
ENUM_TO_INT : 'ENUM_TO_INT' ;
INT_TO_ENUM : 'INT_TO_ENUM' ;
INT_TO_NATIVE : 'INT_TO_NATIVE' ;
NATIVE_TO_INT : 'NATIVE_TO_INT' ;

// Preprocessor
HASH_IF : '#IF' ;
HASH_IFDEF : '#IFDEF' ;
HASH_IFNDEF : '#IFNDEF' ;
HASH_ELSE : '#ELSE' ;
HASH_ENDIF : '#ENDIF' ;

// Operators and punctuation
LPAREN : '(' ;
RPAREN : ')' ;
LBRACKET : '[' ;
RBRACKET : ']' ;
COMMA : ',' ;
DOT : '.' ;
COLON : ':' ;
REF : '&' ;
PIPE : '|' ;
CARET : '^' ;
EQ : '=' ;
NEQ : '<>' | '!=' ;
LT : '<' ;
GT : '>' ;
LE : '<=' ;
GE : '>=' ;
PLUS : '+' ;
MINUS : '-' ;
STAR : '*' ;
SLASH : '/' ;
PERCENT : '%' ;
PLUSEQ : '+=' ;
MINUSEQ : '-=' ;
STAREQ : '*=' ;
SLASHEQ : '/=' ;
PERCENTEQ : '%=' ;
REFEQ : '&=' ;
PIPEEQ : '|=' ;
CARETEQ : '^=' ;
INC : '++' ;
DEC : '--' ;
VEC_OPEN : '<<' ;
VEC_CLOSE : '>>' ;
VARARGS : '...' ;

// Literals
FLOATLIT : [0-9]+ '.' [0-9]* EXPONENT? | '.' [0-9]+ EXPONENT? | [0-9]+ EXPONENT ;
INTLIT : [0-9]+ | '0X' [0-9A-F]+ ;
STRLIT : '"' ( ~["\\\r\n] | '\\' . )* '"' ;

// Comments are kept on the hidden channel: the comment block above a declaration is its
// documentation.
LINE_COMMENT : '//' ~[\r\n]* -> channel(HIDDEN) ;
BLOCK_COMMENT : '/*' .*? '*/' -> channel(HIDDEN) ;
WS : [ \t\r\n\f]+ -> skip ;

VAR_REF : [A-Z_] [A-Z0-9_]* ;

fragment EXPONENT : 'E' [+-]? [0-9]+ ;
