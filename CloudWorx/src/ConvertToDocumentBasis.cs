/*
 * Converts points and vectors between Revit internal coordinates and the basis of the document's
 * active project location, using that location's total transform. Every public conversion rereads
 * the transform through GetRevitProjectTranslationAndRotation, which turns it into a translation
 * and a rotation quaternion and caches the raw transform in a static field shared by all
 * documents. Points get rotation plus translation, while vectors get only the rotation.
 * ToXYZPoint, ToXYZVector and ToXYZ apply the inverse of what FromXYZPoint, FromXYZVector and
 * FromRevit apply.
 */
using System.Collections.Generic;
using SelviZa.CloudWorx;
using SelviZa.CloudWorx.Interface;
using SelviZa.LinearAlgebra;

using Autodesk.Revit.DB;
using Transform = SelviZa.LinearAlgebra.Transform;

namespace CloudWorx
{
    /// <summary>
    /// Conversion contex object
    /// </summary>
    public static class ConvertToDocumentBasis
    {
        /// <summary>
        /// Holds the last transform read from a document and starts as identity. It is the fallback
        /// when no document or active project location is available, so results then depend on
        /// whichever document was converted most recently.
        /// </summary>
        private static Autodesk.Revit.DB.Transform _LastTotalTxf = Autodesk.Revit.DB.Transform.Identity;
        
        /// <summary>
        /// Builds the rotation from the three basis vectors of the total transform. The translation
        /// is that rotation applied to the negated origin. For example, with identity bases and
        /// origin (10, 0, 0), the translation is (-10, 0, 0) and the quaternion is the identity.
        /// </summary>
        private static void GetRevitProjectTranslationAndRotation(
            Document document,
            out Vector3D translation,
            out Quaternion rotation)
        {
            Autodesk.Revit.DB.Transform totalTxf;
            if (document == null || document.ActiveProjectLocation == null)
            {
                totalTxf = _LastTotalTxf;
            }
            else
            {
                totalTxf = document.ActiveProjectLocation.GetTotalTransform();
                // Refreshed on every successful read, so a later call made without a location
                // reuses it.
                _LastTotalTxf = new Autodesk.Revit.DB.Transform(totalTxf);
            }
            Vector3D basisX = ConvertPoint.XYZToVector3D(totalTxf.BasisX);
            Vector3D basisY = ConvertPoint.XYZToVector3D(totalTxf.BasisY);
            Vector3D basisZ = ConvertPoint.XYZToVector3D(totalTxf.BasisZ);
            Matrix3x3 Rotmatrix = new Matrix3x3(basisX, basisY, basisZ);
            translation = Rotmatrix *
                          new Vector3D(-totalTxf.Origin.X, -totalTxf.Origin.Y, -totalTxf.Origin.Z);
            rotation = new Quaternion(Rotmatrix);
        }

        private static Transform GetRevitProjectTransform(Document document)
        {
            Vector3D translation;
            Quaternion rotation;
            GetRevitProjectTranslationAndRotation(document, out translation, out rotation);
            // Scale is fixed at 1.0, so this is the same rigid motion as the CwRigidTxf built from
            // the same translation and rotation.
            return new Transform(rotation, translation, 1.0);
        }

        private static CwRigidTxf GetRevitProjectTxf(Document document)
        {
            Vector3D translation;
            Quaternion quat;
            GetRevitProjectTranslationAndRotation(document, out translation, out quat);
            // CwQuat4D takes the vector part first and the scalar last.
            CwQuat4D cwQuat = new CwQuat4D(quat.Uvw.X, quat.Uvw.Y, quat.Uvw.Z, quat.Scalar);
            return new CwRigidTxf(new CwDouble3D(translation.X, translation.Y, translation.Z), cwQuat);
        }

        private static Quaternion GetRevitProjectQuaternion(Document document)
        {
            Vector3D translation;
            Quaternion rotation;
            GetRevitProjectTranslationAndRotation(document, out translation, out rotation);
            return rotation;
        }

        private static CwQuat4D GetRevitProjectRotation(Document document)
        {
            var quat = GetRevitProjectQuaternion(document);
            return new CwQuat4D(quat.Uvw.X, quat.Uvw.Y, quat.Uvw.Z, quat.Scalar);
        }

        /// <summary>
        /// Exposes the same rigid transform that FromXYZPoint applies.
        /// </summary>
        public static CwRigidTxf GetExtraTransform(Document document)
        {
            return GetRevitProjectTxf(document);
        }


        private static CwDouble3D ToRevitPoint(Document document, CwDouble3D value)
        {
            CwRigidTxf txf = GetRevitProjectTxf(document);
            txf = txf.Inverse();
            return txf.Transform(value);
        }

        /// <summary>
        /// Vectors use only the inverse rotation, because translating a direction would change it.
        /// </summary>
        private static CwDouble3D ToRevitVector(Document document, CwDouble3D value)
        {
            CwQuat4D quat = GetRevitProjectRotation(document);
            quat = quat.Inverse;
            return quat.Rotate(value);
        }

        private static CwDouble3D FromRevitPoint(Document document, CwDouble3D value)
        {
            var txf = GetRevitProjectTxf(document);
            return txf.Transform(value);
        }

        private static CwDouble3D FromRevitVector(Document document, CwDouble3D value)
        {
            CwQuat4D quat = GetRevitProjectRotation(document);
            return quat.Rotate(value);
        }

        public static Point3D FromRevit(Document document, Point3D value)
        {
            Transform txf = GetRevitProjectTransform(document);
            return txf.ApplyTo(value);
        }

        /// <summary>
        /// Uses rotation only, with no translation, as in the CwDouble3D vector path.
        /// </summary>
        private static Vector3D FromRevit(Document document, Vector3D value)
        {
            Quaternion quat = GetRevitProjectQuaternion(document);
            return quat * value;
        }

        private static Point3D ToRevit(Document document, Point3D value)
        {
            Transform txf = GetRevitProjectTransform(document);
            return txf.Inverse.ApplyTo(value);
        }

        private static Vector3D ToRevit(Document document, Vector3D value)
        {
            Quaternion quat = GetRevitProjectQuaternion(document);
            return quat.Inverse * value;
        }

        /// <summary>
        /// Overwrites each entry of the caller's list in place, so the list must be writable. The
        /// transform is read once for the whole list.
        /// </summary>
        private static void ToRevit(Document document, IList<Point3D> values)
        {
            Transform txf = GetRevitProjectTransform(document);
            for (int i = 0; i < values.Count; i++)
            {
                values[i] = txf.ApplyTo(values[i]);
            }
        }

        public static XYZ ToXYZPoint(Document document, CwDouble3D value)
        {
            CwDouble3D ret = ToRevitPoint(document, value);
            return new XYZ(ret.X, ret.Y, ret.Z);
        }

        public static XYZ ToXYZVector(Document document, CwDouble3D value)
        {
            CwDouble3D ret = ToRevitVector(document, value);
            return new XYZ(ret.X, ret.Y, ret.Z);
        }

        /// <summary>
        /// The PNT3D value is copied through its lowercase fields and then follows the CwDouble3D
        /// path.
        /// </summary>
        public static XYZ ToXYZPoint(Document document, PNT3D value)
        {
            return ToXYZPoint(document, new CwDouble3D(value.x, value.y, value.z));
        }

        public static XYZ ToXYZVector(Document document, PNT3D value)
        {
            return ToXYZVector(document, new CwDouble3D(value.x, value.y, value.z));
        }

        public static XYZ ToXYZ(Document document, Point3D value)
        {
            Point3D ret = ToRevit(document, value);
            return new XYZ(ret.X, ret.Y, ret.Z);
        }

        public static XYZ ToXYZ(Document document, Vector3D value)
        {
            Vector3D ret = ToRevit(document, value);
            return new XYZ(ret.X, ret.Y, ret.Z);
        }

        public static CwDouble3D FromXYZPoint(Document document, XYZ value)
        {
            return FromRevitPoint(document, new CwDouble3D(value.X, value.Y, value.Z));
        }

        public static CwDouble3D FromXYZVector(Document document, XYZ value)
        {
            return FromRevitVector(document, new CwDouble3D(value.X, value.Y, value.Z));
        }

        /// <summary>
        /// Each point goes through FromXYZPoint, so the project transform is reread for every
        /// element. The output order and length match the input.
        /// </summary>
        public static CwDouble3D[] XYZListToCwDouble3DArray(Document document, IList<XYZ> points)
        {
            CwDouble3D[] res = new CwDouble3D[points.Count];
            int i = 0;
            foreach (XYZ point in points)
            {
                res[i] = FromXYZPoint(document, point);
                i++;
            }

            return res;
        }
    }
}
