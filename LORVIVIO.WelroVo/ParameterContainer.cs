/*
 * Value type holding a parameter's type name, identifier and optional description; the
 * two-argument constructor sets Description to null.
 */
namespace LORVIVIO.WelroVo {
    public struct ParameterContainer
    {
        public string TypeName;
        public string Identifier;
        public string Description;

        public ParameterContainer(string typeName, string identifier)
        {
            TypeName = typeName;
            Identifier = identifier;
            Description = null;
        }
        public ParameterContainer(string typeName, string identifier, string description)
        {
            TypeName    = typeName;
            Identifier  = identifier;
            Description = description;
        }
    }
}
