/*
 * A column-family catalog dialog that differs from its tube-catalog base only by a localized
 * title.
 */
using CloudWorx.UI;

namespace CloudWorx.UIDialog
{
    public class ColumnCatalogForm : TubeCatalogBaseForm
    {
        protected override string Title => ResManager.GetString(Properties.Resources.SelectColumnFamilySymbol);

        public ColumnCatalogForm(TubeCatalogFormInput data)
            :base(data)
        {
            
        }
    }
}
