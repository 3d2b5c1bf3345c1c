/*
 * Specializes the rectangle-fitting command for Revit windows by overriding base-class hooks:
 * localized prompt and error strings, the Windows category, and the settings and family-type
 * forms. Manual transaction mode means Revit opens no transaction for the command itself.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using CloudWorx.UI;
using CloudWorx.FittingsLib;
using CloudWorx.HelperLib;
using CloudWorx.UIDialog;
using CloudWorx.Properties;

namespace CloudWorx
{
    /// <summary>
    /// This class carries out the window fitting commands.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class WindowFitter:BaseRectangleFitter
    {
        #region ForSubClass
        /// <summary>
        /// Each text property looks up a window-specific resource key through ResManager on every
        /// read.
        /// </summary>
        protected override string PickSeed
        {
            get
            {
                return ResManager.GetString(Resources.PickWindow1stSeed);
            }
        }

        protected override string Pick2ndSeed
        {
            get
            {
                return ResManager.GetString(Resources.PickWindow2ndSeed);
            }
        }
        /// <summary>
        /// Message shown when a window cannot be fitted.
        /// </summary>
        protected override string FailedToFit
        {
            get
            {
                return ResManager.GetString(Resources.FailFitWindow);
            }
        }

        protected override string FailedDuringProcess
        {
            get
            {
                return ResManager.GetString(Resources.WindowFitterFailedDuringProcessMessage);
            }
        }

        protected override string NoFamilies
        {
            get
            {
                return ResManager.GetString(Resources.NoWindowFamilies);
            }
        }

        /// <summary>
        /// Ties this fitter to Revit's built-in Windows category.
        /// </summary>
        protected override BuiltInCategory Category
        {
            get
            {
                return BuiltInCategory.OST_Windows;
            }
        }

        /// <summary>
        /// Builds a new window settings form around the given container on each call.
        /// </summary>
        protected override IRectangleFitSettings SettingsForm(RectangleFitterContainer data)
        {
            return new FitWindowForm(data);
        }

        /// <summary>
        /// Same pattern for the dialog that chooses a window family type.
        /// </summary>
        protected override IChooseFamilySymbolForm FamilySymbolForm(ChooseTypeFormContainer data)
        {
            return new WindowFamilyChooseForm(data);
        }
        #endregion
    }
}
