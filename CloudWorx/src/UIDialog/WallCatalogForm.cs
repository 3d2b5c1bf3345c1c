/*
 * Dialog that lets the user pick an existing wall type, or set a thickness and name for a new one.
 * On load, Init seeds the thickness, attaches validators and fills the grid. The grid lists types
 * ranked by how far each width is from the detected thickness, and Init then selects the
 * remembered type or else the closest one. Changing the row selection updates SelectedWallType,
 * the default name and the preview image. Closing with OK is blocked until validation passes, then
 * the selected row is read once more, so callers read the public properties after the dialog
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Autodesk.Revit.DB;
using CloudWorx.UIDialog.Colors;
using CloudWorx.Properties;
using CloudWorx.UI;

namespace CloudWorx.UIDialog
{
    public partial class WallCatalogForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Supplied by the caller; Init and FillTable read it after the form loads.
        /// </summary>
        private DataContainer _data;
        /// <summary>
        /// Width here holds the compound-structure width minus the detected thickness, not the raw
        /// width. The grid rows follow this list's order.
        /// </summary>
        private List<(WallType Type, double Width)> _sortedTypes;
        /// <summary>
        /// The type marked with "*" in the grid, and the selection fallback when no remembered type
        /// is found.
        /// </summary>
        private WallType _bestType;

        private System.Windows.Forms.Button ButtonCancel;
        private System.Windows.Forms.Button ButtonOk;
        private System.Windows.Forms.CheckBox CreateNewTypeCheckBox;
        private System.Windows.Forms.Label ThicknessLabel;
        private System.Windows.Forms.TextBox ThicknessValueTextBox;
        private System.Windows.Forms.DataGridView TypesDataGridView;
        private System.Windows.Forms.Label NewTypeNameLabel;
        private System.Windows.Forms.TextBox NewTypeNameTextBox;
        private System.Windows.Forms.GroupBox WallThicknessGroupBox;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.PictureBox SelectedTypePictureBox;
        private System.Windows.Forms.CheckBox RememberParametersCheckBox;
        private System.Windows.Forms.GroupBox SettingsGroupBox;

        public bool CreateNewType => CreateNewTypeCheckBox.Checked;

        public WallType SelectedWallType { get; private set; }

        public double Thickness { get; private set; }

        public string WallTypeName { get; private set; }

        public bool RememberWallType => RememberParametersCheckBox.Checked;

        public WallCatalogForm(DataContainer data)
        {
            this._data = data;
            InitializeComponent();
            Localize();
        }

        private void Localize()
        {
            Text = ResManager.GetString(Resources.SelectWallType);
            SettingsGroupBox.Text = ResManager.GetString(Resources.Settings);
            RememberParametersCheckBox.Text = ResManager.GetString(Resources.RememberWallParameters);
            CreateNewTypeCheckBox.Text = ResManager.GetString(Resources.CreateNewType);
            WallThicknessGroupBox.Text = ResManager.GetString(Resources.DetectedWallThickness);
            ThicknessLabel.Text = ResManager.GetString(Resources.WallThickness);
            NewTypeNameLabel.Text = ResManager.GetString(Resources.NewTypeName);
            ButtonOk.Text = ResManager.GetString(Resources.BtnOK);
            ButtonCancel.Text = ResManager.GetString(Resources.BtnCancel);
        }

        private void WallCatalogForm_Load(object sender, EventArgs e)
        {
            Init();
            ColorsManager.ChangeTheme(this);
        }

        private void Init()
        {
            Icon = Resources.CloudWorx;

            CreateNewTypeCheckBox.Checked = _data.HasWallThickness;
            // Without a detected thickness the box starts at 1.0 in internal units, which
            // FormatLength converts to the document's display units.
            Thickness = _data.HasWallThickness ? _data.WallThickness : 1.0;
            ThicknessValueTextBox.Text = RevitVerUtil.FormatLength(_data.Units, Thickness, WinFormUtil.VisibleUnits);
            
            new ValidationHelper<double>(ThicknessValueTextBox, errorProvider1,
                (string text, out double value) => WinFormUtil.TrySetPositive(text, _data.Units, out value) || !CreateNewType,
                (value) => { Thickness = value; UpdateTypeName(); }, "Invalid input"
            );
            // The second validator on the same box adds a lower bound of FitWall.MinWallThickness in
            // internal units. Both validators pass whenever no new type is being created.
            new ValidationHelper<double>(ThicknessValueTextBox, errorProvider1,
                (string text, out double value) => (WinFormUtil.TrySetPositive(text, _data.Units, out value) && value >= FitWall.MinWallThickness) || !CreateNewType,
                (value) => { Thickness = value; UpdateTypeName(); }, ResManager.GetString(Resources.UI_MinWallThicknessMessage)
            );
            // The name box gets two validators, one for emptiness and one that shows the
            // prohibited-characters message. Each stores the name in WallTypeName.
            new ValidationHelper<string>(NewTypeNameTextBox, errorProvider1,
                WinFormUtil.TrySetNonEmptyString, (name) => WallTypeName = name, "Invalid input"
            );
            new ValidationHelper<string>(NewTypeNameTextBox, errorProvider1,
                WinFormUtil.HasProhibitedCharacters, (name) => WallTypeName = name, ResManager.GetString(Resources.NameContainsProhibitedCharacters)
            );

            // FillTable must run first, because it builds _sortedTypes and _bestType, which the
            // row selection below depends on.
            FillTable();
            UpdateTypeSelection();
            UpdateTypeName();

            TypesDataGridView.AutoResizeRows();
            TypesDataGridView.AutoResizeColumns();
            TypesDataGridView.AutoResizeRowHeadersWidth(System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders);

            // The row index equals the _sortedTypes index because rows are added in list order. If
            // the remembered id is absent from the list, FindIndex gives -1 and the best type is
            // used instead.
            int index = -1;
            if (_data.RememberedWallTypeId != null)
            {
                index = this._sortedTypes.FindIndex(v => v.Item1.Id == this._data.RememberedWallTypeId);
            }
            if (_data.RememberedWallTypeId == null || index == -1)
            {
                index = this._sortedTypes.FindIndex(v => v.Item1 == _bestType);
            }
            TypesDataGridView.Rows[index].Selected = true;
            // ATTENTION: Without this line selected row may not be in view.
            TypesDataGridView.FirstDisplayedScrollingRowIndex = TypesDataGridView.SelectedRows[0].Index;
        }

        /// <summary>
        /// While a new type is being created, a name the user typed is kept. Otherwise the name is
        /// reset to a unique name derived from the selected type.
        /// </summary>
        private void UpdateTypeName()
        {
            if (CreateNewTypeCheckBox.Checked == false || NewTypeNameTextBox.Text == "")
            {
                string name = Util.CreateUniqueName(_data.Document, BuiltInCategory.OST_Walls, SelectedWallType.Name, typeof(WallType), _data.WallTypes);
                NewTypeNameTextBox.Text = name;
            }
        }

        private void FillTable()
        {
            var createColumn = BaseFamilySymbolChooseForm.GetColumn;

            TypesDataGridView.TopLeftHeaderCell.Value = "#";
            TypesDataGridView.Columns.Add(createColumn(ResManager.GetString(Resources.Name), "1"));
            TypesDataGridView.Columns.Add(createColumn(ResManager.GetString(Resources.Size), "2"));
            TypesDataGridView.Columns.Add(createColumn(ResManager.GetString(Resources.Error), "3"));
            TypesDataGridView.Columns.Add(createColumn("*", "4"));

            // Types without a compound structure count as width 0. Example: with a detected
            // thickness of 0.5 and a type width of 0.6, the stored difference is 0.1. The list is
            // sorted ascending by that signed difference.
            _sortedTypes = _data.WallTypes.Select(v => (v, Width: (v.GetCompoundStructure()?.GetWidth() ?? 0.0) - _data.WallThickness)).OrderBy(v => v.Width).ToList();
            // Util.GetMin is keyed on the absolute difference, so being too thin and too thick are
            // weighed alike.
            _bestType = Util.GetMin(_sortedTypes, v => Math.Abs(v.Width)).Item1;
            // A null type from GetMin falls back to the first sorted entry. First() throws when
            // WallTypes is empty.
            if (_bestType == null)
            {
                _bestType = _sortedTypes.First().Item1;
            }

            int row = 1;
            foreach ((WallType type, double error) in _sortedTypes)
            {
                // The raw width is recomputed here for the Size column, because the tuple holds
                // only the difference.
                double width = type.GetCompoundStructure()?.GetWidth() ?? 0;
                string widthString = Util.GetFormatedLength(_data.Units, width, false);
                // Without a detected thickness, the difference is meaningless, so the Error column
                // shows "-".
                string thicknessString = _data.HasWallThickness ? Util.GetFormatedLength(_data.Units, error, false) : "-";

                TypesDataGridView.Rows.Add(type.Name, widthString, thicknessString, type == _bestType ? "*" : "");
                // The row header shows a 1-based position.
                TypesDataGridView.Rows[TypesDataGridView.Rows.Count - 1].HeaderCell.Value = (row++).ToString();
            }
        }

        private void OnWindowClosingCallback(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Only OK closes trigger validation. Cancel has CausesValidation off and always
            // closes.
            e.Cancel = (DialogResult == System.Windows.Forms.DialogResult.OK && !ValidateChildren());
        }

        private void WallCatalogForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            if (DialogResult != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // The selection is re-read at close so the result matches the row shown when OK was
            // pressed.
            SelectedWallType = GetSelectedWallType();
        }

        /// <summary>
        /// A row must be selected, since GetFirstRow returns -1 otherwise and indexing the list
        /// would throw.
        /// </summary>
        private WallType GetSelectedWallType()
        {
            int row = TypesDataGridView.Rows.GetFirstRow(System.Windows.Forms.DataGridViewElementStates.Selected);
            return _sortedTypes[row].Item1;
        }

        private void CreateNewTypeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateTypeSelection();
        }

        private void UpdateTypeSelection()
        {
            // The thickness and name inputs are editable only when a new type is requested.
            WallThicknessGroupBox.Enabled = CreateNewType;
        }

        private void TypesDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            // The selection can go away (Mono's grid clears it when the form is disposed); the
            // last selected type stays.
            if (TypesDataGridView.Rows.GetFirstRow(System.Windows.Forms.DataGridViewElementStates.Selected) < 0)
            {
                return;
            }
            // Each selection change re-derives the default name through UpdateTypeName. That call
            // leaves a custom name alone only while a new type is being created.
            SelectedWallType = GetSelectedWallType();
            UpdateTypeName();

            // Update preview
            SelectedTypePictureBox.Image = SelectedWallType.GetPreviewImage(SelectedTypePictureBox.Size);
        }

        private void NewTypeNameTextBox_TextChanged(object sender, EventArgs e)
        {
            // The name is stored on every keystroke, not only after validation succeeds.
            this.WallTypeName = NewTypeNameTextBox.Text;
        }
    }
}
