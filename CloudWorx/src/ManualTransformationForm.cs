/*
 * Runs a modal dialog for moving and rotating a model by hand, with tabs for absolute position and
 * rotation, relative translation in length units or pixels, and relative rotation. Each text box
 * is bound through a ValidationHelper to a property that holds its last parsed value. Every action
 * button funnels into ActivateTransformation, which records a mode and raises
 * OnTransformationActivated with a snapshot of all values, leaving the subscriber to apply it and
 * then call UpdateCurrentTransformation and OnTransformationApplied. The static _lastSettings
 * carries the relative-move and rotate inputs from one dialog instance to the next, and it is
 * saved on close unless the dialog result is Cancel.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Autodesk.Revit.DB;

using CloudWorx.Tools.AlignToModel.Manual;
using CloudWorx.UI;
using CloudWorx.UIDialog.Colors;
using CloudWorx.UIDialog.Helpers;

using SelviZa.CloudWorx;
using SelviZa.LinearAlgebra;

using CloudWorx.Properties;
using CloudWorx;

namespace CloudWorx
{
    public partial class ManualTransformationForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Supplies the units used for all parsing and formatting, the transform to compare against
        /// and restore on cancel, and the UI document whose window is reactivated.
        /// </summary>
        private readonly TransformationsFormInput _data;
        /// <summary>
        /// Value returned by Show; set only in the FormClosing handler.
        /// </summary>
        private bool _closed;
        /// <summary>
        /// Static, so it outlives each form instance; it seeds the relative translation and
        /// rotation boxes when the next dialog opens.
        /// </summary>
        private static ManualTransformationSettings _lastSettings = ManualTransformationSettings.Default;
        /// <summary>
        /// The absolute and relative rotation boxes accept values only in the range from this
        /// minimum to the maximum below, converted to radians in Initialize.
        /// </summary>
        private const int minimumRotationValueInDegrees = 0;
        private const int maximumRotationValueInDegrees = 360;
        /// <summary>
        /// Step used by GetFormattedAngle to wrap angles into the 0 to 360 degree range.
        /// </summary>
        private const int wholeCircleAngleInDegrees = 360;

        /// <summary>
        /// Raised with a fresh settings snapshot each time a transformation is requested; the
        /// handler is expected to perform the work and then restore the cursor through
        /// OnTransformationApplied.
        /// </summary>
        public event Action<ManualTransformationSettings> OnTransformationActivated;

        /// <summary>
        /// Used with SetActiveWindow after a confirmed cancel to hand focus back to the Revit main
        /// window.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("User32.dll")]
        private static extern IntPtr SetActiveWindow(IntPtr hWnd);

        /// <summary>
        /// Assigned only when the form closes without a Cancel result; it stays unset after a
        /// cancel.
        /// </summary>
        public ManualTransformationSettings Settings { get; private set; }
        public ManualTransformationMode TransformationMode { get; private set; }

        public double MoveX { get; private set; }
        public double MoveY { get; private set; }
        public double MoveZ { get; private set; }

        public int MovePixelsX { get; private set; }
        public int MovePixelsY { get; private set; }

        public double RotateDiffX { get; private set; }
        public double RotateDiffY { get; private set; }
        public double RotateDiffZ { get; private set; }

        public double PositionX { get; private set; }
        public double PositionY { get; private set; }
        public double PositionZ { get; private set; }

        public double RotationX { get; private set; }
        public double RotationY { get; private set; }
        public double RotationZ { get; private set; }

        /// <summary>
        /// Target transform for Transform mode, written by the Set and Reset buttons and by a
        /// confirmed cancel before the mode is activated.
        /// </summary>
        public SCyRgdBdyTxf Transform { get; private set; }

        /// <summary>
        /// Order matters: _data must be set before Initialize reads its units, and
        /// InitializeComponent must create the controls before Localize and Initialize touch them.
        /// </summary>
        public ManualTransformationForm(TransformationsFormInput data)
        {
            _data = data;
            InitializeComponent();
            Localize();
            Initialize();

            ColorsManager.ChangeTheme(this);
        }

        /// <summary>
        /// Called from outside to show the live transform; rotation components are wrapped into 0
        /// to 360 degrees and rounded by GetFormattedAngle before being formatted in the document's
        /// units.
        /// </summary>
        public void UpdateCurrentTransformation(XYZ position, XYZ rotation)
        {
            PositionXTextBox.Text = FormatLength(position.X);
            PositionYTextBox.Text = FormatLength(position.Y);
            PositionZTextBox.Text = FormatLength(position.Z);

            RotationXTextBox.Text = FormatAngle(GetFormattedAngle(rotation.X));
            RotationYTextBox.Text = FormatAngle(GetFormattedAngle(rotation.Y));
            RotationZTextBox.Text = FormatAngle(GetFormattedAngle(rotation.Z));
        }

        /// <summary>
        /// Ends the wait cursor set by ActivateTransformation.
        /// </summary>
        public void OnTransformationApplied()
        {
            SetNormalCursor();
        }

        public void SetNormalCursor()
        {
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Blocks until the dialog closes and returns true for the Yes (OK or Enter) and confirmed
        /// Cancel paths, false when closing was refused.
        /// </summary>
        public bool Show(CwMainWindowHandle parentWin32Window)
        {
            base.ShowDialog(parentWin32Window);

            return _closed;
        }

        /// <summary>
        /// Replaces the designer's fixed texts with resource strings; the four numbered copies of
        /// the axis labels, one per group of boxes, all read the same resource.
        /// </summary>
        private void Localize()
        {
            Text = ResManager.GetString(Resources.AlignToModelManually);

            TabPageAbsoluteTransformation.Text = ResManager.GetString(Resources.AbsoluteTransformation);
            TabPageRelativeTranslation.Text = ResManager.GetString(Resources.RelativeTranslation);
            TabPageRelativeRotation.Text = ResManager.GetString(Resources.RelativeRotation);

            LabelPosition.Text = ResManager.GetString(Resources.Position);
            LabelRotation.Text = ResManager.GetString(Resources.Rotation);

            LabelEast1.Text = ResManager.GetString(Resources.EastX);
            LabelEast2.Text = ResManager.GetString(Resources.EastX);
            LabelEast3.Text = ResManager.GetString(Resources.EastX);
            LabelEast4.Text = ResManager.GetString(Resources.EastX);

            LabelNorth1.Text = ResManager.GetString(Resources.NorthY);
            LabelNorth2.Text = ResManager.GetString(Resources.NorthY);
            LabelNorth3.Text = ResManager.GetString(Resources.NorthY);
            LabelNorth4.Text = ResManager.GetString(Resources.NorthY);

            LabelTop1.Text = ResManager.GetString(Resources.TopZ);
            LabelTop2.Text = ResManager.GetString(Resources.TopZ);
            LabelTop3.Text = ResManager.GetString(Resources.TopZ);
            LabelTop4.Text = ResManager.GetString(Resources.TopZ);

            ButtonSetTransformation.Text = ResManager.GetString(Resources.Set);
            ButtonResetTransformation.Text = ResManager.GetString(Resources.Reset);

            LabelTranslation.Text = ResManager.GetString(Resources.Translation);
            LabelMoveInPixels.Text = ResManager.GetString(Resources.MoveInPixels);
            LabelXRight.Text = ResManager.GetString(Resources.XRight);
            LabelYUp.Text = ResManager.GetString(Resources.YUp);

            MoveInUnitsButton.Text = ResManager.GetString(Resources.Move);
            MoveInPixelsButton.Text = ResManager.GetString(Resources.Move);

            LabelRotationDegrees.Text = ResManager.GetString(Resources.RotationDegrees);
            RotateButton.Text = ResManager.GetString(Resources.Rotate);

            ButtonOk.Text = ResManager.GetString(Resources.BtnOK);
            ButtonCancel.Text = ResManager.GetString(Resources.BtnCancel);
        }

        /// <summary>
        /// Sizes the tabs, binds each text box to a parser and a property setter, and fills the
        /// relative boxes from _lastSettings.
        /// </summary>
        private void Initialize()
        {
            // set width for tab control items so each item has same width
            var itemSizeWidth = (TransformationsTabControl.Width / TransformationsTabControl.TabPages.Count) - 2;
            // Integer division: with the designer width of 529 and three tab pages the width is
            // 529 / 3 - 2 = 174.
            TransformationsTabControl.ItemSize = new Size(itemSizeWidth, TransformationsTabControl.ItemSize.Height);

            // Translation tab page
            new ValidationHelper<double>(
                MoveXTextBox, errorProvider1,
                TryParseLength, v => { MoveX = v; },
                "Invalid input");
            // Setting the text after the helper is attached lets the stored value pass through the
            // same parser as user input.
            MoveXTextBox.Text = RevitVerUtil.FormatLength(_data.Units, _lastSettings.TranslationInUnits.X);

            new ValidationHelper<double>(
                MoveYTextBox, errorProvider1,
                TryParseLength, v => { MoveY = v; },
                "Invalid input");
            MoveYTextBox.Text = RevitVerUtil.FormatLength(_data.Units, _lastSettings.TranslationInUnits.Y);

            new ValidationHelper<double>(
                MoveZTextBox, errorProvider1,
                TryParseLength, v => { MoveZ = v; },
                "Invalid input");
            MoveZTextBox.Text = RevitVerUtil.FormatLength(_data.Units, _lastSettings.TranslationInUnits.Z);

            new ValidationHelper<int>(
                PixelXTextBox, errorProvider1,
                int.TryParse, v => { MovePixelsX = v; },
                "Invalid input");
            // Pixel offsets are plain integers, so int.TryParse is used directly and no unit
            // formatting applies.
            PixelXTextBox.Text = _lastSettings.TranslationInPixels.X.ToString();

            new ValidationHelper<int>(
            PixelYTextBox, errorProvider1,
                int.TryParse, v => { MovePixelsY = v; },
                "Invalid input");
            PixelYTextBox.Text = _lastSettings.TranslationInPixels.Y.ToString();

            // Rotation tab page
            new ValidationHelper<double>(
                RotateXTextBox, errorProvider1,
                TryParseAngle, v => { RotateDiffX = v; },
                "Invalid input");
            // The absolute boxes get no starting text here; they are filled later when
            // UpdateCurrentTransformation is called.
            RotateXTextBox.Text = RevitVerUtil.FormatAngle(_data.Units, _lastSettings.RotationDelta.X);

            new ValidationHelper<double>(
                RotateYTextBox, errorProvider1,
                TryParseAngle, v => { RotateDiffY = v; },
                "Invalid input");
            RotateYTextBox.Text = RevitVerUtil.FormatAngle(_data.Units, _lastSettings.RotationDelta.Y);

            new ValidationHelper<double>(
                RotateZTextBox, errorProvider1,
                TryParseAngle, v => { RotateDiffZ = v; },
                "Invalid input");
            RotateZTextBox.Text = RevitVerUtil.FormatAngle(_data.Units, _lastSettings.RotationDelta.Z);

            // Absolute transformation tab page
            new ValidationHelper<double>(
                PositionXTextBox, errorProvider1,
                TryParseLength, v => { PositionX = v; },
                "Invalid input");

            new ValidationHelper<double>(
                PositionYTextBox, errorProvider1,
                TryParseLength, v => { PositionY = v; },
                "Invalid input");

            new ValidationHelper<double>(
                PositionZTextBox, errorProvider1,
                TryParseLength, v => { PositionZ = v; },
                "Invalid input");

            new ValidationHelper<double>(
                RotationXTextBox, errorProvider1,
                TryParseAngle, v => { RotationX = v; },
                "Invalid input");

            new ValidationHelper<double>(
                RotationYTextBox, errorProvider1,
                TryParseAngle, v => { RotationY = v; },
                "Invalid input");

            new ValidationHelper<double>(
                RotationZTextBox, errorProvider1,
                TryParseAngle, v => { RotationZ = v; },
                "Invalid input");

            // Angle validation for rotation in degrees
            double minimumRotationValueInRadians = 
                MathUtilities.DegreesToRadians(minimumRotationValueInDegrees);
            // The limits are handed to the helpers in radians, the same unit in which RotationX
            // and the other angle properties are stored.
            double maximumRotationValueInRadians = 
                MathUtilities.DegreesToRadians(maximumRotationValueInDegrees);
            // A second helper is attached to each rotation box, this one parsing with a range
            // check between the limits above and showing the allowed range as its error text.
            new ValidationHelper<double>(
                RotationXTextBox, errorProvider1,
                (string text, out double value) =>
                    WinFormUtil.TrySetAngleInRange(text, _data.Units,
                    minimumRotationValueInRadians, maximumRotationValueInRadians, out value),
                v => { RotationX = v; },
                WinFormUtil.GetValidAngleRangeString(minimumRotationValueInRadians,
                    maximumRotationValueInRadians, _data.Units));

            new ValidationHelper<double>(
                RotationYTextBox, errorProvider1,
                (string text, out double value) =>
                    WinFormUtil.TrySetAngleInRange(text, _data.Units,
                    minimumRotationValueInRadians, maximumRotationValueInRadians, out value),
                v => { RotationY = v; },
                WinFormUtil.GetValidAngleRangeString(minimumRotationValueInRadians,
                    maximumRotationValueInRadians, _data.Units));

            new ValidationHelper<double>(
                RotationZTextBox, errorProvider1,
                (string text, out double value) =>
                    WinFormUtil.TrySetAngleInRange(text, _data.Units,
                    minimumRotationValueInRadians, maximumRotationValueInRadians, out value),
                v => { RotationZ = v; },
                WinFormUtil.GetValidAngleRangeString(minimumRotationValueInRadians,
                    maximumRotationValueInRadians, _data.Units));

            // Angle validation for rotation in degrees
            new ValidationHelper<double>(
                RotateXTextBox, errorProvider1,
                (string text, out double value) =>
                    WinFormUtil.TrySetAngleInRange(text, _data.Units,
                    minimumRotationValueInRadians, maximumRotationValueInRadians, out value),
                v => { RotateDiffX = v; },
                WinFormUtil.GetValidAngleRangeString(minimumRotationValueInRadians,
                    maximumRotationValueInRadians, _data.Units));

            new ValidationHelper<double>(
                RotateYTextBox, errorProvider1,
                (string text, out double value) =>
                    WinFormUtil.TrySetAngleInRange(text, _data.Units,
                    minimumRotationValueInRadians, maximumRotationValueInRadians, out value),
                v => { RotateDiffY = v; },
                WinFormUtil.GetValidAngleRangeString(minimumRotationValueInRadians,
                    maximumRotationValueInRadians, _data.Units));

            new ValidationHelper<double>(
                RotateZTextBox, errorProvider1,
                (string text, out double value) =>
                    WinFormUtil.TrySetAngleInRange(text, _data.Units,
                    minimumRotationValueInRadians, maximumRotationValueInRadians, out value),
                v => { RotateDiffZ = v; },
                WinFormUtil.GetValidAngleRangeString(minimumRotationValueInRadians,
                    maximumRotationValueInRadians, _data.Units));
        }

        /// <summary>
        /// Unit-aware wrappers around RevitVerUtil, all using the units from _data.
        /// </summary>
        private string FormatAngle(double angle)
        {
            return RevitVerUtil.FormatAngle(_data.Units, angle);
        }

        private string FormatLength(double length)
        {
            return RevitVerUtil.FormatLength(_data.Units, length);
        }

        private bool TryParseLength(string t, out double v)
        {
            return RevitVerUtil.TryParseLength(_data.Units, t, out v);
        }

        private bool TryParseAngle(string t, out double v)
        {
            return RevitVerUtil.TryParseAngle(_data.Units, t, out v);
        }

        /// <summary>
        /// The three relative buttons only set the mode; the subscriber reads the deltas from the
        /// settings snapshot.
        /// </summary>
        private void MoveInUnitsButton_Click(object sender, EventArgs e)
        {
            ActivateTransformation(ManualTransformationMode.MoveInUnits);
        }

        private void MoveInPixelsButton_Click(object sender, EventArgs e)
        {
            ActivateTransformation(ManualTransformationMode.MoveInPixels);
        }

        private void RotateButton_Click(object sender, EventArgs e)
        {
            ActivateTransformation(ManualTransformationMode.Rotate);
        }

        /// <summary>
        /// Builds a rotation from the three absolute angles about the global X, Y and Z axes, with
        /// Y passed through GimbalLockFixer, then overwrites its position before activating
        /// Transform mode.
        /// </summary>
        private void ButtonSetTransformation_Click(object sender, EventArgs e)
        {
            SCyRgdBdyTxf transform = TransformUtils.GetRotation(
                new XYZ(RotationX, GimbalLockFixer.GetValidYAngle(RotationY), RotationZ),
                XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);
            // Passed by reference because SetPosition updates the transform in place.
            TransformUtils.SetPosition(ref transform, new XYZ(PositionX, PositionY, PositionZ));
            Transform = transform;

            ActivateTransformation(ManualTransformationMode.Transform);
        }

        /// <summary>
        /// Requests a new SCyRgdBdyTxf built with 0 in Transform mode.
        /// </summary>
        private void ButtonReset_Click(object sender, EventArgs e)
        {
            Transform = new SCyRgdBdyTxf(0);
            ActivateTransformation(ManualTransformationMode.Transform);
        }

        /// <summary>
        /// Shows the wait cursor before raising the event; a null event means nothing is applied,
        /// and the cursor stays until OnTransformationApplied or SetNormalCursor is called.
        /// </summary>
        private void ActivateTransformation(ManualTransformationMode mode)
        {
            Cursor.Current = Cursors.WaitCursor;
            TransformationMode = mode;
            OnTransformationActivated?.Invoke(GetSettings());
        }

        /// <summary>
        /// Decides the Show result and whether to keep the changes; only a non-Cancel close reaches
        /// the save of _lastSettings and Settings at the end.
        /// </summary>
        private void ManualTransformationForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The OK result is not assigned by the shown buttons, which use Yes and Cancel; it
            // closes with false and still saves settings.
            if (DialogResult == DialogResult.OK)
            {
                _closed = false;
            }
            else if (DialogResult == DialogResult.Yes) // OK button or Enter key
            {
                _closed = true;
            }
            else if (DialogResult == DialogResult.Cancel) // Cancel button or Escape key
            {
                _closed = true;

                // Compares the live transform with the one the dialog started from; with no change
                // the dialog closes without asking.
                var transform = TransformUtils.GetTransformation();
                if (!_data.Transform.Equals(transform))
                {
                    if (MessageBox.Show(ResManager.GetString(Resources.AreYouSureToExitTransformTool),
                        ResManager.GetString(Resources.BtnCancel),
                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                    {
                        // Restores the starting transform through the normal activation path, so
                        // the subscriber undoes the edits.
                        Transform = _data.Transform;
                        ActivateTransformation(ManualTransformationMode.Transform);

                        // Set main window active.
                        SetForegroundWindow(UITool.GetRevitWindowHandleIntPtr(_data.UiDocument));
                        SetActiveWindow(UITool.GetRevitWindowHandleIntPtr(_data.UiDocument));
                    }
                    else
                    {
                        // On No, the close is cancelled and the dialog stays open with its values
                        // unchanged.
                        _closed = false;
                        e.Cancel = true;
                    }
                }
                // Returning here skips saving, so a cancelled session leaves _lastSettings as it
                // was before.
                return;
            }

            _lastSettings = GetSettings();
            Settings = GetSettings();
        }

        /// <summary>
        /// Builds a new object each call; Rotation applies the same GimbalLockFixer adjustment to Y
        /// as ButtonSetTransformation, so the reported rotation matches the built transform.
        /// </summary>
        private ManualTransformationSettings GetSettings()
        {
            return new ManualTransformationSettings
            {
                TransformationMode = TransformationMode,
                RotationDelta = new XYZ(RotateDiffX, RotateDiffY, RotateDiffZ),
                TranslationInUnits = new XYZ(MoveX, MoveY, MoveZ),
                TranslationInPixels = new System.Drawing.Point(MovePixelsX, MovePixelsY),
                Position = new XYZ(PositionX, PositionY, PositionZ),
                Rotation = new XYZ(RotationX, GimbalLockFixer.GetValidYAngle(RotationY), RotationZ),
                Transform = Transform
            };
        }

        /// <summary>
        /// KeyPreview is enabled on the form, so Enter and Escape are caught here even while a text
        /// box has focus, mirroring the OK and Cancel buttons.
        /// </summary>
        private void ManualTransformationForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                DialogResult = DialogResult.Yes;
                Close();
            }
            if (e.KeyCode == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        /// <summary>
        /// Converts to degrees, wraps into 0 to 360, rounds to two decimals and converts back; for
        /// example -90 becomes 270, 370.004 becomes 10.00, and exactly 360 is kept because only
        /// values above 360 are reduced.
        /// </summary>
        private double GetFormattedAngle(double angleInRadians)
        {
            var angleInDegrees = MathUtilities.RadiansToDegrees(angleInRadians);
            while (angleInDegrees < minimumRotationValueInDegrees)
                angleInDegrees += wholeCircleAngleInDegrees;
            while (angleInDegrees > wholeCircleAngleInDegrees)
                angleInDegrees -= wholeCircleAngleInDegrees;

            // Rounding after wrapping can produce 360 from a tiny negative angle, such as -0.001
            // wrapping to 359.999 and rounding to 360.00.
            return MathUtilities.DegreesToRadians(Math.Round(angleInDegrees, 2));
        }

        /// <summary>
        /// The button's DialogResult of Yes is already set when this runs, so FormClosing takes the
        /// Yes path.
        /// </summary>
        private void ButtonOk_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The Cancel button carries DialogResult.Cancel, so closing goes through the confirmation
        /// check in FormClosing.
        /// </summary>
        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
