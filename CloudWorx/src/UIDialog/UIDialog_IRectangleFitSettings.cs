/*
 * Defines the flange kinds and a disposable modal dialog contract that exposes a chosen family,
 * sill height settings, auto-detect, element type and recess depth.
 */
using System;
using Autodesk.Revit.DB;
using CloudWorx.Utils;
using System.Windows.Forms;

namespace CloudWorx.UIDialog
{
    public enum FlangeType
    {
        /// <summary>
        /// 4 and 5 equal CatalogObjectType.FlangeBlind and FlangeNecked, so values cast between the
        /// two directly.
        /// </summary>
        FlangeBlind = 4,
        FlangeNecked = 5
    }

    public interface IRectangleFitSettings : IDisposable
    {
        #region Properties

        Family SelectedFamily { get; }

        Boolean DoManualSillHeight { get; }

        Double ManualSillHeight { get; }

        Boolean UseAutoDetect { get; }

        ElemType Type { get; }

        Double RecessDepth { get; }

        #endregion Properties

        #region Methods

        DialogResult ShowDialog(IWin32Window parentWindowHandler);

        #endregion Methods
    }
}
