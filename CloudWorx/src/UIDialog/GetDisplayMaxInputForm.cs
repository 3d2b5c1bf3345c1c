/*
 * Dialog that reads the current load limit from CwApi, shows its memory limit as a count of
 * MegaNum units, lets the user edit that count with validation, and writes it back when the dialog
 * closes with OK. The constructor builds the controls, localizes their text, runs Init and then
 * applies the theme. Init both loads the starting value and attaches the validators, so it has to
 * run after InitializeComponent has created the text box.
 */
using System.Windows.Forms;
using CwApi = SelviZa.CloudWorx.CwApi;

namespace CloudWorx.UIDialog;

public partial class GetDisplayMaxInputForm : Form
{
    public GetDisplayMaxInputForm()
    {
        InitializeComponent();
        Localize();
        Init();
        Colors.ColorsManager.ChangeTheme(this);
    }

    public int DisplayMax { get; private set; }

    private void Init()
    {
        // Upper bound for the range check below, which accepts 0 through this value.
        _maxRevitDisplay = 120;

        CwApi.GetLoadMax(out int max, out int memLimit, out int subMemory);
        // Integer division by 2^20: a memLimit of 52428800 gives 50, and any remainder is dropped.
        DisplayMax = memLimit / MegaNum;

        new ValidationHelper<int>(DisplayMaxTextBox, errorProvider1, int.TryParse, v => DisplayMax = v,
            "Please input a valid integer.");

        const string errorText = @"The maximum display number valid range is {0} —— {1}";

        // Second validator on the same text box adds the range check; both validators write
        // DisplayMax through the same setter.
        new ValidationHelper<int>(DisplayMaxTextBox, errorProvider1, (string text, out int value) =>
            {
                bool parseSucc = int.TryParse(text, out value);
                if (!parseSucc || value < 0 || value > _maxRevitDisplay)
                    return false;
                return true;
            }, v => DisplayMax = v,
            string.Format(errorText, 0, _maxRevitDisplay));

        DisplayMaxTextBox.Text = DisplayMax.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Resource localization.
    /// </summary>
    private void Localize()
    {
        Icon = Properties.Resources.CloudWorx;

        Text = UI.ResManager.GetString(Properties.Resources.LoadLimit);
        ButtonOk.Text = UI.ResManager.GetString(Properties.Resources.BtnOK);
        ButtonCancel.Text = UI.ResManager.GetString(Properties.Resources.BtnCancel);
        MaxPointsNumberLabel.Text = UI.ResManager.GetString(Properties.Resources.MaxNumPointsToView);
    }

    private void GetDisplayMaxInputForm_FormClosed(object sender, FormClosedEventArgs e)
    {
        // Cancel, or any other way of closing, leaves the stored limits untouched.
        if (DialogResult != DialogResult.OK)
            return;

        CwApi.GetLoadMax(out int fillSize, out int memLimit, out int subMemory);

        // Only memLimit and fillSize are replaced; subMemory is passed back as it was read. For
        // example, a DisplayMax of 120 gives a memLimit of 125829120 and a fillSize of 503316480.
        memLimit = DisplayMax * MegaNum;
        fillSize = memLimit * 4;
        CwApi.SetLoadMax(fillSize, memLimit, subMemory);
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
}
