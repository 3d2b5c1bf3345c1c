// Stand-in of the host's API (Autodesk.Revit.ApplicationServices): the application's printing
// events. Nothing prints in the stand-in, so nothing raises them.
using System;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
#pragma warning disable CS0067
        public event EventHandler<DocumentPrintingEventArgs> DocumentPrinting;
        public event EventHandler<DocumentPrintedEventArgs> DocumentPrinted;
#pragma warning restore CS0067
    }
}
