/*
 * Polls the document's selection on idle and compares it with the last selection kept in static
 * state. Open dialogs are notified only on a change and only while a view is active. The checks
 * run from cheap to costly: empty, first time, count, then a key that joins the ids with
 * underscores.
 */
using System.Collections.Generic;
using Autodesk.Revit.UI;
using SelviZa.CloudWorx;

namespace CloudWorx
{
	public class SelectionChangedWatcher
	{
		private static IList<int> m_Selection;
		private static string selectionUID;

		protected static void Call_SelectionChanged()
		{
			if (CloudWorxProj.ViewIsActive() != 0)
			{
				CwApi.PostMessageToDialogs(1);
			}
		}

		public static void OnIdling(UIDocument _uidoc)
		{
			IList<int> selection = ClashUtils.GetSelection(_uidoc);
			if (selection.Count == 0)
			{
				// An empty selection after an empty or never-set one sends no notification.
				if (m_Selection != null && m_Selection.Count > 0)
				{
					HandleSelectionChange(selection);
				}
			}
			else
			{
				if (m_Selection == null)
				{
					HandleSelectionChange(selection);
					return;
				}
				if (m_Selection.Count != selection.Count)
				{
					HandleSelectionChange(selection);
					return;
				}
				// Ids 5 and 12 give "_5_12", so the same ids in a different order count as a
				// change.
				string text = "";
				foreach (int item in selection)
				{
					text = text + "_" + item.ToString();
				}
				if (text != selectionUID)
				{
					HandleSelectionChange(selection);
				}
			}
		}

		private static void HandleSelectionChange(IList<int> selected)
		{
			// Keeps the list passed in as the new baseline and rebuilds its key the same way
			// OnIdling does.
			m_Selection = selected;
			selectionUID = "";
			foreach (int item in selected)
			{
				selectionUID = selectionUID + "_" + item.ToString();
			}
			Call_SelectionChanged();
		}
	}
}
