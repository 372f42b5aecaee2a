/*
 * Adds the function's parameter list to the declaration record. Both constructors create Params,
 * so it is never null after construction. The node constructor copies each parameter's type and
 * identifier in order and leaves their descriptions null.
 */
using System.Collections.Generic;
using LORVIVIO.WelroVo.Antlr4Parser.Nodes;

namespace LORVIVIO.WelroVo {
    public class FunctionDeclarationContainer : DeclarationContainer
    {
        public List<ParameterContainer> Params;

        public FunctionDeclarationContainer()
        {
            Params = new List<ParameterContainer>();
        }

        public FunctionDeclarationContainer(FuncDeclarationNode declaration, string filePath)
            : base(declaration, filePath)
        {
            Params = new List<ParameterContainer>();

            foreach (VariableDeclarationNode param in declaration.ParameterList)
            {
                Params.Add(new ParameterContainer(param.TypeName, param.Identifier));
            }
        }

        public void AddParameter(string typeName, string identifier)
        {
            Params.Add(new ParameterContainer(typeName, identifier));
        }
    }
}
