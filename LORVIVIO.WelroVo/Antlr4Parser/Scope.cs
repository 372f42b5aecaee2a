/*
 * Scope models a tree of lexical scopes, where each node holds the declarations and identifier
 * occurrences recorded inside it, plus links to its parent and child scopes. The Add methods keep
 * both directions of each link in step, so an added item always points back at the scope that
 * holds it. Lookups search only the scope they are called on, except GetAllIdentifiers, which
 * walks the whole subtree. RootScope is the top of the tree and also carries the file's using
 * information.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using LORVIVIO.WelroVo.Antlr4Parser.Nodes;
using System.Linq;

namespace LORVIVIO.WelroVo.Antlr4Parser
{
    public class Scope
    {
        public ScopeType Type;
        public SourceSpan Span;

        /// <summary>
        /// Excluded from XML serialization because each child's Parent points back up to a scope
        /// whose Children list holds it, which would form a cycle.
        /// </summary>
        [XmlIgnore()]
        public Scope Parent;
        public List<Scope> Children;

        public List<DeclarationNode> Declarations;
        public List<IdentifierNode> Identifiers;

        public Scope()
            : this(ScopeType.NONE)
        {

        }

        public Scope(ScopeType type)
        {
            this.Type = type;
            this.Span = new SourceSpan();
            this.Children = new List<Scope>();
            this.Declarations = new List<DeclarationNode>();
            this.Identifiers = new List<IdentifierNode>();
        }

        public void AddChild(Scope scope)
        {
            this.Children.Add(scope);
            scope.Parent = this;
        }

        public void AddDeclaration(DeclarationNode dec)
        {
            this.Declarations.Add(dec);
            dec.Scope = this;
        }

        public void AddIdentifier(IdentifierNode ident)
        {
            this.Identifiers.Add(ident);
            ident.Scope = this;
        }

        /// <summary>
        /// Lazily yields this scope's own identifiers first, then each child's subtree in order,
        /// giving a depth-first pre-order walk.
        /// </summary>
        public IEnumerable<IdentifierNode> GetAllIdentifiers()
        {
            foreach (IdentifierNode ident in this.Identifiers)
            {
                yield return ident;
            }

            foreach (Scope scope in this.Children)
            {
                foreach (IdentifierNode ident in scope.GetAllIdentifiers())
                {
                    yield return ident;
                }
            }
        }

        public IEnumerable<DeclarationNode> GetDeclarationNodes(DeclarationType type)
        {
            return this.Declarations.Where(dec => dec.Type == type);
        }

        /// <summary>
        /// The cast assumes every declaration tagged STRUCT is a StructDeclarationNode.
        /// </summary>
        public IEnumerable<StructDeclarationNode> GetStructDeclarations()
        {
            foreach (DeclarationNode dec in this.GetDeclarationNodes(DeclarationType.STRUCT))
            {
                yield return (StructDeclarationNode)dec;
            }
        }

        /// <summary>
        /// Returns the first struct with a matching name in this scope only; parent scopes are not
        /// searched. On a miss, structDec is null and the result is false.
        /// </summary>
        public Boolean GetStructDeclaration(String structName, out StructDeclarationNode structDec)
        {
            foreach (DeclarationNode dec in this.GetDeclarationNodes(DeclarationType.STRUCT))
            {
                if (dec.Identifier == structName)
                {
                    structDec = (StructDeclarationNode)dec;
                    return true;
                }
            }

            structDec = null;
            return false;
        }

        /// <summary>
        /// Fails with a null result both when the struct is absent from this scope and when it has
        /// no member of that name.
        /// </summary>
        public Boolean GetStructMember(String structName, String memberName, out StructMemberDeclarationNode result)
        {
            StructDeclarationNode structDec;
            if (GetStructDeclaration(structName, out structDec))
            {
                foreach (StructMemberDeclarationNode memberDecl in structDec.MemberList)
                {
                    if (memberDecl.Identifier == memberName)
                    {
                        result = memberDecl;
                        return true;
                    }
                }
            }

            result = null;
            return false;
        }
    }

    public class RootScope : Scope
    {
        /// <summary>
        /// Filled only with resolved files from using statements met while the root scope was
        /// current.
        /// </summary>
        [XmlIgnore()]
        public List<SourceFile> UsingFiles;
        public List<UsingNode> UsingNodes;

        public string FilePath;

        public RootScope()
            : base(ScopeType.ROOT)
        {
            this.UsingFiles = new List<SourceFile>();
            this.UsingNodes = new List<UsingNode>();
        }
    }
}
