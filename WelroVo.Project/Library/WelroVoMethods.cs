/*
 * Holds function declarations for parameter-info tooltips. AddMethod fills the list, GetMethods
 * copies the entries whose Identifier equals a given name into a fresh instance, and the Methods
 * overrides read that instance by index. StartStateContainer records one tooltip-relevant token
 * with its kind, text and column span.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio.Package;
using LORVIVIO.WelroVo;

namespace WelroVo.Project.Library
{
    class WelroVoMethods : Methods
    {
        List<FunctionDeclarationContainer> methods;

        /// <summary>
        /// Always true, so the type name is placed before the method name in the displayed
        /// signature.
        /// </summary>
        public override bool TypePrefixed
        {
            get
            {
                return true;
            }
        }

        public WelroVoMethods()
        {
            methods = new List<FunctionDeclarationContainer>();
        }

        public Methods GetMethods(string name)
        {
            WelroVoMethods methods = new WelroVoMethods();
            
            foreach (FunctionDeclarationContainer f in this.methods)
            {
                // This is an ordinal, case-sensitive match; when nothing matches, the returned
                // instance is empty rather than null.
                if (f.Identifier == name)
                    methods.AddMethod(f);
            }

            return methods;
        }

        public void AddMethod(FunctionDeclarationContainer func)
        {
            methods.Add(func);
        }

        public override int GetCount()
        {
            return methods.Count;
        }

        public override string GetDescription(int index)
        {
            return null;
        }

        public override string GetName(int index)
        {
            // Indexes are not range-checked here, so callers must stay below GetCount and, for
            // parameters, below GetParameterCount.
            return methods[index].Identifier;
        }

        public override int GetParameterCount(int index)
        {
            return methods[index].Params.Count;
        }

        public override void GetParameterInfo(int index, int parameter, out string name, out string display, out string description)
        {
            ParameterContainer param = methods[index].Params[parameter];
            name = param.Identifier;
            // Display text is the type followed by the name: a TypeName of "int" and an Identifier
            // of "count" give "int count".
            display = string.Format("{0} {1}", param.TypeName, param.Identifier);
            description = param.Description;
        }

        public override string GetType(int index)
        {
            return methods[index].TypeName;
        }
    }

    public struct StartStateContainer
    {
        public StartState StartState;
        public string Text;
        public int StartIndex;
        public int EndIndex;

        public StartStateContainer(StartState startState, string text, TokenInfo info)
        {
            StartState = startState;
            Text = text;
            StartIndex = info.StartIndex;
            EndIndex = info.EndIndex;
        }
    }
}
