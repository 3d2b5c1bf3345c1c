/*
 * Draws and removes the field-of-view frustum of a scan as Revit model lines. FovEntity derives an
 * apex and four corner points from a scan's polar range and rigid transform, and its hash code
 * serves as the frustum's identity. OnShowFrustum tags every line it creates with "CwDraftLine v"
 * plus that hash. OnHideFrustum deletes the lines whose tag number matches, and OnClearAllFrustums
 * deletes every line that carries the tag. Each public entry point wraps its work in a
 * TransactionGroup that is assimilated, so a show, hide or clear forms one undo step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SelviZa.CloudWorx;
using SelviZa.CloudWorx.CoClass;
using SelviZa.CloudWorx.Interface;
using SelviZa.LinearAlgebra;
using Point3D = SelviZa.LinearAlgebra.Point3D;

namespace CloudWorx
{
    public class ScanWorldService
    {
        public Document Document { get; private set; }
        public UIDocument UiDoc { get; private set; }

        public ScanWorldService(UIDocument uiDoc)
        {
            UiDoc = uiDoc;
            Document = uiDoc.Document;
        }

        /// <summary>
        /// Removes all frustum lines at once, without needing the scan data that produced them.
        /// </summary>
        public void OnFrustumRemoveAll()
        {
            // Simply clear displays of all frustums.
            using (var trans = new TransactionGroup(Document, "_cwcbUndisplayScanFrustum"))
            {
                trans.Start();
                OnClearAllFrustums();
                trans.Assimilate();
            }
        }

        public void OnFrustumVisibleChange(CwBox3D polarRange, CwRigidTxf txf, bool visible)
        {
            // Display / undisplay the frustum of the scan.
            using (var trans = new TransactionGroup(Document, "_cwcbDisplayScanFrustum"))
            {
                trans.Start();
                bool yUp = false; 
                // A frustum is identified only by its hash, so hiding removes the lines of a shown
                // frustum only when the same range and transform are passed, equal to six
                // significant digits.
                FovEntity fov = new FovEntity(polarRange, txf, yUp);
                if (visible)
                {
                    OnShowFrustum(fov.GetHashCode(), fov.GetVertices(UiDoc.Document));
                }
                else
                {
                    OnHideFrustum(fov.GetHashCode());
                }
                trans.Assimilate();
            }
        }

        /// <summary>
        /// Removes the frustum lines of all scans.
        /// </summary>
        private void OnClearAllFrustums()
        {
            // Matching elements are collected first and deleted afterwards, outside the
            // enumeration.
            List<Element> elementsToDelete = new List<Element>();
            foreach (var e in PointCloudInstanceMaintain.EnumerableOfType(Document, typeof(CurveElement)))
            {
                if (e is ModelLine)
                {
                    if (StringEntityData.GetEntityName(e).Contains("CwDraftLine v"))
                        elementsToDelete.Add(e);
                }
            }

            using (var trans = new SafeTransaction(Document, "cwClearFrustums"))
            {
                trans.Start();

                foreach (var e in elementsToDelete)
                {
                    // Each deletion is tried on its own, so one element that fails to delete does
                    // not stop the rest or the commit.
                    try
                    {
                        if(e.Id != null)
                            Document.Delete(e.Id);
                    }
                    catch (Exception) {}
                }
                

                trans.Commit();
            }
        }

        /// <summary>
        /// Hides the frustum associated with the scan.
        /// </summary>
        private void OnHideFrustum(int id)
        {
            List<Element> elementsToDelete = new List<Element>();
            foreach (var e in PointCloudInstanceMaintain.EnumerableOfType(Document, typeof(CurveElement)))
            {
                if (e is ModelLine)
                {
                    var name = StringEntityData.GetEntityName(e);
                    if (name.Contains("CwDraftLine v"))
                    {
                        // The tag prefix "CwDraftLine v" is 13 characters long, so Substring(13)
                        // leaves exactly the hash number written by OnShowFrustum.
                        if (Int32.Parse(name.Substring(13)) == id)
                            elementsToDelete.Add(e);
                    }
                }
            }

            using (var trans = new SafeTransaction(Document, "cwHideFrustum"))
            {
                trans.Start();

                foreach (var e in elementsToDelete)
                {
                    try
                    {
                        if (e.Id != null)
                            Document.Delete(e.Id);
                    }
                    catch (Exception) {}
                }
                

                trans.Commit();
            }
        }

        /// <summary>
        /// Displays the frustum associated with the scan.
        /// </summary>
        private void OnShowFrustum(int id, List<XYZ> vertices)
        {
            // A frustum needs the apex and four corners exactly as GetVertices produces them; any
            // other count draws nothing.
            if (vertices.Count != 5)
                return;

            // Draw the new ones.
            using (var trans = new SafeTransaction(Document, "cwShowFrustum"))
            {
                trans.Start();

                var pTxf = vertices[0];

                // Each corner gets a line from the apex and an edge to the next corner, and j
                // wraps from 4 back to 1 to close the rectangle, giving 8 lines in total.
                for (int i = 1; i <= 4; ++i)
                {
                    int j = i < 4 ? i + 1 : 1;

                    XYZ u = vertices[i] - pTxf;
                    XYZ v = vertices[j] - pTxf;
                    // The sketch plane for each side contains the apex and both corners, with its
                    // normal taken from the two edge vectors, so both lines of that side lie in
                    // it.
                    XYZ w = CompareUtils.GetPerpendicular(u, v);

                    var line = RevitVerUtil.NewLine(pTxf, vertices[i], true);
                    var plane = RevitVerUtil.CreatePlane(Document, w, pTxf);
                    SketchPlane sktPlane = SketchPlane.Create(Document, plane);

                    var modelLine = Document.Create.NewModelCurve(line, sktPlane) as ModelLine;
                    CreateUtils.SetColor(Document, modelLine, CreateUtils.DraftColor);
                    // The tag written here is what OnHideFrustum and OnClearAllFrustums search
                    // for.
                    StringEntityData.SetEntityName(modelLine, "CwDraftLine v" + id);

                    line = RevitVerUtil.NewLine(vertices[i], vertices[j], true);
                    modelLine = Document.Create.NewModelCurve(line, sktPlane) as ModelLine;
                    CreateUtils.SetColor(Document, modelLine, CreateUtils.DraftColor);
                    StringEntityData.SetEntityName(modelLine, "CwDraftLine v" + id);
                }

                trans.Commit();
	        }
        }

    }

    /// <summary>
    /// Holds a scan's polar range and pose and turns them into frustum vertices and an identity
    /// hash.
    /// </summary>
    class FovEntity
    {
        private CwBox3D m_PolarRange;
        private CwRigidTxf m_Txf;
        /// <summary>
        /// Only affects the hash; GetVertices does not read it.
        /// </summary>
        private readonly bool m_YUp;

        public FovEntity(CwBox3D polarRange, CwRigidTxf txf, bool yup)
        {
            m_PolarRange = polarRange;
            m_Txf = txf;
            m_YUp = yup;
        }

        public override string ToString()
        {
            return string.Format("FOV({0})", m_Txf.Translation);
        }

        public override int GetHashCode()
        {
            // The hash XORs the hashes of every component of the translation, rotation and polar
            // range, so it depends on the values rather than on the object instance.
            int hash = GetHashCodeOf(m_Txf.Translation);
            hash ^= GetHashCodeOf(m_Txf.Rotation.U);
            hash ^= GetHashCodeOf(m_Txf.Rotation.V);
            hash ^= GetHashCodeOf(m_Txf.Rotation.W);
            hash ^= GetHashCodeOf(m_Txf.Rotation.S);
            hash ^= GetHashCodeOf(m_PolarRange.Min);
            hash ^= GetHashCodeOf(m_PolarRange.Max);
            hash ^= m_YUp.GetHashCode();
            return hash;
        }

        private static int GetHashCodeOf(CwDouble3D x)
        {
            int hash = GetHashCodeOf(x.X);
            hash ^= GetHashCodeOf(x.Y);
            hash ^= GetHashCodeOf(x.Z);
            return hash;
        }

        private static int GetHashCodeOf(double x)
        {
            // Rounding through a G6 string makes near-equal doubles hash the same; for example
            // 1.23456789 and 1.234571 both format as "1.23457".
            string s = string.Format("{0:G6}", x);
            return s.GetHashCode();
        }

        public List<XYZ> GetVertices(Document document)
        {
            // Max.Z of the polar range is used as the depth of the frustum along the scanner's
            // view axis.
            double polarLen = m_PolarRange.Max.Z;

            //Azimuth = Horizontal
            double azimuth = m_PolarRange.Max.X - m_PolarRange.Min.X;

            //Elevation = Vertical
            double elevation = m_PolarRange.Max.Y - m_PolarRange.Min.Y;

            double[] Hangle = new double[2];

            double[] Vangle = new double[2];

            // A vertical span above this fixed threshold is drawn as ±30°; anything smaller is
            // split evenly above and below the axis.
            if (elevation > 2.0734511513692637)
            {
                Vangle[1] = 0.5235987755982988; // 30 degrees
                Vangle[0] = -0.5235987755982988;
            }
            else //elevation given in radians from min to max; therefore divide by 2 to determine per side
            {
                Vangle[1] = elevation / 2.0;
                Vangle[0] = -elevation / 2.0;
            }

            // 90 degrees in radians
            if (azimuth > 1.5707963267948966)
            {
                Hangle[1] = 0.5235987755982988; // 30 degrees
                Hangle[0] = -0.5235987755982988;

            }
            else
            {
                Hangle[1] = azimuth / 2.0;
                Hangle[0] = -azimuth / 2.0;
            }

            var center = CwConvert.ToPoint3D(m_Txf.Translation);

            // The scanner axes are the unit axes rotated by the pose quaternion, and the frustum
            // opens along −Z.
            var pose = new Quaternion(m_Txf.Rotation.U, m_Txf.Rotation.V, m_Txf.Rotation.W, m_Txf.Rotation.S);
            var X = pose * Vector3D.XAxis;
            var Y = pose * Vector3D.YAxis;
            var Z = pose * Vector3D.ZAxis;

            var vertices = new Point3D[5];

            if (Vangle[1] == 1.5707963267948966)
            {
                double frustrumLength = polarLen;

                vertices[0] = center;
                vertices[1] = vertices[0] + (frustrumLength * Math.Sin(Hangle[0]) * Math.Cos(Vangle[0]) * X) + (frustrumLength * Math.Sin(Vangle[0]) * Y) - (frustrumLength * Math.Cos(Hangle[0]) * Math.Cos(Vangle[0]) * Z);
                vertices[2] = vertices[0] + (frustrumLength * Math.Sin(Hangle[1]) * Math.Cos(Vangle[0]) * X) + (frustrumLength * Math.Sin(Vangle[0]) * Y) - (frustrumLength * Math.Cos(Hangle[1]) * Math.Cos(Vangle[0]) * Z);
                vertices[3] = vertices[0] + (frustrumLength * Y);
                vertices[4] = vertices[0] + (frustrumLength * Y);
            }
            else
            {
                double frustrumLength = polarLen;

                // Corners go (H0,V0), (H1,V0), (H1,V1), (H0,V1) around the rectangle; with depth
                // 10 and Hangle 0.4, for example, the X offset is 10·tan(0.4) ≈ 4.23.
                vertices[0] = center;
                vertices[1] = vertices[0] + (frustrumLength * Math.Tan(Hangle[0]) * X) + (frustrumLength * Math.Tan(Vangle[0]) * Y) - (frustrumLength * Z);
                vertices[2] = vertices[0] + (frustrumLength * Math.Tan(Hangle[1]) * X) + (frustrumLength * Math.Tan(Vangle[0]) * Y) - (frustrumLength * Z);
                vertices[3] = vertices[0] + (frustrumLength * Math.Tan(Hangle[1]) * X) + (frustrumLength * Math.Tan(Vangle[1]) * Y) - (frustrumLength * Z);
                vertices[4] = vertices[0] + (frustrumLength * Math.Tan(Hangle[0]) * X) + (frustrumLength * Math.Tan(Vangle[1]) * Y) - (frustrumLength * Z);
            }

            List<XYZ> result = new List<XYZ>();

            // The points are converted from the point-cloud basis back into Revit document
            // coordinates, in the order the frustum drawing expects.
            for (int i = 0; i < 5; ++i)
                result.Add(ConvertToDocumentBasis.ToXYZPoint(document, CwConvert.TOCW(vertices[i])));

            return result;
        }
    }
}
