/*
 * Shows a dialog where the user either picks a catalog tube type from a grid or defines a new type
 * by its size and name. The constructor fills the form from a TubeCatalogFormInput in a fixed
 * order: designer controls, captions, validators, sizes and grid, then the theme. The dimension
 * text boxes parse positive lengths into ObjectWidth, ObjectDepth or ObjectDiameter and then
 * rebuild the suggested name. FitProfileType decides, across several methods, whether the diameter
 * controls or the width and depth controls, columns and name format apply. After OK, the caller
 * reads either the chosen row's Type from SelectedType or, with CreateNewType checked, the entered
 * sizes and NewTypeName.
 */
using CloudWorx.Properties;
using CloudWorx.UI;
using CloudWorx.UIDialog.Colors;
using CloudWorx.UIDialog.EventHandlers;
using SelviZa.CloudWorx;
using Util = CloudWorx.Util;

namespace CloudWorx.UIDialog
{
    using Autodesk.Revit.DB;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;

    public class TubeCatalogBaseForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Supplies the document, units, original size, candidate rows and profile kind; it is read
        /// during construction and again on close to map the selected row back to its type.
        /// </summary>
        protected readonly TubeCatalogFormInput _data;

        /// <summary>
        /// Owns errorProvider1 and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        protected System.Windows.Forms.GroupBox NewTypeGroupBox;
        protected System.Windows.Forms.Label NewTypeNameLabel;
        protected System.Windows.Forms.TextBox DepthValueTextBox;
        protected System.Windows.Forms.TextBox NewTypeNameTextBox;
        protected System.Windows.Forms.Label DepthLabel;
        protected System.Windows.Forms.Label WidthLabel;
        protected System.Windows.Forms.TextBox WidthValueTextBox;
        protected System.Windows.Forms.CheckBox CreateNewTypeCheckBox;
        protected System.Windows.Forms.DataGridView TypesDataGridView;
        protected System.Windows.Forms.Label DiameterLabel;
        protected System.Windows.Forms.TextBox DiameterValueTextBox;
        /// <summary>
        /// Shared by all five ValidationHelper instances created in Init.
        /// </summary>
        protected System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.Button ButtonCancel;
        private System.Windows.Forms.Button ButtonOk;

        /// <summary>
        /// Window caption used by Localize only when the input's Title is null; it is virtual so a
        /// derived form can supply it.
        /// </summary>
        protected virtual string Title { get; }
        public double ObjectWidth { get; private set; }
        public double ObjectDepth { get; private set; }
        public double ObjectDiameter { get; private set; }
        public string NewTypeName { get; private set; }
        /// <summary>
        /// Set only in FormClosed, when OK is pressed without CreateNewType and a row is selected;
        /// otherwise it stays null.
        /// </summary>
        public object SelectedType { get; private set; }
        /// <summary>
        /// Reads the check box live, so it reflects the state at the moment of the call, including
        /// inside FormClosed.
        /// </summary>
        public bool CreateNewType => this.CreateNewTypeCheckBox.Checked;

        public TubeCatalogBaseForm(TubeCatalogFormInput data)
        {
            // Stored before anything else runs, because Localize, Init, the grid and the
            // validators all read it.
            _data = data;
            InitializeComponent();
            Localize();
            Init();
            // Runs after Init, so the grid columns and rows added by ShowGrid already exist when
            // the theme is applied.
            ColorsManager.ChangeTheme(this);
        }

        protected virtual void Init()
        {
            // Each dimension validator parses with TrySetPositive in the document units. On
            // success it stores the value and calls UpdateTypeName, which overwrites any name the
            // user typed in NewTypeNameTextBox.
            new ValidationHelper<double>(DepthValueTextBox, errorProvider1,
                (string text, out double value) => WinFormUtil.TrySetPositive(text, _data.Units, out value), (double depth) =>
                {
                    ObjectDepth = depth;
                    UpdateTypeName();
                }, "Invalid input");

            new ValidationHelper<double>(WidthValueTextBox, errorProvider1,
                (string text, out double value) => WinFormUtil.TrySetPositive(text, _data.Units, out value), (double width) =>
                {
                    ObjectWidth = width;
                    UpdateTypeName();
                }, "Invalid input");

            new ValidationHelper<double>(this.DiameterValueTextBox, this.errorProvider1,
                (string text, out double value) => WinFormUtil.TrySetPositive(text, _data.Units, out value), (double diameter) =>
                {
                    ObjectDiameter = diameter;
                    UpdateTypeName();
                }, "Invalid input");

            // Two validators watch the name box: this one uses TrySetNonEmptyString and the next
            // uses HasProhibitedCharacters with its own resource message. Both store the accepted
            // text in NewTypeName.
            new ValidationHelper<string>(this.NewTypeNameTextBox, this.errorProvider1,
                WinFormUtil.TrySetNonEmptyString, name => { NewTypeName = name; }, "Invalid input");

            new ValidationHelper<string>(this.NewTypeNameTextBox, this.errorProvider1,
                WinFormUtil.HasProhibitedCharacters, name => { NewTypeName = name; },
                CloudWorx.UI.ResManager.GetString(Resources.NameContainsProhibitedCharacters));

            // SetControlsVisibility throws for an invalid profile, so construction stops before
            // any sizes or rows are filled.
            SetControlsVisibility();
            ShowOriginalSize();
            ShowGrid();
            // Called directly with null arguments to apply the enable state for the initially
            // unchecked box, since CheckedChanged fires only on a change.
            CreateNewTypeCheckBox_CheckedChanged(null, null);

        }

        /// <summary>
        /// Seeds all three sizes from OriginalSize, taking the diameter from x, so the properties
        /// hold values even if the user never edits a box. It then derives the suggested name.
        /// </summary>
        private void ShowOriginalSize()
        {
            PNT2D originalSize = _data.OriginalSize;

            Units units = _data.Document.GetUnits();

            ObjectWidth = originalSize.x;
            ObjectDepth = originalSize.y;
            ObjectDiameter = originalSize.x;

            WidthValueTextBox.Text = RevitVerUtil.FormatLength(units, originalSize.x);
            DepthValueTextBox.Text = RevitVerUtil.FormatLength(units, originalSize.y);
            DiameterValueTextBox.Text = RevitVerUtil.FormatLength(units, originalSize.x);
            UpdateTypeName();
        }

        /// <summary>
        /// Builds columns and row cells in the same order: optional name, size, then one deviation
        /// for Round or width and depth deviations otherwise, then the 3D fitting error and the
        /// recommendation mark.
        /// </summary>
        private void ShowGrid()
        {
            Func<string, string, DataGridViewColumn>
                getColumn = BaseFamilySymbolChooseForm.GetColumn;

            this.TypesDataGridView.TopLeftHeaderCell.Value = "#";
            if (_data.RowsHaveName)
            {
                this.TypesDataGridView.Columns.Add(getColumn(ResManager.GetString(CloudWorx.Properties.Resources.Name),
                    "1"));
            }

            if (_data.FitProfileType == FitProfileType.Round)
            {
                this.TypesDataGridView.Columns.Add(getColumn(ResManager.GetString(Resources.Diameter), "2"));
                this.TypesDataGridView.Columns.Add(getColumn(ResManager.GetString(Resources.DiameterDeviation), "3"));
            }
            else
            {
                this.TypesDataGridView.Columns.Add(getColumn(ResManager.GetString(Resources.Size), "2"));
                this.TypesDataGridView.Columns.Add(getColumn(ResManager.GetString(Resources.WidthDeviation), "3"));
                this.TypesDataGridView.Columns.Add(getColumn(ResManager.GetString(Resources.DepthDeviation), "4"));
            }

            this.TypesDataGridView.Columns.Add(getColumn(ResManager.GetString(Resources.ThreeDFittingDeviation), "5"));
            this.TypesDataGridView.Columns.Add(getColumn(ResManager.GetString(CloudWorx.Properties.Resources.RecommenedType), "6"));


            Units units = _data.Document.GetUnits();
            int count = 1;
            PNT2D originalSize = _data.OriginalSize;
            foreach (var obj in _data.RectObjectDatas)
            {
                List<object> objects = new List<object>();
                if (_data.RowsHaveName)
                {
                    objects.Add(obj.Name);
                }

                objects.Add(GetSize(obj.Size));

                if (_data.FitProfileType == FitProfileType.Round)
                {
                    // Deviation is original minus candidate. For example, an original of 100 x 50
                    // and a candidate of 80 x 60 give a width deviation of 20 and a depth
                    // deviation of -10 before formatting.
                    objects.Add(RevitVerUtil.FormatLength(units, originalSize.x - obj.Size.x));
                }
                else
                {
                    objects.Add(RevitVerUtil.FormatLength(units, originalSize.x - obj.Size.x));
                    objects.Add(RevitVerUtil.FormatLength(units, originalSize.y - obj.Size.y));
                }

                objects.Add(RevitVerUtil.FormatLength(units, obj.Error));


                // With named rows, the first row is marked as recommended. Otherwise the mark goes
                // to the row whose object is == to BestFit.
                if (_data.RowsHaveName)
                {
                    objects.Add(count == 1 ? "*" : "");
                }
                else
                {
                    objects.Add(_data.BestFit == obj ? "*" : "");
                }

                this.TypesDataGridView.Rows.Add(objects.ToArray());
                // Row headers number rows from 1, so header n is list index n - 1, which is the
                // index FormClosed uses.
                this.TypesDataGridView.Rows[this.TypesDataGridView.Rows.Count - 1].HeaderCell.Value = (count++).ToString();
            }

            // Pre-selects the first row, so pressing OK without touching the grid picks it; an
            // empty list leaves nothing selected.
            if (this.TypesDataGridView.Rows.Count >= 1)
            {
                this.TypesDataGridView.Rows[0].Selected = true;
            }
        }


        protected virtual void SetControlsVisibility()
        {
            // Round shows only the diameter box, and Rectangular shows the width and depth boxes.
            // The diameter and width controls share one position in the designer, so only one of
            // them is visible at a time.
            switch (_data.FitProfileType)
            {
                case FitProfileType.Round:
                    this.DiameterLabel.Visible = true;
                    this.DiameterValueTextBox.Visible = true;
                    this.WidthLabel.Visible = false;
                    this.WidthValueTextBox.Visible = false;
                    this.DepthLabel.Visible = false;
                    this.DepthValueTextBox.Visible = false;
                    break;
                case FitProfileType.Rectangular:
                    this.DiameterLabel.Visible = false;
                    this.DiameterValueTextBox.Visible = false;
                    this.WidthLabel.Visible = true;
                    this.WidthValueTextBox.Visible = true;
                    this.DepthLabel.Visible = true;
                    this.DepthValueTextBox.Visible = true;
                    break;
                case FitProfileType.INVALID:
                default:
                    throw new Exception();
            }
        }

        private void Localize()
        {
            this.Icon = CloudWorx.Properties.Resources.CloudWorx;

            // A caller-supplied title wins; the virtual Title is used only when it is null.
            Text = _data.Title ?? Title;
            this.CreateNewTypeCheckBox.Text = ResManager.GetString(CloudWorx.Properties.Resources.CreateNewType);
            this.WidthLabel.Text = ResManager.GetString(CloudWorx.Properties.Resources.Width);
            this.DepthLabel.Text = ResManager.GetString(CloudWorx.Properties.Resources.Depth);
            this.DiameterLabel.Text = ResManager.GetString(Resources.Diameter);
            this.NewTypeNameLabel.Text = ResManager.GetString(CloudWorx.Properties.Resources.NewTypeName);
            this.ButtonOk.Text = ResManager.GetString(Resources.BtnOK);
            this.ButtonCancel.Text = ResManager.GetString(Resources.BtnCancel);
        }

        /// <summary>
        /// Returns "W X D" for Rectangular, for example "80 X 60", and only x for Round, where x
        /// holds the diameter. It throws for any other profile.
        /// </summary>
        string GetSize(PNT2D size)
        {
            Units units = _data.Document.GetUnits();
            string widthStr = RevitVerUtil.FormatLength(units, size.x);
            string depthStr = RevitVerUtil.FormatLength(units, size.y);

            if (_data.FitProfileType == FitProfileType.Rectangular)
            {
                return widthStr + " X " + depthStr;
            }
            else if (_data.FitProfileType == FitProfileType.Round)
            {
                return widthStr;
            }
            else
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Rebuilds the suggested name from the current sizes. Rectangular delegates to
        /// Util.GetFamilySymbolNameToSize. Round formats the diameter in fractional inches for
        /// imperial documents or in millimetres otherwise, then appends " Diameter". Any other
        /// profile clears the box.
        /// </summary>
        private void UpdateTypeName()
        {
            string name = "";

            if (_data.FitProfileType == FitProfileType.Rectangular)
            {
                name = Util.GetFamilySymbolNameToSize(_data.Document, _data.Category,
                    this.ObjectWidth, this.ObjectDepth);
            }
            else if (_data.FitProfileType == FitProfileType.Round)
            {
                bool isInch = _data.Document.DisplayUnitSystem == DisplayUnit.IMPERIAL;
                ForgeTypeId unitForgeTypeId = isInch ? UnitTypeId.FractionalInches : UnitTypeId.Millimeters;
                name = Util.GetFormatedLength(ObjectDiameter, unitForgeTypeId, isInch, true, 1) + " Diameter";
            }

            NewTypeNameTextBox.Text = name;
        }

        private void CreateNewTypeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            BaseFamilySymbolChooseForm.SetCreationOptionSelection(CreateNewType, this.TypesDataGridView,
                this.NewTypeGroupBox);
        }

        /// <summary>
        /// Resizing waits for Load because the rows are added in the constructor, before the grid
        /// is shown.
        /// </summary>
        private void TubeCatalogBaseForm_Load(object sender, EventArgs e)
        {
            this.TypesDataGridView.AutoResizeRows();
            this.TypesDataGridView.AutoResizeColumns();
            this.TypesDataGridView.AutoResizeRowHeadersWidth(DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders);
        }

        private void TubeCatalogBaseForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Cancel or closing the window returns here and leaves SelectedType null.
            if (DialogResult != DialogResult.OK)
            {
                return;
            }

            // With CreateNewType checked nothing is read here; the caller uses the sizes and
            // NewTypeName instead.
            if (!CreateNewType)
            {
                // Relies on row index matching RectObjectDatas order; with no rows selected
                // GetFirstRow returns -1, SelectedType stays null and the dialog counts as cancelled.
                var firstRow = this.TypesDataGridView.Rows.GetFirstRow(DataGridViewElementStates.Selected);
                if (firstRow >= 0)
                {
                    SelectedType = _data.RectObjectDatas[firstRow].Type;
                }
                else
                {
                    DialogResult = DialogResult.Cancel;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Places the width and diameter inputs at the same point. Cancel has CausesValidation off,
        /// so it still works while a box is invalid. The grid allows one full-row selection and no
        /// user-added rows, which keeps row indices aligned with the input list.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(TubeCatalogBaseForm));
            this.NewTypeGroupBox = new System.Windows.Forms.GroupBox();
            this.DiameterLabel = new System.Windows.Forms.Label();
            this.DiameterValueTextBox = new System.Windows.Forms.TextBox();
            this.NewTypeNameLabel = new System.Windows.Forms.Label();
            this.DepthValueTextBox = new System.Windows.Forms.TextBox();
            this.NewTypeNameTextBox = new System.Windows.Forms.TextBox();
            this.DepthLabel = new System.Windows.Forms.Label();
            this.WidthLabel = new System.Windows.Forms.Label();
            this.WidthValueTextBox = new System.Windows.Forms.TextBox();
            this.CreateNewTypeCheckBox = new System.Windows.Forms.CheckBox();
            this.TypesDataGridView = new System.Windows.Forms.DataGridView();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.ButtonOk = new System.Windows.Forms.Button();
            this.ButtonCancel = new System.Windows.Forms.Button();
            this.NewTypeGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TypesDataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // NewTypeGroupBox
            // 
            this.NewTypeGroupBox.Controls.Add(this.DiameterLabel);
            this.NewTypeGroupBox.Controls.Add(this.DiameterValueTextBox);
            this.NewTypeGroupBox.Controls.Add(this.NewTypeNameLabel);
            this.NewTypeGroupBox.Controls.Add(this.DepthValueTextBox);
            this.NewTypeGroupBox.Controls.Add(this.NewTypeNameTextBox);
            this.NewTypeGroupBox.Controls.Add(this.DepthLabel);
            this.NewTypeGroupBox.Controls.Add(this.WidthLabel);
            this.NewTypeGroupBox.Controls.Add(this.WidthValueTextBox);
            this.NewTypeGroupBox.Location = new System.Drawing.Point(11, 32);
            this.NewTypeGroupBox.Margin = new System.Windows.Forms.Padding(2);
            this.NewTypeGroupBox.Name = "NewTypeGroupBox";
            this.NewTypeGroupBox.Padding = new System.Windows.Forms.Padding(2);
            this.NewTypeGroupBox.Size = new System.Drawing.Size(640, 69);
            this.NewTypeGroupBox.TabIndex = 2;
            this.NewTypeGroupBox.TabStop = false;
            // 
            // DiameterLabel
            // 
            this.DiameterLabel.AutoSize = true;
            this.DiameterLabel.Location = new System.Drawing.Point(4, 15);
            this.DiameterLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.DiameterLabel.Name = "DiameterLabel";
            this.DiameterLabel.Size = new System.Drawing.Size(49, 13);
            this.DiameterLabel.TabIndex = 17;
            this.DiameterLabel.Text = "Diameter";
            // 
            // DiameterValueTextBox
            // 
            this.DiameterValueTextBox.Location = new System.Drawing.Point(4, 38);
            this.DiameterValueTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.DiameterValueTextBox.Name = "DiameterValueTextBox";
            this.DiameterValueTextBox.Size = new System.Drawing.Size(100, 20);
            this.DiameterValueTextBox.TabIndex = 3;
            // 
            // NewTypeNameLabel
            // 
            this.NewTypeNameLabel.AutoSize = true;
            this.NewTypeNameLabel.Location = new System.Drawing.Point(263, 15);
            this.NewTypeNameLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.NewTypeNameLabel.Name = "NewTypeNameLabel";
            this.NewTypeNameLabel.Size = new System.Drawing.Size(84, 13);
            this.NewTypeNameLabel.TabIndex = 10;
            this.NewTypeNameLabel.Text = "New type name:";
            // 
            // DepthValueTextBox
            // 
            this.DepthValueTextBox.Location = new System.Drawing.Point(140, 38);
            this.DepthValueTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.DepthValueTextBox.Name = "DepthValueTextBox";
            this.DepthValueTextBox.Size = new System.Drawing.Size(100, 20);
            this.DepthValueTextBox.TabIndex = 4;
            // 
            // NewTypeNameTextBox
            // 
            this.NewTypeNameTextBox.Location = new System.Drawing.Point(266, 38);
            this.NewTypeNameTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.NewTypeNameTextBox.Name = "NewTypeNameTextBox";
            this.NewTypeNameTextBox.Size = new System.Drawing.Size(152, 20);
            this.NewTypeNameTextBox.TabIndex = 5;
            // 
            // DepthLabel
            // 
            this.DepthLabel.AutoSize = true;
            this.DepthLabel.Location = new System.Drawing.Point(137, 15);
            this.DepthLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.DepthLabel.Name = "DepthLabel";
            this.DepthLabel.Size = new System.Drawing.Size(36, 13);
            this.DepthLabel.TabIndex = 15;
            this.DepthLabel.Text = "Depth";
            // 
            // WidthLabel
            // 
            this.WidthLabel.AutoSize = true;
            this.WidthLabel.Location = new System.Drawing.Point(4, 15);
            this.WidthLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.WidthLabel.Name = "WidthLabel";
            this.WidthLabel.Size = new System.Drawing.Size(35, 13);
            this.WidthLabel.TabIndex = 13;
            this.WidthLabel.Text = "Width";
            // 
            // WidthValueTextBox
            // 
            this.WidthValueTextBox.Location = new System.Drawing.Point(4, 38);
            this.WidthValueTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.WidthValueTextBox.Name = "WidthValueTextBox";
            this.WidthValueTextBox.Size = new System.Drawing.Size(99, 20);
            this.WidthValueTextBox.TabIndex = 14;
            // 
            // CreateNewTypeCheckBox
            // 
            this.CreateNewTypeCheckBox.AutoSize = true;
            this.CreateNewTypeCheckBox.Location = new System.Drawing.Point(11, 11);
            this.CreateNewTypeCheckBox.Margin = new System.Windows.Forms.Padding(2);
            this.CreateNewTypeCheckBox.Name = "CreateNewTypeCheckBox";
            this.CreateNewTypeCheckBox.Size = new System.Drawing.Size(103, 17);
            this.CreateNewTypeCheckBox.TabIndex = 1;
            this.CreateNewTypeCheckBox.Text = "Create new type";
            this.CreateNewTypeCheckBox.UseVisualStyleBackColor = true;
            this.CreateNewTypeCheckBox.CheckedChanged += new System.EventHandler(this.CreateNewTypeCheckBox_CheckedChanged);
            // 
            // TypesDataGridView
            // 
            this.TypesDataGridView.AllowUserToAddRows = false;
            this.TypesDataGridView.AllowUserToDeleteRows = false;
            this.TypesDataGridView.AllowUserToResizeRows = false;
            this.TypesDataGridView.BackgroundColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.TypesDataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.TypesDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.TypesDataGridView.Location = new System.Drawing.Point(11, 106);
            this.TypesDataGridView.Margin = new System.Windows.Forms.Padding(2);
            this.TypesDataGridView.MultiSelect = false;
            this.TypesDataGridView.Name = "TypesDataGridView";
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.TypesDataGridView.RowHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.TypesDataGridView.RowHeadersWidth = 51;
            this.TypesDataGridView.RowTemplate.DefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.TypesDataGridView.RowTemplate.DefaultCellStyle.SelectionBackColor = System.Drawing.Color.Gray;
            this.TypesDataGridView.RowTemplate.Height = 24;
            this.TypesDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.TypesDataGridView.Size = new System.Drawing.Size(642, 282);
            this.TypesDataGridView.TabIndex = 6;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // ButtonOk
            // 
            this.ButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ButtonOk.Location = new System.Drawing.Point(495, 393);
            this.ButtonOk.Name = "ButtonOk";
            this.ButtonOk.Size = new System.Drawing.Size(75, 23);
            this.ButtonOk.TabIndex = 9;
            this.ButtonOk.Text = "OK";
            this.ButtonOk.UseVisualStyleBackColor = true;
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.CausesValidation = false;
            this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancel.Location = new System.Drawing.Point(576, 393);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(75, 23);
            this.ButtonCancel.TabIndex = 10;
            this.ButtonCancel.Text = "Cancel";
            this.ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // TubeCatalogBaseForm
            // 
            this.AcceptButton = this.ButtonOk;
            this.CancelButton = this.ButtonCancel;
            this.ClientSize = new System.Drawing.Size(663, 423);
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.ButtonOk);
            this.Controls.Add(this.NewTypeGroupBox);
            this.Controls.Add(this.CreateNewTypeCheckBox);
            this.Controls.Add(this.TypesDataGridView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TubeCatalogBaseForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Select object family symbol";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.TubeCatalogBaseForm_FormClosed);
            this.Load += new System.EventHandler(this.TubeCatalogBaseForm_Load);
            this.NewTypeGroupBox.ResumeLayout(false);
            this.NewTypeGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TypesDataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
