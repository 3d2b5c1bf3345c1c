using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace CloudWorx;

/// <summary>
/// This command sets the current view to surface perpendicular.
/// The surface is picked by the user.
/// Only 3D views and planar faces are supported.
/// </summary>
[Transaction(TransactionMode.Manual)]
public class ZoomToFace : IExternalCommand
{
    private UIApplication _uiApp;
    private UIDocument _uiDoc;
    private Document _document;

    /// <summary>
    /// Picks a planar face in the active 3D view and turns the view to look straight at it, then
    /// zooms to the face's extent. Returns Cancelled for a non-3D view or when the pick is
    /// cancelled.
    /// </summary>
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        _uiApp = commandData.Application;
        _uiDoc = _uiApp.ActiveUIDocument;
        _document = _uiDoc.Document;
        //support 3D view only
        if (_uiDoc.ActiveView is not View3D activeView)
            return Result.Cancelled;

        if (!PickFaceReference(out var pickedFaceRef)) return Result.Cancelled;
        var pickedElement = _document.GetElement(pickedFaceRef);
        var pickedPlanarFace =
            (PlanarFace)pickedElement.GetGeometryObjectFromReference(pickedFaceRef);
        //get the plane of the picked face
        var normalVector = pickedPlanarFace.FaceNormal;
        var xVec = pickedPlanarFace.XVector;
        var yVec = pickedPlanarFace.YVector;
        var origion = pickedPlanarFace.Origin;
        var bbMinMax = pickedPlanarFace.GetBoundingBox();
        var minUV = bbMinMax.Min;
        var maxUV = bbMinMax.Max;
        // The face bounding box is in UV parameters, so each corner is rebuilt in model space as
        // origin + U*XVector + V*YVector; for example U=2, V=3 with unit axes gives origin + (2,
        // 3, 0).
        var min = origion + minUV.U * xVec + minUV.V * yVec;
        var max = origion + maxUV.U * xVec + maxUV.V * yVec;
        // Geometry of a family instance comes in the instance's own coordinates, so the normal,
        // corners and up vector are moved into project coordinates before use.
        if (pickedElement is Instance instance)
        {
            //transform the face normal and vectors to project
            //coordinates
            var transform = instance.GetTransform();
            normalVector = transform.OfVector(normalVector);
            min = transform.OfPoint(min);
            max = transform.OfPoint(max);
            // include any rotation in the up vector
            yVec = transform.OfVector(yVec);
        }
        var upVec = yVec; //by default, up = yVec

        // Flip the up vector when it points against the view's current up, so the view does not
        // turn upside down.
        if (activeView.UpDirection.DotProduct(upVec) < 0)
            upVec *= -1;

        //set the current view to surface perpendicular
        var viewOrientation = new ViewOrientation3D(XYZ.Zero, upVec, -normalVector);
        //make sure the camera faces the surface
        //the view orientation only sets the directions
        Util.DoTransaction(_document, "View orientation", () => activeView.SetOrientation(viewOrientation));

        // The UIView for the active view is looked up again because the zoom has to be done
        // through the open UI view, not the View element.
        UIView uiView = _uiDoc?.GetOpenUIViews()?.FirstOrDefault(item => item.ViewId == _uiDoc.ActiveView.Id);
        Util.DoTransaction(_document, "View zooming", () => uiView.ZoomAndCenterRectangle(min, max));
        return Result.Succeeded;
    }

    /// <summary>
    /// Returns false only when the user cancels the pick; any other exception is passed to the
    /// caller.
    /// </summary>
    private bool PickFaceReference(out Reference faceReference)
    {
        try
        {
            faceReference = _uiDoc.Selection.PickObject(ObjectType.Face, new PlanarFaceFilter(_uiDoc.Document), UI.ResManager.GetString(Properties.Resources.ZoomToFacePrompt));
            return true;
        }
        catch (OperationCanceledException)
        {
            faceReference = null;
            return false;
        }
    }
}
