/*
 * Supplies the completion list a language service shows. Declarations are collected with
 * AddDeclaration, ordered by Sort through DeclarationComparer, and then read back by index through
 * the Declarations overrides. Sort has to run after the last add, because the getters read the
 * list in whatever order it holds.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Package;
using LORVIVIO.WelroVo;

namespace WelroVo.Project.Library
{
    class WelroVoDeclarations : Declarations
    {
        List<WelroVoDeclaration> declarations;
        /// <summary>
        /// Created once and reused by every Sort call.
        /// </summary>
        DeclarationComparer comparer;

        public WelroVoDeclarations()
        {
            declarations = new List<WelroVoDeclaration>();
            comparer = new DeclarationComparer();
        }

        public void AddDeclaration(WelroVoDeclaration declaration)
        {
            declarations.Add(declaration);
        }

        public void Sort()
        {
            declarations.Sort(comparer);
        }

        public override int GetCount()
        {
            return declarations.Count;
        }

        public override string  GetDescription(int index)
        {
 	        string description = "";
            // An out-of-range index yields an empty description here, while GetDisplayText and
            // GetName yield null and GetGlyph yields -1.
            if ((index >= 0) && (index < declarations.Count))
            {
                description = declarations[index].Description;
            }
            return description;
        }

        public override string  GetDisplayText(int index)
        {
            string displayText = null;
            if ((index >= 0) && (index < declarations.Count))
            {
                displayText = declarations[index].Name;
            }
            return displayText;
        }

        public override int GetGlyph(int index)
        {
 	        int glyph = -1;
            if ((index >= 0) && (index < declarations.Count))
            {
                glyph = declarations[index].TypeImageIndex;
            }
            return glyph;
        }

        public override string GetName(int index)
        {
 	        string name = null;
            if ((index >= 0) && (index < declarations.Count))
            {
                name = declarations[index].Name;
            }
            return name;
        }
    }

    class DeclarationComparer : IComparer<WelroVoDeclaration>
    {
        /// <summary>
        /// Orders names by raw character code, then by length. For example, "ab" against "abc"
        /// matches for two characters and returns 2 - 3 = -1, and "B" sorts before "a" because 66
        /// is below 97. Both items and their names must be non-null.
        /// </summary>
        public int Compare(WelroVoDeclaration item1, WelroVoDeclaration item2)
        {
            string x = item1.Name;
            string y = item2.Name;
            int xLength = x.Length;
            int yLength = y.Length;

            for (int i = 0; i < xLength && i < yLength; i++)
            {
                char xChar = x[i];
                char yChar = y[i];

                if (xChar < yChar)
                {
                    return -1;
                }
                else if (xChar > yChar)
                {
                    return 1;
                }
            }

            return xLength - yLength;
        }
    }
}
