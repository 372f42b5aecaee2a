/*
 * Holds one declaration as plain public fields, detached from the parser's node. The node
 * constructor copies the node's type name, identifier, description, native flag, span and
 * declaration type.
 */
namespace LORVIVIO.WelroVo {
    using System;
    using Antlr4Parser.Nodes;
    using Microsoft.VisualStudio.TextManager.Interop;

    public class DeclarationContainer
    {
        public string           FilePath;
        public string           StructName;
        public string           TypeName;
        public string           Identifier;
        public string           Description;
        public bool             IsNative;
        public bool             IsGlobal;
        public TextSpan         Span;
        public DeclarationType  Type;

        public DeclarationContainer()
        {
        }

        public DeclarationContainer(DeclarationNode declaration, string filePath)
        {
            FilePath    = filePath;
            // The node supplies no struct or global information, so these start empty and false
            // for the caller to set.
            StructName  = "";
            TypeName    = declaration.TypeName;
            Identifier  = declaration.Identifier;
            Description = declaration.Description;
            IsNative    = declaration.IsNative;
            IsGlobal    = false;
            Span        = declaration.Span.TextSpan;
            Type        = declaration.Type;
        }
    }
}
