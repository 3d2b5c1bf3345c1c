/*
 * Abstracts a disposable modal dialog that returns a family symbol choice, or a new type name and
 * flag with a width and height, through read-only properties; callers show it with an owner
 * window.
 */
using System;
using Autodesk.Revit.DB;
using System.Windows.Forms;

namespace CloudWorx.UIDialog
{
    public interface IChooseFamilySymbolForm : IDisposable
    {
        #region Properties

        Double ObjectWidth { get; }

        Double ObjectHeight { get; }

        String NewTypeName { get; }

        Boolean CreateNewFamilySymbol { get; }

        FamilySymbol SelectedFamilySymbol { get; }

        #endregion Properties

        #region Methods

        DialogResult ShowDialog(IWin32Window parentWindowHandler);

        #endregion Methods
    }
}
