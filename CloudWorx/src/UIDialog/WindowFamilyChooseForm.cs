/*
 * Window-family chooser that supplies only the localized title and the already-added-size message
 * strings. All other behaviour comes from BaseFamilySymbolChooseForm, built from the given
 * ChooseTypeFormContainer.
 */
using CloudWorx.Properties;
using CloudWorx.UI;

namespace CloudWorx.UIDialog
{
    public class WindowFamilyChooseForm : BaseFamilySymbolChooseForm
    {
        protected override string Title { get => ResManager.GetString(Resources.SelectWindowFamilySymbol); }

        protected override string SizeAlreadyAddedMessageTitle { get => ResManager.GetString(Resources.WindowSizeAlreadyAddedMessageTitle); }

        protected override string SizeAlreadyAddedMessage { get => ResManager.GetString(Resources.WindowSizeAlreadyAddedMessage); }

        public WindowFamilyChooseForm(ChooseTypeFormContainer data) : base(data) { }
    }
}
