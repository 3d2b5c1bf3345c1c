/*
 * Opens the online CloudWorx help page through WinForms Help.ShowHelp with no parent control, then
 * reports Succeeded.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using CloudWorx.Properties;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using CloudWorx.UIDialog.Helpers;

namespace CloudWorx
{
    [Transaction(TransactionMode.Manual)]
    public class HelpCloudWorx : CwExternalCommandProjectlessAll
    {
        public override Result Execute(ExternalCommandData commandData)
        {

            string dllDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string helpUrl = "https://docs.example/cloudworx/latest/help-cloudworx";
            // The argument is a web address rather than a local help file, so ShowHelp passes it
            // to the system's default handler for URLs.
            Help.ShowHelp(null, helpUrl);
            return Result.Succeeded;
        }
    }
}
