using System;
using System.Xml.Serialization;

namespace LORVIVIO.WelroVo.Antlr4Parser.Nodes
{
    /// <summary>
    /// A node in the Antlr parse tree with span information
    /// </summary>
    public class LanguageNode
    {
        /// <summary>
        /// Scope info associated with this node
        /// </summary>
        [XmlIgnore]
        public Scope Scope;

        /// <summary>
        /// Span in the file that this node represents
        /// </summary>
        public SourceSpan Span;

        /// <summary>
        /// A formatted string description of the thing encapsulated by this node
        /// </summary>
        virtual public string Description
        {
            // The base node has no description of its own; declaration subclasses override this to
            // supply tooltip text.
            get
            {
                return "";
            }
        }
    }
}
