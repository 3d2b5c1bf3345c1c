/*
 * Flag set selecting tessellation kinds; All combines Lines and Surfaces, which gives the value 3.
 */
using System;
using System.Reflection;

namespace SelviZa.CycloneModel.GeomFacet
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [Flags]
    public enum CmTessellationType
    {
        Default = 0,
        Lines = 1,
        Surfaces = 2,
        All = Lines | Surfaces
    }
}
