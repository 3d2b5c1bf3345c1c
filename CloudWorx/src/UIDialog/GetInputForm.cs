/*
 * Dialog for the two limit-box heights, expressed in the document's length units. The constructor
 * starts the heights at 0 and 5 meters converted to the current unit and shows them formatted with
 * the given Units. It then attaches two validators to each text box: one that only requires a
 * length that parses, and one that also rejects a value equal to the other height. Callers read
 * Height1 and Height2 after the dialog closes.
 */
using System;
using System.Windows.Forms;
using Units = Autodesk.Revit.DB.Units;

namespace CloudWorx.UIDialog;

public partial class GetInputForm : Form
{
    /// <summary>
    /// Revit unit settings, used both to format the starting text and to parse what the user types.
    /// </summary>
    private readonly Units _units;

    /// <summary>
    /// Limit box min height.
    /// </summary>
    public double Height1 { get; private set; }

    /// <summary>
    /// Limit box max height.
    /// </summary>
    public double Height2 { get; private set; }

    public GetInputForm(Units units)
    {
        _units = units;

        InitializeComponent();
        Localize();

        // Defaults are given in meters and converted, so the boxes show 0 and 5 meters whatever
        // the current unit is.
        Height1 = CwCurrentUnit.FromMeter(0);
        Height2 = CwCurrentUnit.FromMeter(5);

        textBox_Height1.Text = RevitVerUtil.FormatLength(_units, Height1);
        textBox_Height2.Text = RevitVerUtil.FormatLength(_units, Height2);

        new ValidationHelper<double>(textBox_Height1, errorProvider1,
            (string text, out double value) => WinFormUtil.TrySetLength(text, _units, out value),
            height => Height1 = height, @"Invalid input");
        // The check compares against whatever value Height2 holds when this validator runs.
        new ValidationHelper<double>(textBox_Height1, errorProvider1,
            (string text, out double value) =>
            {
                var errFlag = WinFormUtil.TrySetLength(text, units, out value);
                if (!errFlag)
                    return false;
                // Only an exact match is rejected: 3.0 against 3.0 gives a difference of 0, which
                // is not above double.Epsilon. Nothing here requires Height1 to be below Height2.
                return Math.Abs(value - Height2) > double.Epsilon;
            },
            height => Height1 = height,
            UI.ResManager.GetString(Properties.Resources.SameLevelError));

        new ValidationHelper<double>(textBox_Height2, errorProvider1,
            (string text, out double value) => WinFormUtil.TrySetLength(text, _units, out value),
            height => Height2 = height, @"Invalid input");

        new ValidationHelper<double>(textBox_Height2, errorProvider1,
            (string text, out double value) =>
            {
                var errFlag = WinFormUtil.TrySetLength(text, units, out value);
                if (!errFlag)
                    return false;
                // Mirror of the Height1 check, comparing against Height1.
                return Math.Abs(value - Height1) > double.Epsilon;
            },
            height => Height2 = height,
            UI.ResManager.GetString(Properties.Resources.SameLevelError));
    }

    /// <summary>
    /// Resource localization.
    /// </summary>
    private void Localize()
    {
        Icon = Properties.Resources.CloudWorx;

        Text = UI.ResManager.GetString(Properties.Resources.LimitBoxHeight);
        HeightFromLabel.Text = UI.ResManager.GetString(Properties.Resources.FromLevel);
        HeightToLabel.Text = UI.ResManager.GetString(Properties.Resources.ToLevel);
        ButtonOk.Text = UI.ResManager.GetString(Properties.Resources.BtnOK);
        ButtonCancel.Text = UI.ResManager.GetString(Properties.Resources.BtnCancel);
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
    }}
