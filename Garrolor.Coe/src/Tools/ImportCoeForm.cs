/*
 * A window with a fixed title and tag, centred on its owner, that runs the shared scaling,
 * localization and theme helpers once built; its controller is set from outside.
 */
using System.Windows.Forms;
using Garrolor.Coe.API;
using Garrolor.Coe.UI;

namespace Garrolor.Coe.Tools
{
    /// <summary>
    /// Import window bound to its controller.
    /// </summary>
    public class ImportCoeForm : Form
    {
        public ImportCoeController Controller { get; set; }

        public ImportCoeForm()
        {
            Text = "Import COE";
            Tag = "Import COE";
            StartPosition = FormStartPosition.CenterParent;
            WindowHandle.FixDisplayScaling(this);
            ControlLocalizator.Localize(this);
            ColorsManager.ChangeTheme(this);
        }
    }
}
