// Stand-in of the host's API (Autodesk.Revit.UI): the host's colour picker. Nothing is shown: the
// title goes to the console, and the answer is a DB.Color at the head of HostInput (taken), which
// confirms it; otherwise the dialog is cancelled and the selection stays the original colour.
using System;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum ItemSelectionDialogResult
    {
        Canceled = 0,
        Confirmed = 1
    }

    public class ColorSelectionDialog : IDisposable
    {
        private Color m_originalColor = new Color(0, 0, 0);
        private Color m_selectedColor;

        public Color OriginalColor
        {
            get => m_originalColor;
            set => m_originalColor = value ?? throw new ArgumentNullException(nameof(value));
        }

        public Color SelectedColor => m_selectedColor ?? m_originalColor;

        public ItemSelectionDialogResult Show()
        {
            Console.WriteLine("[ColorSelectionDialog] original: " + Format(m_originalColor));
            if (HostInput.Peek() is Color color)
            {
                HostInput.Take();
                m_selectedColor = color;
                Console.WriteLine("[ColorSelectionDialog] answer: " + Format(color));
                return ItemSelectionDialogResult.Confirmed;
            }
            Console.WriteLine("[ColorSelectionDialog] answer: " + ItemSelectionDialogResult.Canceled);
            return ItemSelectionDialogResult.Canceled;
        }

        public void Dispose()
        {
        }

        private static string Format(Color c) => c.Red + "," + c.Green + "," + c.Blue;
    }
}
