/*
 * Moves a picked element and its connected elements so that a point picked on the element lands on
 * a point picked in the point cloud. The base class calls GetElement then DoElementsTransform, and
 * a null or false result from either ends its repeat loop.
 */
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CloudWorx.Properties;
using System.Collections.Generic;
using CloudWorx.UI;


namespace CloudWorx
{
    [Transaction(TransactionMode.Manual)]
    public class MoveObjectCommand : TransformObjectBase
    {
       private Reference vertexReference;
       
       protected override Element GetElement()
        {
           try
           {
               AlignObjectToolFilter filter = new AlignObjectToolFilter(_document);
               vertexReference = _uiDocument.Selection.PickObject(ObjectType.PointOnElement, filter);
           }
           catch (OperationCanceledException) 
           {
                return null;
           }
           
           return _document.GetElement(vertexReference);
       }

        protected override bool DoElementsTransform(List<ElementId> elementsIds)
        {
           XYZ point = PickTool.PickPointCloud(_uiDocument, ResManager.GetString(Resources.PickPoint), false);

           if (point == null || PickTool.Cancelled)
           {
               return false;
           }

           XYZ objectOriginPoint = vertexReference.GlobalPoint;
           // For example, a picked vertex at (4, 5, 0) and a cloud point at (10, 5, 0) give a
           // translation of (6, 0, 0).
           XYZ translation = point - objectOriginPoint;
           
           Util.DoTransaction(_document, "Object moving", () =>
               ElementTransformUtils.MoveElements(_document,
                  elementsIds,
                  translation
              )
           );

           return true;
        }
    }
}
