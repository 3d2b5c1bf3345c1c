// Stand-in of the host's API (Autodesk.Revit.UI): the user's input.
//
// The host has a user who clicks in views and answers dialogs; here one queue stands in for them.
// The example host and the tests fill it before they run a command; the host's input calls take
// from its head, in order:
//   - Selection.PickPoint takes an XYZ (projected onto the active view's work plane, as a click is);
//   - Selection.PickObject takes an ElementId or a Reference (a Reference carries the picked face or
//     point); an item the ISelectionFilter refuses is dropped and the next one is tried;
//   - Selection.PickBox takes an XYZ[] of two corners, or two XYZ items in a row;
//   - TaskDialog.Show takes a TaskDialogResult when one is at the head, and answers with its
//     default button otherwise;
//   - ColorSelectionDialog.Show takes a DB.Color when one is at the head (confirmed), and is
//     cancelled otherwise.
// A pick that finds the queue empty, HostInput.Escape at its head (taken), or an item of another
// kind at its head (left for a later call) throws Autodesk.Revit.Exceptions.OperationCanceledException,
// as pressing Esc does in the host.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.UI
{
    /// <summary>Stand-in entry point: the queue of the user's picks and dialog answers.</summary>
    public static class HostInput
    {
        private static readonly Queue<object> s_items = new Queue<object>();

        /// <summary>The Esc key: cancels the pick that takes it.</summary>
        public static readonly object Escape = new object();

        public static void Enqueue(object item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));
            lock (s_items)
                s_items.Enqueue(item);
        }

        public static void Clear()
        {
            lock (s_items)
                s_items.Clear();
        }

        public static int Count
        {
            get { lock (s_items) return s_items.Count; }
        }

        internal static object Peek()
        {
            lock (s_items)
                return s_items.Count > 0 ? s_items.Peek() : null;
        }

        internal static object Take()
        {
            lock (s_items)
                return s_items.Count > 0 ? s_items.Dequeue() : null;
        }
    }
}
