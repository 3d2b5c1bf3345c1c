/*
 * Describes a steel member by section kind and dimensions, generates its 2-D outline from those
 * numbers, and places the outline with the surface pose, extruded Height along local Z. The
 * outline is derived data: both the constructor and TransformBy rebuild it from the stored
 * dimensions through SectionOutline, so the dimensions remain the source of truth. Vertex maps an
 * outline point to the base end, and the top end is the same point raised Height along Z.
 */
using System;
using System.Collections.Generic;
using SelviZa.LinearAlgebra;
using SelviZa.CycloneModel.Core;

namespace SelviZa.CycloneModel.Geometry
{
    /// <summary>
    /// A steel section extruded Height (its length) along local Z from Origin. The section lies
    /// in the local XY plane centred on Origin, Width along X and Depth along Y.
    /// </summary>
    public class CmStdShapeExtrusion : CmSurface
    {
        public enum SteelShape
        {
            WideFlange,
            Tee,
            Channel,
            RectangularTube,
            Angle,
            Bar,
            Rectangular
        }

        private readonly SteelShape _SectionType;
        private double _Height;
        private double _Depth;
        private double _Width;
        private double _FlangeThickness;
        private double _WebThickness;
        /// <summary>
        /// Derived from the dimensions and rebuilt whenever they change.
        /// </summary>
        private List<Point2D> _Outline;

        public SteelShape SectionType { get { return _SectionType; } }
        public double Height { get { return _Height; } }
        public double Depth { get { return _Depth; } }
        public double Width { get { return _Width; } }
        public double FlangeThickness { get { return _FlangeThickness; } }
        public double WebThickness { get { return _WebThickness; } }

        public int VertexCount { get { return _Outline.Count; } }

        /// <summary>
        /// Section vertex in world coordinates, on the base end.
        /// </summary>
        public Point3D Vertex(int index)
        {
            return Origin + Rotation * new Vector3D(_Outline[index].X, _Outline[index].Y, 0.0);
        }

        public CmStdShapeExtrusion(CmStdShapeExtrusion other)
            : base(other)
        {
            _SectionType = other._SectionType;
            _Height = other._Height;
            _Depth = other._Depth;
            _Width = other._Width;
            _FlangeThickness = other._FlangeThickness;
            _WebThickness = other._WebThickness;
            _Outline = new List<Point2D>(other._Outline);
        }

        public CmStdShapeExtrusion(Point3D origin, Quaternion rotation, string sectionType, double length,
                                   double depth, double width, double flangeThickness, double webThickness)
            : base(origin, rotation)
        {
            _SectionType = SteelShapeFromName(sectionType);
            _Height = length;
            _Depth = depth;
            _Width = width;
            _FlangeThickness = flangeThickness;
            _WebThickness = webThickness;
            _Outline = SectionOutline(_SectionType, depth, width, flangeThickness, webThickness);
        }

        /// <summary>
        /// "SteelWideFlange", "SteelTee", "SteelChannel", "SteelRectangularTube", "SteelAngle" and
        /// "SteelBar" (with or without the "Steel" prefix, any case); any other name is a plain
        /// rectangle.
        /// </summary>
        public static SteelShape SteelShapeFromName(string name)
        {
            string shape = name ?? "";
            // The prefix test ignores case; for example, "steeltee" becomes "tee", which then
            // parses to Tee.
            if (shape.StartsWith("Steel", StringComparison.OrdinalIgnoreCase))
                shape = shape.Substring(5);
            SteelShape result;
            // The letter test stops numeric strings such as "3" from parsing as an enum value. A
            // name that ends up empty (null, "" or just "Steel") or matches no member falls back
            // to Rectangular; "SteelBeam" is one such case.
            if (shape.Length > 0 && char.IsLetter(shape[0]) && Enum.TryParse(shape, true, out result))
                return result;
            return SteelShape.Rectangular;
        }

        /// <summary>
        /// The section outline counter-clockwise, in the vertex order the facet quads of
        /// CmFacetStdShapeExtrusion expect. The tube repeats its first outer and first inner
        /// vertex to join the two loops.
        /// </summary>
        internal static List<Point2D> SectionOutline(SteelShape shape, double depth, double width, double flangeThickness, double webThickness)
        {
            // w and d are half the width and depth, tw is half the web thickness, and tf is the
            // full flange thickness. For example, width 10, depth 20, flange 1 and web 2 give w =
            // 5, d = 10 and tw = 1, so the wide flange's web runs from x = -1 to 1 and its top
            // flange from y = 10 down to 9.
            double w = width / 2.0, d = depth / 2.0, tf = flangeThickness, tw = webThickness / 2.0;
            switch (shape)
            {
                case SteelShape.WideFlange:
                    return Points(w, d, -w, d, -w, d - tf, -tw, d - tf, -tw, -d + tf, -w, -d + tf,
                                  -w, -d, w, -d, w, -d + tf, tw, -d + tf, tw, d - tf, w, d - tf);
                case SteelShape.Tee:
                    return Points(w, d, -w, d, -w, d - tf, -tw, d - tf, -tw, -d, tw, -d, tw, d - tf, w, d - tf);
                case SteelShape.Channel:
                    // Channel and angle set the full web thickness (2 * tw) in from the left edge
                    // at x = -w.
                    return Points(-w + 2 * tw, d - tf, w, d - tf, w, d, -w, d, -w, -d, w, -d, w, -d + tf, -w + 2 * tw, -d + tf);
                case SteelShape.RectangularTube:
                    // The outer loop runs (-w, -d), (w, -d), (w, d), (-w, d) and back to (-w, -d).
                    // The inner loop starts and ends at (-w + 2 * tw, -d + tf) and goes the other
                    // way round, leaving side walls 2 * tw thick and top and bottom walls tf
                    // thick.
                    return Points(-w, -d, w, -d, w, d, -w, d, -w, -d,
                                  -w + 2 * tw, -d + tf, -w + 2 * tw, d - tf, w - 2 * tw, d - tf, w - 2 * tw, -d + tf, -w + 2 * tw, -d + tf);
                case SteelShape.Angle:
                    return Points(-w + 2 * tw, d, -w, d, -w, -d, w, -d, w, -d + tf, -w + 2 * tw, -d + tf);
                default:
                    return Points(-w, -d, w, -d, w, d, -w, d);
            }
        }

        private static List<Point2D> Points(params double[] xy)
        {
            // Consecutive values are read as (x, y) pairs.
            List<Point2D> points = new List<Point2D>(xy.Length / 2);
            for (int i = 0; i < xy.Length; i += 2)
                points.Add(new Point2D(xy[i], xy[i + 1]));
            return points;
        }

        public override void TransformBy(CmTransform transform)
        {
            base.TransformBy(transform);
            double scale = transform.Scale;
            _Height *= scale;
            _Depth *= scale;
            _Width *= scale;
            _FlangeThickness *= scale;
            _WebThickness *= scale;
            // Rebuilding from the scaled dimensions gives the same outline as scaling each point,
            // since every coordinate is linear in them.
            _Outline = SectionOutline(_SectionType, _Depth, _Width, _FlangeThickness, _WebThickness);
        }

        public override bool GetBoundingBox(out CmBbox3d pBox)
        {
            pBox = new CmBbox3d();
            // Each outline vertex is added at the base and again raised Height along local Z,
            // which covers both ends.
            Vector3D rise = _Height * ZAxis;
            for (int i = 0; i < VertexCount; i++)
            {
                pBox.Add(Vertex(i));
                pBox.Add(Vertex(i) + rise);
            }
            return true;
        }
    }
}
