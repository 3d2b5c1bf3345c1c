/*
 * Wraps a Revit Transform built from a uniform scale, a quaternion rotation about the world
 * origin, or a translation, and composes two wrappers with the * operator.
 */
using Autodesk.Revit.DB;
using Garrolor.Coe.API;
using SelviZa.LinearAlgebra;
using Transform = Autodesk.Revit.DB.Transform;
using XYZ = Autodesk.Revit.DB.XYZ;

namespace Garrolor.Coe.Models
{
    public class TransformModel
    {
        private Transform TransformObj { get; set; }
        /// <summary>
        /// Leaves TransformObj null; within this class only the * operator uses it, setting the
        /// transform through an object initializer.
        /// </summary>
        public TransformModel() { }
        public TransformModel(double value)
        {
            this.TransformObj = Transform.Identity.ScaleBasis(value);
        }
        public TransformModel(Quaternion rotation)
        {
            this.TransformObj = Transform.CreateRotationAtPoint(rotation.Axis.ToXYZ(), rotation.Angle, XYZ.Zero);
        }
        public TransformModel(Vector3D translation)
        {
            this.TransformObj = Transform.CreateTranslation(translation.ToXYZ());
        }
        /// <summary>
        /// Uses Transform.Multiply, so tm1 * tm2 applied to a point applies tm2 first and then tm1.
        /// </summary>
        public static TransformModel operator *(TransformModel tm1, TransformModel tm2)
        {
            return new TransformModel { TransformObj = tm1.TransformObj.Multiply(tm2.TransformObj) };
        }
    }
}
