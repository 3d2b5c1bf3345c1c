/*
 * Toggles a single-color background on the active 3D or section view. It keeps the view's previous
 * background in a static map keyed by view id, so the next run on that view can restore it. An
 * entry in that map is what marks a view as being in custom mode. The last chosen color is also
 * kept statically and offered as the dialog's starting color next time.
 */
namespace CloudWorx
{
    using System.Collections.Generic;
    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using CloudWorx.UI;

    /// <summary>
    /// A Revit External Command that toggles a custom background color of the active 3D or section view.
    /// The first run lets the user choose a color and applies it; the next run restores the previous background.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    public class ChangeBackgroundColorToggler : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var uiDocument = commandData.Application.ActiveUIDocument;
            var document = uiDocument.Document;
            var view = uiDocument.ActiveView;
            var viewId = view.Id;
            
            // Returns Failed without opening a transaction or touching the stored map.
            if (!BackgroundCanBeChanged(view))
            {
                return Result.Failed;
            }

            // An entry exists only between a run that set a custom color and the next run on the
            // same view; restoring and then removing it puts the view back in normal mode.
            if (BackgroundIsInCustomMode(viewId, out var oldBackground))
            {
                Util.DoTransaction(document, "Background color changing", () => { view.SetBackground(oldBackground); });
                _ViewBackgrounds.Remove(viewId);
            }
            else
            {
                // Cancelling the dialog returns before anything is stored, so the map stays
                // unchanged.
                if (!GetNewBackgroundColor(uiDocument, out var newColor))
                {
                    return Result.Cancelled;
                }

                // The previous background is stored before the new one is applied; the custom-mode
                // check above keeps Add from meeting an existing key.
                var prevBackground = view.GetBackground();
                _ViewBackgrounds.Add(viewId, prevBackground);
                
                // Using the same color for all three gradient stops gives a uniform background.
                var newBackground = ViewDisplayBackground.CreateGradient(newColor, newColor, newColor);
                Util.DoTransaction(document, "Background color changing", () => { view.SetBackground(newBackground); });

                lastColor = newColor;
            }

            return Result.Succeeded;
        }

        private static bool GetNewBackgroundColor(UIDocument uiDocument, out Color newColor)
        {
            newColor = new Color(0, 0, 0);

            using var form = new ColorSelectionDialog();
            form.OriginalColor = lastColor;
            
            if (form.Show() == ItemSelectionDialogResult.Canceled)
            {
                return false;
            }

            newColor = form.SelectedColor;

            return true;
        }
        
        private static bool BackgroundCanBeChanged(View view) => view is View3D || view is ViewSection;

        private static bool BackgroundIsInCustomMode(ElementId viewId, out ViewDisplayBackground background) => _ViewBackgrounds.TryGetValue(viewId, out background);

        private static Color lastColor = new(0, 0, 0);
        private static Dictionary<ElementId, ViewDisplayBackground> _ViewBackgrounds = new();
    }
}
