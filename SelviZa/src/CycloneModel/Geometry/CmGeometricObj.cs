using SelviZa.CycloneModel.Core;
using SelviZa.CycloneModel.GeomAlgUtils;
using SelviZa.CycloneModel.GeomFacet;
using SelviZa.LinearAlgebra;
using System;
using System.Collections.Generic;
namespace SelviZa.CycloneModel.Geometry
{
    ///<summary>
    ///Geometric base class.
    ///</summary>
    public abstract class CmGeometricObj
    {
        #region FIELDS and PROPERTIES

        /// <summary>
        /// Tolerance for geometric parameters
        /// </summary>
        protected const double GeomParamTol = 1e-06;

        /// <summary>
        /// Buffer added to distances and tolerances
        /// </summary>
        private const double DistMaxBuffer = 0.001;

        /// <summary>
        /// These are created non-null by both constructors. The copy constructor deep-copies them
        /// and the annotations, so a clone does not share them with its source.
        /// </summary>
        private CmAppearance _Appearance;
        /// <summary>
        /// Appearance of the object
        /// </summary>
        public CmAppearance Appearance { set { _Appearance = value; } get { return _Appearance; } }

        private int _Level = 0;
        /// <summary>
        /// Level of the object
        /// </summary>
        public int Level { set { _Level = value; } get { return _Level; } }
        /// <summary>
        /// axis-aligned bounding box
        /// </summary>
        protected CmBbox3d _BoundingBox;

        /// <summary>
        /// data need to be recalculated, invalidate
        /// </summary>
        protected bool _Dirty;
        #endregion

        #region PUBLIC

        /// <summary>
        /// Default constructor
        /// </summary>
        protected CmGeometricObj()
        {
            _Appearance = new CmAppearance();
            _Level = 0;
            _Annot = new CmAnnotations();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="other">A copy of the source geometry</param>
        protected CmGeometricObj(CmGeometricObj other)
        {
            _Appearance = new CmAppearance(other._Appearance);
            _Level = other._Level;
            _Annot = new CmAnnotations(other._Annot);
        }

        ///<summary>
        /// Returns a clone of 'this' geometry
        ///</summary>
        public CmGeometricObj Clone()
        {
            // Clone needs every concrete subclass to have a public constructor that takes its own
            // type. Without one, Activator throws at run time.
            CmGeometricObj clone = (CmGeometricObj)Activator.CreateInstance(this.GetType(), this);
            return clone;
        }

        ///<summary>
        /// Performs rigid transformation of 'this' geometry by a transformation, transform (tranlation, rotation, scale)
        ///</summary>
        public abstract void TransformBy(CmTransform transform);

        /// <summary>
        /// Returns geometry's bounding box. Otherprimitives (complex also) can override this method
        /// </summary>
        public abstract bool GetBoundingBox(out CmBbox3d pBox);

        ///<summary>
        /// Returns a list of all the geometric simple primitives that make up a geometry
        ///</summary>
        public virtual IEnumerable<CmGeometricObj> Explode()
        {
            // The default is an empty list. Only subclasses that override this method report any
            // parts.
            return new List<CmGeometricObj>();
        }

        /// <summary>
        /// Finds the range box of the object (similar to a 3T3 with several changes - no minimization via principals). 
        /// Jumpstarted by a TesselationSet, and CmExclusionVolume to gather and find the box. After a box is found it is 
        /// converted into the 3T3, CmRectangularBox, for return.
        /// </summary>
        /// <param name="range">finds and returns the range box of an object</param>
        /// <returns>if box could be made</returns>
        public virtual bool GetRangeBox(out CmRectangularBox range)
        {
            // The fixed 0.001 tolerance chooses the level of detail used from the tessellation
            // set.
            double xTolerance = DistMaxBuffer;  //Should never need the Machine epsilon tolerance

            // Calculate the expensive tesselation set first.
            var tesselationSet = CmTesselationSet.Create(this);

            // Create the exclusion volume
            CmExclusionVolume volume = new CmExclusionVolume();

            // Add the vertices from the tesselation
            List<Point3D> points = new List<Point3D>(256);

            foreach (ICmTesselation tess in tesselationSet.GetLodsMatching(CmTessellationType.Surfaces, xTolerance))
            {
                // The vertices of all matching levels of detail are pooled together, so duplicate
                // points may reach Minimize.
                for (int i = 0; i < tess.VertexCount; i++) points.Add(tess.GetVertex(i));
            }



            // Minimize the volume
            volume.Minimize(points);

            // Now put into a rectangular box struct
            Quaternion q = volume.GetFrame().Quaternion;
            Vector3D t = volume.GetFrame().Translation;
            Point3D trans = new Point3D(t.X, t.Y, t.Z);
            Vector3D size = new Vector3D(volume.Width, volume.Height, volume.Depth);

            range = new CmRectangularBox(trans, q, size);
            return true;
        }

        /// <summary>
        /// Returns whether there is an interference given a tolerance, a signal for close proximity without
        /// being near eachother, and a point in space of known interference to be the distance from.
        /// </summary>
        /// <param name="tolerance">null point between geometries tolerance</param>
        /// <param name="distance">signal for close proximity but has not interfered (how near two objects are when not near)</param>
        /// <param name="point">the known point of interference</param>
        /// <returns>if there is an interference</returns>
        public bool IsInterfering(double tolerance, Point3D point, out double distance)
        {
            distance = double.MaxValue;
            CmBbox3d bbox;
            // The box is inflated by |tolerance| + 0.001 so that points just outside the surface
            // still reach the distance test. The squared inflation also serves as the distance
            // cutoff.
            double xInflationBuffer = Math.Abs(tolerance) + DistMaxBuffer;
            // If no bounding box can be made, the result is reported as no interference, and
            // distance stays double.MaxValue.
            if (!GetBoundingBox(out bbox)) return false;

            bbox.Inflate(new Vector3D(xInflationBuffer));
            // Inflation based on the tolerance
            if (!bbox.Contains(point)) return false;

            GetSignedDistanceToSurface(ref point, out distance, xInflationBuffer * xInflationBuffer);
            // A distance that is negative or no more than tolerance counts as interfering. A
            // distance that was cut off returns the cutoff bound, which is larger than tolerance,
            // so it does not interfere.
            return (distance <= tolerance);
        }

        /// <summary>
        /// Returns the signed distance between a 'this' geometry and a point in space, rPoint. Return parameter, rDistance, is the outgoing distance
        /// </summary>
        public virtual bool GetSignedDistanceToSurface(ref Point3D rPoint, out double rDistance)
        {
            // double.MaxValue means no cutoff, so the exact distance is asked for.
            return GetSignedDistanceToSurface(ref rPoint, out rDistance, double.MaxValue);
        }

        /// <summary>
        /// Returns the signed distance between a 'this' geometry and a point in space, rPoint. Return parameter, rDistance, is the outgoing distance
        /// Distance returned is the actual distance if within range of distSqrCutoff. distSqrCutOff is the perimeter defined around the point rPoint.
        /// </summary>
        public virtual bool GetSignedDistanceToSurface(ref Point3D point, out double distance, double distSqrCutOff)
        {   // if not overriden, we better do not say we found a distance
            // The base class returns false with a distance of double.MaxValue, so a caller that
            // reads the distance, as IsInterfering does, does not take it as touching the surface.
            distance = double.MaxValue;
            return false;
        }
        #endregion

        #region ANNOTATIONS

        /// <summary>
        /// delete the item and its value
        /// <param name="name">name of the item to be removed</param>
        /// <returns>true, if the name was known</returns>
        /// </summary>
        public bool AnnotRemove(string name) { return _Annot.RemoveAnnotation(name); }

        /// <summary>
        /// get the number of annotation items
        /// </summary>
        /// <returns>number of items</returns>
        public int AnnotGetCount() { return _Annot.GetNumAnnotation(); }

        /// <summary>
        /// Get Value of a specific annotation item 
        /// </summary>
        /// <param name="i">index in array </param>
        /// <returns>Cmannotation</returns>
        public CmAnnotation AnnotGetAt(int i) { return _Annot.GetAt(i); }

        /// <summary>
        /// Get Value of a specific annotation item 
        /// </summary>
        /// <param name="name">name of the item in array </param>
        /// <param name="value">value of the return</param>
        /// <returns> bool if the name is not in the array</returns>
        public bool AnnotGetValue(string name, out int value) { return _Annot.GetValue(name, out value); }

        /// <summary>
        /// Get Value of a specific annotation item 
        /// </summary>
        /// <param name="name">name of the item in array </param>
        /// <param name="value">value of the return</param>
        /// <returns> bool if the name is not in the array</returns>
        public bool AnnotGetValue(string name, out float value) { return _Annot.GetValue(name, out value); }

        /// <summary>
        ///  Get Value of a specific annotation item 
        /// </summary>
        /// <param name="name">name of the item in array </param>
        /// <param name="value">value of the return</param>
        /// <returns> bool if the name is not in the array</returns>
        public bool AnnotGetValue(string name, out double value) { return _Annot.GetValue(name, out value); }

        /// <summary>
        ///  Get Value of a specific annotation item 
        /// </summary>
        /// <param name="name">name of the item in array </param>
        /// <param name="value">value of the return</param>
        /// <returns> bool if the name is not in the array</returns>
        public bool AnnotGetValue(string name, out string value) { return _Annot.GetValue(name, out value); }

        /// <summary>
        /// Set the item in array name with value
        /// </summary>
        /// <param name="name">name of the item</param>
        /// <param name="value">value to be stored</param>
        /// <returns>whether the value was stored</returns>
        public bool AnnotSetValue(string name, int value) { return _Annot.SetValue(name, value); }

        /// <summary>
        /// Set the item in array name with value
        /// </summary>
        /// <param name="name">name of the item</param>
        /// <param name="value">value to be stored</param>
        /// <returns>whether the value was stored</returns>
        public bool AnnotSetValue(string name, float value) { return _Annot.SetValue(name, value); }

        /// <summary>
        /// Set the item in array name with value
        /// </summary>
        /// <param name="name">name of the item</param>
        /// <param name="value">value to be stored</param>
        /// <returns>whether the value was stored</returns>
        public bool AnnotSetValue(string name, double value) { return _Annot.SetValue(name, value); }

        /// <summary>
        /// Set the item in array name with value
        /// </summary>
        /// <param name="name">name of the item</param>
        /// <param name="value">value to be stored</param>
        /// <returns>whether the value was stored</returns>
        public bool AnnotSetValue(string name, string value) { return _Annot.SetValue(name, value); }

        /// <summary>
        /// Remove all annotations
        /// </summary>
        /// <returns>result of clearing the annotations</returns>
        public bool AnnotReset() { return _Annot.Clear(); }

        CmAnnotations _Annot;
        #endregion
    }
}
