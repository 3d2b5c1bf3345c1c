using System;
using System.Collections.Generic;
using System.Text;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using CloudWorx.Log;
using CloudWorx.Properties;
using CloudWorx.UI;

using Garrolor.Coe.API;

using SelviZa.LinearAlgebra;

namespace CloudWorx
{
    /// <summary>
    /// A manger class that manages the creation of DirectShape-s in a Document.
    /// </summary>
    public class FitDirectShapes
    {
        /// <summary>
        /// Yellow (255, 255, 0) is used for every shape this class creates.
        /// </summary>
        private static readonly Color ModelColor = new Color(255, 255, 0);

        private readonly UIDocument uiDoc;

        public FitDirectShapes(UIDocument _uiDoc)
        {
            uiDoc = _uiDoc;
        }

        /// <summary>
        /// Computes the polygon and the inner polygon representing a steel section.
        /// </summary>
        /// <param name="sectionType">The type of the section.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <param name="flangeThickness">Flange thickness.</param>
        /// <param name="webThickness">Web thickness.</param>
        /// <param name="points">Returns the contour points.</param>
        /// <param name="innerPoints">Returns the inner contour points.</param>
        private void ComputeSteelSectionProfile(
            int sectionType,
            double width,
            double height,
            double flangeThickness,
            double webThickness,
            out Point2D[] points,
            out Point2D[] innerPoints)
        {
            points = null;
            innerPoints = null;

            // A width or height below 1e-5 gives no profile. Both outputs stay null, and the
            // caller then creates nothing.
            if (width < 1e-5 || height < 1e-5)
                return;

            // A missing thickness falls back to one twentieth of the dimension. For example, a
            // width of 0.4 gives a web thickness of 0.02.
            if (webThickness < 1e-5)
                webThickness = width / 20.0;

            if (flangeThickness < 1e-5)
                flangeThickness = height / 20.0;

            switch (sectionType)
            {
            case 0: //IProfile
                points = new Point2D[12];
                points[0].X = points[0].Y = 0.0;
                points[1].X = width;

                points[2].Y = 0.0;
                points[2].X = points[1].X;
                points[2].Y = flangeThickness;

                points[3].X = width / 2.0 + webThickness / 2.0;
                points[3].Y = points[2].Y;

                points[4].X = points[3].X;
                points[4].Y = height - flangeThickness;

                points[5].X = points[1].X;
                points[5].Y = points[4].Y;

                points[6].X = points[5].X;
                points[6].Y = height;

                points[7].X = points[0].X;
                points[7].Y = points[6].Y;

                points[8].X = points[7].X;
                points[8].Y = points[5].Y;

                points[9].X = width / 2.0 - webThickness / 2.0;
                points[9].Y = points[8].Y;

                points[10].X = points[9].X;
                points[10].Y = points[3].Y;

                points[11].X = points[0].X;
                points[11].Y = points[10].Y;
                break;
            // The T section has its web centred at width/2, running from y=0 up to a flange across
            // the full width at the top.
            case 1: //TProfile
                points = new Point2D[8];

                points[0].X = width / 2.0 - webThickness / 2.0;
                points[0].Y = 0.0;

                points[1].X = points[0].X + webThickness;
                points[1].Y = 0.0;

                points[2].X = points[1].X;
                points[2].Y = height - flangeThickness;

                points[3].X = width;
                points[3].Y = points[2].Y;

                points[4].X = points[3].X;
                points[4].Y = height;

                points[5].X = 0;
                points[5].Y = points[4].Y;

                points[6].X = 0;
                points[6].Y = points[3].Y;

                points[7].X = points[0].X;
                points[7].Y = points[6].Y;
                break;
            // In this profile the web lies along x=0, with flanges at both the bottom and the top.
            // Points 1, 2, 5 and 6 sit at x=width.
            case 2: //AngleProfile
                points = new Point2D[8];
                points[0].X = points[0].Y = 0.0;

                points[1].X = width;
                points[1].Y = 0.0;

                points[2].X = points[1].X;
                points[2].Y = flangeThickness;

                points[3].X = webThickness;
                points[3].Y = points[2].Y;

                points[4].X = points[3].X;
                points[4].Y = height - flangeThickness;

                points[5].X = points[2].X;
                points[5].Y = points[4].Y;

                points[6].X = points[5].X;
                points[6].Y = height;

                points[7].X = 0.0;
                points[7].Y = points[6].Y;
                break;
            // The channel is a full rectangle with a rectangular hole inset by the web thickness
            // in x and the flange thickness in y. It is the only case that returns innerPoints.
            case 3: //Channel
                points = new Point2D[4];
                points[0].X = points[0].Y = 0.0;

                points[1].X = width;
                points[1].Y = 0.0;

                points[2].X = points[1].X;
                points[2].Y = height;

                points[3].X = 0.0;
                points[3].Y = points[2].Y;

                innerPoints = new Point2D[4];

                innerPoints[0].X = webThickness;
                innerPoints[0].Y = flangeThickness;

                innerPoints[1].X = innerPoints[0].X;
                innerPoints[1].Y = height - flangeThickness;

                innerPoints[2].X = width - webThickness;
                innerPoints[2].Y = innerPoints[1].Y;

                innerPoints[3].X = innerPoints[2].X;
                innerPoints[3].Y = innerPoints[0].Y;
                break;
            // This profile is a web along x=0 with only the top flange, so its outline has 6
            // points.
            case 4: //Misc channel Profile
                points = new Point2D[6];
                points[0].X = points[0].Y = 0.0;

                points[1].X = webThickness;
                points[1].Y = 0.0;

                points[2].X = points[1].X;
                points[2].Y = height - flangeThickness;

                points[3].X = width;
                points[3].Y = points[2].Y;

                points[4].X = points[3].X;
                points[4].Y = height;

                points[5].X = 0;
                points[5].Y = points[4].Y;
                break;
            // Any unknown section type falls back to a solid width-by-height rectangle.
            default:
                points = new Point2D[4];
                points[0].X = points[0].Y = 0.0;

                points[1].X = width;
                points[1].Y = 0.0;

                points[2].X = points[1].X;
                points[2].Y = height;

                points[3].X = 0.0;
                points[3].Y = points[2].Y;
                break;
            }
        }

        /// <summary>
        /// Convert the polygon 2D to 3D by using a given vector and a start point
        /// </summary>
        /// <param name="points">Points of the polygon 2D.</param>
        /// <param name="start">Start of vector 2D space.</param>
        /// <param name="xDir">First direction of vector 2D space.</param>
        /// <param name="yDir">Second direction of vector 2D space.</param>
        /// <returns>Array of 3D vertices.</returns>
        private XYZ[] Polygon2DTo3D(Point2D[] points, XYZ start, XYZ xDir, XYZ yDir)
        {
            if (points == null || points.Length < 3)
                return null;

            var vertices = new XYZ[points.Length];
            for (int i = 0; i < points.Length; ++i)
            {
                // The local X and Y axes map to xDir and yDir, with the origin at start, so the
                // profile lies in the plane through start that contains those two axes.
                vertices[i] = start + points[i].X * xDir + points[i].Y * yDir;
            }

            return vertices;
        }

        /// <summary>
        /// Creates a profile represented by a ordered list of connected segments.
        /// Each segment will represent a polygon edge.
        /// </summary>
        /// <param name="document">The Document.</param>
        /// <param name="vertices">The polygon vertices.</param>
        /// <returns>And ordered list of connected curve segments.</returns>
        private List<Curve> ProfileFromPolygon(Document document, XYZ[] vertices)
        {
            if (vertices == null || vertices.Length < 3)
                return null;

            using (var t = new SafeTransaction(document, "create extrusion profile"))
            {
                t.Start();

                var result = new List<Curve>(vertices.Length);

                for (int i = 0; i < vertices.Length; ++i)
                {
                    // Each edge runs from the previous vertex to the current one. At i=0 the
                    // previous vertex is the last, which closes the loop.
                    int j = i == 0 ? vertices.Length - 1 : i - 1;
                    result.Add(RevitVerUtil.NewLine(vertices[j], vertices[i], true));
                }

                t.Commit();

                return result;
            }
        }

        /// <summary>
        /// Creates a geometry solid being an extrusion or a sweep.
        /// </summary>
        /// <param name="document">The Document.</param>
        /// <param name="profiles">The profiles (one profile for the outer section and one profile for the inner one).</param>
        /// <param name="start">The start of the curve.</param>
        /// <param name="end">The ens of the curve.</param>
        /// <param name="distance">The distance to the center of the curve (if is a sweep) or 0 (if it is an extrusion).</param>
        /// <param name="direction">The direction of the extrusion (true=positive, false=negative).</param>
        /// <returns>The .NET object of the created element if things ended well; otherwise <see langword="null"/>.</returns>
        private Element CreateGeometry(Document document, List<CurveLoop> profiles, XYZ start, XYZ end, double distance, bool direction)
        {
            // If start and end are the same point, the direction cannot be normalized and the
            // extrusion has zero length.
            var extrusionVector = (end - start).Normalize();
            var extrusionDistance = (end - start).GetLength();

            // Any non-zero distance gives an arc sweep. Exactly 0 gives a straight extrusion.
            bool isSweep = distance != 0.0;


            using (var t = new SafeTransaction(document, isSweep ? "create sweep" : "create extrusion"))
            {
                t.Start();

                Solid solid;

                if (isSweep)
                {
                    Vector3D extrusionVectorCW;
                    {
                        Vector3D extrusionVtne;
                        // offset direction perpendicular to the chord, in the vertical plane through it
                        var perp = XYZ.BasisZ - extrusionVector * extrusionVector.Z;
                        if (perp.GetLength() < 1e-9)
                            perp = XYZ.BasisX;
                        extrusionVtne = new Vector3D(perp.X, perp.Y, perp.Z);

                        // normalize
                        extrusionVtne = extrusionVtne.UnitVector();
                        extrusionVectorCW = extrusionVtne;
                    }

                    // The offset direction perpendicular to the axis is flipped so its Z sign matches the
                    // direction flag: true means Z is not negative, false means Z is not positive.
                    // If the axis is vertical (offset Z of 0), no flip happens.
                    if (direction == false && extrusionVectorCW.Z > 0.0 ||
                        direction == true && extrusionVectorCW.Z < 0.0)
                    {
                        extrusionVectorCW *= -1;
                    }

                    // The arc's middle point is offset from the chord midpoint perpendicular to
                    // the chord by distance. For example, with start (0,0,0), end (10,0,0),
                    // distance 2 and direction true, the middle point is (5,0,2).
                    var mid = (start + end) / 2 + (extrusionVectorCW * distance).ToXYZ();

                    var path = Arc.Create(start, end, mid);

                    // The sweep follows the whole arc, from parameter 0 to the end parameter of
                    // its first endpoint.
                    solid = GeometryCreationUtilities.CreateSweptGeometry(
                        CurveLoop.Create(new List<Curve> { path }),
                        0,
                        path.GetEndParameter(0),
                        profiles);                 
                }
                else
                {
                    solid = GeometryCreationUtilities.CreateExtrusionGeometry(
                        profiles,
                        extrusionVector,
                        extrusionDistance);
                }

                DirectShape ds = RevitVerUtil.DSCreateElement(
                    document,
                    new ElementId(BuiltInCategory.OST_GenericModel),
                    "Alrinor",
                    isSweep ? "CwSweep" : "CwExtrusion");

                ds.SetShape(new List<GeometryObject>() { solid });
                CreateUtils.SetColor(document, ds, ModelColor);

                // The same name is written in two places: as the shape's name and as entity data
                // on the element.
                StringEntityData.SetEntityName(ds, isSweep ? "CwSweep" : "CwExtrusion");

                t.Commit();

                return ds;
            }
        }

        /// <summary>
        /// Creates an element in Revit representing a steel profile.
        /// </summary>
        /// <param name="start">Start point.</param>
        /// <param name="end">End point.</param>
        /// <param name="refX">Reference vector.</param>
        /// <param name="sectionType">Profile type.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <param name="flangeThickness">Flange thickness.</param>
        /// <param name="webThickness">Web thickness.</param>
        /// <param name="distance">Arc height, 0 is straight.</param>
        /// <param name="direction">Arc direction.</param>
        public Element CreateSteelInRevit(XYZ start,
            XYZ end,
            XYZ refX,
            int sectionType,
            double width,
            double height,
            double flangeThickness,
            double webThickness,
            double distance,
            bool direction)
        {
            try
            {
                Document document = uiDoc.Document;

                Point2D[] points, innerPoints;
                ComputeSteelSectionProfile(sectionType, width, height, flangeThickness, webThickness, out points, out innerPoints);

                if (points == null)
                    return null;

                var vector = (end - start).Normalize();
                // The profile's Y axis is perpendicular to both the member axis and refX. This
                // fails if refX is parallel to start-to-end.
                var yDir = vector.CrossProduct(refX).Normalize();
                // X is taken as Y cross the member axis, which gives a right-handed frame where X
                // is refX projected onto the profile plane.
                var xDir = yDir.CrossProduct(vector);

                var vertices = Polygon2DTo3D(points, start, xDir, yDir);
                var innerVertices = Polygon2DTo3D(innerPoints, start, xDir, yDir);

                // The profile and geometry transactions are grouped and then assimilated, so they
                // appear as one undo step.
                using (var transGroup = new TransactionGroup(document, "_cwFitSteel"))
                {
                    transGroup.Start();

                    var profile = ProfileFromPolygon(document, vertices);
                    var innerProfile = ProfileFromPolygon(document, innerVertices);

                    var profiles = new List<CurveLoop>();

                    profiles.Add(CurveLoop.Create(profile));
                    // An inner loop is added only for sections that have one, which here is only
                    // the channel.
                    if (innerProfile != null)
                        profiles.Add(CurveLoop.Create(innerProfile));

                    var extrusion = CreateGeometry(document, profiles, start, end, distance, direction);

                    transGroup.Assimilate();

                    return extrusion;
                }
            }
            catch (Exception ex)
            {
                CrLog.MessageBox(
                    ResManager.GetString(Resources.Info),
                    ResManager.GetString(Resources.FailCreateExtrusionFmt), ex.ToString());
                return null;
            }
        }
    }
}
