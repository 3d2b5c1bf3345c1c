using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Garrolor.Coe.API
{
    internal static partial class GeometryVisitor
    {
        /// <summary>
        /// What Travel collects.
        /// </summary>
        public enum Enumerate
        {
            /// <summary>Every edge loop of every solid face, holes included.</summary>
            Edges,
        }

        public static void Travel(GeometryElement geomElement, IList<CurveLoop> curveLoops, Enumerate what)
        {
            foreach (var geomObj in GetGeometryEnumerable(geomElement))
            {
                if (geomObj is Solid solid)
                {
                    foreach (Face face in solid.Faces)
                    {
                        foreach (var loop in face.GetEdgesAsCurveLoops())
                        {
                            curveLoops.Add(loop);
                        }
                    }
                }
                else if (geomObj is GeometryInstance instance)
                {
                    Travel(instance.GetInstanceGeometry(), curveLoops, what);
                }
            }
        }
    }
}
