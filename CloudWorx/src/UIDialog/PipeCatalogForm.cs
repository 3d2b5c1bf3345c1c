/*
 * A pipe-type catalog dialog with a localized title. It hides the new-type-name label and field
 * after the base class sets visibility.
 */
using CloudWorx.UI;

namespace CloudWorx.UIDialog
{
    public class PipeCatalogForm : TubeCatalogBaseForm
    {
        protected override string Title => ResManager.GetString(Properties.Resources.SelectPipeType);

        public PipeCatalogForm(TubeCatalogFormInput data)
            : base(data)
        {
        }

        #region UI Methods

        protected override void SetControlsVisibility()
        {
            // The base visibility runs first, so these hides override whatever it set for the name
            // controls.
            base.SetControlsVisibility();

            NewTypeNameLabel.Visible = false;
            NewTypeNameTextBox.Visible = false;
        }

        #endregion

    }
}
