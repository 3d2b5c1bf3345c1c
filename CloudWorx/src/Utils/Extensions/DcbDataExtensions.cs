/*
 * Reads camera values from fixed slots of DCB_Data.dlist: position from 0 to 2, target from 3 to 5
 * and up vector from 6 to 8. The quaternion and view-angle getters read overlapping slots, so each
 * getter fits only data laid out the way it expects.
 */
using Autodesk.Revit.DB;
using SelviZa.CloudWorx;
using SelviZa.LinearAlgebra;

namespace CloudWorx.Utils.Extensions
{
    internal static class DcbDataExtensions
    {
        internal static XYZ GetCameraPosition(this DCB_Data data)
        {
            return new XYZ(data.dlist[0], data.dlist[1], data.dlist[2]);
        }

        internal static XYZ GetCameraTargetPoint(this DCB_Data data)
        {
            return new XYZ(data.dlist[3], data.dlist[4], data.dlist[5]);
        }

        internal static XYZ GetCameraUpVector(this DCB_Data data)
        {
            return new XYZ(data.dlist[6], data.dlist[7], data.dlist[8]);
        }

        internal static Quaternion GetCameraQuaternion(this DCB_Data data)
        {
            // Slots 3 to 6 are the same ones the target point and the up vector's X read.
            return new Quaternion(data.dlist[3], data.dlist[4], data.dlist[5], data.dlist[6]);
        }

        internal static double GetTruSpaceViewAngleInDegrees(this DCB_Data data)
        {
            return data.dlist[9];
        }

        internal static double GetScanWorldViewAngleInRadians(this DCB_Data data)
        {
            // Slot 7 is also the up vector's Y component.
            return data.dlist[7];
        }
    }
}
