using Autodesk.Revit.DB;
using System;

namespace CloudWorx.Tools.AlignToModel.Manual
{
  static class GimbalLockFixer
  {
    /// <summary>
    /// Tolerance in radians used both to detect an angle near the lock and to nudge it away.
    /// </summary>
    const double acceptableToleranceForGimbalLock = 0.0000009;
    const int invalidYAngleInDegrees = 90;
    const double invalidYAngleInRadians = Math.PI / 2;
    /// <summary>
    /// 3π/2, the other Y angle at which rotation locks.
    /// </summary>
    const double invalidYAngleInRadiansPlusHalfOfCircle = Math.PI / 2 + Math.PI;
    internal static XYZ GetValidRotaion(XYZ rotation)
    {
      return new XYZ(
        rotation.X,
        GetValidYAngle(rotation.Y),
        rotation.Z);
    }

    /// <summary>
    /// Returns the Y angle unchanged unless its magnitude is within tolerance of π/2 or 3π/2.
    /// </summary>
    internal static double GetValidYAngle(double yAxisRotationAngle)
    {
      if (CompareUtils.EqualsWithinAbsoluteTolerance(Math.Abs(yAxisRotationAngle), invalidYAngleInRadians, acceptableToleranceForGimbalLock)
            || CompareUtils.EqualsWithinAbsoluteTolerance(Math.Abs(yAxisRotationAngle), invalidYAngleInRadiansPlusHalfOfCircle, acceptableToleranceForGimbalLock))
      {
        // An angle whose magnitude is just above the locked value is pushed further up, and any other is pushed down,
        // by the tolerance. For example, π/2 − 1e-7 becomes π/2 − 1e-6.
        if(Math.Abs(yAxisRotationAngle) > (Math.Abs(yAxisRotationAngle) > Math.PI ? invalidYAngleInRadiansPlusHalfOfCircle : invalidYAngleInRadians))
        {
          return yAxisRotationAngle + Math.Sign(yAxisRotationAngle) * acceptableToleranceForGimbalLock;
        }
        return yAxisRotationAngle - Math.Sign(yAxisRotationAngle) * acceptableToleranceForGimbalLock;
      }
      return yAxisRotationAngle;
    }
  }
}
