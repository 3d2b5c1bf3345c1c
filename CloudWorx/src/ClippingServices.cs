/*
 * Static helpers that turn clipping requests into CwApi calls, plus one that picks the three axis
 * directions a clip tool should use. Each Add method converts its input into the PNT3D or integer
 * form the API takes, writes a log line, and returns true only when the API call returns 0.
 */
using SelviZa.CloudWorx;
using SelviZa.CloudWorx.Interface;
using CloudWorx.UI;
using CloudWorx.Properties;
using Autodesk.Revit.DB;


namespace CloudWorx
{

    public static class ClippingServices
    {
        /// <summary>
        /// Returns the Revit basis vectors for World, and the active work plane's X, Y and normal
        /// for WorkPlane. WorkPlane falls back to the basis vectors when the active view has no
        /// sketch plane. Every other alignment uses the active view's right, up and view
        /// directions.
        /// </summary>
        public static void GetAxes(Document document, AlignmentType align,
            out XYZ xDir, out XYZ yDir, out XYZ zDir)
        {
            if (align == AlignmentType.World)
            {
                xDir = XYZ.BasisX;
                yDir = XYZ.BasisY;
                zDir = XYZ.BasisZ;
                return;
            }

            if (align == AlignmentType.WorkPlane)
            {
                if (document.ActiveView.SketchPlane != null)
                {
                    ActiveWorkPlane awp = ActiveWorkPlane.GetCurrent(document);
                    xDir = awp.XVec;
                    yDir = awp.YVec;
                    zDir = awp.Normal;
                    return;
                }

                xDir = XYZ.BasisX;
                yDir = XYZ.BasisY;
                zDir = XYZ.BasisZ;
                return;
            }

            View view = document.ActiveView;
            XYZ right = view.RightDirection;
            XYZ up = view.UpDirection;
            XYZ front = view.ViewDirection;

            xDir = right;
            yDir = up;
            zDir = front;
        }

        public static bool AddFence(string name, int viewId, FenceToolState fenceType, int[] fencePts)
        {
            string[] fenceTypes = { "Polygon", "Rect", "Circle", "Unspecified" };
            // Maps the fence state to the API's clip type, which also indexes fenceTypes for the
            // log line: Rectangle gives 1, Circle 2, and Polygon or any other state 0.
            int clipType = 0;
            if (fenceType == FenceToolState.Rectangle)
                clipType = 1;
            else if (fenceType == FenceToolState.Polygon)
                clipType = 0;
            else if (fenceType == FenceToolState.Circle)
                clipType = 2;

            CrLog.WriteLine("ClippingService.AddFence type[{0}] np[{1}]", fenceTypes[clipType], fencePts.Length / 2);
            // fencePts holds x,y pairs, so the point count is half its length; 8 integers give 4
            // points.
            return CwApi.ClipFence(viewId, 0, clipType, fencePts.Length / 2, fencePts) == 0;
        }

        public static bool AddSlice(string name, CwDouble3D origin1, CwDouble3D origin2, CwDouble3D normal)
        {
            CrLog.WriteLine("ClippingService.AddSlice [{0}] - [{1}] norm[{2}]", origin1, origin2, normal);
            // The slab is centred on the midpoint of the two origins, and its width is their
            // separation along the normal. Origins (0,0,0) and (1,2,3) with normal (0,0,1) give
            // centre (0.5,1,1.5) and width 3.
            PNT3D origin = CrCvt.ToPNT3D(0.5 * (origin1 + origin2));
            PNT3D nvec = CrCvt.ToPNT3D(normal);
            double width = System.Math.Abs((origin2 - origin1).Dot(normal));
            // Origins in one plane perpendicular to the normal give a width under 0.0001, which is
            // refused with an error box before any API call.
            if (width < 0.0001)
            {
                CrLog.ErrorBox(ResManager.GetString(Resources.Error), ResManager.GetString(Resources.SliceCannotBeZero), null);
                return false;
            }

            return CwApi.ClipSlice(ref origin, ref nvec, width) == 0;
        }

        public static bool AddSection(string name, CwDouble3D origin, CwDouble3D normal)
        {
            CrLog.WriteLine("ClippingService.AddSection [{0}] norm[{1}]", origin, normal);
            PNT3D porigin = CrCvt.ToPNT3D(origin);
            PNT3D pnormal = CrCvt.ToPNT3D(normal);
            return CwApi.ClipSection(ref porigin, ref pnormal) == 0;
        }

        public static bool AddLimitBox(string name, CwDouble3D[] corners)
        {
            // Only the first four corners are read, so the array must hold at least four entries
            // or indexing throws.
            CrLog.WriteLine("ClippingService.AddLimitBox [{0}] - [{1}] - [{2}] - [{3}]",
                corners[0], corners[1], corners[2], corners[3]);
            PNT3D[] pts = new PNT3D[4];
            for (int i = 0; i < 4; i++)
                pts[i] = CrCvt.ToPNT3D(corners[i]);
            return CwApi.ClipLimitBox(pts) == 0;
        }

        public static bool MoveActiveSlice(int direction)
        {
            if (CwApi.ClipSliceForward(direction) == 0)
                return true;

            return false;
        }

        public static bool ResetClipping()
        {
            if (CwApi.ClearClipping(0) == 0)
                return true;

            return false;
        }
    }
}
