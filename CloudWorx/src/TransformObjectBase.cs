/*
 * Base for commands that pick an element and transform it with its connected elements, repeating
 * until the user cancels. Execute stores the active documents and loops over DoTransformObject,
 * which gets an element from GetElement and passes the connected ids to DoElementsTransform,
 * hiding them in the active view meanwhile.
 */
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using CloudWorx.Properties;
using CloudWorx.UI;


namespace CloudWorx
{
    public abstract class TransformObjectBase : CwExternalCommand
    {
        protected Document _document;
        protected UIDocument _uiDocument;

        protected abstract Element GetElement();
        protected abstract bool DoElementsTransform(List<ElementId> elementsIds);
        
        public override Result Execute(ExternalCommandData commandData)
        {
            _uiDocument = commandData.Application.ActiveUIDocument;
            _document = _uiDocument.Document;

            // True asks for the next element; a null pick or false transform ends the loop, and
            // the command still reports success.
            while (DoTransformObject())
            {
            }

            return Result.Succeeded;
        }

        private bool DoTransformObject()
        {
            Element element = GetElement();
            if (element == null)
            {
                return false;
            }

            List<ElementId> connectedElementsIds = Util.GetConnectedElements(element, _uiDocument);

            // The method will crush if connectedElementsIds contains pinned element (even for Hiding, Deleting and Moving).
            // Existing of pinned element have to be checked to prevent this problem.
            foreach (ElementId connectedElementId in connectedElementsIds)
            {
                if (_document.GetElement(connectedElementId).Pinned)
                {
                    CrLog.ErrorBox(ResManager.GetString(Resources.Error), ResManager.GetString(Resources.CantMovePinned), null);
                    // Returning true skips this element but keeps the loop running, so the user
                    // can pick another.
                    return true;
                }
            }

            Util.DoTransaction(_document, "Hiding elements",
              () => _document.ActiveView.HideElements(connectedElementsIds)
            );

            try
            {
                return DoElementsTransform(connectedElementsIds);
            }
            finally
            {
                // Unhiding in finally restores visibility even when the transform returns false or
                // throws.
                Util.DoTransaction(_document, "Unhiding elements",
                   () => _document.ActiveView.UnhideElements(connectedElementsIds)
                );
            }
        }
    }
}
