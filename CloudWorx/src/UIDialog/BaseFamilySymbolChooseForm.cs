/*
 * Shows a modal dialog where the user either picks an existing family type from a grid or defines
 * a new type by width, height and name. The constructor fills the grid from the container's types
 * sorted by ascending Error, seeds the size boxes from the original size, and wires validators
 * that keep ObjectWidth, ObjectHeight and NewTypeName in step with the text boxes. On an OK close,
 * FormClosingCallback may veto a duplicate new type, then the closed handler maps the selected row
 * back to its family symbol. Subclasses supply only the title and the duplicate-size texts.
 */
using Autodesk.Revit.DB;
using CloudWorx.Properties;
using CloudWorx.UI;
using CloudWorx.UIDialog.Colors;
using SelviZa.CloudWorx;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace CloudWorx.UIDialog;

public abstract partial class BaseFamilySymbolChooseForm : Form, IChooseFamilySymbolForm
{
  /// <summary>
  /// Shared with subclasses; its Document supplies the units used to parse and format every length
  /// shown in the dialog.
  /// </summary>
  protected readonly ChooseTypeFormContainer _data;

  public string NewTypeName { get; private set; }

  public bool CreateNewFamilySymbol => CreateNewTypeCheckBox.Checked;

  protected abstract string Title { get; }

  protected abstract string SizeAlreadyAddedMessageTitle { get; }

  protected abstract string SizeAlreadyAddedMessage { get; }

  readonly Units units;
  /// <summary>
  /// Kept in the same order as the grid rows, so a selected row index maps straight to an entry
  /// here.
  /// </summary>
  private List<RectObjectData> _sortedTypes;

  public FamilySymbol SelectedFamilySymbol { get; private set; }

  public double ObjectWidth { get; private set; }

  public double ObjectHeight { get; private set; }

  protected BaseFamilySymbolChooseForm(ChooseTypeFormContainer data)
  {
    // Runs before FormClosed; cancelling here keeps the dialog open and skips the symbol lookup.
    FormClosing += FormClosingCallback;

    _data = data;
    units = _data.Document.GetUnits();

    InitializeComponent();

    Localize();

    // Each accepted positive width is stored and regenerates the suggested type name, replacing
    // whatever name was typed in the name box.
    _ = new ValidationHelper<double>(WidthValueTextBox, errorProvider1, (string text, out double value) => WinFormUtil.TrySetPositive(text, units, out value), (double width) =>
    {
      ObjectWidth = width;
      UpdateAutoTypeName();
    }, "Invalid input");

    _ = new ValidationHelper<double>(HeightValueTextBox, errorProvider1, (string text, out double value) => WinFormUtil.TrySetPositive(text, units, out value), (double height) =>
    {
      ObjectHeight = height;
      UpdateAutoTypeName();
    }, "Invalid input");

    // The name box has two validators; an accepted value is stored trimmed, so "  A1 " becomes
    // "A1".
    _ = new ValidationHelper<string>(NewTypeNameTextBox, errorProvider1, (ValidationHelper<string>.ValidationDelegate<string>)WinFormUtil.TrySetNonEmptyString, name => NewTypeName = name.Trim(), "Invalid input");
    _ = new ValidationHelper<string>(NewTypeNameTextBox, errorProvider1, (ValidationHelper<string>.ValidationDelegate<string>)WinFormUtil.HasProhibitedCharacters, name => NewTypeName = name.Trim(), ResManager.GetString(Resources.NameContainsProhibitedCharacters));

    // Starting from the original size means an untouched dialog proposes a type matching the
    // original object.
    var size = _data.OriginalSize;
    ObjectWidth = size.x;
    ObjectHeight = size.y;
    WidthValueTextBox.Text = units.GetFormatedLength(size.x, true);
    HeightValueTextBox.Text = units.GetFormatedLength(size.y, true);

    UpdateAutoTypeName();

    TypesDataGridView.TopLeftHeaderCell.Value = "#";
    TypesDataGridView.Columns.Add(GetColumn(ResManager.GetString(Resources.Name), "1"));
    TypesDataGridView.Columns.Add(GetColumn(ResManager.GetString(Resources.Size), "2"));
    TypesDataGridView.Columns.Add(GetColumn(ResManager.GetString(Resources.WidthDeviation), "3"));
    TypesDataGridView.Columns.Add(GetColumn(ResManager.GetString(Resources.HeightDeviation), "4"));
    TypesDataGridView.Columns.Add(GetColumn(ResManager.GetString(Resources.RecommenedType), "5"));
    // Ascending Error puts the smallest value first; that row gets the "*" recommended mark and
    // the initial selection.
    _sortedTypes = _data.RectObjectDatas.OrderBy(v => v.Error).ToList();
    // When the data is not usable, the new-type option is locked off, leaving only existing types.
    CreateNewTypeCheckBox.Enabled = data.Usable;
    if (!CreateNewTypeCheckBox.Enabled)
    {
      CreateNewTypeCheckBox.Checked = false;
    }
    int index = 1;
    foreach (var type in _sortedTypes)
    {
      units.GetFormatedLength(type.Error, false);
      // Deviation is original minus type size: an original width of 1.0 against a type width of
      // 0.9 shows 0.1, and a wider type shows a negative value.
      var widthDeviationFormatedLength = units.GetFormatedLength(_data.OriginalSize.x - type.Size.x, false);
      var heightDeviationFormatedLength = units.GetFormatedLength(_data.OriginalSize.y - type.Size.y, false);
      TypesDataGridView.Rows.Add(type.Name, SizeToString(type.Size), widthDeviationFormatedLength, heightDeviationFormatedLength, index == 1 ? "*" : "");
      var indexStr = (index++).ToString();
      // Row headers carry 1-based positions under the "#" corner header.
      TypesDataGridView.Rows[TypesDataGridView.Rows.Count - 1].HeaderCell.Value = indexStr;
    }

    if (TypesDataGridView.Rows.Count >= 1)
    {
      TypesDataGridView.Rows[0].Selected = true;
    }
    // Applies the enable and selection state for the current checkbox value; the handler ignores
    // its arguments, so passing nulls works.
    CreateNewTypeCheckBox_CheckedChanged(null, null);
    ColorsManager.ChangeTheme(this);
  }

  public static DataGridViewColumn GetColumn(string header, string name)
  {
    return new DataGridViewColumn
    {
      Name = name,
      ReadOnly = true,
      HeaderText = header,
      CellTemplate = new DataGridViewTextBoxCell()
    };
  }

  private void FormClosingCallback(object sender, FormClosingEventArgs args)
  {
    // Only an OK close that creates a new type is checked; picking an existing type never blocks
    // closing.
    if (DialogResult == DialogResult.OK && CreateNewFamilySymbol && IsSizeAlreadyExists())
    {
      CrLog.WarningBox(SizeAlreadyAddedMessageTitle, SizeAlreadyAddedMessage);
      args.Cancel = true;
    }
  }

  private bool IsSizeAlreadyExists()
  {
    // A clash needs both the same size and the same name; a new name with an existing size passes.
    return _data.RectObjectDatas.Any(o => o.Size == new PNT2D(ObjectWidth, ObjectHeight) && o.Name == NewTypeName);
  }

  private string SizeToString(PNT2D size)
  {
    // Widths formatted as "900" and heights as "2100" give "900 X 2100".
    var u = _data.Document.GetUnits();
    return $"{u.GetFormatedLength(size.x, false)}{" X "}{u.GetFormatedLength(size.y, false)}";
  }

  private void Localize()
  {
    Icon = Resources.CloudWorx;
    Text = Title;
    CreateNewTypeCheckBox.Text = ResManager.GetString(Resources.CreateNewType);
    WidthLabel.Text = ResManager.GetString(Resources.Width);
    HeightLabel.Text = ResManager.GetString(Resources.Height);
    NewTypeNameLabel.Text = ResManager.GetString(Resources.NewTypeName);
    ButtonOk.Text = ResManager.GetString(Resources.BtnOK);
    ButtonCancel.Text = ResManager.GetString(Resources.BtnCancel);
  }

  private void BaseFamilySymbolChooseForm_Load(object sender, EventArgs e)
  {
    TypesDataGridView.AutoResizeRows();
    TypesDataGridView.AutoResizeColumns();
    TypesDataGridView.AutoResizeRowHeadersWidth(DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders);
  }

  private void CreateNewTypeCheckBox_CheckedChanged(object sender, EventArgs e)
  {
    SetCreationOptionSelection(CreateNewFamilySymbol, TypesDataGridView, NewTypeGroupBox);
  }

  public static void SetCreationOptionSelection(bool createNewFamilySymbol, DataGridView typesDataGridView,
      GroupBox newTypeGroupBox)
  {
    // Creating disables the grid and clears its selection; choosing existing types re-enables it
    // and reselects row 0, discarding any earlier pick.
    if (createNewFamilySymbol)
    {
      typesDataGridView.Enabled = false;
      foreach (DataGridViewRow row in typesDataGridView.Rows)
      {
        row.Selected = false;
      }
      newTypeGroupBox.Enabled = true;
    }
    else
    {
      typesDataGridView.Enabled = true;
      if (typesDataGridView.Rows.Count > 0)
      {
        typesDataGridView.Rows[0].Selected = true;
      }
      newTypeGroupBox.Enabled = false;
    }
  }

  private void UpdateAutoTypeName()
  {
    // The name is derived from the document, category and current size, and it overwrites the name
    // box each time a size changes.
    NewTypeNameTextBox.Text = Util.GetFamilySymbolNameToSize(_data.Document, _data.Category, ObjectWidth, ObjectHeight);
  }

  private void BaseFamilySymbolChooseForm_FormClosed(object sender, FormClosedEventArgs e)
  {
    // A Cancel or other non-OK close leaves SelectedFamilySymbol unset.
    if (DialogResult != DialogResult.OK)
    {
      return;
    }

    if (!CreateNewFamilySymbol)
    {
      // GetFirstRow returns -1 when nothing is selected, for example with an empty list, which
      // leaves SelectedFamilySymbol null.
      int firstRow = TypesDataGridView.Rows.GetFirstRow(DataGridViewElementStates.Selected);
      if (firstRow >= 0)
      {
        SelectedFamilySymbol = (FamilySymbol)_sortedTypes[firstRow].Type;
      }
    }
  }

  /// <summary>
  /// The explicit interface member lets callers holding IChooseFamilySymbolForm get the owner-aware
  /// modal ShowDialog.
  /// </summary>
  DialogResult IChooseFamilySymbolForm.ShowDialog(IWin32Window parentWindowHandler)
  {
    return ShowDialog(parentWindowHandler);
  }
}
