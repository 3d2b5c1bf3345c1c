/*
 * Revit external command, running in manual transaction mode, that asks the project to import a
 * model space view for the ".ext" extension and reports success whenever that call returns.
 */
using Autodesk.Revit.Attributes;
using CloudWorx.Common;
using System.Windows;
using System.Windows.Interop;
using System.Xml.Serialization;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using SelviZa.CloudWorx;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExtensibleStorage;
using Rectangle = System.Drawing.Rectangle;

namespace CloudWorx
{
    /// <summary>
    /// Manual mode means Revit opens no transaction around Execute, so any model changes must open
    /// their own.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ImportCyclone : CwExternalCommandProjectless
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            CloudWorxProj.ImportModelSpaceView(".ext");
            return Result.Succeeded;
    }
}
}
