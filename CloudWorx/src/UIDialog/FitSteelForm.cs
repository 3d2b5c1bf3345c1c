/*
 * Dialog that collects the options for fitting steel members to point data: section type, an
 * optional steel catalog standard, the maximum RMS error, the placement level, optional vertical
 * limits and an optional camber. The constructor builds the controls, fills two static maps
 * between catalog file names and localized display names, and then passes the error provider and
 * RMS text box to the base form's InitForm. The overridden hooks fill the lists, attach
 * validators, load saved defaults and write the section type and catalog back to FitParameters.
 * The validators store parsed numbers in private fields, which the VerticalSteelSettings and
 * CamberDistance getters read. Changing the section type rescans that type's catalog folder,
 * rebuilds the standard list and refreshes the family preview image.
 */
using Autodesk.Revit.DB;
using CloudWorx.UI;
using CloudWorx.UIDialog.BaseForms;
using CloudWorx.UIDialog.WindowsData.FitSteelWindow;
using SelviZa.CloudWorx;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WinForm = System.Windows.Forms;
using Resources = CloudWorx.Properties.Resources;

namespace CloudWorx.UIDialog
{
    /// <summary>
    /// Constructs a FitSteelForm:
    /// Displays options to fit planes on CloudWorx points to create Steel Family in Revit.
    /// All the fields are initialized with default values (metric/English units).
    /// The values of the fields are the input given by the user.
    /// </summary>
    internal class FitSteelForm : BaseFittingForm
    {
        #region Localizing  Catalog Name
        /// <summary>
        /// Static, so all instances share it; maps a catalog file name such as "Canada" to the
        /// localized string shown in StandardCombobox.
        /// </summary>
        static private Dictionary<string, string> _MapStandardsToLocal = new Dictionary<string, string>();
        /// <summary>
        /// Reverse of _MapStandardsToLocal: turns a localized display string back into the catalog
        /// file name used by FitParameters.
        /// </summary>
        static private Dictionary<string, string> _MapStandardsFrLocal = new Dictionary<string, string>();
        private void InitStandards()
        {
            // Only the reverse map is checked, but both maps are filled together, so they are
            // filled once per process. If two resources give the same localized string, the later
            // assignment to the reverse map wins.
            if (_MapStandardsFrLocal.Count == 0)
            {
                _MapStandardsToLocal["Australia"] = CwUtil.RscGetString(IDS.SteelAustralia);
                _MapStandardsToLocal["Britain"] = CwUtil.RscGetString(IDS.SteelBritan);
                _MapStandardsToLocal["Canada"] = CwUtil.RscGetString(IDS.SteelCanada);
                _MapStandardsToLocal["China"] = CwUtil.RscGetString(IDS.SteelChina);
                _MapStandardsToLocal["Europe"] = CwUtil.RscGetString(IDS.SteelEurope);
                _MapStandardsToLocal["India"] = CwUtil.RscGetString(IDS.SteelIndia);
                _MapStandardsToLocal["Japan"] = CwUtil.RscGetString(IDS.SteelJapan);
                _MapStandardsToLocal["Russia"] = CwUtil.RscGetString(IDS.SteelRussia);
                _MapStandardsToLocal["SouthAfrica"] = CwUtil.RscGetString(IDS.SteelSouthAfrica);
                _MapStandardsToLocal["UnitedStates"] = CwUtil.RscGetString(IDS.SteelUniteStates);
                _MapStandardsFrLocal[CwUtil.RscGetString(IDS.SteelAustralia)] = "Australia";
                _MapStandardsFrLocal[CwUtil.RscGetString(IDS.SteelBritan)] = "Britain";
                _MapStandardsFrLocal[CwUtil.RscGetString(IDS.SteelCanada)] = "Canada";
                _MapStandardsFrLocal[CwUtil.RscGetString(IDS.SteelChina)] = "China";
                _MapStandardsFrLocal[CwUtil.RscGetString(IDS.SteelEurope)] = "Europe";
                _MapStandardsFrLocal[CwUtil.RscGetString(IDS.SteelIndia)] = "India";
                _MapStandardsFrLocal[CwUtil.RscGetString(IDS.SteelJapan)] = "Japan";
                _MapStandardsFrLocal[CwUtil.RscGetString(IDS.SteelRussia)] = "Russia";
                _MapStandardsFrLocal[CwUtil.RscGetString(IDS.SteelSouthAfrica)] = "SouthAfrica";
                _MapStandardsFrLocal[CwUtil.RscGetString(IDS.SteelUniteStates)] = "UnitedStates";
            }
        }
        /// <summary>
        /// A name with no entry, such as a catalog file outside the ten mapped standards, is
        /// returned unchanged, so it is shown by its raw file name.
        /// </summary>
        static private string StandardToLocal(string name)
        {
            string name_local;
            if (_MapStandardsToLocal.TryGetValue(name, out name_local))
            {
                return name_local;
            }
            return name;
        }
        /// <summary>
        /// Same fallback as StandardToLocal: an unmapped display string is taken to already be the
        /// file name, so the round trip holds for unlisted catalogs.
        /// </summary>
        static private string StandardFrLocal(string name)
        {
            string name_local;
            if (_MapStandardsFrLocal.TryGetValue(name, out name_local))
            {
                return name_local;
            }
            return name;
        }
        #endregion Localizing Catalog Name

        #region State
        /// <summary>
        /// File names, without directory, found in the catalog folder for the current section type;
        /// replaced by each GetStandards call.
        /// </summary>
        string[] _Standards = new string[] { };
        /// <summary>
        /// Filled by the elevation validators and defaulted in InitDefaultValues. It is read only
        /// when the Elevations option is chosen.
        /// </summary>
        double _bottomElevation = 0.0;
        double _topElevation = 0.0;
        /// <summary>
        /// Written only by the camber validator; CamberDistance hides it (returns 0) while the
        /// camber box is unchecked.
        /// </summary>
        double _camberDistance;
        private readonly FitSteelFormInput _data;
        /// <summary>
        /// Null when the combo has no selection, because of the as-cast; ValidateLevels checks for
        /// that.
        /// </summary>
        private Level _topLevel
        {
            get { return TopLevelComboBox.SelectedItem as Level; }
        }
        private Level _bottomLevel
        {
            get { return BottomLevelComboBox.SelectedItem as Level; }
        }
        #endregion State

        public FitSteelForm(FitSteelFormInput data)
            : base(data.Document)
        {
            this._data = data;

            // Must run first: errorProvider1 and MaximumRMSErrorTextBox are created here and
            // handed to InitForm below.
            InitializeComponent();
            // Runs before InitForm so that the Standard getter and setter translate names once
            // defaults are loaded.
            InitStandards();            
            InitForm(errorProvider1, MaximumRMSErrorTextBox);
        }

        #region Properties
        [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public string SectionType
        {
            get { return SectionTypeCombobox.Text; }
            set { SectionTypeCombobox.Text = value; }
        }
        [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public string Standard
        {
            // The getter returns the catalog file name, not the shown text, so callers and
            // FitParameters never see localized strings.
            get { return StandardFrLocal(StandardCombobox.Text); }
            set { StandardCombobox.Text = StandardToLocal(value); }
        }
        [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public bool UseCatalog
        {
            get { return UseCatalogCheckBox.Checked; }
            set { UseCatalogCheckBox.Checked = value; }
        }
        #endregion Properties
       
        #region GetProperties
        public double CamberDistance
        {
            get
            {
                // Returns 0 while camber is off, even if a non-zero distance was entered earlier.
                if (!CamberedCheckBox.Checked) return 0.0;
                return _camberDistance;
            }
        }
        public Level SelectedLevel
        {
            get { return LevelComboBox.SelectedItem as Level; }
        }
        public bool AlignSteelElement
        {
            get { return AlignSteelElementCheckBox.Checked; }
        }
        public bool CamberDirection
        {
            // True when the first entry is selected; InitControls adds the "Up" resource string
            // first and "Down" second.
            get { return CamberDirectionComboBox.SelectedIndex == 0; }
        }
        public VerticalSteelSettings VerticalSteelSettings
        {
            get
            {
                // Builds a new settings object on each read. With the Levels option on, both level
                // combos need a selection, because their Elevation is read through _topLevel and
                // _bottomLevel. Otherwise the last validated text-box elevations are used.
                return new VerticalSteelSettings(
                    VerticalSteelSettingsCheckBox.Checked,
                    SettingsLevelRadioButton.Checked ? _topLevel.Elevation : _topElevation,
                    SettingsLevelRadioButton.Checked ? _bottomLevel.Elevation : _bottomElevation);
            }
        }
        #endregion GetProperties

        #region InitFormCtrls
        protected override void Localize()
        {
            Icon = Resources.CloudWorx;
            MaximumErorGroupBox.Text = ResManager.GetString(Resources.MaximumRMSError);
            SectionTypeGroupBox.Text = ResManager.GetString(Resources.SectionType);
            UseCatalogCheckBox.Text = ResManager.GetString(Resources.UseSteelCatalog);           
            this.Text = ResManager.GetString(Resources.FitSteel);
            LevelGroupBox.Text = ResManager.GetString(Resources.SelectLevel);
            ButtonOk.Text = ResManager.GetString(Resources.BtnOK);
            ButtonCancel.Text = ResManager.GetString(Resources.BtnCancel);
            AlignSteelElementCheckBox.Text = ResManager.GetString(Resources.AlignSteelCheckboxText);

            VerticalSteelSettingsCheckBox.Text = ResManager.GetString(Resources.UI_FitSteel_VerticalSteelSettingsCheckBox);
            VerticalSteelSettingsGroupBox.Text = ResManager.GetString(Resources.UI_FitSteel_VerticalSteelSettingsGroupBox);
            SettingsLevelRadioButton.Text = ResManager.GetString(Resources.UI_FitSteel_Levels);
            SettingsElevationsRadioButton.Text = ResManager.GetString(Resources.UI_FitSteel_Elevations);

            CamberedCheckBox.Text = ResManager.GetString(Resources.UI_FitSteelCamber);
            CamberedGroupBox.Text = ResManager.GetString(Resources.UI_FitSteelCamberDistance);
        }

        /// <summary>
        /// Each elevation text box gets two helpers: a plain length check and one that also
        /// enforces bottom below top. Both write the same field.
        /// </summary>
        protected override void InitValidators()
        {
            base.InitValidators();

            ValidationHelper<double> bottomElevationValidationHelper = new ValidationHelper<double>(
                BottomElevationTextBox,
                errorProvider1,
                ValidateInputBottomElevation,
                (double elevation) => { _bottomElevation = elevation;},
                "Invalid input"
                );

            ValidationHelper<double> topElevationValidationHelper = new ValidationHelper<double>(
                TopElevationTextBox,
                errorProvider1,
                ValidateInputTopElevation,
                (double elevation) => { _topElevation = elevation; },
                "Invalid input"
                );

            #region Vertical Settings
            // Compares against the other bound's last accepted value. With _topElevation at 1.0,
            // entering 1.0 as the bottom fails because 1.0 >= 1.0, while 0.5 passes and is stored.
            ValidationHelper<double> bottomElevationValidationHelperVerticalSteelSettings = new ValidationHelper<double>(
                BottomElevationTextBox,
                errorProvider1,
                ValidateInputBottomElevationVerticalSteelSettings,
                (double elevation) => { _bottomElevation = elevation; },
                ResManager.GetString(Resources.UI_ValidationMessage_Elevation)
                );

            ValidationHelper<double> topElevationValidationHelperVerticalSteelSettings = new ValidationHelper<double>(
                TopElevationTextBox,
                errorProvider1,
                ValidateInputTopElevationVerticalSteelSettings,
                (double elevation) => { _topElevation = elevation; },
                ResManager.GetString(Resources.UI_ValidationMessage_Elevation)
                );
            #endregion Vertical Settings

            // Accepts any length from 0 up, so a negative camber is rejected; the up or down
            // choice carries the direction.
            ValidationHelper<double> camberedValidationHelper = new ValidationHelper<double>(
                CamberedTextBox,
                errorProvider1,
                ValidateInputCamberedDistance,
                (double distance) => { _camberDistance = distance; },
                "Invalid input"
                );
        }

        protected override void InitControls()
        {
            // The section type names here must match what CatalogUtility.SecTypeFromName expects,
            // because SectionType returns this text.
            SectionTypeCombobox.Items.AddRange(new object[]
                {
                    ResManager.GetString(Resources.SecTypeWideFlange),
                    ResManager.GetString(Resources.SecTypeTee),
                    ResManager.GetString(Resources.SecTypeChannel),
                    ResManager.GetString(Resources.SecTypeRectangularTube),
                    ResManager.GetString(Resources.SecTypeAngle)
                });
            // Moving from no selection to index 0 raises SelectedIndexChanged, so OnChangeSecType
            // runs here. It scans the catalog folder and loads a preview, which needs a matching
            // entry in _data.Families.
            SectionTypeCombobox.SelectedIndex = 0;
            MaximumRMSErrorTextBox.Text = RevitVerUtil.FormatLength(_units, MaximumRMSError);

            // The same Level objects go into all three combos; DisplayMember "Name" sets the text
            // each one shows.
            foreach (var level in _data.Levels)
            {
                LevelComboBox.Items.Add(level);
                TopLevelComboBox.Items.Add(level);
                BottomLevelComboBox.Items.Add(level);
            }

            LevelComboBox.DisplayMember = "Name";
            // Needs at least one level; index 0 on an empty list throws.
            LevelComboBox.SelectedIndex = 0;

            TopLevelComboBox.DisplayMember = "Name";
            // Selects the first level with the highest elevation; for levels at 0, 3 and 3 this is
            // index 1. Setting the index raises VerticalSettingsLevelChanged, but the bottom combo
            // has no selection yet, so that check does nothing.
            TopLevelComboBox.SelectedIndex = _data.Levels.FindIndex((i) => i.Elevation == _data.Levels.Max((l) => l.Elevation));

            BottomLevelComboBox.DisplayMember = "Name";
            // With a single level, top and bottom are the same level, so the ValidateLevels call
            // below flags an error and disables OK.
            BottomLevelComboBox.SelectedIndex = _data.Levels.FindIndex((i) => i.Elevation == _data.Levels.Min((l) => l.Elevation));

            // Explicit check, because only now are both combos selected.
            ValidateLevels();

            StandardCombobox.Enabled = UseCatalog;

            VerticalSteelSettingsCheckBox.Checked = false;
            SettingsLevelRadioButton.Checked = true;
            // Calling the handlers directly keeps the group box's enabled state, the labels and
            // which inputs are visible in step with the settings, even when an assignment leaves a
            // value unchanged and raises no event.
            VerticalSteelSettingsCheckBoxCheckedChanged(this, EventArgs.Empty);
            VerticalSettingsRadioButtonChanged(this, EventArgs.Empty);

            CamberedCheckBox.Checked = false;
            CamberDirectionComboBox.Items.AddRange(new object[]
            {
                ResManager.GetString(Resources.UI_FitSteel_Up),
                ResManager.GetString(Resources.UI_FitSteel_Down)
            });
            CamberDirectionComboBox.SelectedIndex = 0;

            // Same reason as above: unchecking an already unchecked box raises no CheckedChanged,
            // so the camber inputs are disabled directly.
            CamberDirectionComboBox.Enabled = CamberedCheckBox.Checked;
            CamberedTextBox.Enabled = CamberedCheckBox.Checked;
        }

        protected override IEnumerable<Control> GetControls()
        {
            // Lists the input controls for the base form to use.
            return new List<Control>()
            {
                SectionTypeCombobox,    UseCatalogCheckBox,
                StandardCombobox,       MaximumRMSErrorTextBox,
                LevelComboBox,          AlignSteelElementCheckBox,
                VerticalSteelSettingsCheckBox, SettingsLevelRadioButton,
                SettingsElevationsRadioButton, TopLevelComboBox,
                BottomLevelComboBox,    TopElevationTextBox,
                BottomElevationTextBox, CamberedCheckBox,
                CamberedTextBox, CamberDirectionComboBox
            };
        }

        protected override void InitDefaultValues()
        {
            base.InitDefaultValues();

            // Restores the saved section type. GetStandards first scans the type still shown from
            // InitControls; if setting SectionType changes the selection, OnChangeSecType rescans.
            int sectypeIndex = FitParameters.SecType;
            GetStandards();
            this.SectionType = CatalogUtility.SecTypeNameOf(sectypeIndex);
            this.Standard = FitParameters.GetSecCatalog(FitParameters.SecType);
            // An empty saved catalog means catalog use is off; SaveParameters stores "" for that
            // case.
            this.UseCatalog = (this.Standard.Length > 0);

            // The fields are set directly alongside the texts so the getters have the default 0
            // and 1 before any validation runs. The camber field keeps its default of 0 to match
            // the "0" text.
            this.BottomElevationTextBox.Text = RevitVerUtil.FormatLength(_units, 0.0);
            this._bottomElevation = 0.0;
            this.TopElevationTextBox.Text = RevitVerUtil.FormatLength(_units, 1.0);
            this.CamberedTextBox.Text = RevitVerUtil.FormatLength(_units, 0.0);            
            this._topElevation = 1.0;
        }
        protected override void SaveParameters()
        {
            FitParameters.SecType = CatalogUtility.SecTypeFromName(SectionType);
            // Stores the catalog file name, or "" when the catalog is off, for the section type
            // just saved, before the base saves its own values.
            FitParameters.SetSecCatalog(FitParameters.SecType, UseCatalog ? Standard : "");
            base.SaveParameters();
        }
        #endregion InitFormCtrls

        private void GetStandards()
        {
            // Directory.GetFiles throws if the catalog folder for this type does not exist. File
            // order is whatever the file system returns.
            var catPath = CwApi.GetSteelCatalogPath(CatalogUtility.SecTypeFromName(SectionType));
            _Standards = Directory.GetFiles(catPath);
            for (int i = 0; i < _Standards.Length; i++)
            {
                // Keeps the extension, if any, so these names must match the map keys exactly to
                // be localized.
                _Standards[i] = Path.GetFileName(_Standards[i]);
            }
        }
        private void UpdateStandards()
        {
            // Read before Clear, because clearing the items wipes the combo's text.
            string old = StandardFrLocal(StandardCombobox.Text);
            StandardCombobox.Items.Clear();
            foreach (string name in _Standards)
            {
                StandardCombobox.Items.Add(StandardToLocal(name));
            }
            foreach (string name in _Standards)
            {
                // Keeps the previous standard if the new type has a file with that name. For
                // example, Europe chosen for one type stays chosen after switching to a type that
                // also has a Europe file.
                if (name == old)
                {
                    this.Standard = name;
                    return;
                }
            }
            // Otherwise falls back to the first file, or "" when the folder is empty.
            Standard = _Standards.Length > 0 ? _Standards[0] : "";
        }
        private void OnChangeSecType(object sender, EventArgs e)
        {
            GetStandards();
            UpdateStandards();
            UpdateFamilyImage();
        }
        private void UpdateFamilyImage()
        {
            int sectionType = CatalogUtility.SecTypeFromName(SectionType);
            // Single throws unless exactly one family tuple has this section type in Item2.
            var family = _data.Families.Single((v) => v.Item2 == sectionType).Item1;            
            FamilyPictureBox.Image = family.GetPreviewImage(FamilyPictureBox.Size);
        }

        private void OnCheckUseCatalog(object sender, EventArgs e)
        {
            // The standard list stays filled while disabled, so re-checking the box restores the
            // last choice.
            StandardCombobox.Enabled = UseCatalog;
        }

        private bool ValidateInputBottomElevation(string text, out double value)
        {
            return WinFormUtil.TrySetLength(text, _units, out value);
        }
        private bool ValidateInputTopElevation(string text, out double value)
        {
            return WinFormUtil.TrySetLength(text, _units, out value);
        }
        #region Vertical Steel Settings
        private bool ValidateInputBottomElevationVerticalSteelSettings(string text, out double value)
        {
            // NaN is left in value when the input is rejected; the helper stores nothing then.
            value = double.NaN;
            double tmpValue;
            if (!WinFormUtil.TrySetLength(text, _units, out tmpValue)) return false;
            // Bottom must be strictly below the last accepted top elevation.
            if (tmpValue >= _topElevation) return false;
            value = tmpValue;
            return true;
        }
        private bool ValidateInputTopElevationVerticalSteelSettings(string text, out double value)
        {
            value = double.NaN;
            double tmpValue;
            if (!WinFormUtil.TrySetLength(text, _units, out tmpValue)) return false;
            // Top must be strictly above the last accepted bottom elevation.
            if (tmpValue <= _bottomElevation) return false;
            value = tmpValue;
            return true;
        }
        private void VerticalSteelSettingsCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            VerticalSteelSettingsGroupBox.Enabled = VerticalSteelSettingsCheckBox.Checked;
        }
        private void VerticalSettingsRadioButtonChanged(object sender, EventArgs e)
        {
            if (SettingsLevelRadioButton.Checked)
            {
                BottomLevelLabel.Text = ResManager.GetString(Resources.UI_FitSteel_BottomLevel);
                TopLevelLabel.Text = ResManager.GetString(Resources.UI_FitSteel_TopLevel);
            }
            else
            {
                BottomLevelLabel.Text = ResManager.GetString(Resources.UI_FitSteel_BottomElevation);
                TopLevelLabel.Text = ResManager.GetString(Resources.UI_FitSteel_TopElevation);
            }

            // Level combos and elevation text boxes sit in the same spots, so only one pair is
            // visible at a time.
            SetVerticalSettingsVisible(SettingsLevelRadioButton.Checked);
        }
        private void VerticalSettingsLevelChanged(object sender, EventArgs e)
        {
            ValidateLevels();
        }

        private void SetVerticalSettingsVisible(bool isLevelOptionsVisible)
        {
            TopLevelComboBox.Visible = isLevelOptionsVisible;
            BottomLevelComboBox.Visible = isLevelOptionsVisible;
            TopElevationTextBox.Visible = !isLevelOptionsVisible;
            BottomElevationTextBox.Visible = !isLevelOptionsVisible;
        }

        private void ValidateLevels()
        {
            if (_topLevel != null && _bottomLevel != null)
            {
                // Equal elevations also fail, so a beam needs a non-zero vertical span. The error
                // is shown only on the top combo.
                if (_bottomLevel.Elevation >= _topLevel.Elevation)
                {
                    errorProvider1.SetError(TopLevelComboBox, ResManager.GetString(Resources.FailedToSetWallLevel));
                    ButtonOk.Enabled = false;
                } else
                {
                    errorProvider1.SetError(TopLevelComboBox, string.Empty);
                    // Clearing the error does not by itself enable OK; EnableOkButton checks both
                    // level combos first.
                    EnableOkButton();
                }
            }
        }
        private void EnableOkButton()
        {            
            // Only the two level combos are checked here; other validators' errors are not
            // consulted.
            if(errorProvider1.GetError(TopLevelComboBox).Length == 0 && errorProvider1.GetError(BottomLevelComboBox).Length == 0)
            {
                ButtonOk.Enabled = true;
            }
        }

        #endregion Vertical Steel Settings

        #region Camber

        private void OnCheckCamberedCheckBox(object sender, EventArgs e)
        {
            // Enables or disables direction and distance together with the camber box;
            // CamberDistance separately returns 0 while it is unchecked.
            CamberDirectionComboBox.Enabled = CamberedCheckBox.Checked;
            CamberedTextBox.Enabled = CamberedCheckBox.Checked;
        }
        private bool ValidateInputCamberedDistance(string text, out double value)
        {
            return WinFormUtil.TrySetInRange(text, _units, 0, double.MaxValue, out value, true);
        }
        #endregion Camber        

        #region Init Windows Form

        /// <summary>
        /// Owns errorProvider1 and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Releases all resources used by the Form.
        /// </summary>
        /// <param name="disposing">true if the managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializing each UI controls.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FitSteelForm));           
            this.MaximumRMSErrorTextBox = new System.Windows.Forms.TextBox();
            this.ButtonOk = new System.Windows.Forms.Button();
            this.ButtonCancel = new System.Windows.Forms.Button();
            this.SectionTypeCombobox = new System.Windows.Forms.ComboBox();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.MaximumErorGroupBox = new System.Windows.Forms.GroupBox();
            this.SectionTypeGroupBox = new System.Windows.Forms.GroupBox();
            this.FamilyPictureBox = new System.Windows.Forms.PictureBox();
            this.UseCatalogCheckBox = new System.Windows.Forms.CheckBox();
            this.StandardCombobox = new System.Windows.Forms.ComboBox();
            this.LevelComboBox = new System.Windows.Forms.ComboBox();
            this.LevelGroupBox = new System.Windows.Forms.GroupBox();
            this.AlignSteelElementCheckBox = new System.Windows.Forms.CheckBox();
            this.VerticalSteelSettingsCheckBox = new System.Windows.Forms.CheckBox();
            this.VerticalSteelSettingsGroupBox = new System.Windows.Forms.GroupBox();
            this.TopElevationTextBox = new System.Windows.Forms.TextBox();
            this.BottomElevationTextBox = new System.Windows.Forms.TextBox();
            this.TopLevelLabel = new System.Windows.Forms.Label();
            this.TopLevelComboBox = new System.Windows.Forms.ComboBox();
            this.BottomLevelLabel = new System.Windows.Forms.Label();
            this.BottomLevelComboBox = new System.Windows.Forms.ComboBox();
            this.SettingsElevationsRadioButton = new System.Windows.Forms.RadioButton();
            this.SettingsLevelRadioButton = new System.Windows.Forms.RadioButton();
            this.CamberedCheckBox = new System.Windows.Forms.CheckBox();
            this.CamberedGroupBox = new System.Windows.Forms.GroupBox();
            this.CamberDirectionComboBox = new System.Windows.Forms.ComboBox();
            this.CamberedTextBox = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.MaximumErorGroupBox.SuspendLayout();
            this.SectionTypeGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.FamilyPictureBox)).BeginInit();
            this.LevelGroupBox.SuspendLayout();
            this.VerticalSteelSettingsGroupBox.SuspendLayout();
            this.CamberedGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // MaximumRMSErrorTextBox
            // 
            this.MaximumRMSErrorTextBox.Location = new System.Drawing.Point(8, 19);
            this.MaximumRMSErrorTextBox.Name = "MaximumRMSErrorTextBox";
            this.MaximumRMSErrorTextBox.Size = new System.Drawing.Size(121, 20);
            this.MaximumRMSErrorTextBox.TabIndex = 5;
            this.MaximumRMSErrorTextBox.Text = "0.006";
            // 
            // ButtonOk
            // 
            this.ButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ButtonOk.Location = new System.Drawing.Point(14, 613);
            this.ButtonOk.Name = "ButtonOk";
            this.ButtonOk.Size = new System.Drawing.Size(106, 20);
            this.ButtonOk.TabIndex = 28;
            this.ButtonOk.Text = "OK";
            this.ButtonOk.UseVisualStyleBackColor = true;
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.CausesValidation = false;
            this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancel.Location = new System.Drawing.Point(131, 613);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(111, 20);
            this.ButtonCancel.TabIndex = 29;
            this.ButtonCancel.Text = "Cancel";
            this.ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // SectionTypeCombobox
            // 
            this.SectionTypeCombobox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SectionTypeCombobox.FormattingEnabled = true;
            this.SectionTypeCombobox.Location = new System.Drawing.Point(6, 19);
            this.SectionTypeCombobox.Name = "SectionTypeCombobox";
            this.SectionTypeCombobox.Size = new System.Drawing.Size(216, 21);
            this.SectionTypeCombobox.TabIndex = 1;
            this.SectionTypeCombobox.SelectedIndexChanged += new System.EventHandler(this.OnChangeSecType);
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // MaximumErorGroupBox
            // 
            this.MaximumErorGroupBox.Controls.Add(this.MaximumRMSErrorTextBox);
            this.MaximumErorGroupBox.Location = new System.Drawing.Point(12, 217);
            this.MaximumErorGroupBox.Name = "MaximumErorGroupBox";
            this.MaximumErorGroupBox.Size = new System.Drawing.Size(228, 53);
            this.MaximumErorGroupBox.TabIndex = 4;
            this.MaximumErorGroupBox.TabStop = false;
            this.MaximumErorGroupBox.Text = "Maximum RMS Error";
            // 
            // SectionTypeGroupBox
            // 
            this.SectionTypeGroupBox.Controls.Add(this.FamilyPictureBox);
            this.SectionTypeGroupBox.Controls.Add(this.UseCatalogCheckBox);
            this.SectionTypeGroupBox.Controls.Add(this.StandardCombobox);
            this.SectionTypeGroupBox.Controls.Add(this.SectionTypeCombobox);
            this.SectionTypeGroupBox.Location = new System.Drawing.Point(12, 12);
            this.SectionTypeGroupBox.Name = "SectionTypeGroupBox";
            this.SectionTypeGroupBox.Size = new System.Drawing.Size(228, 199);
            this.SectionTypeGroupBox.TabIndex = 0;
            this.SectionTypeGroupBox.TabStop = false;
            this.SectionTypeGroupBox.Text = "Section Type";
            // 
            // FamilyPictureBox
            // 
            this.FamilyPictureBox.Location = new System.Drawing.Point(67, 46);
            this.FamilyPictureBox.Name = "FamilyPictureBox";
            this.FamilyPictureBox.Size = new System.Drawing.Size(94, 94);
            this.FamilyPictureBox.TabIndex = 4;
            this.FamilyPictureBox.TabStop = false;
            // 
            // UseCatalogCheckBox
            // 
            this.UseCatalogCheckBox.AutoSize = true;
            this.UseCatalogCheckBox.Location = new System.Drawing.Point(6, 146);
            this.UseCatalogCheckBox.Name = "UseCatalogCheckBox";
            this.UseCatalogCheckBox.Size = new System.Drawing.Size(111, 17);
            this.UseCatalogCheckBox.TabIndex = 2;
            this.UseCatalogCheckBox.Text = "Use Steel Catalog";
            this.UseCatalogCheckBox.UseVisualStyleBackColor = true;
            this.UseCatalogCheckBox.CheckedChanged += new System.EventHandler(this.OnCheckUseCatalog);
            // 
            // StandardCombobox
            // 
            this.StandardCombobox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.StandardCombobox.FormattingEnabled = true;
            this.StandardCombobox.Location = new System.Drawing.Point(6, 169);
            this.StandardCombobox.Name = "StandardCombobox";
            this.StandardCombobox.Size = new System.Drawing.Size(216, 21);
            this.StandardCombobox.TabIndex = 3;
            // 
            // LevelComboBox
            // 
            this.LevelComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.LevelComboBox.FormattingEnabled = true;
            this.LevelComboBox.Location = new System.Drawing.Point(6, 19);
            this.LevelComboBox.Name = "LevelComboBox";
            this.LevelComboBox.Size = new System.Drawing.Size(216, 21);
            this.LevelComboBox.TabIndex = 10;
            // 
            // LevelGroupBox
            // 
            this.LevelGroupBox.Controls.Add(this.LevelComboBox);
            this.LevelGroupBox.Location = new System.Drawing.Point(12, 276);
            this.LevelGroupBox.Name = "LevelGroupBox";
            this.LevelGroupBox.Size = new System.Drawing.Size(228, 53);
            this.LevelGroupBox.TabIndex = 5;
            this.LevelGroupBox.TabStop = false;
            this.LevelGroupBox.Text = "Select level";
            // 
            // AlignSteelElementCheckBox
            // 
            this.AlignSteelElementCheckBox.AutoSize = true;
            this.AlignSteelElementCheckBox.Location = new System.Drawing.Point(16, 590);
            this.AlignSteelElementCheckBox.Name = "AlignSteelElementCheckBox";
            this.AlignSteelElementCheckBox.Size = new System.Drawing.Size(76, 17);
            this.AlignSteelElementCheckBox.TabIndex = 27;
            this.AlignSteelElementCheckBox.Text = "Align Steel";
            this.AlignSteelElementCheckBox.UseVisualStyleBackColor = true;
            // 
            // VerticalSteelSettingsCheckBox
            // 
            this.VerticalSteelSettingsCheckBox.AutoSize = true;
            this.VerticalSteelSettingsCheckBox.Location = new System.Drawing.Point(18, 336);
            this.VerticalSteelSettingsCheckBox.Name = "VerticalSteelSettingsCheckBox";
            this.VerticalSteelSettingsCheckBox.Size = new System.Drawing.Size(143, 17);
            this.VerticalSteelSettingsCheckBox.TabIndex = 11;
            this.VerticalSteelSettingsCheckBox.Text = "Set vertical steel settings";
            this.VerticalSteelSettingsCheckBox.UseVisualStyleBackColor = true;
            this.VerticalSteelSettingsCheckBox.CheckedChanged += new System.EventHandler(this.VerticalSteelSettingsCheckBoxCheckedChanged);
            // 
            // VerticalSteelSettingsGroupBox
            // 
            this.VerticalSteelSettingsGroupBox.Controls.Add(this.TopElevationTextBox);
            this.VerticalSteelSettingsGroupBox.Controls.Add(this.BottomElevationTextBox);
            this.VerticalSteelSettingsGroupBox.Controls.Add(this.TopLevelLabel);
            this.VerticalSteelSettingsGroupBox.Controls.Add(this.TopLevelComboBox);
            this.VerticalSteelSettingsGroupBox.Controls.Add(this.BottomLevelLabel);
            this.VerticalSteelSettingsGroupBox.Controls.Add(this.BottomLevelComboBox);
            this.VerticalSteelSettingsGroupBox.Controls.Add(this.SettingsElevationsRadioButton);
            this.VerticalSteelSettingsGroupBox.Controls.Add(this.SettingsLevelRadioButton);
            this.VerticalSteelSettingsGroupBox.Location = new System.Drawing.Point(14, 359);
            this.VerticalSteelSettingsGroupBox.Name = "VerticalSteelSettingsGroupBox";
            this.VerticalSteelSettingsGroupBox.Size = new System.Drawing.Size(228, 145);
            this.VerticalSteelSettingsGroupBox.TabIndex = 12;
            this.VerticalSteelSettingsGroupBox.TabStop = false;
            this.VerticalSteelSettingsGroupBox.Text = "Vertical steel settings";
            // 
            // TopElevationTextBox
            // 
            this.TopElevationTextBox.Location = new System.Drawing.Point(4, 113);
            this.TopElevationTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.TopElevationTextBox.Name = "TopElevationTextBox";
            this.TopElevationTextBox.Size = new System.Drawing.Size(202, 20);
            this.TopElevationTextBox.TabIndex = 19;
            // 
            // BottomElevationTextBox
            // 
            this.BottomElevationTextBox.Location = new System.Drawing.Point(4, 64);
            this.BottomElevationTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.BottomElevationTextBox.Name = "BottomElevationTextBox";
            this.BottomElevationTextBox.Size = new System.Drawing.Size(202, 20);
            this.BottomElevationTextBox.TabIndex = 6;
            // 
            // TopLevelLabel
            // 
            this.TopLevelLabel.AutoSize = true;
            this.TopLevelLabel.Location = new System.Drawing.Point(5, 94);
            this.TopLevelLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.TopLevelLabel.Name = "TopLevelLabel";
            this.TopLevelLabel.Size = new System.Drawing.Size(51, 13);
            this.TopLevelLabel.TabIndex = 17;
            this.TopLevelLabel.Text = "Top level";
            // 
            // TopLevelComboBox
            // 
            this.TopLevelComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.TopLevelComboBox.FormattingEnabled = true;
            this.TopLevelComboBox.Location = new System.Drawing.Point(4, 111);
            this.TopLevelComboBox.Name = "TopLevelComboBox";
            this.TopLevelComboBox.Size = new System.Drawing.Size(202, 21);
            this.TopLevelComboBox.TabIndex = 18;
            this.TopLevelComboBox.SelectedIndexChanged += new System.EventHandler(this.VerticalSettingsLevelChanged);
            // 
            // BottomLevelLabel
            // 
            this.BottomLevelLabel.AutoSize = true;
            this.BottomLevelLabel.Location = new System.Drawing.Point(5, 46);
            this.BottomLevelLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.BottomLevelLabel.Name = "BottomLevelLabel";
            this.BottomLevelLabel.Size = new System.Drawing.Size(65, 13);
            this.BottomLevelLabel.TabIndex = 15;
            this.BottomLevelLabel.Text = "Bottom level";
            // 
            // BottomLevelComboBox
            // 
            this.BottomLevelComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.BottomLevelComboBox.FormattingEnabled = true;
            this.BottomLevelComboBox.Location = new System.Drawing.Point(4, 63);
            this.BottomLevelComboBox.Name = "BottomLevelComboBox";
            this.BottomLevelComboBox.Size = new System.Drawing.Size(202, 21);
            this.BottomLevelComboBox.TabIndex = 16;
            this.BottomLevelComboBox.SelectedIndexChanged += new System.EventHandler(this.VerticalSettingsLevelChanged);
            // 
            // SettingsElevationsRadioButton
            // 
            this.SettingsElevationsRadioButton.AutoSize = true;
            this.SettingsElevationsRadioButton.Location = new System.Drawing.Point(115, 18);
            this.SettingsElevationsRadioButton.Margin = new System.Windows.Forms.Padding(2);
            this.SettingsElevationsRadioButton.Name = "SettingsElevationsRadioButton";
            this.SettingsElevationsRadioButton.Size = new System.Drawing.Size(74, 17);
            this.SettingsElevationsRadioButton.TabIndex = 14;
            this.SettingsElevationsRadioButton.TabStop = true;
            this.SettingsElevationsRadioButton.Text = "Elevations";
            this.SettingsElevationsRadioButton.UseVisualStyleBackColor = true;
            // 
            // SettingsLevelRadioButton
            // 
            this.SettingsLevelRadioButton.AutoSize = true;
            this.SettingsLevelRadioButton.Location = new System.Drawing.Point(6, 18);
            this.SettingsLevelRadioButton.Margin = new System.Windows.Forms.Padding(2);
            this.SettingsLevelRadioButton.Name = "SettingsLevelRadioButton";
            this.SettingsLevelRadioButton.Size = new System.Drawing.Size(56, 17);
            this.SettingsLevelRadioButton.TabIndex = 13;
            this.SettingsLevelRadioButton.TabStop = true;
            this.SettingsLevelRadioButton.Text = "Levels";
            this.SettingsLevelRadioButton.UseVisualStyleBackColor = true;
            this.SettingsLevelRadioButton.CheckedChanged += new System.EventHandler(this.VerticalSettingsRadioButtonChanged);
            // 
            // CamberedCheckBox
            // 
            this.CamberedCheckBox.AutoSize = true;
            this.CamberedCheckBox.Location = new System.Drawing.Point(20, 512);
            this.CamberedCheckBox.Name = "CamberedCheckBox";
            this.CamberedCheckBox.Size = new System.Drawing.Size(87, 17);
            this.CamberedCheckBox.TabIndex = 23;
            this.CamberedCheckBox.Text = "Camber steel";
            this.CamberedCheckBox.UseVisualStyleBackColor = true;
            this.CamberedCheckBox.CheckedChanged += new System.EventHandler(this.OnCheckCamberedCheckBox);
            // 
            // CamberedGroupBox
            // 
            this.CamberedGroupBox.Controls.Add(this.CamberDirectionComboBox);
            this.CamberedGroupBox.Controls.Add(this.CamberedTextBox);
            this.CamberedGroupBox.Location = new System.Drawing.Point(12, 535);
            this.CamberedGroupBox.Name = "CamberedGroupBox";
            this.CamberedGroupBox.Size = new System.Drawing.Size(228, 49);
            this.CamberedGroupBox.TabIndex = 24;
            this.CamberedGroupBox.TabStop = false;
            this.CamberedGroupBox.Text = "Camber distance";
            // 
            // CamberDirectionComboBox
            // 
            this.CamberDirectionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CamberDirectionComboBox.FormattingEnabled = true;
            this.CamberDirectionComboBox.Location = new System.Drawing.Point(6, 22);
            this.CamberDirectionComboBox.Name = "CamberDirectionComboBox";
            this.CamberDirectionComboBox.Size = new System.Drawing.Size(74, 21);
            this.CamberDirectionComboBox.TabIndex = 25;
            // 
            // CamberedTextBox
            // 
            this.CamberedTextBox.Location = new System.Drawing.Point(86, 22);
            this.CamberedTextBox.Name = "CamberedTextBox";
            this.CamberedTextBox.Size = new System.Drawing.Size(122, 20);
            this.CamberedTextBox.TabIndex = 26;
            this.CamberedTextBox.Text = "0";
            // 
            // FitSteelForm
            // 
            this.AcceptButton = this.ButtonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.ButtonCancel;
            this.ClientSize = new System.Drawing.Size(252, 645);
            this.Controls.Add(this.CamberedGroupBox);
            this.Controls.Add(this.CamberedCheckBox);
            this.Controls.Add(this.VerticalSteelSettingsGroupBox);
            this.Controls.Add(this.VerticalSteelSettingsCheckBox);
            this.Controls.Add(this.AlignSteelElementCheckBox);
            this.Controls.Add(this.LevelGroupBox);
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.ButtonOk);
            this.Controls.Add(this.MaximumErorGroupBox);
            this.Controls.Add(this.SectionTypeGroupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FitSteelForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Fit Steel";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.MaximumErorGroupBox.ResumeLayout(false);
            this.MaximumErorGroupBox.PerformLayout();
            this.SectionTypeGroupBox.ResumeLayout(false);
            this.SectionTypeGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.FamilyPictureBox)).EndInit();
            this.LevelGroupBox.ResumeLayout(false);
            this.VerticalSteelSettingsGroupBox.ResumeLayout(false);
            this.VerticalSteelSettingsGroupBox.PerformLayout();
            this.CamberedGroupBox.ResumeLayout(false);
            this.CamberedGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        private TextBox MaximumRMSErrorTextBox;
        private Button ButtonOk;
        private Button ButtonCancel;
        private ComboBox SectionTypeCombobox;       
        /// <summary>
        /// Shared by every validator and by ValidateLevels, so an error set on one control stays
        /// until that same control's error is cleared.
        /// </summary>
        private ErrorProvider errorProvider1;
        private GroupBox MaximumErorGroupBox;
        private GroupBox SectionTypeGroupBox;
        private CheckBox UseCatalogCheckBox;
        private ComboBox StandardCombobox;
        private ComboBox LevelComboBox;
        private GroupBox LevelGroupBox;
        private PictureBox FamilyPictureBox;
        private CheckBox AlignSteelElementCheckBox;
        private GroupBox VerticalSteelSettingsGroupBox;
        private CheckBox VerticalSteelSettingsCheckBox;
        private Label TopLevelLabel;
        /// <summary>
        /// Sits almost exactly over TopElevationTextBox; SetVerticalSettingsVisible shows only one
        /// of the two.
        /// </summary>
        private ComboBox TopLevelComboBox;
        private Label BottomLevelLabel;
        private ComboBox BottomLevelComboBox;
        private RadioButton SettingsElevationsRadioButton;
        private RadioButton SettingsLevelRadioButton;
        private TextBox TopElevationTextBox;
        /// <summary>
        /// Bottom counterpart of TopElevationTextBox, sharing its place with BottomLevelComboBox.
        /// </summary>
        private TextBox BottomElevationTextBox;
        private GroupBox CamberedGroupBox;
        private TextBox CamberedTextBox;
        private CheckBox CamberedCheckBox;
        private ComboBox CamberDirectionComboBox;
        #endregion Init Windows Form        
    }
}
