/*
 * A modal dialog that gathers the settings for fitting a floor or roof to an overlap region:
 * overlap type, maximum RMS error, pick type, level, host type, automatic or manual height offset,
 * and top or bottom orientation. The base form drives set-up through the overridden Localize,
 * SetLocalizedToolTips, InitValidators, InitControls and GetControls members. Picking an overlap
 * type refills the type list from the input's floor or roof types, then refreshes the preview
 * image and the foundation-slab note. FitSettings reads the current selections and the validated
 * offset each time it is accessed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using CloudWorx.Properties;
using CloudWorx.Tools.FitOverlap;
using CloudWorx.UI;
using CloudWorx.UIDialog.BaseForms;
using Control = System.Windows.Forms.Control;

namespace CloudWorx.Tools.FitFloor
{
  public class FitOverlapForm : BaseFittingForm
  {
    private readonly FitOverlapFormInput _data;
    /// <summary>
    /// Written only by the validator callback set up in InitValidators. It starts at 0, which
    /// matches the text InitControls puts in OffsetTextBox.
    /// </summary>
    private double _heightOffset;
    private IContainer components;
    private Button ButtonOk;
    private Button ButtonCancel;
    private GroupBox GroupBoxSettings;
    private TextBox MaxRmsErrorTextBox;
    private Label MaxRmsErrorLabel;
    private ErrorProvider errorProvider1;
    private ComboBox PickTypeComboBox;
    private Label SelectPickTypeLabel;
    private ComboBox LevelComboBox;
    private Label SelectLevelLabel;
    private ComboBox TypeComboBox;
    private Label SelectTypeLabel;
    private PictureBox TypePictureBox;
    private CheckBox AutoOffsetCheckBox;
    private TextBox OffsetTextBox;
    private Label HeightOffsetLabel;
    private Label SelectedFloorOnlyHorizontalLabel;
    private ComboBox OverlapTypeComboBox;
    private Label SelectOverlapTypeLabel;
    private ComboBox OrientationComboBox;
    private Label DirectionLabel;

    public FitOverlapForm( FitOverlapFormInput fitFloorFormInput ) :
      base( fitFloorFormInput.Document )
    {
      _data = fitFloorFormInput;
      InitializeComponent();
      // Must follow InitializeComponent, because errorProvider1 and MaxRmsErrorTextBox are created
      // there.
      InitForm( errorProvider1, MaxRmsErrorTextBox );
    }

    /// <summary>
    /// SelectedValue is a tuple's Item1 because InitControls sets ValueMember to it, so this holds
    /// only after OverlapTypes is bound.
    /// </summary>
    public OverlapType OverlapType => (OverlapType) OverlapTypeComboBox.SelectedValue;

    /// <summary>
    /// A new object is built on every read. Orientation is AlongBottoms only when the selection
    /// equals the localized bottom label; any other value gives AlongTops.
    /// </summary>
    public FitOverlapSettings FitSettings => new FitOverlapSettings
    {
      OverlapType = OverlapType,
      PickType = (string) PickTypeComboBox.SelectedItem,
      Level = (Level) LevelComboBox.SelectedItem,
      SelectedType = (HostObjAttributes) TypeComboBox.SelectedItem,
      AutoOffset = AutoOffsetCheckBox.Checked,
      HeightOffset = _heightOffset,
      Orientation =
        Equals( OrientationComboBox.SelectedValue, ResManager.GetString( Resources.UI_FitOverpalBottomLabel ) )
          ? OverlapOrientation.AlongBottoms
          : OverlapOrientation.AlongTops
    };

    /// <summary>
    /// Item1 is the bound value and Item2 the display text. The field is static, so the resource
    /// strings are looked up once per type, not once per form.
    /// </summary>
    private static readonly List<Tuple<OverlapType, string>> OverlapTypes =
      new List<Tuple<OverlapType, string>>
      {
        Tuple.Create( CloudWorx.OverlapType.Floor, ResManager.GetString( Resources.Floor ) ),
        Tuple.Create( CloudWorx.OverlapType.Roof, ResManager.GetString( Resources.Roof ) )
      };

    protected override void Localize()
    {
      Icon = Resources.CloudWorx;
      Text = ResManager.GetString( Resources.FitOverlap );
      GroupBoxSettings.Text = ResManager.GetString( Resources.Settings );
      SelectOverlapTypeLabel.Text = ResManager.GetString( Resources.SelectOverlapType );
      MaxRmsErrorLabel.Text = ResManager.GetString( Resources.MaximumRMSError );
      SelectPickTypeLabel.Text = ResManager.GetString( Resources.SelectPickType );
      SelectLevelLabel.Text = ResManager.GetString( Resources.SelectLevel );
      SelectTypeLabel.Text = ResManager.GetString( Resources.SelectOverlapType );
      AutoOffsetCheckBox.Text = ResManager.GetString( Resources.AutoHeightOffset );
      HeightOffsetLabel.Text = ResManager.GetString( Resources.HeightOffset );
      SelectedFloorOnlyHorizontalLabel.Text = "*" +
                                              ResManager.GetString( Resources.SelectedFloorTypeOnlyHorizontal );
      ButtonOk.Text = ResManager.GetString( Resources.BtnOK );
      ButtonCancel.Text = ResManager.GetString( Resources.BtnCancel );
      DirectionLabel.Text = ResManager.GetString( Resources.UI_FitOverpalDirectionLabel );
    }

    protected override void SetLocalizedToolTips()
    {
      HintToolTip.SetToolTip( MaxRmsErrorTextBox, ResManager.GetString( Resources.HelpRMSError ) );
      HintToolTip.SetToolTip( MaxRmsErrorLabel, ResManager.GetString( Resources.HelpRMSError ) );
      HintToolTip.SetToolTip( HeightOffsetLabel, ResManager.GetString( Resources.HelpHeightOffset ) );
    }

    protected override void InitValidators()
    {
      base.InitValidators();
      // Parses OffsetTextBox with the document's length units and stores the parsed value in
      // _heightOffset. A failed parse shows the invalid-length message on errorProvider1.
      new ValidationHelper<double>( OffsetTextBox, errorProvider1, TryParseLength, v => _heightOffset = v,
        ResManager.GetString( Resources.InvalidLengthValue ) );
    }

    protected override void InitControls()
    {
      OverlapTypeComboBox.ValueMember = "Item1";
      OverlapTypeComboBox.DisplayMember = "Item2";
      OverlapTypeComboBox.DataSource = OverlapTypes;
      // Called directly so the type list and preview are filled even if binding did not raise the
      // event. The handler ignores its arguments.
      OverlapTypeComboBox_SelectedIndexChanged( null!, null! );

      MaxRmsErrorTextBox.Text = _units.FormatLength( MaximumRMSError );
      PickTypeComboBox.DataSource = new List<string>
      {
        ResManager.GetString( Resources.PickTypePickPoint ),
        ResManager.GetString( Resources.PickTypeBox ),
        ResManager.GetString( Resources.PickTypePolygon ),
        ResManager.GetString( Resources.PickTypeCircle )
      };
      PickTypeComboBox.SelectedItem = ResManager.GetString( Resources.PickTypePickPoint );
      LevelComboBox.DataSource = _data.Levels;
      LevelComboBox.DisplayMember = "Name";
      AutoOffsetCheckBox.Checked = false;
      // Setting Checked to false raises no event if it is already false, so the handler is called
      // here to sync the enabled state of the offset controls.
      AutoOffsetCheckBox_CheckedChanged( null!, null! );
      OffsetTextBox.Text = _units.FormatLength( 0 );

      OrientationComboBox.DataSource = new[]
      {
        ResManager.GetString(
          Resources.UI_FitOverpalBottomLabel ),
        ResManager.GetString(
          Resources.UI_FitOverpalTopLabel )
      };
      OrientationComboBox.SelectedItem = ResManager.GetString( Resources.UI_FitOverpalBottomLabel );
    }

    protected override IEnumerable<Control> GetControls()
    {
      return new List<Control>
      {
        OverlapTypeComboBox,
        MaxRmsErrorTextBox,
        PickTypeComboBox,
        LevelComboBox,
        TypeComboBox,
        AutoOffsetCheckBox,
        OffsetTextBox,
        OrientationComboBox
      };
    }

    /// <summary>
    /// Wraps the units call in the parse delegate shape that ValidationHelper needs.
    /// </summary>
    private bool TryParseLength( string text, out double value )
    {
      return _units.TryParseLength( text, out value );
    }

    private void FloorTypeComboBox_SelectedIndexChanged( object? sender, EventArgs? e )
    {
      var selectedType = (HostObjAttributes) TypeComboBox.SelectedItem;
      // The preview is rendered at the picture box's own size.
      TypePictureBox.Image = selectedType.GetPreviewImage( TypePictureBox.Size );

      var selectedFloorType = selectedType as FloorType;
      if( selectedFloorType != null )
      {
        // The note shows only for foundation-slab floor types; every other floor type and every
        // roof type hides it.
        SelectedFloorOnlyHorizontalLabel.Visible = selectedFloorType.IsFoundationSlab;
      }
      else
      {
        SelectedFloorOnlyHorizontalLabel.Visible = false;
      }
    }

    private void AutoOffsetCheckBox_CheckedChanged( object? sender, EventArgs? e )
    {
      // Inverted on purpose: while the automatic offset is checked, manual offset entry is
      // disabled.
      var @checked = !AutoOffsetCheckBox.Checked;
      HeightOffsetLabel.Enabled = @checked;
      OffsetTextBox.Enabled = @checked;
    }

    private void OverlapTypeComboBox_SelectedIndexChanged( object? sender, EventArgs? e )
    {
      if( OverlapType == CloudWorx.OverlapType.Floor )
      {
        // With no floor types, the error is flagged on the combo and in a message box. The early
        // return leaves TypeComboBox bound to whatever it had before and skips the preview
        // refresh.
        if( !_data.FloorTypes.Any() )
        {
          errorProvider1.SetError(
            OverlapTypeComboBox, ResManager.GetString( Resources.NoFloorTypesError ) );
          CrLog.ErrorBox( ResManager.GetString( Resources.Error ),
            ResManager.GetString( Resources.NoFloorTypesError ) );
          return;
        }

        TypeComboBox.DataSource = _data.FloorTypes;
        TypeComboBox.DisplayMember = "Name";
        TypeComboBox.SelectedItem = _data.FloorTypes.First();
      }
      else if( OverlapType == CloudWorx.OverlapType.Roof )
      {
        if( !_data.RoofTypes.Any() )
        {
          errorProvider1.SetError(
            OverlapTypeComboBox, ResManager.GetString( Resources.NoRoofTypesError ) );
          CrLog.ErrorBox( ResManager.GetString( Resources.Error ), ResManager.GetString( Resources.NoRoofTypesError ) );
          return;
        }

        TypeComboBox.DataSource = _data.RoofTypes;
        TypeComboBox.DisplayMember = "Name";
        // Prefers the first roof type with a compound structure wider than 0.1, falling back to
        // the first roof type. For example, with A having no structure, B at 0.05 and C at 0.5, C
        // is chosen.
        var roofType = _data.RoofTypes.FirstOrDefault( v =>
                         v.GetCompoundStructure() is { } cs && cs.GetWidth() > 0.1 ) ??
                       _data.RoofTypes.FirstOrDefault();
        TypeComboBox.SelectedItem = roofType;
      }

      // Refreshes the preview and the note for the selection made above.
      FloorTypeComboBox_SelectedIndexChanged( null, null );
    }

    protected override void Dispose( bool disposing )
    {
      // components owns errorProvider1, so disposing it releases the provider too.
      if( disposing && components != null )
      {
        components.Dispose();
      }

      base.Dispose( disposing );
    }

    /// <summary>
    /// Builds the layout and wires the three event handlers. ButtonCancel has CausesValidation
    /// false, so Cancel can close the dialog while a field is invalid. The literal texts here are
    /// replaced by Localize.
    /// </summary>
    private void InitializeComponent()
    {
#pragma warning disable CA1303 // Do not pass literals as localized parameters
      this.components = (new System.ComponentModel.Container());
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FitOverlapForm));
      ButtonOk = new System.Windows.Forms.Button();
      ButtonCancel = new System.Windows.Forms.Button();
      GroupBoxSettings = new System.Windows.Forms.GroupBox();
      OverlapTypeComboBox = new System.Windows.Forms.ComboBox();
      SelectOverlapTypeLabel = new System.Windows.Forms.Label();
      OffsetTextBox = new System.Windows.Forms.TextBox();
      HeightOffsetLabel = new System.Windows.Forms.Label();
      AutoOffsetCheckBox = new System.Windows.Forms.CheckBox();
      TypePictureBox = new System.Windows.Forms.PictureBox();
      TypeComboBox = new System.Windows.Forms.ComboBox();
      SelectTypeLabel = new System.Windows.Forms.Label();
      LevelComboBox = new System.Windows.Forms.ComboBox();
      SelectLevelLabel = new System.Windows.Forms.Label();
      PickTypeComboBox = new System.Windows.Forms.ComboBox();
      SelectPickTypeLabel = new System.Windows.Forms.Label();
      MaxRmsErrorTextBox = new System.Windows.Forms.TextBox();
      MaxRmsErrorLabel = new System.Windows.Forms.Label();
      errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
      SelectedFloorOnlyHorizontalLabel = new System.Windows.Forms.Label();
      OrientationComboBox = new System.Windows.Forms.ComboBox();
      DirectionLabel = new System.Windows.Forms.Label();
      GroupBoxSettings.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize) (TypePictureBox)).BeginInit();
      ((System.ComponentModel.ISupportInitialize) (errorProvider1)).BeginInit();
      SuspendLayout();
      ButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
      ButtonOk.Location = new System.Drawing.Point(513, 292);
      ButtonOk.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
      ButtonOk.Name = "ButtonOk";
      ButtonOk.Size = new System.Drawing.Size(100, 28);
      ButtonOk.TabIndex = 15;
      ButtonOk.Text = "Ok";
      ButtonOk.UseVisualStyleBackColor = true;
      ButtonCancel.CausesValidation = false;
      ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      ButtonCancel.Location = new System.Drawing.Point(619, 292);
      ButtonCancel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
      ButtonCancel.Name = "ButtonCancel";
      ButtonCancel.Size = new System.Drawing.Size(100, 28);
      ButtonCancel.TabIndex = 16;
      ButtonCancel.Text = "Cancel";
      ButtonCancel.UseVisualStyleBackColor = true;
      GroupBoxSettings.Controls.Add(OrientationComboBox);
      GroupBoxSettings.Controls.Add(DirectionLabel);
      GroupBoxSettings.Controls.Add(OverlapTypeComboBox);
      GroupBoxSettings.Controls.Add(SelectOverlapTypeLabel);
      GroupBoxSettings.Controls.Add(OffsetTextBox);
      GroupBoxSettings.Controls.Add(HeightOffsetLabel);
      GroupBoxSettings.Controls.Add(AutoOffsetCheckBox);
      GroupBoxSettings.Controls.Add(TypePictureBox);
      GroupBoxSettings.Controls.Add(TypeComboBox);
      GroupBoxSettings.Controls.Add(SelectTypeLabel);
      GroupBoxSettings.Controls.Add(LevelComboBox);
      GroupBoxSettings.Controls.Add(SelectLevelLabel);
      GroupBoxSettings.Controls.Add(PickTypeComboBox);
      GroupBoxSettings.Controls.Add(SelectPickTypeLabel);
      GroupBoxSettings.Controls.Add(MaxRmsErrorTextBox);
      GroupBoxSettings.Controls.Add(MaxRmsErrorLabel);
      GroupBoxSettings.Location = new System.Drawing.Point(16, 14);
      GroupBoxSettings.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
      GroupBoxSettings.Name = "GroupBoxSettings";
      GroupBoxSettings.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
      GroupBoxSettings.Size = new System.Drawing.Size(700, 270);
      GroupBoxSettings.TabIndex = 0;
      GroupBoxSettings.TabStop = false;
      GroupBoxSettings.Text = "Settings";
      OverlapTypeComboBox.AllowDrop = true;
      OverlapTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      OverlapTypeComboBox.FormattingEnabled = true;
      OverlapTypeComboBox.Location = new System.Drawing.Point(207, 23);
      OverlapTypeComboBox.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
      OverlapTypeComboBox.Name = "OverlapTypeComboBox";
      OverlapTypeComboBox.Size = new System.Drawing.Size(264, 24);
      OverlapTypeComboBox.TabIndex = 2;
      OverlapTypeComboBox.SelectedIndexChanged += OverlapTypeComboBox_SelectedIndexChanged;
      SelectOverlapTypeLabel.AutoSize = true;
      SelectOverlapTypeLabel.Location = new System.Drawing.Point(7, 26);
      SelectOverlapTypeLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      SelectOverlapTypeLabel.Name = "SelectOverlapTypeLabel";
      SelectOverlapTypeLabel.Size = new System.Drawing.Size(129, 17);
      SelectOverlapTypeLabel.TabIndex = 1;
      SelectOverlapTypeLabel.Text = "Select overlap type";
      OffsetTextBox.Location = new System.Drawing.Point(207, 240);
      OffsetTextBox.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
      OffsetTextBox.Name = "OffsetTextBox";
      OffsetTextBox.Size = new System.Drawing.Size(264, 22);
      OffsetTextBox.TabIndex = 13;
      HeightOffsetLabel.AutoSize = true;
      HeightOffsetLabel.Location = new System.Drawing.Point(7, 242);
      HeightOffsetLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      HeightOffsetLabel.Name = "HeightOffsetLabel";
      HeightOffsetLabel.Size = new System.Drawing.Size(88, 17);
      HeightOffsetLabel.TabIndex = 13;
      HeightOffsetLabel.Text = "Height offset";
      AutoOffsetCheckBox.AutoSize = true;
      AutoOffsetCheckBox.Location = new System.Drawing.Point(11, 213);
      AutoOffsetCheckBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
      AutoOffsetCheckBox.Name = "AutoOffsetCheckBox";
      AutoOffsetCheckBox.Size = new System.Drawing.Size(141, 21);
      AutoOffsetCheckBox.TabIndex = 12;
      AutoOffsetCheckBox.Text = "Auto height offset";
      AutoOffsetCheckBox.UseVisualStyleBackColor = true;
      AutoOffsetCheckBox.CheckedChanged += AutoOffsetCheckBox_CheckedChanged;
      TypePictureBox.Location = new System.Drawing.Point(525, 34);
      TypePictureBox.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
      TypePictureBox.Name = "TypePictureBox";
      TypePictureBox.Size = new System.Drawing.Size(160, 144);
      TypePictureBox.TabIndex = 11;
      TypePictureBox.TabStop = false;
      TypeComboBox.AllowDrop = true;
      TypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      TypeComboBox.FormattingEnabled = true;
      TypeComboBox.Location = new System.Drawing.Point(207, 146);
      TypeComboBox.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
      TypeComboBox.Name = "TypeComboBox";
      TypeComboBox.Size = new System.Drawing.Size(264, 24);
      TypeComboBox.TabIndex = 10;
      TypeComboBox.SelectedIndexChanged += FloorTypeComboBox_SelectedIndexChanged;
      SelectTypeLabel.AutoSize = true;
      SelectTypeLabel.Location = new System.Drawing.Point(7, 149);
      SelectTypeLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      SelectTypeLabel.Name = "SelectTypeLabel";
      SelectTypeLabel.Size = new System.Drawing.Size(78, 17);
      SelectTypeLabel.TabIndex = 9;
      SelectTypeLabel.Text = "Select type";
      LevelComboBox.AllowDrop = true;
      LevelComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      LevelComboBox.FormattingEnabled = true;
      LevelComboBox.Location = new System.Drawing.Point(207, 114);
      LevelComboBox.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
      LevelComboBox.Name = "LevelComboBox";
      LevelComboBox.Size = new System.Drawing.Size(264, 24);
      LevelComboBox.TabIndex = 8;
      SelectLevelLabel.AutoSize = true;
      SelectLevelLabel.Location = new System.Drawing.Point(7, 117);
      SelectLevelLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      SelectLevelLabel.Name = "SelectLevelLabel";
      SelectLevelLabel.Size = new System.Drawing.Size(85, 17);
      SelectLevelLabel.TabIndex = 7;
      SelectLevelLabel.Text = "Select Level";
      PickTypeComboBox.AllowDrop = true;
      PickTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      PickTypeComboBox.FormattingEnabled = true;
      PickTypeComboBox.Location = new System.Drawing.Point(207, 82);
      PickTypeComboBox.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
      PickTypeComboBox.Name = "PickTypeComboBox";
      PickTypeComboBox.Size = new System.Drawing.Size(264, 24);
      PickTypeComboBox.TabIndex = 5;
      SelectPickTypeLabel.AutoSize = true;
      SelectPickTypeLabel.Location = new System.Drawing.Point(7, 85);
      SelectPickTypeLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      SelectPickTypeLabel.Name = "SelectPickTypeLabel";
      SelectPickTypeLabel.Size = new System.Drawing.Size(109, 17);
      SelectPickTypeLabel.TabIndex = 5;
      SelectPickTypeLabel.Text = "Select PickType";
      MaxRmsErrorTextBox.Location = new System.Drawing.Point(207, 54);
      MaxRmsErrorTextBox.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
      MaxRmsErrorTextBox.Name = "MaxRmsErrorTextBox";
      MaxRmsErrorTextBox.Size = new System.Drawing.Size(264, 22);
      MaxRmsErrorTextBox.TabIndex = 4;
      MaxRmsErrorLabel.AutoSize = true;
      MaxRmsErrorLabel.Location = new System.Drawing.Point(7, 56);
      MaxRmsErrorLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      MaxRmsErrorLabel.Name = "MaxRmsErrorLabel";
      MaxRmsErrorLabel.Size = new System.Drawing.Size(136, 17);
      MaxRmsErrorLabel.TabIndex = 3;
      MaxRmsErrorLabel.Text = "Maximum RMS Error";
      errorProvider1.ContainerControl = this;
      SelectedFloorOnlyHorizontalLabel.AutoSize = true;
      SelectedFloorOnlyHorizontalLabel.Location = new System.Drawing.Point(26, 299);
      SelectedFloorOnlyHorizontalLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      SelectedFloorOnlyHorizontalLabel.Name = "SelectedFloorOnlyHorizontalLabel";
      SelectedFloorOnlyHorizontalLabel.Size = new System.Drawing.Size(396, 17);
      SelectedFloorOnlyHorizontalLabel.TabIndex = 14;
      SelectedFloorOnlyHorizontalLabel.Text = "*Selected foundation floor type supports only horizontal floors";
      OrientationComboBox.AllowDrop = true;
      OrientationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      OrientationComboBox.FormattingEnabled = true;
      OrientationComboBox.Location = new System.Drawing.Point(207, 178);
      OrientationComboBox.Margin = new System.Windows.Forms.Padding(4);
      OrientationComboBox.Name = "OrientationComboBox";
      OrientationComboBox.Size = new System.Drawing.Size(264, 24);
      OrientationComboBox.TabIndex = 11;
      DirectionLabel.AutoSize = true;
      DirectionLabel.Location = new System.Drawing.Point(7, 181);
      DirectionLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      DirectionLabel.Name = "DirectionLabel";
      DirectionLabel.Size = new System.Drawing.Size(78, 17);
      DirectionLabel.TabIndex = 14;
      DirectionLabel.Text = "Direction";
      AcceptButton = ButtonOk;
      AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      CancelButton = ButtonCancel;
      ClientSize = new System.Drawing.Size(732, 332);
      Controls.Add(SelectedFloorOnlyHorizontalLabel);
      Controls.Add(GroupBoxSettings);
      Controls.Add(ButtonCancel);
      Controls.Add(ButtonOk);
      FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
      Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "FitOverlapForm";
      StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      Text = "Fit Overlap";
      GroupBoxSettings.ResumeLayout(false);
      GroupBoxSettings.PerformLayout();
      ((System.ComponentModel.ISupportInitialize) (TypePictureBox)).EndInit();
      ((System.ComponentModel.ISupportInitialize) (errorProvider1)).EndInit();
      ResumeLayout(false);
      PerformLayout();
#pragma warning restore CA1303 // Do not pass literals as localized parameters
    }
  }
}
