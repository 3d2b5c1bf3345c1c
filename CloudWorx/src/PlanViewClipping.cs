using System;
using System.Linq;
using SelviZa.LinearAlgebra;
using SelviZa.CloudWorx;

namespace CloudWorx
{
	/// <summary>
	/// This is similar to FormClippings used for MFC applications like Cloudworx.
	/// Besides support for the usual "crop box", this part also moves the section plane onto the
	/// cutplane for plan views. This keeps annotations anchored to the cutplane.
	/// </summary>
	public class PlanViewClipping
	{
		public int _NumLevelPlane;
		public double[] _LevelPlanes = new double[24];
		public Point3D _SectPlaneOrigin = Point3D.Origin;
		public Vector3D _SectPlaneNormal = Vector3D.XAxis;

		// extra members not used in MFC.
		public bool _IsPlanView;
		public double _PlanViewLevel;
		public double _PlanCutPlaneLevel;
		public Autodesk.Revit.DB.ViewType _ViewType;

		public void Reset()
		{
			_NumLevelPlane = 0;
			_IsPlanView = false;
		}

		public void SetPlanView(Autodesk.Revit.DB.ViewType planType, Vector3D zDir, double level, double cutPlane, double bottom, double top)
		{
			// In Revit FormClippings is the same for Ceiling and Floor plans.
			// We want the culling to depend on the plantype, so we use a top and bottom cut plane based on clip depth.
			double topCut, botCut;
			if (planType == Autodesk.Revit.DB.ViewType.CeilingPlan) // Ceiling plan.
			{
				botCut = cutPlane;
				// Ceiling plans keep everything above the cut plane; the top is pushed at least
				// one unit past the box top and always a small scaled step above the bottom, so
				// the slab never has zero thickness.
				topCut = Math.Max(top + 1, botCut + 0.01 * CwApi.GetLengthScale());
			}
			else
			{
				topCut = cutPlane;
				// Floor plans mirror this: the bottom drops below the box bottom, and stays at
				// least a small scaled step under the cut plane.
				botCut = Math.Min(bottom - 1, topCut - 0.01 * CwApi.GetLengthScale());
			}

			// Each plane takes four slots, three for the normal and one for the offset, so two
			// planes fill slots 0 to 7.
			_LevelPlanes[0] = zDir.X;
			_LevelPlanes[1] = zDir.Y;
			_LevelPlanes[2] = zDir.Z;
			_LevelPlanes[3] = botCut;
			_LevelPlanes[4] = zDir.X;
			_LevelPlanes[5] = zDir.Y;
			// Only Z is negated here while X and Y keep their sign, so this top plane is a true
			// flip of the first only when zDir is vertical.
			_LevelPlanes[6] = -zDir.Z;
			_LevelPlanes[7] = -topCut;
			_NumLevelPlane = 2;
			_IsPlanView = true;
			_PlanViewLevel = level;
			_PlanCutPlaneLevel = cutPlane;
		}

		// Fundamentally like FormClippings::GetLevelPlanes SetCropBox(m_docId) SetCropBox(doc,
		// viewId, ref double[] _LevelClipping, false)
		public void SetCropBox(Point3D origin, Vector3D xDir, Vector3D yDir,
			Vector3D zDir, Vector3D boxMin, Vector3D boxMax, int farClipActive, bool bCropEnabled)
		{
			_SectPlaneNormal = zDir;
			// The section plane sits on the crop box top, measured along the view direction.
			_SectPlaneOrigin = (Point3D)(origin + (boxMax.Z * zDir));

			int idx = 0;
			// For plan views, where _IsPlanView is true, we always impose the cut plane,
			// even if the crop boundaries are not activated.
			if (bCropEnabled)
			{
				// The X plane constraint we only impose if not a plan view.
				if (!_IsPlanView)
				{
					// add left
					_LevelPlanes[idx++] = xDir.X;
					_LevelPlanes[idx++] = xDir.Y;
					_LevelPlanes[idx++] = xDir.Z;
					_LevelPlanes[idx++] = xDir.Dot((Vector3D)(origin + boxMin.X * xDir));

					// add right
					_LevelPlanes[idx++] = -xDir.X;
					_LevelPlanes[idx++] = -xDir.Y;
					_LevelPlanes[idx++] = -xDir.Z;
					_LevelPlanes[idx++] = -xDir.Dot((Vector3D)(origin + boxMax.X * xDir));
				}
				else
				{
					// Leave two planes at the default location. This lets them be used for the Cut Plane later in the list.
					idx = 8;
				}

				// add Y plane, front
				_LevelPlanes[idx++] = yDir.X;
				_LevelPlanes[idx++] = yDir.Y;
				_LevelPlanes[idx++] = yDir.Z;
				_LevelPlanes[idx++] = yDir.Dot((Vector3D)(origin + boxMin.Y * yDir));

				// add Y plane, rear
				_LevelPlanes[idx++] = -yDir.X;
				_LevelPlanes[idx++] = -yDir.Y;
				_LevelPlanes[idx++] = -yDir.Z;
				_LevelPlanes[idx++] = -yDir.Dot((Vector3D)(origin + boxMax.Y * yDir));
			}

			if(farClipActive != 0)
			{
				// Avoid overwriting the _IsPlanView cut plane.
				if (idx >= 8 || !_IsPlanView)
				{
					// Keep track of bottom.
					_LevelPlanes[idx++] = zDir.X;
					_LevelPlanes[idx++] = zDir.Y;
					_LevelPlanes[idx++] = zDir.Z;
					_LevelPlanes[idx++] = zDir.Dot((Vector3D)(origin + boxMin.Z * zDir));
				}
			}

			// Avoid overwriting the cut plane.
			if (idx >= 8 || !_IsPlanView)
			{
				// Make cut plane.
				_LevelPlanes[idx++] = -zDir.X;
				_LevelPlanes[idx++] = -zDir.Y;
				_LevelPlanes[idx++] = -zDir.Z;
				_LevelPlanes[idx++] = -zDir.Dot((Vector3D)(origin + boxMax.Z * zDir));
			}

			if(!_IsPlanView)
			{
				// L-20273, don't use 'up' level to define cut view section plane.
				_NumLevelPlane = idx / 4;
				_PlanViewLevel = boxMax.Z;
				_PlanCutPlaneLevel = boxMax.Z;
			}
		}
	}
}
