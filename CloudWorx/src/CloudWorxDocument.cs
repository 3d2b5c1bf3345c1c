/*
 * Keeps one document's cameras, keyed by view, and its groups of sketch lines, keyed by an integer
 * id. Views are keyed by their ElementId hash code, and a lookup for an unknown view returns null.
 * Replacing or removing a line group first calls DeleteAll on its current lines.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace CloudWorx
{
	/// <summary>
	/// This is implemented independently for each UI. This class includes variables and methods
	/// for Revit specific data structures for a revit document  both project and family.
	/// </summary>
	public class CloudWorxDocument
	{
		int					_DocumentId;
		Dictionary<int, RevitViewCamera>	_UsedCameras;
		Dictionary<int, AutoReleaseSketchLines>	_MultiLine;

		public CloudWorxDocument(int docId)
		{
			_DocumentId = docId;
			_UsedCameras = new Dictionary<int, RevitViewCamera>();
			_MultiLine = new Dictionary<int, AutoReleaseSketchLines>();
		}
		
		public void AddView(ElementId viewId, RevitViewCamera revitCamera)
		{
			// A second camera for the same view replaces the first.
			_UsedCameras[viewId.GetHashCode()] = revitCamera;
		}
		
		public void RemoveView(ElementId viewId)
		{
			_UsedCameras.Remove(viewId.GetHashCode());
		}
		
		public RevitViewCamera GetViewCamera(ElementId viewId)
		{
			if (_UsedCameras.ContainsKey(viewId.GetHashCode()))
			{
				return _UsedCameras[viewId.GetHashCode()];
			}
			return null;
		}

		public IList<ElementId> GetViewElementIds()
		{
			var viewids = new List<ElementId>(_UsedCameras.Count);
			foreach (var pair in _UsedCameras)
			{
				// Reads the id stored on each camera rather than the dictionary key, which is only
				// a hash.
				viewids.Add(pair.Value._ViewElemId);
			}
			return viewids;
		}

		public System.Collections.Generic.ICollection<RevitViewCamera> Cameras
		{
			get { return _UsedCameras.Values; }
		}

		public void AddMultiLine(int id, List<Element> lines)
		{
			// Releases any group already under this id so its lines are not left behind.
			RemoveMultiLine(id);

			_MultiLine[id] = new AutoReleaseSketchLines(CloudWorxProj._uidoc);

			_MultiLine[id].AddLines(lines);
		}

		public void RemoveMultiLine(int id)
		{
			try
			{
				if (_MultiLine.ContainsKey(id))
				{
					_MultiLine[id].DeleteAll();
				}
				// Any exception from DeleteAll is swallowed, so the entry may remain.
				_MultiLine.Remove(id);
			}
			catch
			{
			}
		}

		public void RemoveAll()
		{
			foreach (var kv in _MultiLine)
			{
				kv.Value.DeleteAll();
			}
			// Entries are cleared after the loop, since a dictionary cannot change while it is
			// enumerated.
			_MultiLine.Clear();
		}
	}
}
