using System;
using System.Collections.Generic;
using SelviZa.CycloneModel.Geometry;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.GeomFacet
{
    /// <summary>
    /// Tesselates a cap at 64, 16 and 4 steps around: a disc is a fan from the centre; a
    /// hemispheric or semi-elliptic cap is a dome of latitude rings (height Radius or half of
    /// it) closed by a fan at its pole. A cap of type None gives no tesselation.
    /// </summary>
    internal class CmFacetCap
    {
        private readonly CmCap Element;
        private readonly Vector3D Offset;
        private readonly CmTesselationSet _Tesselations;
        public CmTesselationSet Tesselations { get { return _Tesselations; } }

        public CmFacetCap(CmCap cap, Vector3D offset)
        {
            Element = cap;
            Offset = offset;
            _Tesselations = new CmTesselationSet();
            if (Element.Type == CmCappableSurface.CapType.None)
                return;

            for (int step = 64; step >= 4; step /= 4)
                AddLod(step);
        }

        private void AddLod(int step)
        {
            bool flat = Element.Type == CmCappableSurface.CapType.Disc;
            // Rings from the rim (0) to the last ring before the pole.
            int rings = flat ? 1 : Math.Max(1, step / 4);
            double height = Element.Height;
            double radius = Element.Radius;
            Point3D origin = Element.Origin + Offset;

            List<Point3D> points = new List<Point3D>();
            List<Vector3DFloat> normals = new List<Vector3DFloat>();
            for (int k = 0; k < rings; k++)
            {
                double latitude = 0.5 * Math.PI * k / rings;
                double c = Math.Cos(latitude), s = Math.Sin(latitude);
                for (int i = 0; i <= step; i++)
                {
                    double angle = 2.0 * Math.PI * (i % step) / step;
                    Vector3D radial = Math.Cos(angle) * Element.XAxis + Math.Sin(angle) * Element.YAxis;
                    points.Add(origin + radius * c * radial + height * s * Element.Normal);
                    Vector3D normal = flat ? Element.Normal : ((c / radius) * radial + (s / height) * Element.Normal).UnitVector();
                    normals.Add(normal);
                }
            }
            int pole = points.Count;
            points.Add(origin + height * Element.Normal);
            normals.Add(Element.Normal);

            CmTriTesselation surface = new CmTriTesselation(points, normals);
            surface.EntityId = Element.GetHashCode();
            surface.ApproximationError = radius * (1.0 - Math.Cos(Math.PI / step));
            int ring = step + 1;
            for (int k = 0; k + 1 < rings; k++)
                surface.AddTriStrip(CmTriStrip.CreateDoubleLineStrip(k * ring, (k + 1) * ring, ring));
            surface.AddTriStrip(CmTriStrip.CreateFanStrip(pole, (rings - 1) * ring, ring));
            Tesselations.Add(surface);

            CmLineTesselation outline = new CmLineTesselation(points);
            outline.EntityId = Element.GetHashCode();
            outline.ApproximationError = surface.ApproximationError;
            outline.AddLineStrip(CmLineStrip.CreateLineStrip(0, ring));
            Tesselations.Add(outline);
        }
    }
}
