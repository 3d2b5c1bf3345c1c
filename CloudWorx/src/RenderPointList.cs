using System; using System.Collections.Generic; using System.IO; using Autodesk.Revit.DB; using Autodesk.Revit.DB.PointClouds; using SelviZa.CloudWorx; using SelviZa.CloudWorx.Interface; using SelviZa.LinearAlgebra; using Rectangle = System.Drawing.Rectangle;

namespace CloudWorx {

// Collects the points to render for the point cloud views,
// using the PointList interface to the CloudWorx SDK.
public class RenderPointList {
  private const bool DrawGlobalPoints = true;
  static private ICwViewCamera _RenderCamera = null;
  static private int _RenderViewId = -1;

  static bool SwitchedToPrintingState;

  public RenderPointList () {
  }

  // TwoCamerasMatch
  static private bool AreSameCamera (ICwViewCamera p1, ICwViewCamera p2) {
    if (p1 == p2) {
      return true;
    }
    if (p1 == null || p2 == null) {
      return false;
    }
    if (p1.Width != p2.Width) {
      return false;
    }
    if (p1.Height != p2.Height) {
      return false;
    }
    if (p1.ScalePolicy != p2.ScalePolicy) {
      return false;
    }
    if (p1.ImageSize != p2.ImageSize) {
      return false;
    }

    //
    // Compare the ICwCameras
    //
    if (p1.IsOrthographic != p2.IsOrthographic) {
      return false;
    }
    if (p1.CameraOrigin != p2.CameraOrigin) {
      return false;
    }
    if (p1.CameraRotation != p2.CameraRotation) {
      return false;
    }
    if (!p1.IsOrthographic && p1.FieldOfView != p2.FieldOfView) {
      return false;
    }
    if (p1.HasNearClip != p2.HasNearClip) {
      return false;
    }
    if (p1.HasFarClip != p2.HasFarClip) {
      return false;
    }
    if (p1.HasNearClip &&
      !MathUtilities.EqualsWithinRelativeTolerance(p1.NearClip, p2.NearClip)
    ) {
      return false;
    }
    if (p1.HasFarClip &&
      !MathUtilities.EqualsWithinRelativeTolerance(p1.FarClip, p2.FarClip)
    ) {
      return false;
    }
    return true;
  }

  // CreateCloudPoint()
  private CloudPoint CreateCloudPoint (CwDouble3D cwOffset, Point3D p, int color) {
    return new CloudPoint (
      (float) (p.X - cwOffset.X),
      (float) (p.Y - cwOffset.Y),
      (float) (p.Z - cwOffset.Z),
      color);
  }

  /// <summary>
  /// Reused across renders; it is only reallocated when the budget grows past its length.
  /// </summary>
  private CloudPoint[] _PrefetchVisualPoints = null;
  private int _PrefetchBudget = 0;
  private int _PrefetchCount = 0;
  private int _CurrentIndex = 0;

  // BeginPrefetchVisualPoints - prepare to downsample an extremely
  // large area, which some users insist on trying to render.
  private void BeginPrefetchVisualPoints () {
    // Default to a modestly large area, in cases where
    // we can't tell the actual size being requested.
    Rectangle rect = new Rectangle (0, 0, 1000, 1000);
    if (CloudWorxProj._uidoc != null) {
      rect = CloudWorxProj.GetDrawingExtent (CloudWorxProj._uidoc);
    }

    // We need about 10 samples per pixel--In the olden days that
    // was 5 samples per pixel, but we now try to have a "depth of 
    // one pixel" to make isometric views look well-sampled. So
    // for instance, a 100x100 box would add a 10 pixel depth around
    // it, to cover stuff between the frontmost and rearmost plane of 
    // the box.
    //
    // So if neither plane of a 100x100 box is ever fully-sampled,
    // you might end up with a 100x100x10 = 100000 sample clump
    // somewhere in 3D space. Thus the budget needs to be about 1.25x
    // the size of the drawing extent.
    //
    int pixX = rect.Right - rect.Left;
    int pixY = rect.Bottom - rect.Top;
    // Rounds up to a multiple of 256K points. For example, 1000x1000 = 1,000,000 becomes 4 x
    // 262,144 = 1,048,576.
    _PrefetchBudget = (((pixX * pixY) - 1) / (256 * 1024) + 1) * (256 * 1024);
    if (_PrefetchBudget > 20000000) {
      CrLog.WriteLine ("**Drawing extent is too big {0}x{1}.", pixX, pixY);
      _PrefetchBudget = 20000000;
    }

    // Let's check the actual size of each camera, anyway.
    int oldpf = _PrefetchBudget;
    foreach (RevitViewCamera rvc in CloudWorxProj.GetRevitCameras ()) {
      int width = rvc._ViewCamera.Width;
      int height = rvc._ViewCamera.Height;
      int pixShow = (((width * height) - 1) / (256 * 1024) + 1) * (256 * 1024);
      // Oversized cameras are logged but are never allowed to raise the budget.
      if (pixShow > 20000000) {
        CrLog.WriteLine ("**RevitViewCamera view extent is too big {0}x{1}.", width, height);
      } else if (_PrefetchBudget < pixShow) {
        _PrefetchBudget = pixShow;
      }
    }
    if (_PrefetchBudget > oldpf) {
      CrLog.WriteLine2 ("**Budget increased from {0:n0} to {1:n0} for DrawGlobalPoints.", oldpf, _PrefetchBudget);
    }

    // We're going to need a larger budget just to deal with transparent points.
    // So multiply the old budget by 1.33 so we'll have enough.
    //
    int newbudg = _PrefetchBudget * 4 / 3;

    // But if the user is wanting low quality rendering or if there is a
    // reliable "hard limit" for the number of rendered points, use that instead.
    long maxu = -1;
    CwApi.GetVariable (13, ref maxu);
    // A positive variable 13 caps both the budget and the array size; a value of -1 or 0 means no
    // cap.
    if (maxu < newbudg && maxu > 0) {
      newbudg = _PrefetchBudget = (int) maxu;
    }

    // The other thing that will fail at high budgets is "new" instead of
    // "calloc", which used to be the other reason for reducing the point budget.
    //
    newbudg = Math.Max (newbudg, 32);
    if (_PrefetchVisualPoints == null) {
      _PrefetchVisualPoints = new CloudPoint[newbudg];
    } else if (newbudg > _PrefetchVisualPoints.Length) {
      _PrefetchVisualPoints = new CloudPoint[newbudg];
    }
    _PrefetchCount = 0;
  }

  // PrefetchPointsFor - load point drawing arrays for a particular view.
  // If _Weight is 100 (for example) then add twice as many points per
  // budget-multiple as a _Weight:80 view.
  //
  private void PrefetchPointsFor (PointCloudFilter filter, RevitViewCamera newCamera) {
    PlanViewClipping planViewClipping = CloudWorxProj.GetPlanViewClipping (newCamera._ViewId);
    // With level clip planes present, every point is accepted without testing it against the
    // filter.
    bool isInfinite = 0 < planViewClipping._NumLevelPlane;
    // Any view other than the one being rendered is treated as printing, which suppresses clash
    // points for it.
    bool printing = !(newCamera._ViewId == _RenderViewId);

    CwDouble3D cwOffset = CloudWorxProj.GetCwOffset ();
    double cw_offX = cwOffset.X;
    double cw_offY = cwOffset.Y;
    double cw_offZ = cwOffset.Z;
    CYUPDATEVIEW UVstruct = new CYUPDATEVIEW ();
    CloudWorxProj.CameraToUpdateView (newCamera, ref UVstruct);
    CwApi.UpdateView (UVstruct.view, UVstruct, IntPtr.Zero);
    if (CloudWorxProj.PrintingActive && !printing) {
      // Wait for renders to complete when printing.
      CwApi.RenderToCompletion (UVstruct.view, 0);
    }

    int acq_planes = planViewClipping._NumLevelPlane;
    if (planViewClipping._ViewType == ViewType.ThreeD) {
      acq_planes = 0;
    }
    // 3D views pass zero planes, so level clipping never applies to them.
    CwApi.OnBeginDrawWithClipPlanes (UVstruct.view, 0x101, 0,
      planViewClipping._LevelPlanes, acq_planes);

    int segDepth = 0;
    int status;
    do {
      int count;
      IntPtr ptbuf;
      IntPtr colbuf;
      status = CwApi.MoveNextBatch (UVstruct.view, out count, out ptbuf, out colbuf);

      if (count > 0) {
        segDepth += count;
        unsafe {
          double* posv = (double*)ptbuf.ToPointer ();
          var coll = (CwRGBA*)colbuf.ToPointer ();
          for (int ix = 0, ipx = 0; ix < count; ++ix) {
            CloudPoint cloudPoint = new CloudPoint (
              (float) (posv[ipx+0] - cw_offX),
              (float) (posv[ipx+1] - cw_offY),
              (float) (posv[ipx+2] - cw_offZ),
              coll[ix].AsInt32 ());
            // Positions are packed as three doubles per point, while colours are one entry per
            // point.
            ipx += 3;
            // A null filter with no level planes rejects every point.
            if (isInfinite || (filter != null && filter.TestPoint (cloudPoint))) {
              _PrefetchVisualPoints[_PrefetchCount++] = cloudPoint;
              if (_PrefetchCount >= _PrefetchBudget) {
                break;
              }
            }
          }
        }
      }
    } while (_PrefetchCount < _PrefetchBudget && status == 0);

    if (!printing) {
      int color = CwPrefs.GetValueAsInt ("intfPixColor");
      IList<Point3D> point3Ds = ClashUtils.GetClashPoints ();

      for (int idx2 = 0; idx2 < point3Ds.Count; ++idx2) {
        CloudPoint cloudPoint2 = CreateCloudPoint (cwOffset, point3Ds[idx2], color);
        if (isInfinite || (filter != null && filter.TestPoint (cloudPoint2))) {
          _PrefetchVisualPoints[_PrefetchCount++] = cloudPoint2;
          if (_PrefetchCount >= _PrefetchBudget){
            break;
          }
        }
      }
    }

	CrLog.WriteLine2 ("PointList fetch total {0:n0} +{1:n0}:<{2}> budget {3:n0}",
        _PrefetchCount, segDepth, newCamera._ViewId, _PrefetchBudget);
    // When nothing was fetched for the active view, marker points at the corners and centre of the
    // cloud's box are drawn instead, so the view is not empty.
    if (_PrefetchCount == 0 && CloudWorxProj.ViewIsActive () != 0) {
      CwBox3D defaultBox3d = CloudWorxProj.GetDefaultBox3d ();
      CYBBOX scratchbox;
      scratchbox = new CYBBOX ();
      // Variable 7 returns the box as long as the call reports success (0); otherwise the default
      // box is kept.
      if (0 == CwApi.GetVariable (7, ref scratchbox)) {
        defaultBox3d = new CwBox3D (
          new CwDouble3D (scratchbox.minCorner.x, scratchbox.minCorner.y, scratchbox.minCorner.z),
          new CwDouble3D (scratchbox.maxCorner.x,	scratchbox.maxCorner.y, scratchbox.maxCorner.z));
      }
      CwDouble3D min = defaultBox3d.Min;
      CwDouble3D max = defaultBox3d.Max;
      CwDouble3D center = defaultBox3d.Center;
      Point3D[] point3DArray = new Point3D[9];
      point3DArray[0] = new Point3D (min.X, min.Y, min.Z);
      point3DArray[1] = new Point3D (max.X, min.Y, min.Z);
      point3DArray[2] = new Point3D (max.X, max.Y, min.Z);
      point3DArray[3] = new Point3D (min.X, max.Y, min.Z);
      point3DArray[4] = new Point3D (min.X, min.Y, max.Z);
      point3DArray[5] = new Point3D (max.X, min.Y, max.Z);
      point3DArray[6] = new Point3D (max.X, max.Y, max.Z);
      point3DArray[7] = new Point3D (min.X, max.Y, max.Z);
      point3DArray[8] = new Point3D (center.X, center.Y, center.Z);
      for (int index = 0; index < 9; ++index) {
        CloudPoint cloudPoint = CreateCloudPoint (cwOffset, point3DArray[index], 0xFF00);
        if (isInfinite || (filter != null && filter.TestPoint (cloudPoint))) {
          _PrefetchVisualPoints[_PrefetchCount++] = cloudPoint;
        }
      }
      // If the filter let fewer than 2 markers through, all 9 are added unfiltered, and these
      // writes are not checked against the budget.
      if (_PrefetchCount < 2 && !isInfinite) {
        for (int index = 0; index < 9; ++index) {
          CloudPoint cloudPoint = CreateCloudPoint (cwOffset, point3DArray[index], 0xFF00);
          _PrefetchVisualPoints[_PrefetchCount++] = cloudPoint;
        }
      }
    }
  }

  // ResetIterator
  public int ResetIterator (PointCloudFilter filter, ElementId viewId) {
    _CurrentIndex = 0;
    // Sheets get no points.
    if (CloudWorxProj._uidoc?.ActiveGraphicalView is ViewSheet) {
      return 0;
    }

	if (viewId != ElementId.InvalidElementId) {
	  CrLog.WriteLine2 ("**RevitAPI ResetIterator new feeds valid view id = {0}", viewId.GetHashCode ());
    }
	if (_RenderCamera == null) {
		_RenderCamera = FactoryCreator.ViewFactory.CreateViewCamera ();
	}
	RevitViewCamera camera = CloudWorxProj.GetCameraParameters (
		CloudWorxProj._uidoc, viewId);

    // While printing, the prefetch is skipped when the camera has not changed, which keeps the
    // last fetched points.
    if (CloudWorxProj.PrintingActive && SwitchedToPrintingState && AreSameCamera (camera._ViewCamera, _RenderCamera)) {
      return 0;
    }
    SwitchedToPrintingState = CloudWorxProj.PrintingActive;

    BeginPrefetchVisualPoints ();
    int docId = CloudWorxProj.ActiveDocumentID ();
    // Points are only fetched when the SDK's document matches the active Revit document; otherwise
    // the count stays 0 after the reset.
    if (docId == CwApi.GetDocument (docId)) {
	    _RenderCamera = camera._ViewCamera;
	    _RenderViewId = camera._ViewId;
	    // The rendered view is filled first, then the other cameras share the remaining budget.
	    PrefetchPointsFor (filter, camera);
	    foreach (RevitViewCamera rvc in CloudWorxProj.GetRevitCameras ()) {
	      if (_PrefetchCount >= _PrefetchBudget) {
	        break;
	      }
	      if (rvc._ViewId != camera._ViewId) {
	        PrefetchPointsFor (filter, rvc);
	      }
	    }
    }
    return _PrefetchCount;
  }

  // ReadNextVisualPoint - return no more than nBufferSize.
  public int ReadNextVisualPoints (
    PointCloudFilter filter,
    IntPtr buffer,
    int nBufferSize) {
    unsafe {
      CloudPoint* buf = (CloudPoint*)buffer.ToPointer ();
      // Copies at most nBufferSize points and advances the iterator, so repeated calls stream the
      // prefetched array.
      int endIdx = Math.Min (_CurrentIndex + nBufferSize, _PrefetchCount);
      int outIdx = 0;
      while (_CurrentIndex < endIdx) {
        buf[outIdx] = _PrefetchVisualPoints[_CurrentIndex++];
        outIdx++;
      }
      if (_CurrentIndex >= _PrefetchCount) {
        CrLog.WriteLine2 ("Render {0:d} - {1:d} points, request {2:d}",
          _CurrentIndex - outIdx, _CurrentIndex, nBufferSize);
      }
      return outIdx;
    }
  }

  // QueryVisualPoints does NOT advance the iterator position.
  // Points may actually be outside the current view.
  //
  public int QueryVisualPoints (
    PointCloudFilter filter,
    IntPtr buffer,
    int nBufferSize) {
    if (_PrefetchCount == 0) {
      return 0;
    }
    
    unsafe {
      CloudPoint* buf = (CloudPoint*)buffer.ToPointer ();
      int outIdx = 0;
      for (int inpIdx = 0; inpIdx < _PrefetchCount; inpIdx++) {
        // Dereferences the filter without a null check, unlike the prefetch path.
        if (filter.TestPoint (_PrefetchVisualPoints[inpIdx])) {
          buf[outIdx] = _PrefetchVisualPoints[inpIdx];
          outIdx++;
          if (outIdx == nBufferSize) {
            break;
          }
        }
      }
      return outIdx;
    }
  }
}
}
