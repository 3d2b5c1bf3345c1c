/*
 * Walks Revit geometry with a lazy, null-tolerant enumerator over a GeometryElement and a
 * recursive walk that collects face boundary loops from solids, including solids inside instances.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Garrolor.Coe.API
{
    internal static partial class GeometryVisitor
    {
        public static IEnumerable<GeometryObject> GetGeometryEnumerable(this GeometryElement geomElement)
        {
            if (geomElement is not null)
            {
                for (IEnumerator<GeometryObject> geomEnumerator = geomElement.GetEnumerator(); geomEnumerator.MoveNext();)
                {
                    yield return geomEnumerator.Current;
                }
            }
        }

        /// <summary>
        /// Adds the edge loop of each solid face that has exactly one loop, so faces with holes are
        /// skipped, and recurses into instance geometry. A maxFace of zero or less means no limit.
        /// Otherwise the walk stops once the list holds maxFace loops, counting entries present
        /// before the call, and the check after the inner loop also ends the walk when the limit
        /// was reached in a nested instance.
        /// </summary>
        public static void Travel(GeometryElement geomElement, IList<CurveLoop> _FaceCurves, int maxFace = -1)
        {
            if (geomElement != null)
            {
                foreach (var geomObj in GetGeometryEnumerable(geomElement))
                {
                    if (geomObj is Solid)
                    {
                        var solid = geomObj as Solid;
                        for (int i = 0; i < solid.Faces.Size; i++)
                        {
                            var curveLoopsPerFace = solid.Faces[i].GetEdgesAsCurveLoops();
                            if (curveLoopsPerFace.Count == 1)
                            {
                                _FaceCurves.Add(curveLoopsPerFace[0]);
                            }

                            if (maxFace > 0 && _FaceCurves.Count >= maxFace)
                            {
                                break;
                            }
                        }
                    }

                    if (geomObj is GeometryInstance)
                    {
                        Travel((geomObj as GeometryInstance).GetInstanceGeometry(), _FaceCurves, maxFace);
                    }

                    if (maxFace > 0 && _FaceCurves.Count >= maxFace)
                    {
                        return; //done
                    }
                }
            }
        }
    }
}
