/*
 * Drives the level and wall-size controls of a wall dialog passed in by the caller. Levels are
 * wrapped and listed in both combo boxes, and the top-constraint list gets an extra Unconnected
 * entry first. The height and offset text boxes feed WallHeight and WallOffset through validation
 * helpers and are enabled only while the wall is unconnected. Whenever either level changes, both
 * combo boxes are rechecked, and OK stays disabled while the base level is not below the top
 * constraint.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using CloudWorx.UI;
using CloudWorx.Utils.Extensions;
using CloudWorx.UIDialog.Helpers;
using System.Windows.Forms;

using Resources = CloudWorx.Properties.Resources;

namespace CloudWorx.UIDialog.Helpers
{
    public class WallSettings
    {
        private readonly double _defaulWallHeightInMeters = 4.0;
        private readonly double _defaulWallOffsetInMeters = 0.0;
        private readonly Units _units;
        private readonly List<LevelWrapper> _levels;
        private readonly ComboBox _levelComboBox;
        private readonly ComboBox _topConstraintLevelComboBox;
        private readonly TextBox _wallHeightTextBox;
        private readonly TextBox _wallOffsetTextBox;
        private readonly Button _okButton;
        private readonly ErrorProvider _errorProvider;

        public WallSettings(Units units, IEnumerable<Level> levels, ComboBox levelComboBox, ComboBox topConstraintLevelComboBox, TextBox wallHeightTextBox, TextBox wallOffsetTextBox, Button okButton, ErrorProvider errorProvider)
        {
            _units = units;
            // Levels are wrapped in list order, so a base combo box index equals the index in this
            // list.
            _levels = new List<LevelWrapper>(levels.Select(
                l => new LevelWrapper(l)));
            _levelComboBox = levelComboBox;
            _topConstraintLevelComboBox = topConstraintLevelComboBox;
            _wallHeightTextBox = wallHeightTextBox;
            _wallOffsetTextBox = wallOffsetTextBox;
            _okButton = okButton;
            _errorProvider = errorProvider;
            Init();
        }

        public Level SelectedLevel
        {
            get => (_levelComboBox.SelectedItem as LevelWrapper)?.Level;
            set
            {
                // Matching is by name; a null value leaves the selection unchanged, and if several
                // levels share a name the last match stays selected.
                if (value != null)
                {
                    for (int i = 0; i < _levels.Count; ++i)
                    {
                        if (_levels[i].LevelName == value.Name)
                        {
                            _levelComboBox.SelectedIndex = i;
                        }
                    }
                }
            }
        }

        public Level TopConstraintLevel
        {
            get => (_topConstraintLevelComboBox.SelectedItem as LevelWrapper)?.Level;
            set
            {
                if (value != null)
                {
                    // The item index is shifted by one here: this combo box starts with the "Unconnected"
                    // entry, so level i sits at item i + 1.
                    for (int i = 0; i < _levels.Count; ++i)
                    {
                        if (_levels[i].LevelName == value.Name)
                        {
                            _topConstraintLevelComboBox.SelectedIndex = i + 1;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Set by the validation helpers from user input, or by SetWallHeight and SetWallOffset,
        /// which also rewrite the text box.
        /// </summary>
        public double WallHeight { get; private set; }
        public double WallOffset { get; private set; }

        public void SetWallOffset(double wallOffset)
        {
            WallOffset = wallOffset;
            _wallOffsetTextBox.Text = RevitVerUtil.FormatLength(_units, WallOffset);
        }

        public void SetWallHeight(double wallHeight)
        {
            WallHeight = wallHeight;
            _wallHeightTextBox.Text = RevitVerUtil.FormatLength(_units, WallHeight);
        }

        private void Init()
        {
            // Handlers are attached before the items and initial indices are set, so the initial
            // selections below already run level validation.
            _levelComboBox.SelectedIndexChanged += (s, e) => ValidateLevelsComboBoxes();
            _topConstraintLevelComboBox.SelectedIndexChanged += TopConstraintLevelComboSelectedIndexChanged;

            // Wall Height
            new ValidationHelper<double>(_wallHeightTextBox, _errorProvider, (string text, out double value) => WinFormUtil.TrySetPositive(text, _units, out value), (height) => { WallHeight = height; }, "Invalid input");

            // Wall Offset
            new ValidationHelper<double>(_wallOffsetTextBox, _errorProvider, (string text, out double value) => WinFormUtil.TrySetLength(text, _units, out value), (offset) => { WallOffset = offset; }, "Invalid input");

            // Init default values (empty Level for unconnectable wall)
            _topConstraintLevelComboBox.Items.Add(new LevelWrapper(ResManager.GetString(Resources.Unconnected)));
            foreach (var level in _levels)
            {
                _levelComboBox.Items.Add(level);
                _topConstraintLevelComboBox.Items.Add(level);
            }
            // Setting index 0 needs at least one level. At this point the top combo box has no
            // selection yet, so TopConstraintLevel is null and the check passes; the next line
            // then selects Unconnected, which enables the height and offset boxes.
            _levelComboBox.SelectedIndex = 0;
            _topConstraintLevelComboBox.SelectedIndex = 0;
            // The defaults of 4 m height and 0 offset are converted by ConvertMetersToFeets before
            // they are stored and shown.
            SetWallHeight(_defaulWallHeightInMeters.ConvertMetersToFeets());
            SetWallOffset(_defaulWallOffsetInMeters.ConvertMetersToFeets());
        }

        private void TopConstraintLevelComboSelectedIndexChanged(object sender, EventArgs e)
        {
            var comboBox = sender as ComboBox;
            var selectedLevelWrapper = comboBox.SelectedItem as LevelWrapper;
            // Height and offset can be typed only for an unconnected wall; choosing a real top
            // level disables both boxes.
            _wallHeightTextBox.Enabled = selectedLevelWrapper.IsUnconnected;
            _wallOffsetTextBox.Enabled = selectedLevelWrapper.IsUnconnected;
            ValidateLevelsComboBoxes();
        }

        private void ValidateLevelsComboBoxes()
        {
            // Both boxes get the same result, so an error on one is cleared once the levels are
            // fixed from the other.
            Validatelevels(_levelComboBox);
            Validatelevels(_topConstraintLevelComboBox);
        }

        private void Validatelevels(Control control)
        {
            // The Unconnected entry wraps no Level, so TopConstraintLevel is null and no error is
            // set. Example: a base level at elevation 10 and a top level at 10 gives an error,
            // because equal elevations are rejected.
            if (TopConstraintLevel != null && SelectedLevel.Elevation >= TopConstraintLevel.Elevation)
            {
                _errorProvider.SetError(control, ResManager.GetString(Resources.FailedToSetWallLevel));
                _okButton.Enabled = false;
            }
            else
            {
                _errorProvider.SetError(control, string.Empty);
                EnableOkButton();
            }
        }

        private void EnableOkButton()
        {
            // OK is enabled only when neither combo box shows an error; while the first box is
            // being cleared the second may still hold its old error, and the next Validatelevels
            // call resolves it.
            if (_errorProvider.GetError(_topConstraintLevelComboBox).Length == 0 &&
                    _errorProvider.GetError(_levelComboBox).Length == 0)
            {
                _okButton.Enabled = true;
            }
        }

        private sealed class LevelWrapper
        {
            public LevelWrapper(Level level)
            {
                Level = level;
                LevelName = level.Name;
            }

            /// <summary>
            /// Builds the Unconnected entry, which has only a display name, with Level left null
            /// and IsUnconnected true.
            /// </summary>
            public LevelWrapper(string levelName)
            {
                LevelName = levelName;
                IsUnconnected = true;
            }

            public Level Level { get; }
            public string LevelName { get; }
            public bool IsUnconnected { get; }

            /// <summary>
            /// The combo boxes show this name as the item text.
            /// </summary>
            public override string ToString()
            {
                return LevelName;
            }
        }
    }
}
