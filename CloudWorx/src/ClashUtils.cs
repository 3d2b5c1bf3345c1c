using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SelviZa.CloudWorx;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Media.Media3D;


using CloudWorx.UI;
using CloudWorx.Properties;

namespace CloudWorx
{
	static partial class ClashUtils
	{
		private const string maxAllowedElementsCountForSelectionWindowName = "@MaxAllowedElementsCountWindow";
		/// <summary>
		/// Returns each selected id as its hash code, so StoreObjects and the max-count check work
		/// on plain ints rather than ElementIds.
		/// </summary>
		public static IList<int> GetSelection(UIDocument uiDoc)
		{

			ICollection<ElementId> ids = uiDoc.Selection.GetElementIds();
			IList<int> selectionIntList = new List<int>();
			foreach (ElementId id in ids)
			{
				selectionIntList.Add(id.GetHashCode());
			}
			return selectionIntList;
		}

		/// <summary>
		/// On entry dlist[2] holds the maximum number of ids the caller accepts; StoreObjects then
		/// overwrites it with the number actually stored.
		/// </summary>
		public static void OnGetObjects(UIDocument uiDoc, ref DCB_Data cbData, bool forClashManager)
		{
			int MaxIdNum = (int)cbData.dlist[2];
			IList<int> existIdlist = GetSelection(uiDoc);

			// The cap is applied only for the clash manager. The Revit selection is trimmed to the
			// first MaxIdNum ids, so what the user sees matches what is reported.
			if (forClashManager && existIdlist.Count > MaxIdNum)
			{
				CwUtil.RepeatInformation(maxAllowedElementsCountForSelectionWindowName, string.Format(ResManager.GetString(Resources.UI_MaxAllowedElementsCountForSelectionWindowMessage), MaxIdNum));
				existIdlist = existIdlist.Take(MaxIdNum).ToList();
				uiDoc.Selection.SetElementIds(
					existIdlist.Select(e => new ElementId((long)e)).ToArray());
			}

			StoreObjects(existIdlist, ref cbData);
		}

		/// <summary>
		/// dlist[3] holds a native pointer stored in the bits of a double, not a number. Each id
		/// takes two ints: the id, then a zero. Example: ids {12, 40} are written as 12,0,40,0.
		/// </summary>
		public unsafe static void StoreObjects(IList<int> list, ref DCB_Data cbData)
		{
			int retSets = list.Count;
			// The count is written even when the target pointer is null, so the caller always sees
			// how many ids were selected.
			cbData.dlist[2] = retSets;

			fixed (double* pDlist = &cbData.dlist[3])
			{
				int* ip = (int*)(*(IntPtr*)pDlist);
				if (list.Count > 0 && (IntPtr)ip != IntPtr.Zero)
				{
					int i = 0;
					foreach (int id in list)
					{
						ip[2 * i] = list[i];
						ip[2 * i + 1] = 0;
						i++;
					}
				}
			}
		}

		/// <summary>
		/// Reads the packed int as 0x00BBGGRR with red in the low byte. Example: 0x0000FF gives
		/// pure red, and 0xFF0000 gives pure blue.
		/// </summary>
		private static Autodesk.Revit.DB.Color CreateColor(int packedBgr)
		{
			byte red = (byte)(packedBgr & 0xFF);
			byte green = (byte)((packedBgr >> 8) & 0xFF);
			byte blue = (byte)((packedBgr >> 16) & 0xFF);

			return new Autodesk.Revit.DB.Color(red, green, blue);
		}


		public static bool PointCloudVisible()
		{
			bool is_selectable;
			bool is_visible;
			CwApi.GetPickVisible(out is_visible, out is_selectable);
			return is_visible;
		}

		private static IList<SelviZa.LinearAlgebra.Point3D> _ClashPoints =
			 new List<SelviZa.LinearAlgebra.Point3D>();
		private static int _Transparent = 80;

		/// <summary>
		/// Records whether the point cloud was hidden in the active view, and shows it if so.
		/// _bHiddenApplied makes RestorePointCloud act only after this has run.
		/// </summary>
		private static void Remember(Document doc)
		{
			_SavePointCloudHidden =
				 PointCloudInstanceMaintain.GetCurrentPointCloudInstance(doc).IsHidden(doc.ActiveView);
			if (_SavePointCloudHidden)
			{
				_bHiddenApplied = true;
				PointCloudInstanceMaintain.HidePointCloudInstance(doc, false);
			}
		}

		/// <summary>
		/// Puts back the hidden state saved by Remember, then clears both flags so a second reset
		/// does nothing.
		/// </summary>
		private static void RestorePointCloud(Document doc)
		{
			if (_bHiddenApplied)
			{
				_bHiddenApplied = false;
				PointCloudInstanceMaintain.HidePointCloudInstance(doc,
					 _SavePointCloudHidden);
				_SavePointCloudHidden = false;
			}
		}

		private static bool _bHiddenApplied;
		private static bool _SavePointCloudHidden = false;

		// The view where we last applied the isolation. It may no longer be the
		// active one when we get a ResetObjectSetting.
		private static View _LastView;

		private static IDictionary<ElementId, OverrideGraphicSettings> _SaveSettingList =
			new Dictionary<ElementId, OverrideGraphicSettings>();

		/// <summary>
		/// Passing a list that holds only InvalidElementId clears the Revit selection.
		/// </summary>
		private static void ClearSelection(UIDocument uiDoc)
		{
			// Reset existing Revit selection
			ElementId id = ElementId.InvalidElementId;
			List<ElementId> elements = new List<ElementId>();
			elements.Add(id);
			uiDoc.Selection.SetElementIds(elements);
		}

		// "cwCLASHApplyObjectSetting" (command id 30) 
		public static void OnIsolationSet(UIDocument uiDoc, ref DCB_Data cbData)
		{
			if (CloudWorxProj.ViewIsActive() == 0)
			{
				return;
			}
			bool pcVisible = (int)cbData.dlist[0] != 0;
			double transparency = cbData.dlist[1];
			// Example: a transparency of 0.8 becomes 80, the percentage value used for the display
			// model.
			_Transparent = (int)(transparency * 100.0);
			int color = (int)cbData.dlist[2];
			Document document = uiDoc.Document;
			Autodesk.Revit.DB.Color clr = CreateColor(color);
			View docView = GetActiveView(uiDoc);
			if (docView == null)
			{
				return; // this command should only be called for a 3D view
			}

			using (TransactionGroup group = new TransactionGroup(document, "_cwcbClashApplyObjectSetting"))
			{
				group.Start();

				var wasActiveView = docView;
				// Undoes any earlier isolation inside the same group first, so saved overrides and
				// the point cloud state are never stacked on top of a previous run.
				OnIsolationReset(uiDoc, ref cbData);

				IList<ElementId> idList = new List<ElementId>();
				IList<Element> elementList = new List<Element>();
				for (int index = 0; index < 2; index++)
				{
					int id = (int)cbData.dlist[3 + index * 2];
					if (id > 0)
					{
						ElementId elementId = new ElementId((long)id);
						Element ele = uiDoc.Document.GetElement(elementId);
						if (ele != null)
						{
							idList.Add(elementId);
							elementList.Add(ele);

							// Store the override set before we overrode it.
							_SaveSettingList[elementId] = wasActiveView.GetElementOverrides(elementId);
						}
					}
				}

				try
				{
					// Don't do anything if there are no elements. In particular do not IsolateElementsTemporary() which
					// would clear all color overrides!
					if (idList.Count != 0)
					{
						ClearSelection(uiDoc);

						PointCloudInstance pcElement =
							 PointCloudInstanceMaintain.GetCurrentPointCloudInstance(uiDoc.Document);

						// Set the element surface transparency to something not opaque
						// before isolation, 80 works reasonably. (3223063)

						// Do Color first so things aren't shown before they are ready below.
						using (SafeTransaction trans = new SafeTransaction(document, "Change Color/Transparency"))
						{
							trans.Start();

							RevitVerUtil.UnhideElements(docView, elementList); // Need to show them to see color/transparency changes.
							CreateUtils.SetColor(document, elementList, clr, _Transparent);
							if (pcVisible)
							{
								Remember(document);
								// The point cloud is added to the isolation list so it stays
								// visible next to the two elements.
								idList.Add(pcElement.Id);
								elementList.Add(pcElement);
								RevitVerUtil.UnhideElements(docView, elementList);
								// NOTE: IsolateElementsTemporary re-hides elements that are not given in the elementIds list! 
								docView.IsolateElementsTemporary(idList);
							}
							trans.Commit();
						}

						if (_Transparent >= 0)
						{
							SetTransparency(uiDoc, _Transparent);
						}
						// Merges all inner transactions into one undo step. The rollback below
						// only happens if an exception is raised before this point.
						group.Assimilate();
						// Recorded for OnIsolationReset, which may run after a non-3D view has
						// become active.
						_LastView = docView;
					}
					else
					{
						group.Assimilate();
					}
				}
				catch (Exception e)
				{
					group.RollBack();
					CrLog.ErrorBox(ResManager.GetString(Resources.Exception), e.Message, e.StackTrace);
				}
				uiDoc.RefreshActiveView();
			}
		}

		#region ClashManagerZoomViewStuff
		// Returns the active graphical view only if it is a 3D view, otherwise null.
		public static View GetActiveView(UIDocument uiDoc)
		{
			View view = uiDoc.ActiveGraphicalView;

			if (view is View3D)
			{
				return view;
			}

			return null;
		}

		private static void SetTransparency(UIDocument uiDoc, int value)
		{
			using (SafeTransaction trans = new SafeTransaction(uiDoc.Document, "SetTransparency " + value))
			{
				View view = GetActiveView(uiDoc) ?? _LastView;
				try
				{
					trans.Start();
					var m = view.GetViewDisplayModel();
					m.Transparency = value;
					m.EnableSilhouettes = false; // Annoying when true.
					trans.Commit();
				}
				catch (Exception e)
				{
					trans.RollBack();
					CrLog.ErrorBox(ResManager.GetString(Resources.Exception), e.Message, e.StackTrace);
				}
			}
		}

		// "cwCLASHRestoreObjectSetting" (command id 31) 
		public static void OnIsolationReset(UIDocument uiDoc, ref DCB_Data cbData)
		{
			if (CloudWorxProj.ViewIsActive() == 0)
			{
				return;
			}

			// First, re-show the pointcloud before we reset the view!!!
			if (uiDoc.Document != null)
			{
				RestorePointCloud(uiDoc.Document);
			}

			View docView = GetActiveView(uiDoc);

			// Since this happens after the active view has changed to the menu, we have to remember
			// the view where we last applied the isolation to restore it.
			if (docView == null)
			{
				docView = _LastView;
			}

			if (docView == null)
			{
				return;
			}

			using (SafeTransaction trans = new SafeTransaction(uiDoc.Document, "ResetObjectSetting"))
			{
				try
				{
					// Runs in its own transaction before trans starts, because SetTransparency
					// opens a transaction of its own.
					SetTransparency(uiDoc, 0);
					trans.Start();

					docView.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
					foreach (KeyValuePair<ElementId, OverrideGraphicSettings> ele in _SaveSettingList)
					{
						ElementId eleId = ele.Key;
						// Elements deleted since the isolation are skipped; setting overrides on
						// them would fail.
						if (uiDoc.Document.GetElement(eleId) != null)
						{
							docView.SetElementOverrides(eleId, ele.Value);
						}
					}
					trans.Commit();
				}
				catch
				{
					trans.RollBack();
				}
			}
			_SaveSettingList.Clear();
		}

		/// <summary>
		/// Fills four points: Min and its three neighbours along X, Y and Z. Together these fix the
		/// box axes and its extents. Each point is transformed and then converted to the document
		/// basis.
		/// </summary>
		private static void GetObjectBBox(Document doc, Element ele, PNT3D[] corners)
		{
			BoundingBoxXYZ bbox = ele.get_BoundingBox(null);
			Transform boxTransform = bbox.Transform;
			XYZ[] pnts = new XYZ[4]; // Leave in Revit coordinates
			pnts[0] = bbox.Min;
			pnts[1] = new XYZ(bbox.Max.X, bbox.Min.Y, bbox.Min.Z);
			pnts[2] = new XYZ(bbox.Min.X, bbox.Max.Y, bbox.Min.Z);
			pnts[3] = new XYZ(bbox.Min.X, bbox.Min.Y, bbox.Max.Z);
			for (int i = 0; i < 4; i++)
			{
				XYZ pt = boxTransform.OfPoint(pnts[i]);
				SelviZa.LinearAlgebra.Point3D documentPoint = ConvertToDocumentBasis.FromRevit(doc, ConvertPoint.XYZToPoint3D(pt));
				corners[i] = new PNT3D(documentPoint.X, documentPoint.Y, documentPoint.Z);
			}
		}
		/// <summary>
		/// Copies the string, null-terminated, into the buffer whose pointer is stored at the given index.
		/// </summary>
		public static void SetString(ref DCB_Data cbData, int index, string data)
		{
			unsafe
			{
				fixed (double* pDlist = &cbData.dlist[index])
				{
					var ptr = new IntPtr((void*)(*(IntPtr*)pDlist));
					if (ptr.ToPointer() != null && !string.IsNullOrEmpty(data))
					{
						char[] chars = (data + "\0").ToCharArray();
						Marshal.Copy(chars, 0, ptr, chars.Length);
					}
				}
			}
		}
		#endregion ClashManagerZoomViewStuff

		// "cwCLASHGetObjectData" (command id 33)
		public static void OnGetObjectData(UIDocument uiDoc, ref DCB_Data cbData)
		{
			ElementId CurrentId = new ElementId((long)(int)cbData.dlist[0]);
			Document doc = uiDoc.Document;
			Element ele= doc.GetElement(CurrentId);
			if (ele == null)
			{
				return;
			}
			cbData.dlist[2] = 40003;
			ElementData data = new ElementData( ele, uiDoc.Document );
			string eleData = data.ToString();
			string eleDataType = ele.GetType().Name; 
			SetString(ref cbData, 3, eleDataType);
			SetString(ref cbData, 4, eleData);
			PNT3D[] corners = new PNT3D[4];
			GetObjectBBox(doc, ele, corners);
			for (int i = 0; i < 4; i++)
			{
				PNT3D pt = corners[i];
				cbData.dlist[5 + i * 3] = pt.x;
				cbData.dlist[5 + i * 3 + 1] = pt.y;
				cbData.dlist[5 + i * 3 + 2] = pt.z;
			}
			return;
		}

		// "cwCLASHConfigFlag" (command id 34)
		// Tell us what you can do, or else when PWS emits "cwCLASHGetConfigFlags",
		// this routine is never called.
		public static void OnGetConfigFlags(UIDocument uiDoc, ref DCB_Data cbData)
		{
			// 0x3F sets the low six bits, one bit for each feature.
			cbData.dlist[0] = 0x3F; // All 6 features, see H_L_CWCMD defines
		}

		// "cwCLASHFocusCluster" (command id 35)
		public static void OnFocusCluster(UIDocument uiDoc, ref DCB_Data cbData)
		{
			if (CloudWorxProj.ViewIsActive() == 0)
			{
				return;
			}
			// The element id is read from dlist[11]. An id of 0 means nothing is focused, but the
			// check for a 3D view still runs.
			int index = ((int)cbData.dlist[11]);
			ElementId idToShow = new ElementId((long)index);

			CloudWorxProj.Verify3DView();
			if (index == 0)
			{
				return;
			}
			Element ele = uiDoc.Document.GetElement(idToShow);
			View docView = GetActiveView(uiDoc);
			if (ele != null && docView != null)
			{
				using (SafeTransaction trans = new SafeTransaction(uiDoc.Document,
					 "DisableTemporaryViewMode"))
				{
					trans.Start();
					docView.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
					IList<ElementId> ids = new List<ElementId>();
					ids.Add(idToShow);
					docView.UnhideElements(ids);
					trans.Commit();
				}

				uiDoc.ShowElements(idToShow);
			}
		}

		/// <summary>
		/// Process the message that indicates the command has exited/stopped.  
		/// </summary>
		/// <param name="uiDoc"></param>
		/// <param name="cbData"></param>
		public static void OnClashExit(UIDocument uiDoc, ref DCB_Data cbData)
		{
			// Clear our last set of points.
			_ClashPoints = new List<SelviZa.LinearAlgebra.Point3D>();
			uiDoc.RefreshActiveView();
		}

		/// <summary>
		/// Returns the last set of highlighted clash points.
		/// </summary>
		public static IList<SelviZa.LinearAlgebra.Point3D> GetClashPoints()
		{
			return _ClashPoints;
		}

#region Hilites
        /// <summary>
        /// Copies the native array of ptCount xyz triples into managed points, so the data stays
        /// valid after the native buffer changes.
        /// </summary>
        public unsafe static void OnHilitPoints(UIDocument uiDoc, ref DCB_Data cbData)
		{
			CwApi.GetHilitPoints(out int ptCount, out IntPtr ptArray);
			_ClashPoints = new List<SelviZa.LinearAlgebra.Point3D>();

			// Assuming data pointer is valid, exchange the points into local managed memory.
			double* pd = (double*)ptArray.ToPointer();
			for (int i=0; i < ptCount; i++)
			{
				_ClashPoints.Add(new SelviZa.LinearAlgebra.Point3D(pd[i * 3], pd[i * 3 + 1], pd[i * 3 + 2]));
			}
		}

		private static DumpTriangle GetObjectMesh(UIDocument uiDoc, int id)
		{
			DumpTriangle td = new DumpTriangle();

			ElementId elementId = new ElementId((long)id);
			Document doc = uiDoc.Document;

			Element element = doc.GetElement(elementId);
			if (element == null) return td;

			// Collecting the geometry
			Options geometryOptions = uiDoc.Document.Application.Create.NewGeometryOptions();

			View view = GetActiveView(uiDoc);
			geometryOptions.View = view;

			GeometryElement geometryElement = element.get_Geometry(geometryOptions);

			GeometryVisitor.Travel(doc, geometryElement, td);
			return td;
		}

		/// <summary>
		/// cwCLASHObjectGetMesh(30501000100)
		/// </summary>
		/// <param name="uiDoc"></param>
		/// <param name="cbData"></param>
		public unsafe static void OnObjectGetMesh(UIDocument uiDoc, ref DCB_Data cbData)
		{
			int id = (int)cbData.dlist[0];
			DumpTriangle tri = GetObjectMesh(uiDoc, id);
			if (tri != null)
			{
				// First, copy the points into unmanaged memory, then the faces. Place
				// the pointers and the sizes in the cbData as array pointer/count pairs
				// back to Alrinor CERApi. Eventually, the array index is returned in a hilit.
				SelviZa.LinearAlgebra.Point3D[] pts = tri.Points.ToArray();
				int[] faces = tri.Faces.ToArray();

				if (faces.Length > 0)
				{
					IntPtr faceArray = CwUtil.AllocMem(faces.Length*sizeof(int));
					Marshal.Copy(faces, 0, faceArray, faces.Length);
					// The byte size is points times the managed struct size, so the native side
					// must use the same layout of three doubles per point.
					uint pointLength = (uint)(pts.Length * sizeof(SelviZa.LinearAlgebra.Point3D));
					IntPtr ptArray = CwUtil.AllocMem((int)pointLength);
					fixed (SelviZa.LinearAlgebra.Point3D* ptr = pts)
					{
						Buffer.MemoryCopy(ptr, ptArray.ToPointer(), pointLength, pointLength); 
					}
					cbData.dlist[2] = (double)pts.Length;
					SetPointer(ref cbData, 3, ptArray);
					cbData.dlist[4] = (double)faces.Length / 3;
					SetPointer(ref cbData, 5, faceArray);
				}
			}
		}
#endregion

		/// <summary>
		/// Reads the low four bytes of the double slot as an int, meaning the native side stored an
		/// int there, not a double.
		/// </summary>
		public unsafe static int ReadIntFromBuffer(ref DCB_Data cbData, int index)
		{
			fixed (double* pDlist = &cbData.dlist[index])
			{
				return *(int*)pDlist;
			}
		}

		public unsafe static PNT3D[] DoubleArrayFromBuffer(ref DCB_Data cbData, int index)
		{
			// The count always comes from slot 1, whatever index is passed in.
			var count = ReadIntFromBuffer(ref cbData,1);
			fixed (double* pDlist = &cbData.dlist[index])
			{
                double* pdbl = (double*)(*(IntPtr*)pDlist);
                PNT3D[] arr = new PNT3D[count];
                for (var i = 0; i < count; i++)
                {
                    arr[i] = new PNT3D(pdbl[i * 3], pdbl[i * 3 + 1], pdbl[i * 3 + 2]);
                }
                return arr;
            }
        }

        /// <summary>
        /// "cwCLASH130GetStartEndPoint" (command id 36)
        /// Returns the start and end point of the requested line object.
        /// </summary>
        /// <param name="uiDoc">The Revit UI document.</param>
        /// <param name="cbData">The 3d locations of start and end of the requested 130-line.</param>
        public static int OnGetStartEndPoint(UIDocument uiDoc, ref DCB_Data cbData)
        {
            // For Line3dModel, the very first double
            ElementId CurrentId = new ElementId((long)(int)cbData.dlist[0]);
            Document doc = uiDoc.Document;
            Element ele = doc.GetElement(CurrentId);
            if (ele == null)
            {
                return 0;
            }
            Garrolor.Coe.Models.Line3dModel model = new Garrolor.Coe.Models.Line3dModel();
            model.SetEntity(ele);
            SelviZa.LinearAlgebra.Point3D ptStart = ConvertToDocumentBasis.FromRevit(doc, model.CoeStartPoint);
            SelviZa.LinearAlgebra.Point3D ptEnd = ConvertToDocumentBasis.FromRevit(doc, model.CoeEndPoint);
            cbData.dlist[2] = ptStart.X;
            cbData.dlist[3] = ptStart.Y;
            cbData.dlist[4] = ptStart.Z;
            cbData.dlist[5] = ptEnd.X;
            cbData.dlist[6] = ptEnd.Y;
            cbData.dlist[7] = ptEnd.Z;
			return 1;
        }
    }
}
