using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.PointClouds;
using SelviZa.CloudWorx;
using SelviZa.CloudWorx.Interface;

namespace CloudWorx
{
	/// <summary>
	/// Point cloud source for the host renderer. It keeps the latest iterator and builds a new
	/// one on each CreatePointSetIterator call.
	/// </summary>
	public class CwPointCloud : IPointCloudAccess
	{
		private readonly string m_fileName;
		private CwPointCloudIterator _cwPointIterator;
		public CwPointCloud(string fileName) {
			m_fileName = fileName;
		}

		// Name of the source point cloud.
		public string GetName() {
			return m_fileName;
		}

		// The response for PointCloudColorEncoding.ARGB is the only response supported currently.
		public PointCloudColorEncoding GetColorEncoding() {
			return PointCloudColorEncoding.ARGB;
		}

		/// <summary>
		/// Dropping the iterator makes the next CreatePointSetIterator build a fresh one rather
		/// than reset the old one.
		/// </summary>
		public void Free() {
			if(_cwPointIterator!=null) {
				_cwPointIterator.Free();
				_cwPointIterator = null;
			}
		}

		// Constructs a Point-by-point iterator object capable of reading all points in the point cloud.
		public IPointSetIterator CreatePointSetIterator(PointCloudFilter rFilter, double density, ElementId viewId) {
			// Returns null, so the host gets no iterator, while the cloud named by this file is
			// not live at runtime.
			if(!PointCloudInstanceMaintain.IsRuntime(this.GetName()))return null;
			// A separate iterator object is handed out each time, so freeing an iterator handed
			// out earlier does not end this read pass.
			_cwPointIterator = new CwPointCloudIterator(this, rFilter, viewId);
			return _cwPointIterator;
		}
		public IPointSetIterator CreatePointSetIterator(PointCloudFilter rFilter,  ElementId viewId) {
			if(!PointCloudInstanceMaintain.IsRuntime(this.GetName()))return null;
			_cwPointIterator = new CwPointCloudIterator(this, rFilter, viewId);
			return _cwPointIterator;
		}
		// Return the bounds of the point cloud's BoundingBoxIntersectsFilter.
		public Outline GetExtent() {
			//获取点云包围盒世界坐标
			CwBox3D box = new CwBox3D();
			CYBBOX extent = new CYBBOX();
			if (CwApi.GetVariable(CwVar.WORLD_EXTENTS, ref extent) == 0) {
				box = new CwBox3D(new CwDouble3D(extent.minCorner.x, extent.minCorner.y, extent.minCorner.z),new CwDouble3D(extent.maxCorner.x, extent.maxCorner.y, extent.maxCorner.z));
			}
			
			// Extents are tried in order: world extents, then BBOX_BIN, then a default box. An
			// Outline is therefore always returned, even when both queries fail or give an empty
			// box.
			if (box.IsEmpty) {
				if (CwApi.GetVariable(CwVar.BBOX_BIN, ref extent) == 0) {
					box = new CwBox3D(new CwDouble3D(extent.minCorner.x, extent.minCorner.y, extent.minCorner.z),new CwDouble3D(extent.maxCorner.x, extent.maxCorner.y, extent.maxCorner.z));
				}
			}
			if (box.IsEmpty) {
				box = CloudWorxProj.GetDefaultBox3d();
			}
			//转换到世界坐标系
			var wOffset = CloudWorxProj.GetCwOffset();
			// Subtracting the offset makes the outline relative to it. For example, min (1010,5,0)
			// with offset (1000,0,0) gives (10,5,0).
			var min = box.Min - wOffset;
			var max = box.Max - wOffset;
			return new Outline(new XYZ(min.X, min.Y, min.Z), new XYZ(max.X, max.Y, max.Z));
		
		}
		// Returns the offset value for the axis for point clouds applied to BoundingBoxIntersectsFilter.
		public XYZ GetOffset()
		{
			// With a zero offset and a factor of 1, the host takes the outline and point
			// coordinates as they are, already in feet.
			return XYZ.Zero;
		}

		//Returns a conversion ratio that converts the distance units used in BoundingBoxIntersectsFilter to Revit internal units. 
		public double GetUnitsToFeetConversionFactor()
		{
			return 1;
		}
		//Character array into which the pointcloud writes the points to be rendered based on the specified filters and density. 
		//Each point is represented by 16 bytes: 4 bytes each for the x, y, and z coordinates, and 4 bytes for the color.
		public int ReadPoints(PointCloudFilter rFilter, ElementId viewId, IntPtr buffer, int nBufferSize) {
			// Reads nothing until CreatePointSetIterator has made an iterator.
			if(_cwPointIterator == null) {
				return 0;
			}
			return _cwPointIterator.QueryVisualPoints(rFilter, viewId, buffer, nBufferSize);
		}

		protected class CwPointCloudIterator : IPointSetIterator
		{
			RenderPointList _Renderer;
			PointCloudFilter m_filter;
			ElementId m_viewId;
			int m_total;
			bool m_done;

			public CwPointCloudIterator(CwPointCloud access, PointCloudFilter filter, ElementId viewId) {
				ResetIterator(access, filter, viewId);
			}
			public void ResetIterator(CwPointCloud access, PointCloudFilter filter, ElementId viewId) {
				m_filter = filter;
				m_viewId = viewId;
				m_done = false;
				m_total = 0;
				if (_Renderer == null) {
					_Renderer = new RenderPointList();
				}
				_Renderer.ResetIterator(filter, m_viewId);
			}
			public int QueryVisualPoints(PointCloudFilter rFilter, ElementId viewId, IntPtr buffer, int nBufferSize) {
				return _Renderer.QueryVisualPoints(rFilter, buffer, nBufferSize);
			}
			// Read Points using the IPointSetIterator
			public int ReadPoints(IntPtr buffer, int bufferSize) {
				if(m_done) return 0;
				int pointsRead = _Renderer.ReadNextVisualPoints(m_filter, buffer, bufferSize);
				// A read that fills less than the buffer is taken as the end of the cloud. Later
				// calls return 0 until ResetIterator clears m_done.
				if(pointsRead < bufferSize) {
					m_done = true;
				}
				m_total += pointsRead;
				CrLog.WriteLine1($"Total points rendered to Revit: {m_total}");
				return pointsRead;
			}

			// Called when the iterator object is no longer needed
			public void Free() {
				// Only marks the pass finished. The renderer is kept so ResetIterator can reuse
				// it.
				m_done = true;
			}

		}

	}

}
