/*
 * Hands out fixed lists of negative integer codes, grouped by discipline (architecture, structure,
 * mechanical, piping, electrical) and by kind (model, annotation, analytical, documentation,
 * special), and merges some of them into combined lists. Every getter builds a new array from a
 * literal on each call, so a caller can change its result without affecting later calls or other
 * callers. The combined getters append the discipline arrays in a fixed order into a new
 * List<int>. They neither sort nor remove repeats, so a code shared by several disciplines appears
 * once for each list it is in. No state is kept between calls and no call order is required.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using static Garrolor.Coe.API.Extensions;
using static Garrolor.Coe.API.API;

namespace Garrolor.Coe.API
{
    /// <summary>
    /// Static holder with no fields: every set lives in a method body, so changing a set means
    /// editing the literal in its getter, and the combined getters pick up the change without
    /// further edits.
    /// </summary>
    public static class CategoryModel
    {
        #region Architecture

        /// <summary>
        /// Architecture model codes, appended first by GetModelCategories. Several of them also
        /// appear in the mechanical, piping and electrical model lists (for example -2003200 and
        /// -2000269), and nothing merges them when the lists are combined.
        /// </summary>
        public static int[] GetModelCategoriesArchitecture()
        {
            return new
            int[]
            { -2003200,
            -2001000,
            -2000038,
            -2000100,
            -2000170,
            -2000090,
            -2000171,
            -2002000,
            -2000023,
            -2001040,
            -2001060,
            -2001370,
            -2000032,
            -2001392,
            -2000080,
            -2001100,
            -2000151,
            -2001120,
            -2000051,
            -2003400,
            -2001140,
            -2001180,
            -2000269,
            -2001360,
            -2001160,
            -2000175,
            -2000180,
            -2000560,
            -2001220,
            -2000035,
            -2001390,
            -2001391,
            -2001393,
            -2000160,
            -2000996,
            -2001260,
            -2001263,
            -2001350,
            -2000120,
            -2000126,
            -2001340,
            -2000011,
            -2000181,
            -2000014
            };
        }

        /// <summary>
        /// Architecture annotation codes, returned in literal order. The literal holds -2000260 and
        /// -2000280 twice each. Some codes, such as -2000151 and -2001120, also sit in the
        /// architecture model list, so one code can belong to a model set and an annotation set at
        /// once.
        /// </summary>
        public static int[] GetAnnotationCategoriesArchitecture()
        {
            return new
            int[]
            { -2000900,
            -2005020,
            -2000268,
            -2006110,
            -2000537,
            -2005001,
            -2005002,
            -2000550,
            -2006100,
            -2000350,
            -2005012,
            -2005028,
            -2000260,
            -2000460,
            -2000260,
            -2005003,
            -2005004,
            -2000535,
            -2005026,
            -2005007,
            -2005006,
            -2000150,
            -2000151,
            -2000220,
            -2000107,
            -2005029,
            -2000240,
            -2001120,
            -2003403,
            -2000193,
            -2005027,
            -2005009,
            -2005022,
            -2008151,
            -2005017,
            -2000270,
            -2000191,
            -2005021,
            -2005010,
            -2001269,
            -2001267,
            -2000133,
            -2000083,
            -2000530,
            -2000710,
            -2006080,
            -2006060,
            -2000266,
            -2000480,
            -2000570,
            -2006000,
            -2000301,
            -2000200,
            -2005016,
            -2005014,
            -2000264,
            -2000263,
            -2000265,
            -2000941,
            -2000938,
            -2000940,
            -2000942,
            -2005023,
            -2000944,
            -2000300,
            -2000280,
            -2000198,
            -2000280,
            -2005011,
            -2000450,
            -2000262
            };
        }

        #endregion

        #region Structure

        /// <summary>
        /// Structure model codes, twelve entries, appended second by GetModelCategories. Analytical
        /// codes are kept apart in GetAnalyticalModelCategoriesStructure and are not part of this
        /// list.
        /// </summary>
        public static int[] GetModelCategoriesStructure()
        {
            return new
            int[]
            { -2009003,
            -2001327,
            -2001330,
            -2009030,
            -2009017,
            -2009016,
            -2001300,
            -2001320,
            -2009009,
            -2009000,
            -2001354,
            -2001336
            };
        }

        /// <summary>
        /// Structure annotation codes. -2000263 occurs twice in the literal, and -2009643 is also
        /// in the analytical list, so the structure annotation and analytical sets overlap.
        /// </summary>
        public static int[] GetAnnotationCategoriesStructure()
        {
            return new
            int[]
            { -2009649,
            -2009650,
            -2009651,
            -2009652,
            -2009654,
            -2009643,
            -2009655,
            -2009653,
            -2005252,
            -2000268,
            -2000955,
            -2000956,
            -2000223,
            -2000537,
            -2006100,
            -2005028,
            -2000260,
            -2000263,
            -2005026,
            -2005111,
            -2000150,
            -2005013,
            -2000220,
            -2000107,
            -2005255,
            -2005254,
            -2005253,
            -2005029,
            -2000240,
            -2005251,
            -2003410,
            -2003405,
            -2000193,
            -2005027,
            -2005022,
            -2008151,
            -2000270,
            -2000191,
            -2005250,
            -2000083,
            -2000710,
            -2006080,
            -2006060,
            -2000266,
            -2000570,
            -2000301,
            -2000200,
            -2005110,
            -2000264,
            -2000263,
            -2000265,
            -2000941,
            -2000938,
            -2000940,
            -2000942,
            -2005023,
            -2000944,
            -2006090,
            -2009005,
            -2009021,
            -2005130,
            -2005018,
            -2009040,
            -2009028,
            -2009022,
            -2005019,
            -2005015,
            -2009010,
            -2009011,
            -2009020,
            -2001355,
            -2005030,
            -2000300,
            -2000280,
            -2000198,
            -2000278,
            -2005011
            };
        }

        /// <summary>
        /// Analytical structure codes, fourteen entries. No combined getter in this class appends
        /// this list, so GetModelCategories and GetAnnotationCategories never contain a code that
        /// exists only here.
        /// </summary>
        public static int[] GetAnalyticalModelCategoriesStructure()
        {
            return new
            int[]
            { -2009630,
            -2009633,
            -2009636,
            -2009639,
            -2009643,
            -2009641,
            -2009657,
            -2009645,
            -2009642,
            -2009640,
            -2005301,
            -2005204,
            -2005210,
            -2005200
            };
        }

        #endregion

        #region Mechanical

        /// <summary>
        /// Mechanical model codes. The list reuses architecture codes such as -2003200, -2002000
        /// and -2000151 next to its own -2008xxx range, so it is not disjoint from
        /// GetModelCategoriesArchitecture.
        /// </summary>
        public static int[] GetModelCategoriesMechanical()
        {
            return new
            int[]
            { -2008013,
            -2003200,
            -2002000,
            -2008016,
            -2008010,
            -2008123,
            -2008124,
            -2008193,
            -2008198,
            -2008160,
            -2008000,
            -2008020,
            -2000151,
            -2008107,
            -2000051,
            -2003400,
            -2001140,
            -2000269,
            -2000560,
            -2000160,
            -2003600
            };
        }

        /// <summary>
        /// Mechanical annotation codes. Many shared codes, such as -2000900, -2005020 and -2000268,
        /// recur here and in the architecture, piping and electrical annotation lists, so
        /// GetAnnotationCategories repeats them once per discipline.
        /// </summary>
        public static int[] GetAnnotationCategoriesMechanical()
        {
            return new
            int[]
            { -2000900,
            -2008014,
            -2005020,
            -2000268,
            -2000537,
            -2000550,
            -2005028,
            -2000260,
            -2008017,
            -2008005,
            -2007004,
            -2008061,
            -2008153,
            -2008154,
            -2008194,
            -2008003,
            -2008004,
            -2000150,
            -2005013,
            -2000220,
            -2000107,
            -2005029,
            -2000240,
            -2000193,
            -2005027,
            -2005009,
            -2005022,
            -2008151,
            -2000270,
            -2000191,
            -2000083,
            -2000710,
            -2006080,
            -2006060,
            -2000266,
            -2000480,
            -2000570,
            -2000301,
            -2000200,
            -2000485,
            -2000300,
            -2000280,
            -2000198,
            -2000278,
            -2008115
            };
        }

        #endregion

        #region Piping

        /// <summary>
        /// Piping model codes, appended last by GetModelCategories, after electrical, even though
        /// the piping region comes first in this class.
        /// </summary>
        public static int[] GetModelCategoriesPiping()
        {
            return new
            int[]
            { -2003200,
            -2002000,
            -2008050,
            -2000151,
            -2003400,
            -2001140,
            -2000269,
            -2008055,
            -2008049,
            -2008122,
            -2008161,
            -2008044,
            -2001160,
            -2000560,
            -2008099
            };
        }

        /// <summary>
        /// Piping annotation codes. Like the piping model list, they are appended after the
        /// electrical ones in GetAnnotationCategories.
        /// </summary>
        public static int[] GetAnnotationCategoriesPiping()
        {
            return new
            int[]
            { -2000900,
            -2005020,
            -2000268,
            -2000537,
            -2000550,
            -2005028,
            -2000260,
            -2008048,
            -2000150,
            -2005013,
            -2000220,
            -2000107,
            -2005029,
            -2000240,
            -2000193,
            -2005027,
            -2005009,
            -2005022,
            -2008151,
            -2000270,
            -2008056,
            -2008059,
            -2008058,
            -2008060,
            -2008155,
            -2008047,
            -2000191,
            -2005010,
            -2000083,
            -2000710,
            -2006080,
            -2006060,
            -2000266,
            -2000480,
            -2000570,
            -2000301,
            -2000200,
            -2000485,
            -2008100,
            -2000300,
            -2000280,
            -2000198
            };
        }

        #endregion

        #region Electrical

        /// <summary>
        /// Electrical model codes, mixing the -2008xxx range with codes from the architecture list
        /// such as -2001040, -2001060 and -2001120.
        /// </summary>
        public static int[] GetModelCategoriesElectrical()
        {
            return new
            int[]
            { -2003200,
            -2008126,
            -2008150,
            -2008130,
            -2008081,
            -2008128,
            -2008149,
            -2008132,
            -2008083,
            -2002000,
            -2001040,
            -2001060,
            -2008085,
            -2000151,
            -2008087,
            -2001120,
            -2003400,
            -2008077,
            -2000269,
            -2000560,
            -2000160,
            -2008079,
            -2003600,
            -2008075,
            -2008039
            };
        }

        /// <summary>
        /// Electrical annotation codes. The run -2008131, -2000537, -2000550, -2008082, -2008129 is
        /// written twice in a row, so each of those codes appears twice in the returned array and
        /// again in GetAnnotationCategories.
        /// </summary>
        public static int[] GetAnnotationCategoriesElectrical()
        {
            return new
            int[]
            { -2000900,
            -2005020,
            -2000268,
            -2008127,
            -2008131,
            -2000537,
            -2000550,
            -2008082,
            -2008129,
            -2008131,
            -2000537,
            -2000550,
            -2008082,
            -2008129,
            -2008133,
            -2008084,
            -2005028,
            -2000260,
            -2005003,
            -2005004,
            -2000535,
            -2008086,
            -2000150,
            -2005013,
            -2000220,
            -2000107,
            -2005029,
            -2000240,
            -2008088,
            -2005008,
            -2000193,
            -2005027,
            -2005022,
            -2008078,
            -2008151,
            -2000270,
            -2000191,
            -2000083,
            -2000710,
            -2006080,
            -2006060,
            -2000266,
            -2000480,
            -2000570,
            -2000301,
            -2000200,
            -2008080,
            -2000485,
            -2008076,
            -2000300,
            -2000280,
            -2000198,
            -2000278
            };
        }

        #endregion

        #region Documentation

        /// <summary>
        /// Documentation codes, two entries. The second entry is also the only entry of
        /// GetDocumentationTemplateCategories, so the template set is a subset of this one.
        /// </summary>
        public static int[] GetDocumentationCategories()
        {
            return new
            int[]
            { -2003100,
            -2000279
            };
        }

        /// <summary>
        /// Always a one-element array, never an empty one.
        /// </summary>
        public static int[] GetDocumentationTemplateCategories()
        {
            return new
            int[]
            { -2000279
            };
        }

        #endregion

        #region Special

        /// <summary>
        /// Special model codes, three entries. -2000269 is also in the architecture, mechanical,
        /// piping and electrical model lists, so it appears here and four times in
        /// GetModelCategories.
        /// </summary>
        public static int[] GetModelCategoriesSpecial()
        {
            return new
            int[]
            { -2000267,
              -2000269,
              -2001352
            };
        }

        #endregion

        #region Combined

        /// <summary>
        /// Copies GetModelCategoriesSpecial into a new List&lt;int&gt; in the same order; the
        /// result is [-2000267, -2000269, -2001352].
        /// </summary>
        public static List<int> GetSpecialCategories()
        {
            List<int> res = new();
            res.AddRange(GetModelCategoriesSpecial());
            return res;
        }

        /// <summary>
        /// Concatenates annotation codes in the order architecture, structure, mechanical,
        /// electrical, piping, keeping every repeat. For example, -2000268 is in all five lists, so
        /// it appears five times in the result. No documentation or analytical list is added.
        /// </summary>
        public static List<int> GetAnnotationCategories()
        {
            List<int> res = new();
            res.AddRange(GetAnnotationCategoriesArchitecture());
            res.AddRange(GetAnnotationCategoriesStructure());
            res.AddRange(GetAnnotationCategoriesMechanical());
            res.AddRange(GetAnnotationCategoriesElectrical());
            res.AddRange(GetAnnotationCategoriesPiping());
            return res;
        }

        /// <summary>
        /// Concatenates model codes in the order architecture, structure, mechanical, electrical,
        /// piping, keeping every repeat. -2003200, for instance, is in four of those lists and
        /// appears four times. The special, analytical and documentation lists are not included, so
        /// a caller that needs them must add them with the other getters.
        /// </summary>
        public static List<int> GetModelCategories()
        {
            List<int> res = new();
            res.AddRange(GetModelCategoriesArchitecture());
            res.AddRange(GetModelCategoriesStructure());
            res.AddRange(GetModelCategoriesMechanical());
            res.AddRange(GetModelCategoriesElectrical());
            res.AddRange(GetModelCategoriesPiping());

            return res;
        }
        #endregion

    }


}
