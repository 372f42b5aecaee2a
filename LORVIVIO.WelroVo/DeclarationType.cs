namespace LORVIVIO.WelroVo
{
    /// <summary>
    /// The kind of a declared name, as the visitor records it.
    /// </summary>
    public enum DeclarationType
    {
        UNKNOWN,
        CONST,
        ENUM,
        ENUMERANT,
        FUNC,
        STRUCT,
        STRUCTMEMBER,
        VARIABLE,
    }

    /// <summary>
    /// The kind of a scope in the scope tree.
    /// </summary>
    public enum ScopeType
    {
        NONE,
        ROOT,
        FUNCTION,
        SCRIPT_SECTION,
        SCOPED_STATEMENT_LIST,
    }
}
