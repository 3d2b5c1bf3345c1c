/*
 * Abstract base for fitting dialogs: each derived form supplies localization, control setup and
 * the list of controls whose values persist, and InitForm runs these steps in a fixed order. The
 * RMS error starts from FitParameters, can be replaced by values restored into the controls, and
 * is checked by validators when an RMS text box is supplied. When the form closes with OK, the RMS
 * error is committed to the project and the control values are stored in SavedParametersManager;
 * any other dialog result discards them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Autodesk.Revit.DB;

using CloudWorx.UIDialog.Helpers;
using CloudWorx.UIDialog.Colors;
using ResManager = CloudWorx.UI.ResManager;
using CloudWorx.Properties;

namespace CloudWorx.UIDialog.BaseForms;
/// <summary>
/// Lets a designer build this abstract form by substituting a plain Form for it.
/// </summary>
[TypeDescriptionProvider(typeof(AbstractControlDescriptionProvider<BaseFittingForm, Form>))]
public abstract class BaseFittingForm : Form
{
    protected readonly Document _document;
    protected readonly Units _units;

    protected const double _defaultRecessDepth = 0.16405;

    private const double _rmsErrorMinimum = 0.00328084;
    private const double _rmsErrorMaximum = 3.28084;

    private TextBox _rmsErrorTextBox;
    private ErrorProvider _errorProvider;
    protected ToolTip HintToolTip;
    private IContainer components;

    protected BaseFittingForm(Document document)
    {
        InitializeComponent();
        _document = document;
        _units = _document.GetUnits();
        FormClosed += BaseFittingFormFormClosedCallback;
        Load += BaseFittingFormLoadCallback;
    }

    public void InitForm(ErrorProvider errorProvider, TextBox rmsErrorTextBox)
    {
        _errorProvider = errorProvider;
        _rmsErrorTextBox = rmsErrorTextBox;
        InitForm();
    }

    /// <summary>
    /// Order matters: validators are attached before defaults and controls are set up, saved values
    /// load after the defaults so they override them, and validation then runs over the loaded
    /// text.
    /// </summary>
    public void InitForm()
    {
        Localize();
        SetLocalizedToolTips();
        InitValidators();
        InitDefaultValues();
        InitControls();
        LoadParameters();
        ValidateControls();
        ColorsManager.ChangeTheme(this);
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public double MaximumRMSError { get; protected set; }

    protected abstract void Localize();
    protected abstract void InitControls();

    protected virtual void SetLocalizedToolTips() 
    {

    }

    protected virtual void InitDefaultValues()
    {
        FitParameters.InitFromProject();
        MaximumRMSError = FitParameters.RmsError;
    }

    protected virtual void InitValidators()
    {
        // Without both an RMS text box and an error provider, as when the parameterless InitForm
        // is called directly, no RMS validation is attached.
        if (_rmsErrorTextBox != null && _errorProvider != null)
        {
            // RmsError
            new ValidationHelper<double>(_rmsErrorTextBox, _errorProvider, (string text, out double value) => WinFormUtil.TrySetPositive(text, _units, out value), (rmsError) => { MaximumRMSError = rmsError; }, ResManager.GetString(Resources.Validation_PositiveValueMessage));
            // A second helper on the same text box adds a range check between the two bounds; both
            // helpers store the parsed value in MaximumRMSError.
            new ValidationHelper<double>(_rmsErrorTextBox, _errorProvider, (string text, out double value) => WinFormUtil.TrySetLenghtInRange(text, _units, _rmsErrorMinimum, _rmsErrorMaximum, out value, true, true), (rmsError) => { MaximumRMSError = rmsError; }, WinFormUtil.GetValidLengthRangeString(_rmsErrorMinimum, _rmsErrorMaximum, _units));
        }
    }

    protected abstract IEnumerable<Control> GetControls();

    protected virtual void SaveParameters()
    {
        FitParameters.RmsError = MaximumRMSError;
        FitParameters.CommitToProject();
    }

    protected virtual void LoadParameters()
    {
        SavedParametersManager.Instance.LoadParameters(_document, this, GetControls());
    }

    protected void ValidateControls()
    {
        ValidateChildren(ValidationConstraints.Enabled);
    }

    private void BaseFittingFormFormClosedCallback(object sender, FormClosedEventArgs e)
    {
        // Cancelled or otherwise dismissed dialogs save nothing, either to the project or to the
        // in-memory store.
        if (DialogResult != DialogResult.OK)
        {
            return;
        }
        SaveParameters();
        SavedParametersManager.Instance.SaveParameters(_document, this, GetControls());
    }

    private void BaseFittingFormLoadCallback(object sender, EventArgs e)
    {
        Focus();
        Activate();
    }

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        HintToolTip = new System.Windows.Forms.ToolTip(components);
        SuspendLayout();
        // 
        // BaseFittingForm
        // 
        ClientSize = new System.Drawing.Size(284, 261);
        Name = "BaseFittingForm";
        ResumeLayout(false);
    }
}
