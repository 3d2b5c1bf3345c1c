/*
 * Snaps a line-based element onto a coordinate axis when its direction is already within about one
 * degree of it. AlignElementToCoordAxis runs six passes, one for each axis and plane-normal pair,
 * and each pass commits its own transaction. A pass measures the deviation with GetAngle and turns
 * the element about a line through its midpoint along the plane normal, so later passes see the
 * result of earlier ones.
 */
using System;
using Autodesk.Revit.DB;
using SelviZa.LinearAlgebra;
using XYZ = Autodesk.Revit.DB.XYZ;

using CloudWorx.Utils.Extensions;

namespace CloudWorx.Utils
{
    /// <summary>
    /// Utility class for rotation elements to axises
    /// </summary>
    internal class AlignElementToAxisUtility
    {
        private readonly Element _geometryElement;
        private readonly Document _document;

        /// <summary>
        /// Constructor of align tool
        /// </summary>
        /// <param name="element">Aligning element</param>
        /// <param name="document">Revit document</param>
        public AlignElementToAxisUtility(Element element, Document document)
        {
            _geometryElement = element ?? throw new ArgumentNullException(nameof(element));
            _document = document;
        }

        /// <summary>
        /// Align element to coordinate axis
        /// </summary>
        public void AlignElementToCoordAxis()
        {
            // Only an element whose location curve is a Line is processed; any other curve shape
            // returns here unchanged.
            if (_geometryElement.GetLine() == null)
            {
                return;
            }

            AlignLocationToAxis(XYZ.BasisX, XYZ.BasisZ);
            AlignLocationToAxis(XYZ.BasisX, XYZ.BasisY);
            AlignLocationToAxis(XYZ.BasisY, XYZ.BasisX);
            AlignLocationToAxis(XYZ.BasisY, XYZ.BasisZ);
            AlignLocationToAxis(XYZ.BasisZ, XYZ.BasisX);
            AlignLocationToAxis(XYZ.BasisZ, XYZ.BasisY);
        }

        private void AlignLocationToAxis(XYZ basisAxis, XYZ planeNormal)
        {
            using (var transaction = new SafeTransaction(_document, "Align element to an axis. " + basisAxis))
            {
                transaction.Start();
                var rotationAxis = GetRotationAxis(planeNormal);
                var angle = _geometryElement.GetAngle(basisAxis, planeNormal);
                // The deviation is a sine, so a direction 0.5 degrees off gives about 0.0087,
                // under the limit of about 0.01745, and is turned back by that amount.
                if (angle != 0 && Math.Abs(angle) <= MathUtilities.DegreesToRadians(1))
                {
                    _geometryElement.Location.Rotate(rotationAxis, -angle);
                    // If turning by minus the deviation made it larger, the sign was the other way
                    // round, so turning by twice the deviation undoes it and goes the same
                    // distance the other way.
                    if (Math.Abs(_geometryElement.GetAngle(basisAxis, planeNormal)) > Math.Abs(angle))
                    {
                        _geometryElement.Location.Rotate(rotationAxis, angle * 2);
                    }
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// The axis is a unit-length bound line starting at the element's midpoint, so the rotation
        /// keeps that midpoint fixed.
        /// </summary>
        private Line GetRotationAxis(XYZ planeNormal)
        {
            var _centerPoint = _geometryElement.GetLine().GetCenterPoint();
            return Line.CreateBound(_centerPoint, _centerPoint + planeNormal);
        }
    }
}
