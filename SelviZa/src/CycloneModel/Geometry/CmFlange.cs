using System.Collections.Generic;
using SelviZa.LinearAlgebra;
using SelviZa.CycloneModel.Core;
using SelviZa.CycloneModel.GeomAlgUtils;
using SelviZa.CycloneModel.GeomFacet;
using System;

namespace SelviZa.CycloneModel.Geometry
{
    /// <summary>
    /// This is a geometric representation of a flange
    /// </summary>
    public class CmFlange : CmCappableSurface
    {

        /// <summary>
        /// The types of flanges.
        /// </summary>
        public enum FlangeType
        {
            /// <summary>No joint, i.e. the plain pipe.</summary>
            None,
            /// <summary>no physical opening, two flanges connected face-to-face by bolts.</summary>
            Blind,
            /// <summary>tapered hub transitions from pipe to the flange.</summary>
            WeldingNeck,
            /// <summary>slip onto the pipe, then welded.</summary>
            SlipOn,
            /// <summary>threaded connections to pipes. </summary>
            Threaded,
            /// <summary>uses a stub end (welded to pipe) and a loose flange (simple ring) allowing to attach another pipe via bolts. </summary>
            LapJoint,
            /// <summary>slip on type that seats against a shoulder inside the flange bore for bore support of the pipe. It is advisable for high-pressure applications.</summary>
            SocketWeld
        }

        // ********************************
        // Data members
        // ********************************

        private double _Radius;

        /// <summary>
        /// This is the full length from bottom to top along ZAxis. The flange disc occupies the
        /// first _FlangeHeight of it, starting from Origin.
        /// </summary>
        private double _Height;

        private double _FlangeRadius;

        private double _FlangeHeight;

        private FlangeType _FlangeType = FlangeType.None;

        // ********************************
        // Properties
        // ********************************

        /// <summary>
        /// The radius of the main part of the flange.
        /// </summary>
        public double Radius { get { return _Radius; } }

        /// <summary>
        /// The main height of the flange.
        /// </summary>
        public double Height { get { return _Height; } }

        /// <summary>
        /// The radius of the disc that makes up the flange.
        /// </summary>
        public double FlangeRadius { get { return _FlangeRadius; } }

        /// <summary>
        /// The height of the disc that makes up the flange.
        /// </summary>
        public double FlangeHeight { get { return _FlangeHeight; } }

        /// <summary>
        /// The type of this flange.
        /// </summary>
        public FlangeType Type { get { return _FlangeType; } set { _FlangeType = value; } }

        // ********************************
        // Methods
        // ********************************

        #region Constructors

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="other">This is the other flange that you want to copy</param>
        public CmFlange(CmFlange other) : base(other)
        {
            _Radius = other._Radius;
            _Height = other._Height;
            _FlangeRadius = other._FlangeRadius;
            _FlangeHeight = other._FlangeHeight;
            _FlangeType = other._FlangeType;
        }

        /// <summary>
        /// Makes a simple flange, that contains a cone - cylinder - disc shape.
        /// </summary>
        /// <param name="bottom">the center of the bottom end of the flange</param>
        /// <param name="top">the center of the top end of the flange</param>
        /// <param name="radius">radius of the pipe</param>
        /// <param name="flangeRadius">radius of the flange at its widest point</param>
        /// <param name="flangeThickness">thickness of the flange</param>
        public CmFlange(Point3D bottom, Point3D top, double radius, double flangeRadius, double flangeThickness)
        {
            _Radius = radius;
            _FlangeRadius = flangeRadius;
            _FlangeHeight = flangeThickness;
            _Height = (top - bottom).Length;
            // A zero length would make UnitVector of (top - bottom) undefined, so this is rejected
            // before the frame is built.
            if (_Height == 0.0)
                throw new ArgumentException("Cannot create cylinder of zero height.");
            // Set coordinate frame
            Vector3D z = (top - bottom).UnitVector();
            Vector3D x = z.PerpendicularVectorAligned();
            Vector3D y = z.Cross(x);
            this.Origin = bottom;
            // The local frame takes z along bottom→top and anchors Origin at bottom. All distances
            // below are measured along ZAxis from there.
            this.Rotation = new Quaternion(new Matrix3x3(x, y, z).Transpose());

            // WeldingNeck is chosen only when the disc is both wider than the pipe and shorter
            // than the whole height. Any other combination gives Blind, which is handled as a
            // simple flange.
            _FlangeType = (flangeRadius > _Radius && _FlangeHeight < _Height) ? FlangeType.WeldingNeck : FlangeType.Blind;

            Cap0 = CapType.Disc;
            Cap1 = CapType.Disc;
        }

        /// <summary>
        /// Constructs a simple flange, based on its end points and outer radius
        /// </summary>
        /// <param name="bottom">start of flange</param>
        /// <param name="top">end of flange</param>
        /// <param name="radius">radius of flange</param>
        public CmFlange(Point3D bottom, Point3D top, double radius)
        {
            _Radius = radius;
            _Height = (top - bottom).Length;
            // A simple flange has a disc equal to the full cylinder, so the flange and main
            // dimensions match.
            _FlangeRadius = _Radius;  // Horizontal of a simple flange
            _FlangeHeight = _Height;  // Vertical of a simple flange
            if (_Height == 0.0)
                throw new ArgumentException("Cannot create cylinder of zero height.");
            // Set coordinate frame
            Vector3D z = (top - bottom).UnitVector();
            Vector3D x = z.PerpendicularVectorAligned();
            Vector3D y = z.Cross(x);
            this.Origin = bottom;
            this.Rotation = new Quaternion(new Matrix3x3(x, y, z).Transpose());

            _FlangeType = FlangeType.Blind;

            Cap0 = CapType.Disc;
            Cap1 = CapType.Disc;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Implements scaling for flanges.
        /// </summary>
        public override void TransformBy(CmTransform transform)
        {
            // The base call moves the frame. The scale is applied here only to the dimensions that
            // this class stores.
            base.TransformBy(transform);
            double scale = transform.Scale;
            _Radius *= scale;
            _Height *= scale;
            _FlangeRadius *= scale;
            _FlangeHeight *= scale;
        }

        /// <summary>
        /// Flanges are exploded in simple parts.
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<CmGeometricObj> Explode()
        {
            // This relies on enum order, because None and Blind come first. Reordering FlangeType
            // would change which types are exploded as a single cylinder.
            if (_FlangeType <= FlangeType.Blind ||
                _Height == _FlangeHeight ||
                _Radius == _FlangeRadius)
            {
                var mainPass = new CmCylinder(Origin, (Origin + (_Height * ZAxis)), _Radius);
                mainPass.Cap0 = CapType.Disc;
                mainPass.Cap1 = CapType.Disc;
                yield return mainPass;
            }
            else
            {
                var flange = new CmCylinder(Origin, (Origin + (_FlangeHeight * ZAxis)), _FlangeRadius);
                flange.Cap0 = CapType.Disc;
                flange.Cap1 = CapType.Disc;
                yield return flange;

                // The cone starts halfway between the disc radius and the pipe radius. For
                // example, FlangeRadius 10 and Radius 4 gives radius0 = 7.
                double radius0 = (_FlangeRadius + _Radius) / 2.0;
                // The cone begins at the top of the disc, so its bottom cap is left open. The
                // disc's top face closes it.
                var mainPass = new CmCone(Origin + (_FlangeHeight * ZAxis), (Origin + (_Height * ZAxis)), radius0, _Radius);
                mainPass.Cap0 = CapType.None;
                mainPass.Cap1 = CapType.Disc;
                yield return mainPass;
            }
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Returns a bounding box of 'this' flange. The output bounding box is an enclosing rectangle around the flange.
        /// </summary>
        public override bool GetBoundingBox(out CmBbox3d pBbox)
        {
            if (_BoundingBox != null)
            {
                pBbox = new CmBbox3d(_BoundingBox);
                return true;
            }

            // A flange is simple (None or Blind) when it has one surface. All other types have
            // two: the disc and the hub cone.
            int surfaceCount = GetSurfaceCount();
            pBbox = new CmBbox3d();
            for (int i = 0; i < surfaceCount; i++)
            {
                CmSurface surface = GetSurface(i);
                // GetSurface returns null for indices it does not handle, so those are skipped.
                if (surface != null)
                {
                    bool success = surface.GetBoundingBox(out CmBbox3d bbox);
                    if (!success)
                    {
                        // If any part fails, the whole box fails, and nothing is cached in that
                        // case.
                        pBbox = null;
                        return false;
                    }
                    pBbox.Add(bbox);
                }
            }
            // This is cached and never reset here, even though TransformBy changes the dimensions.
            _BoundingBox = new CmBbox3d(pBbox);
            return true;
        }


        /// <summary>
        /// Returns the signed distance between 'this' and the point in space, rPoint (IF rPoint is outside). IF rPoint is inside, returns a negative distance.
        /// NOTE: if the distance to the surface is larger than the squared cutoff, because this is a square, the sqrt will not be computed and returned, and
        /// instead returns a default lower bound that is known.
        /// </summary>
        /// <param name="rPoint">point in space</param>
        /// <param name="rDistance">distance from 'this' flange to the point rPoint</param>
        /// <param name="distSqrCutoff">squared cutoff; assumes distSqrCutoff to be the distance squared...the cutoff beforehand</param>
        public override bool GetSignedDistanceToSurface(ref Point3D rPoint, out double rDistance, double distSqrCutoff)
        {
            // This is a fallback bound. Every branch below takes the minimum of it and a computed
            // distance.
            rDistance = distSqrCutoff > 1.0 ? distSqrCutoff : 1.0;

            // We start by determining which section we are in (flange, hub, or main)
            Vector3D vop = rPoint - Origin;
            double dist = vop.Dot(ZAxis);

            // Inside the disc's height band, an outside point gets its radial gap. An inside point
            // gets the negative of whichever is nearer: the side wall or one of the two faces.
            if (dist <= _FlangeHeight && dist >= 0.0) // Flange Section
            {
                Vector3D perp = vop - ZAxis * dist;
                var d1 = perp.Length - _FlangeRadius;
                double d2 = Math.Min(_FlangeHeight - dist, dist);

                if (d1 >= 0)
                {
                    rDistance = Math.Min(rDistance, d1);
                }
                else if (-d1 < d2)
                {
                    rDistance = Math.Min(rDistance, d1);
                }
                else
                {
                    rDistance = Math.Min(rDistance, -d2);
                }
                return true;
            }

            // This code runs for any point outside the disc band, including one beside the hub.
            // The hub test below can only lower the value.
            if (dist < 0.0) // Off the flange surface, over from center
            {
                Vector3D perp = vop - ZAxis * dist;
                var dr = perp.Length - _FlangeRadius;

                double dh = -dist;

                rDistance = Math.Min(rDistance, dr > 0.0 ? Math.Sqrt(dr * dr + dh * dh) : dh);
            }
            else  // dist > _FlangeHeight -- Off the flange surface, over from the top
            {
                Vector3D perp = vop - ZAxis * dist;
                var dr = perp.Length - _FlangeRadius;

                double dh = dist - _FlangeHeight;

                rDistance = Math.Min(rDistance, dr > 0.0 ? Math.Sqrt(dr * dr + dh * dh) : dh);
            }

            if (IsSimpleFlange())
                return true;

            // In the hub section, the radial gap is projected onto the cone's normal using the
            // slope wd/ht. For example, wd = 3 and ht = 4 scales the gap by 4/5.
            if (dist > _FlangeHeight && dist < Height) // hub section
            {
                Vector3D perp = vop - ZAxis * dist;

                // Here wd and ht come from HubRadius and HubLength, and not from the cone that
                // Explode builds.
                double wd = HubRadius() - Radius;
                double ht = HubLength();
                var dr = perp.Length - RadiusFromProportion(dist / Height);
                double x = dr * (ht / Math.Sqrt(ht * ht + wd * wd));
                double y = Math.Min(_Height - dist, dist - _FlangeHeight);

                if (x >= 0)
                {
                    rDistance = Math.Min(rDistance, x);
                }
                else if (-x < y)
                {
                    rDistance = Math.Min(rDistance, x);
                }
                else
                {
                    rDistance = Math.Min(rDistance, -y);
                }

            }
            else if (dist >= _Height) // off the main pass surface, over the edge
            {
                Vector3D perp = vop - (ZAxis * dist);
                var dr = perp.Length - Radius;
                double dh = dist - _Height;
                rDistance = Math.Min(rDistance, dr > 0.0 ? Math.Sqrt(dr * dr + dh * dh) : dh);
            }
            return true;
        }

        /// <summary>
        /// Returns if the flange is the simple pipe.
        /// </summary>
        /// <returns></returns>
        private bool IsSimpleFlange()
        {
            // Only None and Blind count as simple. Every other FlangeType goes through the disc
            // plus hub paths.
            return (_FlangeType == FlangeType.None || _FlangeType == FlangeType.Blind);
        }

        /// <summary>
        /// Returns the number of surfaces for the flange, based on dimensions.
        /// </summary>
        private int GetSurfaceCount()
        {
            return IsSimpleFlange() ? 1 : 2;
        }

        /// <summary>
        /// Returns the radius for the hub of this flange.
        /// </summary>
        private double HubRadius()
        {
            if (IsSimpleFlange())
                return Radius;
            else
            {
                // The hub radius is capped by two limits: one third of the way out to the disc, or
                // 0.4 of the hub length. For example, Radius 4, FlangeRadius 10 and a hub length
                // of 5 give min(6, 6) = 6.
                double wf = Radius + (_FlangeRadius - Radius) / 3.0;
                double ws = Radius + (_Height - _FlangeHeight) * 0.4;
                return Math.Min(wf, ws);
            }
        }

        /// <summary>
        /// Returns the length of the main pass cross-section of the flange, based on dimensions.
        /// </summary>
        private double HubLength()
        {
            return IsSimpleFlange() ? Height : _Height - _FlangeHeight;
        }

        /// <summary>
        /// Returns the point at wich the proportion of one pipe is.
        /// </summary>
        private Point3D GetAxisPoint(double proportion)
        {
            // proportion is a fraction of _Height measured from Origin along ZAxis. 0 returns
            // Origin unchanged.
            return proportion == 0.0 ? Origin : Origin + (proportion * _Height * ZAxis);
        }

        /// <summary>
        /// Returns a surface based on an indexed value.
        /// </summary>
        private CmSurface GetSurface(int ind)
        {
            Point3D p0 = Origin;
            Vector3D zAxis = ZAxis;

            if (IsSimpleFlange())
            {
                if (ind == 0) return new CmCylinder(_FlangeRadius, _FlangeHeight, p0, zAxis, CapType.SemiElliptic);
            }
            else
            {
                if (ind == 0) return new CmCylinder(_FlangeRadius, _FlangeHeight, p0, zAxis, CapType.SemiElliptic);
                if (ind == 1)
                    return new CmCone(HubRadius(), Radius, HubLength(), GetAxisPoint(_FlangeHeight / _Height), ZAxis, CapType.None);
            }

            return null;
        }

        /// <summary>
        /// Returns the radius of pipe at a proprion, given dimensions.
        /// </summary>
        private double RadiusFromProportion(double proportion)
        {
            if (IsSimpleFlange())
                return _Radius;
            // This is piecewise: the disc radius inside the disc band, then a linear taper from
            // HubRadius to Radius across the hub, then Radius beyond the top.
            double dist = proportion * _Height;
            if (dist < _FlangeHeight) // Flange
                return _FlangeRadius;
            if (dist < _Height)
            {
                double wd = HubRadius();
                double ws = Radius;
                return wd + (ws - wd) * ((dist - _FlangeHeight) / HubLength());
            }
            else
                return _Radius;
        }
        #endregion
    }
}
