/*
 * Shows the manual transformation form and applies each transformation the user activates in it.
 * Execute creates the form, subscribes DoTransformation to its OnTransformationActivated event and
 * shows it repeatedly, filling in the current position and rotation before each showing.
 * DoTransformation stores the settings in _settings and dispatches on the mode to one helper. Each
 * helper either hands values to TransformUtils or reads the current transformation, changes part
 * of it and writes it back. After a successful change the view is refreshed and the form gets the
 * new position and rotation; failures are only logged.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SelviZa.CloudWorx;
using System;
using System.Windows.Forms;
using CloudWorx.Commands;
using CloudWorx.Tools.AlignToModel.Manual;

namespace CloudWorx
{
    [Transaction(TransactionMode.Manual)]
    public class ManualTransformationsCommand : CwExternalCommand
    {
        /// <summary>
        /// Static so a later run of the command can see a form that is still open; once the using
        /// block ends it holds a disposed form, which the IsDisposed check treats as closed.
        /// </summary>
        private static ManualTransformationForm s_form;
        private Document _document;
        private UIDocument _uiDocument;
        private ManualTransformationSettings _settings;

        public override Result Execute(ExternalCommandData commandData)
        {
            if (!TransformUtils.CheckTransformationsSupport()) return Result.Cancelled;
            // Keeps one form at a time: invoking the command again while the form is open does
            // nothing else.
            if (s_form != null && !s_form.IsDisposed) return Result.Succeeded;
            _uiDocument = commandData.Application.ActiveUIDocument;
            _document = _uiDocument.Document;
            using (s_form = new ManualTransformationForm(GetWindowInputData()))
            {
                var windowHandle = new CwMainWindowHandle(_uiDocument);
                // Subscribed before the first Show so activations made in the form reach
                // DoTransformation, which relies on _uiDocument and _document set above.
                s_form.OnTransformationActivated += DoTransformation;
                // do-while used to refresh TextBox after dialog Close, Cancel or Apply
                do UpdateCurrentTransformation();
                while (!s_form.Show(windowHandle));
            }
            return Result.Succeeded;
        }

        private TransformationsFormInput GetWindowInputData()
        {
            return new TransformationsFormInput(_uiDocument);
        }

        private void DoTransformation(ManualTransformationSettings settings)
        {
            if (!TransformUtils.CheckTransformationsSupport()) return;
            _settings = settings;
            try
            {
                switch (_settings.TransformationMode)
                {
                    case ManualTransformationMode.MoveInUnits:
                        MoveInUnits();
                        break;
                    case ManualTransformationMode.MoveInPixels:
                        MoveInPixels();
                        break;
                    case ManualTransformationMode.Rotate:
                        Rotate();
                        break;
                    case ManualTransformationMode.SetPosition:
                        SetPosition();
                        break;
                    case ManualTransformationMode.SetRotation:
                        SetRotation();
                        break;
                    case ManualTransformationMode.Transform:
                        Transform();
                        break;
                    default:
                        // The throw is caught below, so an unknown mode is only logged and the
                        // form is not notified.
                        throw new Exception($"Unsupported transformation mode: {_settings.TransformationMode}");
                }
                // Order matters: the view is redrawn, the form's displayed values are re-read from
                // the stored transformation, and only then is the form told the change was
                // applied.
                _uiDocument.RefreshActiveView();
                UpdateCurrentTransformation();
                s_form.OnTransformationApplied();
            }
            catch (Exception exception)
            {
                CrLog.WriteLine(exception.Message);
            }
        }

        private static void UpdateCurrentTransformation()
        {
            var realityTransformation = TransformUtils.GetTransformation();
            var position = TransformUtils.GetPosition(realityTransformation);
            var rotation = TransformUtils.GetRotation(realityTransformation);
            s_form.UpdateCurrentTransformation(position, rotation);

        }

        /// <summary>
        /// Replaces only the rotation: mU, mV, mW and mS come from a transformation built from the
        /// requested angles, while the mDx, mDy and mDz fields that SetPosition writes stay as they
        /// were.
        /// </summary>
        private void SetRotation()
        {
            var transformation = TransformUtils.GetTransformation();
            var transformationRotation = TransformUtils.GetRotation(_settings.Rotation);
            transformation.mU = transformationRotation.mU;
            transformation.mV = transformationRotation.mV;
            transformation.mW = transformationRotation.mW;
            transformation.mS = transformationRotation.mS;
            TransformUtils.SetTransformation(transformation);
        }

        /// <summary>
        /// Sets an absolute position and keeps the current rotation components.
        /// </summary>
        private void SetPosition()
        {
            var transformation = TransformUtils.GetTransformation();
            transformation.mDx = _settings.Position.X;
            transformation.mDy = _settings.Position.Y;
            transformation.mDz = _settings.Position.Z;
            TransformUtils.SetTransformation(transformation);
        }

        private void MoveInUnits()
        {
            TransformUtils.MoveInUnits(_settings.TranslationInUnits);
        }

        /// <summary>
        /// Converts a pixel offset into model units by comparing the view's visible extent with the
        /// size of its window.
        /// </summary>
        private void MoveInPixels()
        {
            var activeView = _document.ActiveView;
            var uiView = CloudWorxProj.GetActiveUIView(activeView);
            var corners = uiView.GetZoomCorners();
            // The zoom corners span the visible area diagonally; projecting that span onto the
            // view's right and up directions gives its width and height in model units, despite
            // the variable name.
            var distanceInUnits = corners[1] - corners[0];
            var distancePointInPixels =
                new System.Drawing.PointF((float)distanceInUnits.DotProduct(activeView.RightDirection),
                    (float)distanceInUnits.DotProduct(activeView.UpDirection));

            var windowRectangle = uiView.GetWindowRectangle();
            var windowSizeInPixels = new System.Drawing.PointF(windowRectangle.Right - windowRectangle.Left,
                windowRectangle.Bottom - windowRectangle.Top);

            // For example, a view 20 units wide in a 1000-pixel window gives 0.02 units per pixel,
            // so a 50-pixel X offset moves 1 unit along RightDirection.
            var unitPerPixelX = distancePointInPixels.X / windowSizeInPixels.X;
            var unitPerPixelY = distancePointInPixels.Y / windowSizeInPixels.Y;

            var translationInUnitsX = unitPerPixelX * _settings.TranslationInPixels.X * activeView.RightDirection;
            var translationInUnitsY = unitPerPixelY * _settings.TranslationInPixels.Y * activeView.UpDirection;

            var translationInUnits = translationInUnitsX + translationInUnitsY;

            // The offset is added to the current position, so repeated moves accumulate.
            var transformation = TransformUtils.GetTransformation();
            transformation.mDx += translationInUnits.X;
            transformation.mDy += translationInUnits.Y;
            transformation.mDz += translationInUnits.Z;
            TransformUtils.SetTransformation(transformation);
        }

        /// <summary>
        /// Adds the delta to the current rotation angles, passes the sum through
        /// GimbalLockFixer.GetValidRotaion, rebuilds rotation components from the result and copies
        /// them in, keeping the position.
        /// </summary>
        private void Rotate()
        {
            var transformation = TransformUtils.GetTransformation();
            var transformationRotation =
                TransformUtils.GetRotation(GimbalLockFixer.GetValidRotaion(
                    TransformUtils.GetRotation(transformation) + _settings.RotationDelta));
            transformation.mU = transformationRotation.mU;
            transformation.mV = transformationRotation.mV;
            transformation.mW = transformationRotation.mW;
            transformation.mS = transformationRotation.mS;
            TransformUtils.SetTransformation(transformation);
        }

        /// <summary>
        /// Replaces the whole transformation, rotation and position together, with the one supplied
        /// in the settings.
        /// </summary>
        private void Transform()
        {
            TransformUtils.SetTransformation(_settings.Transform);
        }
    }
}
