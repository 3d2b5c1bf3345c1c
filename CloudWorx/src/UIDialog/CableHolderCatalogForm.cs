/*
 * Reuses the tube catalog form with a cable-holder size title. After the base initialisation runs,
 * it hides the label and text box for a new type name.
 */
using CloudWorx.UI;

namespace CloudWorx.UIDialog
{
    public class CableHolderCatalogForm : TubeCatalogBaseForm
    {
        public CableHolderCatalogForm(TubeCatalogFormInput data)
            : base(data)
        {
        }

        protected override string Title {
            get { return ResManager.GetString(Properties.Resources.ChooseCableHolderSize); }
        }

        protected override void Init()
        {
            // The base runs first, so hiding these controls afterwards is the last change made to
            // them here.
            base.Init();
            NewTypeNameLabel.Visible = false;
            NewTypeNameTextBox.Visible = false;
        }
    }
}
