/*
 * Reuses the tube catalog dialog for ducts, hiding the new type name label and its text box once
 * the base setup has run.
 */
using CloudWorx.UI;
using System.Windows.Forms;

namespace CloudWorx.UIDialog
{
    public class DuctCatalogForm : TubeCatalogBaseForm
    {
        public DuctCatalogForm(TubeCatalogFormInput data) : base(data)
        {
        }

        protected override void Init()
        {
            base.Init();
            NewTypeNameLabel.Visible = false;
            NewTypeNameTextBox.Visible = false;
        }
    }
}
