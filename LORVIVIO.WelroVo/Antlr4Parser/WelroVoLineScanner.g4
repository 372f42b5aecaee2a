// Lexer for colouring and outlining: it reads one line (or a whole text) without a parser. A
// block comment gives a begin and an end token, so its state can be carried from line to line.
// The token numbers are the ones WelroVoScanner and SourceFile compare against.
lexer grammar WelroVoLineScanner;

tokens {
    Keyword,                // 1
    IntegerLiteral,         // 2
    FloatLiteral,           // 3
    StringLiteral,          // 4
    Identifier,             // 5
    Punctuation,            // 6
    Operator,               // 7
    NewLine,                // 8
    Whitespace,             // 9
    SingleLineComment,      // 10
    MultiLineCommentBegin,  // 11
    MultiLineCommentEnd,    // 12
    SpecialKeyword,         // 13
    MultiLineComment        // 14
}

Keyword
    : 'SCRIPT' | 'ENDSCRIPT' | 'PROC' | 'ENDPROC' | 'FUNC' | 'ENDFUNC' | 'NATIVE' | 'DEBUGONLY'
    | 'STRUCT' | 'ENDSTRUCT' | 'FORWARD' | 'ENUM' | 'STRICT_ENUM' | 'HASH_ENUM' | 'ENDENUM'
    | 'CONST_INT' | 'CONST_FLOAT' | 'TWEAK_INT' | 'TWEAK_FLOAT' | 'GLOBALS' | 'ENDGLOBALS'
    | 'USING' | 'TYPEDEF' | 'IF' | 'ELIF' | 'ELSE' | 'ENDIF' | 'WHILE' | 'ENDWHILE' | 'REPEAT'
    | 'ENDREPEAT' | 'FOR' | 'TO' | 'STEP' | 'ENDFOR' | 'SWITCH' | 'CASE' | 'DEFAULT' | 'ENDSWITCH'
    | 'SCOPE' | 'ENDSCOPE' | 'RETURN' | 'EXIT' | 'BREAK' | 'BREAKLOOP' | 'RELOOP' | 'FALLTHRU'
    | 'GOTO' | 'CALL' | 'CATCH' | 'THROW' | 'AND' | 'OR' | 'ANDALSO' | 'ORELSE' | 'NOT' | 'TRUE' | 'FALSE' | 'NULL'
    | 'COUNT_OF' | 'SIZE_OF' | 'ENUM_TO_INT' | 'INT_TO_ENUM' | 'INT_TO_NATIVE' | 'NATIVE_TO_INT'
    ;

SpecialKeyword : '#IF' | '#IFDEF' | '#IFNDEF' | '#ELSE' | '#ENDIF' ;

FloatLiteral : [0-9]+ '.' [0-9]* Exponent? | '.' [0-9]+ Exponent? | [0-9]+ Exponent ;
IntegerLiteral : [0-9]+ | '0X' [0-9A-F]+ ;
StringLiteral : '"' ( ~["\\\r\n] | '\\' . )* '"' ;

// A block comment closed on its own line is a single-line comment; one closed on a later line is a
// whole MultiLineComment token, seen when a text of several lines is scanned. Scanning one line at a
// time, an open block comment gives MultiLineCommentBegin and its close MultiLineCommentEnd.
SingleLineComment : '//' ~[\r\n]* | '/*' FirstCommentLine '*/' ;
MultiLineComment : '/*' FirstCommentLine [\r\n] .*? '*/' ;
MultiLineCommentBegin : '/*' ;
MultiLineCommentEnd : '*/' ;

Identifier : [A-Z_] [A-Z0-9_]* ;

Operator : '<>' | '!=' | '<=' | '>=' | '+=' | '-=' | '*=' | '/=' | '%=' | '&=' | '|=' | '^=' | '++' | '--' | '<<' | '>>' | '...' ;
Punctuation : [()[\],.:&|^=<>+*/%!] | '-' ;

NewLine : ( '\r'? '\n' | '\r' ) -> skip ;
Whitespace : [ \t\f]+ -> skip ;

// Anything else (a stray quote, say) is one plain character rather than a lexer error.
Unknown : . ;

fragment Exponent : 'E' [+-]? [0-9]+ ;
// The rest of a block comment's first line, up to its close or the line break.
fragment FirstCommentLine : ( ~[*\r\n] | '*'+ ~[*/\r\n] )* '*'* ;
