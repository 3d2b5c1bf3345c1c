using System;
using System.Linq;
using SelviZa.LinearAlgebra;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;

namespace CloudWorx
{
    /// <summary>
    /// Class used to track ActiveWorkPlane
    /// </summary>
    public class ActiveWorkPlane
    {
        /// <summary>
        /// Origin and Normal are kept as given; XVec and YVec are rebuilt by the constructors so
        /// that both lie in the plane.
        /// </summary>
        public Autodesk.Revit.DB.XYZ Origin { get; private set; }
        public Autodesk.Revit.DB.XYZ Normal { get; private set; }
        public Autodesk.Revit.DB.XYZ XVec { get; private set; }
        public Autodesk.Revit.DB.XYZ YVec { get; private set; }

        #region Constructor

        /// <summary>
        /// Default contructor
        /// </summary>
        public ActiveWorkPlane()
        {
            // The default plane is the XY plane through the origin, used when the view has no
            // sketch plane.
            Origin = ConvertPoint.Point3DToXYZ(SelviZa.LinearAlgebra.Point3D.Origin);
            Normal = ConvertPoint.Vector3DToXYZ(SelviZa.LinearAlgebra.Vector3D.ZAxis);
            XVec = ConvertPoint.Vector3DToXYZ(SelviZa.LinearAlgebra.Vector3D.XAxis);
            // With Normal (0,0,1) and XVec (1,0,0), YVec = N × X = (0,1,0), and XVec is then
            // rebuilt as Y × N = (1,0,0).
            var yVec = ConvertPoint.XYZToVector3D(Normal);
            yVec = yVec.Cross(ConvertPoint.XYZToVector3D(XVec));
            YVec = ConvertPoint.Vector3DToXYZ(yVec.UnitVector());
            yVec = ConvertPoint.XYZToVector3D(YVec);
            XVec = ConvertPoint.Vector3DToXYZ(yVec.Cross(ConvertPoint.XYZToVector3D(Normal)));
        }

        /// <summary>
        /// Constructor
        /// </summary>
        ///<param name="origin">Plane point</param>
        ///<param name="normal">Plane normal</param> 
        ///<param name="xvec">Plane X vector</param> 
        public ActiveWorkPlane(XYZ origin, XYZ normal, XYZ xvec)
        {
            Origin = origin;
            Normal = normal;
            XVec = xvec;

            // YVec is normalized, but XVec is only unit length when normal is unit length and
            // perpendicular to YVec.
            var yVec = ConvertPoint.XYZToVector3D(Normal);
            yVec = yVec.Cross(ConvertPoint.XYZToVector3D(XVec));
            YVec = ConvertPoint.Vector3DToXYZ(yVec.UnitVector());
            yVec = ConvertPoint.XYZToVector3D(YVec);
            XVec = ConvertPoint.Vector3DToXYZ(yVec.Cross(ConvertPoint.XYZToVector3D(Normal)));
        }

        #endregion // Constructor

        #region Static Factory Methods

        /// <summary>
        /// This is not a read-only test. A successful call hides the active work plane in the
        /// active view. It returns false only when the call throws.
        /// </summary>
        public static bool IsHidden(Autodesk.Revit.DB.Document document)
        {
            var view = document.ActiveView;
            try
            {
                view.HideActiveWorkPlane();
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Gets current Workplane from Document using visible grid
        /// </summary>
        /// <param name="document">Revit document</param>
        /// <returns>New work plane from document</returns>
        public static ActiveWorkPlane FromWorkPlaneGrid(Document document, Element element)
        {
            // Origin and normal always come from the view's sketch plane. The element only
            // supplies an alternative X direction.
            var view = document.ActiveView;

            // Get current active sketch plane
            var sp = view.SketchPlane;
            if (sp == null)
            {
                // A view with no sketch plane gives the default XY plane, and the element is
                // ignored.
                return new ActiveWorkPlane();
            }

            // Get the location of the current active sketchplane
            var plane = sp.GetPlane();
            var origin = plane.Origin;
            var normal = plane.Normal;
            var xVec = plane.XVec;

            try
            {
                // With a null element, or with geometry that has no Solid, the sketch plane's own
                // X vector is used.
                if (element != null)
                {
                    Autodesk.Revit.DB.Options geomOpts = document.Application.Create.NewGeometryOptions();
                    geomOpts.View = view;
                    GeometryElement geomElem = element.get_Geometry(geomOpts);
                    if (geomElem != null)
                    {
                        //iterate through all the elements returned
                        foreach (GeometryObject geomObj in RevitVerUtil.GetGeometryEnumerable(geomElem))
                        {
                            //Obtain the solids out of all the elements returned
                            if (geomObj is Solid)
                            {
                                Solid geomSolid = geomObj as Solid;

                                //take the direction of the first edge of the solid
                                var face = geomSolid.Faces[0];
                                var _GetVec2 = geomSolid.Edges[0];
                                // The tangent of the first edge of the first solid at parameter 0
                                // becomes the X direction. The constructor then projects it into
                                // the sketch plane.
                                var yVec = _GetVec2.ComputeDerivatives(0).BasisX;
                                xVec = yVec;
                                return new ActiveWorkPlane(origin, normal, xVec);
                            }//if geomObj is a solid
                        }//foreach geomObj in RevitVerUtil.GetGeometryEnumerable(geomElem)
                    }//if geomElem != null
                }//if element != null
            }
            catch (Exception) { }

            return new ActiveWorkPlane(origin, normal, xVec);
        }

        /// <summary>
        /// Gets current Workplane from Document
        /// </summary>
        /// <param name="document">Revit document</param>
        /// <returns>New work plane from document</returns>
        public static ActiveWorkPlane GetCurrent(Document document)
        {
            // Collect the elements of the category used for the work plane
            var collector = new FilteredElementCollector(document);
            // Only the first element of this category is used. If there is none, the element is
            // null and FromWorkPlaneGrid uses the sketch plane's X vector.
            collector.OfCategory((BuiltInCategory)(-2000055));

            //Return the first element
            Element element = collector.FirstElement();
            return FromWorkPlaneGrid(document, element);
        }

        #endregion // Static Factory Methods
    }
}
