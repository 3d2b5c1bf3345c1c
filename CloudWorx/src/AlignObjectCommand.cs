using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using CloudWorx.Properties;
using CloudWorx.UI;


namespace CloudWorx
{
    [Transaction(TransactionMode.Manual)]
    public class AlignObjectCommand : TransformObjectBase
    {
        private Element selectedElement;
        private Reference faceReference;

        protected override Element GetElement()
        {
            try
            {
                faceReference = _uiDocument.Selection.PickObject(ObjectType.Face, new PlanarFaceFilter(_uiDocument.Document), "Please pick a planar face. ESC for cancel.");
            }
            catch
            {
                return null;
            }

            selectedElement = _uiDocument.Document.GetElement(faceReference);
            return selectedElement;
        }

        protected override bool DoElementsTransform(List<ElementId> elementsIds)
        {
            FitWall.PickedPatchData patchData;
            if (!FitWall.PickPatch(ResManager.GetString(Resources.PickTypePickPoint), _uiDocument, out patchData, null, null))
            {
                return false;
            }

            // Moves the picked face point onto the picked scan point before rotating, so the
            // rotation centre lies on the element.
            XYZ translation = patchData.pickedPoint - faceReference.GlobalPoint;
            Util.DoTransaction(_document, "Element transforming",
              () => ElementTransformUtils.MoveElements(_document,
                elementsIds,
                translation
              )
            );

            XYZ normalFrom = GetNormalOrientation();
            XYZ normalTo = patchData.normal;
            
            // Flips the patch normal when it points away from the viewer, so the element is turned
            // to face the visible side of the scan.
            if (_document.ActiveView.ViewDirection.DotProduct(normalTo) > 0)
            {
                normalTo *= -1;
            }

            RotateElement(elementsIds, patchData, normalFrom, normalTo);

            // If element normal is still invalid, rotate it using cross with Z axis
            if (GetNormalOrientation().IsAlmostEqualTo(normalFrom))
            {
                normalTo = new XYZ(normalTo.X, normalTo.Y, 0);
                RotateElement(elementsIds, patchData, normalFrom, normalTo);
            }

            return true;
        }

        private XYZ GetNormalOrientation()
        {
            return Util.GetNormalOrientation(faceReference, selectedElement, _uiDocument);
        }

        private void RotateElement(List<ElementId> elementsIds, FitWall.PickedPatchData _pickPatchData, XYZ directionFrom, XYZ directionTo)
        {
            // We want to rotate from directionFrom to directionTo.
            // We do not want to use the dot product because it reports the angle
            // between two directions irrespective of their directionality. This
            // means directionToFitIn dot (-directionToFitIn) is zero degrees, while
            // directionToFitIn dot directionToFitIn is 180 degrees, even though they're
            // obviously oriented in the exact opposite direction.
            // This means we need to rotate around the cross product, and provide a
            // positive angle.
            XYZ axisDir = directionFrom.CrossProduct(directionTo).Normalize();
            XYZ center = _pickPatchData.pickedPoint;
            Line axis = Line.CreateBound(center, center + axisDir * 100);
            // The angle is acos of the dot product minus π. Example: with parallel directions the
            // dot is 1 and the angle is -π, a half turn. When the cross product is zero, Normalize
            // has no defined direction to give.
            double angle = Math.Acos(directionFrom.DotProduct(directionTo)) - Math.PI;
            Util.DoTransaction(_document, "Element transforming",
                   () => ElementTransformUtils.RotateElements(_document,
                       elementsIds,
                       axis,
                       angle
                   )
               );
        }
    }
}
