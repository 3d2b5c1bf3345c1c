/*
 * Runs a Revit command that repositions a point cloud by changing the rigid-body transformation
 * reached through TransformUtils, using move, rotate, direct-set and several alignment modes.
 * Execute caches the inverse project transform, then shows a settings form again and again, and
 * after each showing sends the chosen mode through DoTransformation. Each alignment mode collects
 * picks in the cloud and in the model and maps them with the cached inverse transform. It then
 * derives rotations and a shift from them and writes the result back with
 * TransformUtils.SetTransformation. Shared helpers fit pipes, intersect three planes and orient
 * normals consistently before the geometry is compared.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx.Properties;
using CloudWorx.UI;
using Garrolor.Coe.Models;
using SelviZa.CloudWorx;

namespace CloudWorx;

[Transaction(TransactionMode.Manual)]
public class AutoTransformationsCommand : CwExternalCommand
{
    private const string clippingInformationWindowName = "@clippingInformationWindowName";

    /// <summary>
    /// One degree in radians, about 0.01745; Get3PlanesIntersectionCorner rejects any pair of plane
    /// normals whose angle is below it.
    /// </summary>
    private const double ParallelLimitAngle = 1 * Math.PI / 180;

    private Document _document;

    private UIDocument _uiDocument;

    /// <summary>
    /// Inverse of the project transform, filled once per Execute call; every ApplyTransform and
    /// ApplyRotationTransform overload maps picks through it, so it must be set before any mode
    /// runs.
    /// </summary>
    private Transform _documentInversedTransform;

    /// <summary>
    /// Settings of the current pass, stored by DoTransformation and read by Move for the freeze
    /// flags and by SetTransformation for the explicit transform.
    /// </summary>
    private AutoTransformationsSettings _settings;

    public override Result Execute(ExternalCommandData commandData)
    {
        // When transformations are unsupported, the command ends as cancelled before caching
        // anything or showing the form.
        if (!TransformUtils.CheckTransformationsSupport())
        {
            return Result.Cancelled;
        }

        // The UI document and document are kept for every later pick and for the view refresh
        // after each pass.
        _uiDocument = commandData.Application.ActiveUIDocument;
        _document = _uiDocument.Document;
        _documentInversedTransform = PointCloudInstanceMaintain.GetProjectTransform(_document).Inverse;

        // The form starts from the cloud's current transformation and is disposed only after the
        // loop ends, so the same instance serves every pass.
        using (AutoTransformationsForm form = new AutoTransformationsForm(TransformUtils.GetTransformation()))
        {
            // All the work happens in the loop condition; DoProcess returns true to ask for
            // another pass.
            do
            {
                // Do Nothing.
            }
            while (this.DoProcess(form));
        }

        return Result.Succeeded;
    }

    /// <summary>
    /// Shows the form once and then applies its settings whatever the dialog returned, so a mode
    /// chosen on the last showing still runs. Returns the negation of ShowDialog, so the loop in
    /// Execute continues while ShowDialog reports false and stops once it reports true.
    /// </summary>
    private bool DoProcess(AutoTransformationsForm form)
    {
        // A fresh input bound to the active UI document is built for each showing.
        TransformationsFormInput formInput = new TransformationsFormInput(_uiDocument);
        bool result = form.ShowDialog(formInput);

        AutoTransformationsSettings settings = form.Settings;
        DoTransformation(settings);

        return !result;
    }

    /// <summary>
    /// Stores the settings and dispatches on the mode. An early return inside a mode method still
    /// comes back here, so the view is refreshed after None, after a cancelled pick and after a
    /// completed change alike; only an unknown mode skips the refresh by throwing.
    /// </summary>
    private void DoTransformation(AutoTransformationsSettings settings)
    {
        // Support is checked on every pass; when it fails, the settings are not stored and the
        // view is not refreshed.
        if (!TransformUtils.CheckTransformationsSupport())
        {
            return;
        }

        _settings = settings;
        switch (_settings.TransformationMode)
        {
            case AutoTransformationMode.Move:
                this.Move();
                break;
            case AutoTransformationMode.Rotate:
                this.Rotate();
                break;
            case AutoTransformationMode.Transform:
                this.SetTransformation();
                break;
            case AutoTransformationMode.AlignToPlane:
                this.AlignToPlane();
                break;
            case AutoTransformationMode.Align3Points:
                this.Align3Points();
                break;
            case AutoTransformationMode.Align3Planes:
                this.Align3Planes();
                break;
            case AutoTransformationMode.Align2Axes:
                this.Align2Axes();
                break;
            case AutoTransformationMode.Align2Lines:
                this.Align2Lines();
                break;
            // Any enum value not listed throws. The None section after default does not affect
            // matching, because C# picks a switch section by its label, not by its position.
            default:
                throw new Exception($"Unsupported transformation mode: {_settings.TransformationMode}");
            case AutoTransformationMode.None:
                break;
        }

        _uiDocument.RefreshActiveView();
    }

    /// <summary>
    /// Aligns two fitted cloud pipes to two picked model cylinder axes. The cloud is first rotated
    /// so the normal of the plane of the two pipe directions meets the normal of the plane of the
    /// two model axes. It is then rotated so the second pipe direction meets the second model axis.
    /// Finally it is shifted so the first pipe's closest point to the second pipe lands on the
    /// first axis's closest point to the second axis. A cancelled pick or a failed fit leaves the
    /// transformation unchanged.
    /// </summary>
    private void Align2Axes()
    {
        XYZ origin1FirstCloud;
        XYZ normal1FirstCloud;
        if (!this.FitPipe(1, out origin1FirstCloud, out normal1FirstCloud))
        {
            return;
        }

        XYZ origin2FirstCloud;
        XYZ normal2FirstCloud;
        if (!this.FitPipe(2, out origin2FirstCloud, out normal2FirstCloud))
        {
            return;
        }

        XYZ origin1;
        XYZ axis1;
        if (PickTool.PickAxis(_uiDocument, ResManager.GetString(Resources.PickFirstCylinder), out origin1, out axis1)
            != Result.Succeeded)
        {
            return;
        }

        XYZ origin2;
        XYZ axis2;
        if (PickTool.PickAxis(_uiDocument, ResManager.GetString(Resources.PickSecondCylinder), out origin2, out axis2)
            != Result.Succeeded)
        {
            return;
        }

        // Points go through the full inverse transform, while the directions use only its linear
        // part, so directions are not offset by the project translation.
        this.ApplyTransform(ref origin1FirstCloud);
        this.ApplyRotationTransform(ref normal1FirstCloud);
        this.ApplyTransform(ref origin2FirstCloud);
        this.ApplyRotationTransform(ref normal2FirstCloud);
        this.ApplyTransform(ref origin1);
        this.ApplyRotationTransform(ref axis1);
        this.ApplyTransform(ref origin2);
        this.ApplyRotationTransform(ref axis2);

        // Cosine of 5 degrees, about 0.996; two fitted pipe axes or two picked model axes within
        // 5 degrees of parallel, in either direction, are rejected because their cross product, and hence
        // the rotation, becomes unstable.
        double limitDot = Math.Cos(1 * Math.PI / 180 * 5);
        if (Math.Abs(normal1FirstCloud.DotProduct(normal2FirstCloud)) > limitDot
            || Math.Abs(axis1.DotProduct(axis2)) > limitDot)
        {
            CrLog.ErrorBox(
                ResManager.GetString(Resources.Error),
            ResManager.GetString(Resources.DegeneratedLines));

            return;
        }

        SCyRgdBdyTxf transformation = TransformUtils.GetTransformation();

        // Each pair holds the closest point on the first line to the second line and the reverse;
        // for skew lines they differ, and only the first point of each pair is used later.
        var (normalIntersectionPoint1, normalIntersectionPoint2) = Util.GetLinesNearestPoints(
            origin1FirstCloud,
            normal1FirstCloud,
            origin2FirstCloud,
            normal2FirstCloud);

        var (axisIntersectionPoint, axisIntersectionPoint2) = Util.GetLinesNearestPoints(origin1, axis1, origin2, axis2);

        // After these flips every direction points from its line's origin toward the closest point
        // found above, so the cross products below take a consistent sign for cloud and model. If
        // the closest point equals the origin, the dot is zero and the direction is kept.
        FixNormalDirection(ref normal1FirstCloud, origin1FirstCloud, normalIntersectionPoint1);
        FixNormalDirection(ref normal2FirstCloud, origin2FirstCloud, normalIntersectionPoint2);
        FixNormalDirection(ref axis1, origin1, axisIntersectionPoint);
        FixNormalDirection(ref axis2, origin2, axisIntersectionPoint2);

        // Normal of the plane spanned by the two pipe directions; the next line gives the normal
        // of the plane spanned by the two model axes.
        XYZ normal = normal1FirstCloud.CrossProduct(normal2FirstCloud).Normalize();
        XYZ axis = axis1.CrossProduct(axis2).Normalize();
        // Rotating about normal × axis by the angle between them turns the cloud plane normal onto
        // the model plane normal. Example: normal (0,0,1) and axis (0,1,0) give rotation axis
        // (-1,0,0) and angle π/2, and a quarter turn of (0,0,1) about -X yields (0,1,0).
        XYZ axis1Normalized = normal.CrossProduct(axis).Normalize();
        double angle = Math.Acos(normal.DotProduct(axis));

        SCyRgdBdyTxf transformation1 = TransformUtils.RotatePointCloud(transformation, origin1FirstCloud, axis1Normalized, angle);
        // The second pipe direction is carried through the same rotation so the next step measures
        // it in its rotated position.
        XYZ orig2 = Transform.CreateRotation(axis1Normalized, angle).OfVector(normal2FirstCloud);
        XYZ axis2Normalized = axis2;
        // The second rotation, about the same point, turns the rotated pipe direction onto the
        // second model axis.
        SCyRgdBdyTxf transformation2 = TransformUtils.RotatePointCloud(transformation1, origin1FirstCloud, orig2, axis2Normalized);
        // Maps normalIntersectionPoint1 back through the transformation current when the method
        // began and then through the new one, giving where that cloud point ends up. The shift
        // then moves it onto axisIntersectionPoint.
        XYZ t = TransformUtils.ApplyTo(transformation2, TransformUtils.ApplyInverseTo(TransformUtils.GetTransformation(), normalIntersectionPoint1));
        TransformUtils.SetTransformation(TransformUtils.MovePosition(transformation2, TransformUtils.GetTranslationVector(t, axisIntersectionPoint)));
    }

    /// <summary>
    /// Flips normal in place when it points away from intersectionPoint as seen from origin.
    /// Example: normal (1,0,0), origin (0,0,0) and intersection (-2,0,0) give a dot of -2, so
    /// normal becomes (-1,0,0).
    /// </summary>
    private static void FixNormalDirection(ref XYZ normal, XYZ origin, XYZ intersectionPoint)
    {
        if (normal.DotProduct(intersectionPoint - origin) < 0)
        {
            normal *= -1;
        }
    }

    /// <summary>
    /// Asks for a seed point on the cloud, labelled with the pipe number, and fits a pipe through
    /// it, returning its origin and axis direction; the third fitted value is discarded. Returns
    /// false when the pick is cancelled or the fit fails, the latter after an error box; callers
    /// stop on false and ignore the outputs.
    /// </summary>
    private bool FitPipe(int number, out XYZ origin, out XYZ normal)
    {
        origin = XYZ.Zero;
        normal = XYZ.Zero;
        var pickedPoint1 = PickTool.PickPointCloud(_uiDocument, ResManager.GetString(Resources.PickPipeSeed) + " #" + number);
        if (pickedPoint1 == null)
        {
            return false;
        }

        double _;
        if (!MultiLineTool.FindPipeFromSeed(_document, pickedPoint1, out origin, out normal, out _))
        {
            CrLog.ErrorBox(
                ResManager.GetString(Resources.Error),
                            ResManager.GetString(Resources.FailFitPipe));

            return false;
        }

        return true;
    }

    /// <summary>
    /// Aligns a cloud segment to a model segment. A rotation about the cloud start point turns the
    /// cloud direction onto the model direction, and then the position is shifted by the
    /// start-to-start difference. Only directions are matched, so the two segment lengths need not
    /// agree.
    /// </summary>
    private void Align2Lines()
    {
        XYZ cloudStart = PickTool.PickPointCloud(_uiDocument, ResManager.GetString(Resources.PickLineStartPointInCloud));
        if (cloudStart == null)
        {
            return;
        }

        XYZ cloudEnd = PickTool.PickPointCloud(_uiDocument, ResManager.GetString(Resources.PickLineEndPointInCloud));
        if (cloudEnd == null)
        {
            return;
        }

        if (PickTool.PickEntityPoint(_uiDocument, ResManager.GetString(Resources.PickLineStartPointInModel), out XYZ modelStart) != Result.Succeeded)
        {
            return;
        }

        if (PickTool.PickEntityPoint(_uiDocument, ResManager.GetString(Resources.PickLineEndPointInModel), out XYZ modelEnd) != Result.Succeeded)
        {
            return;
        }

        this.ApplyTransform(ref cloudStart);
        this.ApplyTransform(ref cloudEnd);
        this.ApplyTransform(ref modelStart);
        this.ApplyTransform(ref modelEnd);

        XYZ cloudVec = cloudEnd - cloudStart;
        XYZ modelVec = modelEnd - modelStart;
        SCyRgdBdyTxf transformation = TransformUtils.RotatePointCloud(cloudStart, cloudVec, modelVec);
        // Because the rotation pivots on cloudStart, that point stays put, and adding modelStart −
        // cloudStart to the position places it on modelStart.
        XYZ shift = modelStart - cloudStart;
        TransformUtils.SetPosition(ref transformation, TransformUtils.GetPosition(transformation) + shift);

        TransformUtils.SetTransformation(transformation);
    }

    /// <summary>
    /// Aligns the corner formed by three fitted cloud planes to the corner of three picked model
    /// planes. It shifts the cloud corner onto the model corner and rotates about that corner so
    /// firstPatch.normal meets cloudOrigin. It then rotates the carried second patch normal onto
    /// modelNormal2. Any pick, fit or intersection failure returns without changes.
    /// </summary>
    private void Align3Planes()
    {
        if (!FitWall.PickPatch(ResManager.GetString(Resources.PickTypePickPoint), _uiDocument, out var firstPatch, ResManager.GetString(Resources.PickPlaneSeed + " #1")))
        {
            return;
        }

        if (!FitWall.PickPatch(ResManager.GetString(Resources.PickTypePickPoint), _uiDocument, out var secondPatch, ResManager.GetString(Resources.PickPlaneSeed + " #2")))
        {
            return;
        }

        if (!FitWall.PickPatch(ResManager.GetString(Resources.PickTypePickPoint), _uiDocument, out var thirdPatch, ResManager.GetString(Resources.PickPlaneSeed + " #3")))
        {
            return;
        }

        this.ApplyTransform(firstPatch);
        this.ApplyTransform(secondPatch);
        this.ApplyTransform(thirdPatch);

        XYZ cloudIntersectionPoint;
        if (!this.Get3PlanesIntersectionCorner(
            firstPatch.origin, firstPatch.normal,
            secondPatch.origin, secondPatch.normal,
            thirdPatch.origin, thirdPatch.normal,
            out cloudIntersectionPoint))
        {
            return;
        }

        // Orients the three patch normals toward the side of the corner where the first two
        // patches were picked, so the angles computed later compare normals facing the same way.
        SetNormalsDirectionsInsideCorner(
            firstPatch.origin, ref firstPatch.normal,
            secondPatch.origin, ref secondPatch.normal,
            ref thirdPatch.normal,
            cloudIntersectionPoint);

        XYZ cloudNormal1;
        XYZ cloudOrigin;
        PlanarPatchModel _;
        if (PickTool.PickPlane(_uiDocument, ResManager.GetString(Resources.PickPlanarFace) + " #1", out cloudNormal1, out cloudOrigin, out _) != Result.Succeeded)
        {
            return;
        }

        XYZ cloudNormal2;
        XYZ modelNormal2;
        if (PickTool.PickPlane(_uiDocument, ResManager.GetString(Resources.PickPlanarFace) + " #2", out cloudNormal2, out modelNormal2, out _) != Result.Succeeded)
        {
            return;
        }

        XYZ cloudNormal3;
        XYZ modelNormal3;
        if (PickTool.PickPlane(_uiDocument, ResManager.GetString(Resources.PickPlanarFace) + " #3", out cloudNormal3, out modelNormal3, out _) != Result.Succeeded)
        {
            return;
        }

        // The first value of each model plane pick goes through the full point mapping and the
        // second through the direction-only mapping.
        this.ApplyTransform(ref cloudNormal1);
        this.ApplyRotationTransform(ref cloudOrigin);
        this.ApplyTransform(ref cloudNormal2);
        this.ApplyRotationTransform(ref modelNormal2);
        this.ApplyTransform(ref cloudNormal3);
        this.ApplyRotationTransform(ref modelNormal3);
        // The model corner is found with the same parallel check and intersection as the cloud
        // corner; either failing shows its own error box and ends the method.
        XYZ modelIntersectionPoint;
        if (!this.Get3PlanesIntersectionCorner(
            cloudNormal1, cloudOrigin,
            cloudNormal2, modelNormal2,
            cloudNormal3, modelNormal3,
            out modelIntersectionPoint))
        {
            return;
        }

        SetNormalsDirectionsInsideCorner(
            cloudNormal1, ref cloudOrigin,
            cloudNormal2, ref modelNormal2,
            ref modelNormal3,
            modelIntersectionPoint);

        SCyRgdBdyTxf transformation = TransformUtils.GetTransformation();
        // The shift moves the cloud corner onto the model corner before the rotations, which pivot
        // on modelIntersectionPoint so the corner stays put.
        XYZ firstShift = modelIntersectionPoint - cloudIntersectionPoint;
        TransformUtils.SetPosition(ref transformation, TransformUtils.GetPosition(transformation) + firstShift);
        XYZ crossProduct = firstPatch.normal.CrossProduct(cloudOrigin).Normalize();
        double angle = Math.Acos(firstPatch.normal.DotProduct(cloudOrigin));
        transformation = TransformUtils.RotatePointCloud(transformation, modelIntersectionPoint, crossProduct, angle);
        // The second patch normal is carried through the first rotation so the second rotation
        // starts from its rotated position.
        XYZ normal = Transform.CreateRotation(crossProduct, angle).OfVector(secondPatch.normal);
        transformation = TransformUtils.RotatePointCloud(transformation, modelIntersectionPoint, normal, modelNormal2);

        TransformUtils.SetTransformation(transformation);
    }

    /// <summary>
    /// Flips up to three normals so each has a non-negative dot with one diagonal direction built
    /// from the normals. That diagonal is the first in list order that points from the corner
    /// toward both origin1 and origin2; no third origin is tested. If no diagonal qualifies, the
    /// normals are left as they are.
    /// </summary>
    private static void SetNormalsDirectionsInsideCorner(
        XYZ origin1, ref XYZ normal1,
        XYZ origin2, ref XYZ normal2,
        ref XYZ normal3,
        XYZ cornerPoint)
    {
        // SetAxis turns each normal a quarter turn within the plane of its pair; normal3 is paired
        // with normal2, and that second output is discarded.
        SetAxis(normal1, out XYZ axis1, normal2, out XYZ axis2);
        SetAxis(normal3, out XYZ axis3, normal2, out XYZ _);

        // All eight sign combinations of the three axes, like the diagonals of a box centred on
        // the corner.
        var corners = new List<XYZ>
        {
            axis1 + axis2 + axis3,
            axis1 + axis2 - axis3,
            axis1 - axis2 + axis3,
            axis1 - axis2 - axis3,
            -axis1 + axis2 + axis3,
            -axis1 + axis2 - axis3,
            -axis1 - axis2 + axis3,
            -axis1 - axis2 - axis3,
        };

        XYZ origin1CornerVec = origin1 - cornerPoint;
        XYZ origin2CornerVec = origin2 - cornerPoint;

        foreach (XYZ corner in corners)
        {
            int count = 0;
            if (corner.DotProduct(origin1CornerVec) > 0)
            {
                count++;
            }

            if (corner.DotProduct(origin2CornerVec) > 0)
            {
                count++;
            }

            // A diagonal with a positive dot toward both origins lies on the picked side of the
            // corner, and the normals are flipped to face that side.
            if (count == 2)
            {
                if (normal1.DotProduct(corner) < 0)
                {
                    normal1 *= -1;
                }

                if (normal2.DotProduct(corner) < 0)
                {
                    normal2 *= -1;
                }

                if (normal3.DotProduct(corner) < 0)
                {
                    normal3 *= -1;
                }

                // The first qualifying diagonal wins, so list order decides among several.
                return;
            }
        }
    }

    /// <summary>
    /// Rotates both normals by π/2 about their cross product, keeping them in the plane they span.
    /// Example: normals (1,0,0) and (0,1,0) give rotation axis (0,0,1), and the outputs are (0,1,0)
    /// and (-1,0,0).
    /// </summary>
    private static void SetAxis(
        XYZ normal1,
        out XYZ axis1,
        XYZ normal2,
        out XYZ axis2)
    {
        Transform axisTr = Transform.CreateRotation(normal1.CrossProduct(normal2), Math.PI * 0.5);
        axis1 = axisTr.OfVector(normal1);
        axis2 = axisTr.OfVector(normal2);
    }

    /// <summary>
    /// Finds the point shared by three planes, each given as an origin and a normal. Returns false,
    /// with cornerPoint at zero and after an error box, when any two normals are under one degree
    /// apart by Util.GetAbsoluteAngle or when Util.GetPlanesIntersectionPoint fails. The two cases
    /// report different messages.
    /// </summary>
    private bool Get3PlanesIntersectionCorner(
        XYZ origin1, XYZ normal1,
        XYZ origin2, XYZ normal2,
        XYZ origin3, XYZ normal3,
        out XYZ cornerPoint)
    {
        cornerPoint = XYZ.Zero;
        if (Util.GetAbsoluteAngle(normal1, normal2) < ParallelLimitAngle
            || Util.GetAbsoluteAngle(normal2, normal3) < ParallelLimitAngle
            || Util.GetAbsoluteAngle(normal1, normal3) < ParallelLimitAngle)
        {
            CrLog.ErrorBox(
                ResManager.GetString(Resources.Error),
            ResManager.GetString(Resources.PlanesFindCornerError));

            return false;
        }

        if (!Util.GetPlanesIntersectionPoint(origin1, normal1, origin2, normal2, origin3, normal3, out cornerPoint))
        {
            CrLog.ErrorBox(
                ResManager.GetString(Resources.Error),
            ResManager.GetString(Resources.FailedToAlignBy3Planes));

            return false;
        }

        return true;
    }

    // Apply alignment by three points.
    private void Align3Points()
    {
        // Cloud points are picked first and model points after, in matching order; the second
        // point of each triple is the pivot, and the first and third give the in-plane directions.
        var firstCloudPoint = PickTool.PickPointCloud(_uiDocument, ResManager.GetString(Resources.PickFirstCloudPoint));
        if (firstCloudPoint == null)
        {
            return;
        }

        var secondCloudPoint = PickTool.PickPointCloud(_uiDocument, ResManager.GetString(Resources.PickSecondCloudPoint));
        if (secondCloudPoint == null)
        {
            return;
        }

        var thirdCloudPoint = PickTool.PickPointCloud(_uiDocument, ResManager.GetString(Resources.PickThirdCloudPoint));
        if (thirdCloudPoint == null)
        {
            return;
        }

        if (PickTool.PickEntityPoint(_uiDocument, ResManager.GetString(Resources.PickFirstModelPoint), out XYZ firstModelPoint) != Result.Succeeded)
        {
            return;
        }

        if (PickTool.PickEntityPoint(_uiDocument, ResManager.GetString(Resources.PickSecondModelPoint), out XYZ secondModelPoint) != Result.Succeeded)
        {
            return;
        }

        if (PickTool.PickEntityPoint(_uiDocument, ResManager.GetString(Resources.PickThirdModelPoint), out XYZ thirdModelPoint) != Result.Succeeded)
        {
            return;
        }

        this.ApplyTransform(ref firstCloudPoint);
        this.ApplyTransform(ref secondCloudPoint);
        this.ApplyTransform(ref thirdCloudPoint);
        this.ApplyTransform(ref firstModelPoint);
        this.ApplyTransform(ref secondModelPoint);
        this.ApplyTransform(ref thirdModelPoint);

        // Builds a frame at the second point: two unit directions toward the other points and
        // their normalized cross product as the plane normal. The model frame below is built the
        // same way so the two can be compared.
        XYZ cloudAxis1 = (firstCloudPoint - secondCloudPoint).Normalize();
        XYZ cloudAxis2 = (thirdCloudPoint - secondCloudPoint).Normalize();
        XYZ cloudZAxis = cloudAxis1.CrossProduct(cloudAxis2).Normalize();

        XYZ modelAxis1 = (firstModelPoint - secondModelPoint).Normalize();
        XYZ modelAxis2 = (thirdModelPoint - secondModelPoint).Normalize();
        XYZ modelZAxis = modelAxis1.CrossProduct(modelAxis2).Normalize();

        // The first rotation, about the second cloud point, turns the cloud plane normal onto the
        // model plane normal.
        SCyRgdBdyTxf transformation = TransformUtils.RotatePointCloud(secondCloudPoint, cloudZAxis, modelZAxis);

        XYZ curAxis1 = cloudZAxis;
        XYZ curAxis2 = modelZAxis;
        XYZ crossProduct = curAxis1.CrossProduct(curAxis2).Normalize();
        var angle = Math.Acos(curAxis1.DotProduct(curAxis2));

        // Repeats that rotation on cloudAxis1 using the cross product and arc cosine of the two
        // normals. Example: cloudZAxis (0,0,1) and modelZAxis (0,1,0) give axis (-1,0,0) and angle
        // π/2, turning (0,0,1) into (0,1,0).
        cloudAxis1 = Transform.CreateRotation(crossProduct, angle).OfVector(cloudAxis1);

        // The second rotation, about the same pivot, turns the in-plane direction onto modelAxis1,
        // fixing the spin about the plane normal.
        transformation = TransformUtils.RotatePointCloud(transformation, secondCloudPoint, cloudAxis1, modelAxis1);

        // Both rotations leave the pivot in place, so this shift lands the second cloud point on
        // the second model point.
        XYZ shift = secondModelPoint - secondCloudPoint;
        TransformUtils.SetPosition(ref transformation, TransformUtils.GetPosition(transformation) + shift);

        TransformUtils.SetTransformation(transformation);
    }

    /// <summary>
    /// Replaces the transformation with the one entered in the form, with no picks.
    /// </summary>
    private void SetTransformation()
    {
        TransformUtils.SetTransformation(_settings.Transform);
    }

    /// <summary>
    /// Shifts the cloud by the vector from a picked cloud point to a picked model point, with any
    /// frozen axes zeroed first.
    /// </summary>
    private void Move()
    {
        // Pick closest point from pointCloud to pick ray
        var pickedPoint1 = PickTool.PickPointCloud(_uiDocument, ResManager.GetString(Resources.PickStartPointInCloud));
        if (pickedPoint1 == null)
        {
            return;
        }

        if (PickTool.PickEntityPoint(_uiDocument, ResManager.GetString(Resources.PickEndPointInModel), out XYZ entityPoint) != Result.Succeeded)
        {
            return;
        }

        this.ApplyTransform(ref pickedPoint1);
        this.ApplyTransform(ref entityPoint);

        // Example: a shift of (3,-2,5) with only FreezeZ set becomes (3,-2,0), so the cloud keeps
        // its height.
        XYZ shift = entityPoint - pickedPoint1;

        if (_settings.FreezeX)
        {
            shift = Util.SetX(shift, 0);
        }

        if (_settings.FreezeY)
        {
            shift = Util.SetY(shift, 0);
        }

        if (_settings.FreezeZ)
        {
            shift = Util.SetZ(shift, 0);
        }

        TransformUtils.MoveInUnits(shift);
    }

    /// <summary>
    /// Rotates about a picked corner so the direction from the corner to the start point turns onto
    /// the direction to the end point. The three points are picked in the view and mapped like the
    /// other picks. Only directions matter, so how far the start and end points lie from the corner
    /// does not change the result.
    /// </summary>
    private void Rotate()
    {
        var corner = PickTool.PickPointInView(_uiDocument, ResManager.GetString(Resources.PickCornerPoint));
        if (corner == null)
        {
            return;
        }

        var rotationStartPoint = PickTool.PickPointInView(_uiDocument, ResManager.GetString(Resources.PickRotationStartPoint));
        if (rotationStartPoint == null)
        {
            return;
        }

        var rotationEndPoint = PickTool.PickPointInView(_uiDocument, ResManager.GetString(Resources.PickRotationEndPoint));
        if (rotationEndPoint == null)
        {
            return;
        }

        this.ApplyTransform(ref corner);
        this.ApplyTransform(ref rotationStartPoint);
        this.ApplyTransform(ref rotationEndPoint);

        XYZ corner2 = rotationStartPoint - corner;
        XYZ corner3 = rotationEndPoint - corner;

        // Rotate
        TransformUtils.SetTransformation(TransformUtils.RotatePointCloud(corner, corner2, corner3));
    }

    /// <summary>
    /// Fits a plane patch from a cloud seed and picks a planar model face. It rotates the cloud
    /// about the patch's picked point so the patch normal meets the face normal, then shifts that
    /// point onto the picked model point.
    /// </summary>
    private void AlignToPlane()
    {
        if (!FitWall.PickPatch(ResManager.GetString(Resources.PickTypePickPoint), _uiDocument, out var patch, ResManager.GetString(Resources.PickPlaneSeed)))
        {
            return;
        }

        XYZ modelPickedPoint;
        XYZ modelPickedNormal;
        PlanarPatchModel _;
        if (PickTool.PickPlane(_uiDocument, ResManager.GetString(Resources.PickPlanarFace), out modelPickedPoint, out modelPickedNormal, out _) != Result.Succeeded)
        {
            return;
        }

        this.ApplyTransform(patch);
        this.ApplyTransform(ref modelPickedPoint);
        this.ApplyRotationTransform(ref modelPickedNormal);

        // Align to plane
        XYZ cloudNormal = patch.normal;

        // Flipping a cloud normal that opposes the model normal keeps the rotation to at most a
        // quarter turn instead of turning the cloud over. Example: normals (0,0,1) and (0,0,-1)
        // give a dot of -1, so the cloud normal becomes (0,0,-1) and no rotation is needed.
        if (cloudNormal.DotProduct(modelPickedNormal) < 0)
        {
            cloudNormal *= -1;
        }

        SCyRgdBdyTxf trans = TransformUtils.RotatePointCloud(patch.pickedPoint, cloudNormal, modelPickedNormal);

        // The shift covers all three axes, so the cloud point lands exactly on the model point,
        // not merely on the face plane.
        XYZ shift = modelPickedPoint - patch.pickedPoint;
        TransformUtils.SetPosition(ref trans, TransformUtils.GetPosition(trans) + shift);

        TransformUtils.SetTransformation(trans);
    }

    /// <summary>
    /// Maps a picked point in place through the cached inverse project transform, translation
    /// included.
    /// </summary>
    private void ApplyTransform(ref XYZ pointToTransform)
    {
        // We must undo document transform
        // because Reader ignores it.
        pointToTransform = _documentInversedTransform.OfPoint(pointToTransform);
    }

    /// <summary>
    /// Maps only the patch's pickedPoint through the point mapping.
    /// </summary>
    private void ApplyTransform(FitWall.PickedPatchData pickedPatchData)
    {
        pickedPatchData.pickedPoint = this.ApplyTransform(pickedPatchData.pickedPoint);
    }

    private XYZ ApplyTransform(XYZ pointToTransform)
    {
        // We must undo document transform
        // because Reader ignores it.
        return _documentInversedTransform.OfPoint(pointToTransform);
    }

    /// <summary>
    /// Maps a direction through only the linear part of the inverse transform, leaving out its
    /// translation; normals and axes use this, while points use ApplyTransform.
    /// </summary>
    private void ApplyRotationTransform(ref XYZ pointToRotate)
    {
        // We must undo document transform
        // because Reader ignores it.
        pointToRotate = _documentInversedTransform.OfVector(pointToRotate);
    }
}
