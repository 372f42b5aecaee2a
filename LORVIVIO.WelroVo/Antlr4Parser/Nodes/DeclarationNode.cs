using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace LORVIVIO.WelroVo.Antlr4Parser.Nodes
{
    /// <summary>
    /// Node representing a script declaration
    /// </summary>
    [Serializable, XmlInclude(typeof(FuncDeclarationNode)), XmlInclude(typeof(StructMemberDeclarationNode)), XmlInclude(typeof(StructDeclarationNode)), XmlInclude(typeof(EnumDeclarationNode)), XmlInclude(typeof(EnumerantDeclarationNode)), XmlInclude(typeof(ConstDeclarationNode))]
    public class DeclarationNode : LanguageNode
    {
        /// <summary>
        /// The overall declaration type of this thing
        /// </summary>
        public DeclarationType Type;

        /// <summary>
        /// The name of the type the variable is declared as
        /// </summary>
        private string _typeName;

        /// <summary>
        /// The identifier for this declared thing
        /// </summary>
        public string Identifier;

        /// <summary>
        /// Flag indicating that this function is a native function
        /// </summary>
        public bool IsNative;

        /// <summary>
        /// In some lhs thing, were not only within a scope but within a depth
        /// </summary>
        private SourceSpan _outerSpan;

        /// <summary>
        /// Default constructor
        /// </summary>
        public DeclarationNode()
            : base()
        {
            // Every field starts non-null so description formatting never meets a null identifier
            // or type name.
            Type = DeclarationType.UNKNOWN;
            _typeName = "";
            Identifier = "";
            IsNative = false;
        }

        /// <summary>
        /// The outer text span
        /// </summary>
        public SourceSpan OuterSpan
        {
            // Falls back to Span when no outer span was set, so callers always get a span even for
            // simple declarations.
            get { return _outerSpan != null ? _outerSpan : Span; }
            set { _outerSpan = value; }
        }

        /// <summary>
        /// Accessor for the type name
        /// </summary>
        public string TypeName
        {
            // Normalises a null type name to empty, so the PROC check in function descriptions
            // treats both alike.
            get { return string.IsNullOrEmpty(_typeName) ? string.Empty : _typeName; }
            set { _typeName = value; }
        }

        /// <summary>
        /// Type specific constructor
        /// </summary>
        public DeclarationNode(DeclarationType type)
            : base()
        {
            // This constructor leaves _typeName and Identifier null; the TypeName getter still
            // returns empty, but Identifier stays null until assigned.
            Type = type;
        }

        /// <summary>
        /// Base node type string
        /// </summary>
        virtual protected string baseDescription { get; set; }

        /// <summary>
        /// The string that was defined as a comment just above the node. This is taken from Doxygen comment syntax
        /// </summary>
        public string CommentText { get; set; }

        /// <summary>
        /// A formatted string description of the thing encapsulated by this node
        /// </summary>
        public override string Description
        {
            get
            {
                // The comment text goes on its own line below the declaration text, and is left
                // out entirely when null or empty.
                if (!string.IsNullOrEmpty(CommentText))
                {
                    return baseDescription + "\n" + CommentText;
                }
                else
                {
                    return baseDescription;
                }
            }
        }

        /// <summary>
        /// An abbreviated display name that is more suitable for the navigation bar dropdown
        /// </summary>
        virtual public string NavigationBarText
        {
            // Plain declarations show just their identifier in the navigation bar; functions
            // override this to add parameters.
            get { return Identifier; }
        }
    }

    /// <summary>
    /// Node representing a const variable declaration
    /// </summary>
    public class ConstDeclarationNode : DeclarationNode
    {
        // The const variables string value
        public string Value;

        /// <summary>
        /// Default constructor
        /// </summary>
        public ConstDeclarationNode()
            : base(DeclarationType.CONST)
        { }

        /// <summary>
        /// A formatted string description of the thing encapsulated by this node
        /// </summary>
        private string _description;

        /// <summary>
        /// The base description for this newly defined thing
        /// </summary>
        override protected string baseDescription
        {
            get
            {
                // The description is built once and cached, so changing TypeName, Identifier or
                // Value after the first read has no effect on it.
                if (_description == null)
                {
                    // For example TypeName "INT", Identifier "MAX" and Value "10" give "INT MAX
                    // 10".
                    _description = string.Format("{0} {1} {2}", TypeName, Identifier, Value);
                }

                return _description;
            }
        }
    }

    /// <summary>
    /// Node representing a enum declaration
    /// </summary>
    public class EnumDeclarationNode : DeclarationNode
    {
        // Collection of enumerant values associated with this enum
        public List<EnumerantDeclarationNode> Enumerants;

        /// <summary>
        /// Default constructor
        /// </summary>
        public EnumDeclarationNode()
            : base(DeclarationType.ENUM)
        {
            Enumerants = new List<EnumerantDeclarationNode>();
        }

        private string _description;
        /// <summary>
        /// The base description for this newly defined thing
        /// </summary>
        override protected string baseDescription
        {
            get
            {
                if (_description == null)
                {
                    _description = string.Format("ENUM {0}", Identifier);
                }

                return _description;
            }
        }
    }

    /// <summary>
    /// Node representing a enumerant declaration
    /// </summary>
    public class EnumerantDeclarationNode : DeclarationNode
    {
        // Value of this enumerand
        public string Value;

        /// <summary>
        /// Default constructor will pass type of DeclarationType.ENUMERANT
        /// </summary>
        public EnumerantDeclarationNode()
            : base(DeclarationType.ENUMERANT)
        { }

        /// <summary>
        /// A formatted string description of the thing encapsulated by this node
        /// </summary>
        private string _description;
        /// <summary>
        /// The base description for this newly defined thing
        /// </summary>
        override protected string baseDescription
        {
            get
            {
                if (_description == null)
                {
                    // No space before Value, so Value is expected to carry its own separator; "INT
                    // A" plus " = 1" reads "INT A = 1".
                    _description = string.Format("{0} {1}{2}", TypeName, Identifier, Value);
                }

                return _description;
            }
        }
    }

    /// <summary>
    /// Node representing a function declaration
    /// </summary>
    public class FuncDeclarationNode : DeclarationNode
    {
        /// <summary>
        /// Collection of the functions parameter
        /// </summary>
        public List<VariableDeclarationNode> ParameterList;

        /// <summary>
        /// Default constructor will pass type of DeclarationType.FUNC
        /// </summary>
        public FuncDeclarationNode()
            : base(DeclarationType.FUNC)
        {
            ParameterList = new List<VariableDeclarationNode>();
        }

        /// <summary>
        /// A formatted string description of the thing encapsulated by this node
        /// </summary>
        private string _description;
        /// <summary>
        /// The base description for this newly defined thing
        /// </summary>
        override protected string baseDescription
        {
            get
            {
                // Cached after the first read, so parameters added to ParameterList later are not
                // shown.
                if (_description == null)
                {
                    StringBuilder parameterBuilder = new StringBuilder();
                    if (IsNative == true)
                    {
                        parameterBuilder.Append("NATIVE ");
                    }
                    // An empty return type marks a procedure; with one it reads like "FUNC INT
                    // Foo(INT a, FLOAT b)".
                    if (string.IsNullOrEmpty(TypeName))
                    {
                        parameterBuilder.Append("PROC");
                    }
                    else
                    {
                        parameterBuilder.Append(string.Format("FUNC {0}", TypeName));
                    }
                    // Each parameter uses its full Description, so any attached comment text of a
                    // parameter also appears inside the parentheses.
                    parameterBuilder.Append(string.Format(" {0}({1})", Identifier, string.Join(", ", ParameterList.Select(x => x.Description))));
                    _description = parameterBuilder.ToString();
                }

                return _description;
            }
        }

        private string _navigationBarText;
        public override string NavigationBarText
        {
            get 
            {
                // Cached on first use, like the description, so later parameter changes are not
                // reflected.
                if (_navigationBarText == null)
                {
                    List<string> arguments = new List<string>();
                    foreach (VariableDeclarationNode varDec in ParameterList)
                    {
                        arguments.Add(varDec.Description);
                    }
                    _navigationBarText = string.Format("{0}({1})", Identifier, string.Join(", ", arguments));
                }

                return _navigationBarText;
            }
        }
    }

    /// <summary>
    /// Node representing an identifier
    /// </summary>
    public class IdentifierNode : LanguageNode
    {
        /// <summary>
        /// The identifier for this declared thing
        /// </summary>
        public string Identifier;
    }

    /// <summary>
    /// Holds both the editor line and column span and the grammar positions used for scope lookup.
    /// </summary>
    public class SourceSpan
    {
        public Microsoft.VisualStudio.TextManager.Interop.TextSpan TextSpan;

        /// <summary>
        /// Reference to the start token in our grammar, used for scope lookup
        /// </summary>
        public int Position;

        /// <summary>
        /// Reference to the end token in our grammar, used for scope lookup
        /// </summary>
        public int EndPosition;

        public SourceSpan()
        {
            TextSpan = new Microsoft.VisualStudio.TextManager.Interop.TextSpan();
        }

        public SourceSpan(Microsoft.VisualStudio.TextManager.Interop.TextSpan span, int position, int endPosition)
        {
            TextSpan = span;
            Position = position;
            EndPosition = endPosition;
        }

        public int Line
        {
            get
            {
                return TextSpan.iStartLine;
            }
        }

        public int Column
        {
            get
            {
                return TextSpan.iStartIndex;
            }
        }

        public int EndColumn
        {
            get
            {
                // Assumes the span sits on one line, since the end column is the start column plus
                // the position difference.
                return Column + Length;
            }
        }

        public int Length
        {
            get
            {
                // For example Position 12 and EndPosition 17 give a length of 5.
                return EndPosition - Position;
            }
        }
    }

    /// <summary>
    /// Node representing a struct declaration
    /// </summary>
    public class StructDeclarationNode : DeclarationNode
    {
        /// <summary>
        /// Collection of member variables
        /// </summary>
        public List<StructMemberDeclarationNode> MemberList;

        /// <summary>
        /// Default constructor
        /// </summary>
        public StructDeclarationNode()
            : base(DeclarationType.STRUCT)
        {
            MemberList = new List<StructMemberDeclarationNode>();
        }

        /// <summary>
        /// A formatted string description of the thing encapsulated by this node
        /// </summary>
        private string _description;
        /// <summary>
        /// The base description for this newly defined thing
        /// </summary>
        override protected string baseDescription
        {
            get
            {
                if (_description == null)
                {
                    _description = string.Format("STRUCT {0}", Identifier);
                }

                return _description;
            }
        }
    }

    /// <summary>
    /// Node representing a struct members declaration
    /// </summary>
    public class StructMemberDeclarationNode : DeclarationNode
    {
        /// <summary>
        /// Name of the struct this member is a part of definition
        /// </summary>
        public string StructName;

        /// <summary>
        /// Flag indicating whether this variable is an array type
        /// </summary>
        public bool IsArray;

        /// <summary>
        /// Default constructor
        /// </summary>
        public StructMemberDeclarationNode()
            : base(DeclarationType.STRUCTMEMBER)
        { }

        /// <summary>
        /// A formatted string description of the thing encapsulated by this node
        /// </summary>
        private string _description;
        /// <summary>
        /// The base description for this newly defined thing
        /// </summary>
        override protected string baseDescription
        {
            get
            {
                if (_description == null)
                {
                    // For example "INT MyStruct.count".
                    _description = string.Format("{0} {1}.{2}", TypeName, StructName, Identifier);
                }

                return _description;
            }
        }
    }

    public class UsingNode : LanguageNode
    {
        public string UsingString { get; set; }

        /// <summary>
        /// Excluded from XML serialisation, as is Scope, so a deserialised node has both unset.
        /// </summary>
        [XmlIgnore]
        public SourceFile SourceFile { get; set; }
    }

    /// <summary>
    /// Node representing a variable declaration
    /// </summary>
    public class VariableDeclarationNode : DeclarationNode
    {
        public bool IsReference;
        public bool IsArray;

        public string DefaultValueString;

        /// <summary>
        /// Default constructor
        /// </summary>
        public VariableDeclarationNode()
            : base(DeclarationType.VARIABLE)
        {
            IsReference = false;
            IsArray = false;
            DefaultValueString = "";
        }

        /// <summary>
        /// A formatted string description of the thing encapsulated by this node
        /// </summary>
        private string _description;
        override protected string baseDescription
        {
            get
            {
                if (_description == null)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(TypeName);
                    if (IsReference == true)
                    {
                        sb.Append("&");
                    }
                    sb.Append(" ");
                    sb.Append(Identifier);
                    if (IsArray == true)
                    {
                        sb.Append("[]");
                    }
                    // DefaultValueString is appended directly, so it is expected to include its
                    // own leading text such as " = 0".
                    sb.Append(DefaultValueString);
                    _description = sb.ToString();
                }

                return _description;
            }
        }
    }
}
