/*
 * Imports a 3D polyline as model lines, one for each pair of consecutive vertices farther apart
 * than the document's short-curve tolerance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Garrolor.Coe.API;
using SelviZa.LinearAlgebra;

namespace Garrolor.Coe.Models;

public class Polyline3dModel : GeometryModel
{
    public List<ModelCurve> Curves { get; set; }

    public Point3D[]? CoeVertices { get; set; }

    private List<XYZ>? Vertices { get; set; }

    public Polyline3dModel()
    { }

    #region Import
    public override void Import(Document doc, GeometricObj entity)
    {
        try
        {
            CoeVertices = entity._Parameters[0].ToPoint3DArray();
            Curves = [];
            Vertices = [];
            // Every vertex is added to Vertices even when its segment is skipped. For A, B, C with
            // A to B too short, no A to B line is made, Error is set, and B to C is still created
            // from B.
            for (int i = 0; i < CoeVertices.Count(); i++)
            {
                XYZ v = CoeVertices[i].ToXYZ();
                if (i > 0)
                {
                    XYZ prev = Vertices.Last();
                    XYZ newVertex = v;
                    if (prev.LengthTo(newVertex) > doc.Application.ShortCurveTolerance)
                    {
                        Line l = Extensions.CreateNewLineBound(doc, prev, newVertex);
                        ModelCurve mc = Utilities.CreateModelCurve(doc, l);
                        Curves.Add(mc);
                        // Entity is set to the first created curve and left unchanged by later
                        // ones.
                        Entity ??= mc;
                    }
                    else
                    {
                        // The loop continues after this message, and an exception later replaces
                        // it with its own message.
                        Error = "Polyline3d: one of the lines too short.".Translate();
                    }
                }
                Vertices.Add(v);
            }
        }
        catch (Exception e) { Error = string.Format("Polyline3d: {0}".Translate(), e.Message); }
    }

    #endregion
}
