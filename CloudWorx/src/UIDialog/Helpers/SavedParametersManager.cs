/*
 * Keeps dialog control values in memory between openings of a dialog, keyed by document, form and
 * control name. SaveParameters and LoadParameters walk a given list of controls and pass each
 * combo box, check box, text box or radio button to an overload for its type; any other control
 * type is ignored. Values are kept in four maps by kind: element ids, strings, booleans and parsed
 * lengths. Nothing is written to the document, so the stored values exist only in the single
 * shared instance.
 */
using Autodesk.Revit.DB;

using ResManager = CloudWorx.UI.ResManager;
using CloudWorx.Properties;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CloudWorx.UIDialog.Helpers;
internal class SavedParametersManager
{
    private static SavedParametersManager _instance;

    private readonly Dictionary<string, ElementId> parameterKeyToElementIdParameterValueMap;
    private readonly Dictionary<string, string> parameterKeyToStringParameterValueMap;
    /// <summary>
    /// Check boxes and radio buttons share this map and are told apart only by their control names.
    /// </summary>
    private readonly Dictionary<string, bool> parameterKeyToBoolParameterValueMap;
    private readonly Dictionary<string, double> parameterKeyToDoubleParameterValueMap;

    private SavedParametersManager() 
    {
        parameterKeyToElementIdParameterValueMap = new Dictionary<string, ElementId>();
        parameterKeyToStringParameterValueMap = new Dictionary<string, string>();
        parameterKeyToBoolParameterValueMap = new Dictionary<string, bool>();
        parameterKeyToDoubleParameterValueMap = new Dictionary<string, double>();
    }

    /// <summary>
    /// Created on first access; every later caller shares the same maps.
    /// </summary>
    public static SavedParametersManager Instance 
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SavedParametersManager();
            }
            return _instance;
        }
    }

    public void SaveParameters(Document activeDocument, Form window, IEnumerable<Control> windowControls)
    {
        foreach (var windowControl in windowControls)
        {
            if (windowControl is ComboBox comboBox)
            {
                SaveParameter(activeDocument, window, comboBox);
            }
            else if (windowControl is CheckBox checkBox)
            {
                SaveParameter(activeDocument, window, checkBox);
            }
            else if (windowControl is TextBox textBox)
            {
                SaveParameter(activeDocument, window, textBox);
            }
            else if (windowControl is RadioButton radioButton) 
            {
                SaveParameter(activeDocument, window, radioButton);
            }
        }
    }

    public void LoadParameters(Document activeDocument, Form window, IEnumerable<Control> windowControls)
    {
        foreach (var windowControl in windowControls)
        {
            if (windowControl is ComboBox comboBox)
            {
                LoadParameter(activeDocument, window, comboBox);
            }
            else if (windowControl is CheckBox checkBox)
            {
                LoadParameter(activeDocument, window, checkBox);
            }
            else if (windowControl is TextBox textBox)
            {
                LoadParameter(activeDocument, window, textBox);
            }
            else if (windowControl is RadioButton radioButton)
            {
                LoadParameter(activeDocument, window, radioButton);
            }
        }
    }

    private void SaveParameter(Document activeDocument, Form window, ComboBox comboBox)
    {
        var parameterKey = GetParameterKey(activeDocument, window, comboBox);
        // Element selections are stored by id so a later load can match a newly built list of
        // elements, and any other non-null item is stored as its text. A null selection stores
        // nothing and keeps the earlier value.
        if (comboBox.SelectedItem is Element element)
        {
            parameterKeyToElementIdParameterValueMap[parameterKey] = element.Id;
        }
        else if (comboBox.SelectedItem != null)
        {
            parameterKeyToStringParameterValueMap[parameterKey] = comboBox.SelectedItem.ToString();
        }
    }

    private void SaveParameter(Document activeDocument, Form window, CheckBox checkBox)
    {
        var parameterKey = GetParameterKey(activeDocument, window, checkBox);
        parameterKeyToBoolParameterValueMap[parameterKey] = checkBox.Checked;
    }

    private void SaveParameter(Document activeDocument, Form window, RadioButton radioButton)
    {
        var parameterKey = GetParameterKey(activeDocument, window, radioButton);
        parameterKeyToBoolParameterValueMap[parameterKey] = radioButton.Checked;
    }

    private void SaveParameter(Document activeDocument, Form window, TextBox textBox)
    {
        var parameterKey = GetParameterKey(activeDocument, window, textBox);
        // Text that does not parse as a length is not stored, so the previously saved value stays
        // in place.
        if (RevitVerUtil.TryParseLength(activeDocument.GetUnits(), textBox.Text, out var value)) 
        {
            parameterKeyToDoubleParameterValueMap[parameterKey] = value;
        }
    }

    private void LoadParameter(Document activeDocument, Form window, ComboBox comboBox)
    {
        var parameterKey = GetParameterKey(activeDocument, window, comboBox);
        // With no items there is nothing to select, and the saved value is kept for a later load.
        if (comboBox.Items.Count == 0)
        {
            return;
        }
        // An id entry takes priority: when one exists the string map is not consulted, even if no
        // item matches. Matching by id assumes every item is an Element.
        if (parameterKeyToElementIdParameterValueMap.ContainsKey(parameterKey))
        {
            var elementId = parameterKeyToElementIdParameterValueMap[parameterKey];
            for (int i = 0; i < comboBox.Items.Count; i++)
            {
                if (((Element)comboBox.Items[i]).Id == elementId)
                {
                    // The first matching item is selected; if none match, the current selection is
                    // left unchanged.
                    comboBox.SelectedIndex = i;
                    return;
                }
            }
        }
        else if (parameterKeyToStringParameterValueMap.ContainsKey(parameterKey))
        {
            var stringValue = parameterKeyToStringParameterValueMap[parameterKey];
            for (int i = 0; i < comboBox.Items.Count; i++)
            {
                if (comboBox.Items[i].ToString() == stringValue)
                {
                    comboBox.SelectedIndex = i;
                    return;
                }
            }
        }
    }

    private void LoadParameter(Document activeDocument, Form window, CheckBox checkBox)
    {
        var parameterKey = GetParameterKey(activeDocument, window, checkBox);
        if (parameterKeyToBoolParameterValueMap.ContainsKey(parameterKey))
        {
            checkBox.Checked = parameterKeyToBoolParameterValueMap[parameterKey];
        }
    }

    private void LoadParameter(Document activeDocument, Form window, RadioButton radioButton)
    {
        var parameterKey = GetParameterKey(activeDocument, window, radioButton);
        if (parameterKeyToBoolParameterValueMap.ContainsKey(parameterKey))
        {
            radioButton.Checked = parameterKeyToBoolParameterValueMap[parameterKey];
        }
    }

    private void LoadParameter(Document activeDocument, Form window, TextBox textBox)
    {
        var parameterKey = GetParameterKey(activeDocument, window, textBox);
        if (parameterKeyToDoubleParameterValueMap.ContainsKey(parameterKey))
        {
            // The saved length is formatted with the document's current units, so a change of
            // units shows up on reload.
            textBox.Text = RevitVerUtil.FormatLength(activeDocument.GetUnits(), parameterKeyToDoubleParameterValueMap[parameterKey]);
        }
    }

    private string GetParameterKey(Document activeDocument, Form window, Control control)
    {
        // Example: document hash 123, form "FitForm" and control "rmsText" give
        // "123:FitForm:rmsText". Two same-named controls on one form, or two forms with the same
        // Name, share a key.
        return $"{activeDocument.GetHashCode()}:{window.Name}:{control.Name}";
    }
}
