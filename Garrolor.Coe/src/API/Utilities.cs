using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace Garrolor.Coe.API;

public static class Utilities
{
    /// <summary>
    /// Transforms an XYZ position from orig coordinate system to dest
    /// </summary>
    /// <param name="t1i">The inverse transform of the origin of the original coordinate system</param>
    /// <param name="t2i">The inverse transform of the rotation from orignal to destination coordinate system.</param>
    /// <param name="sp">Point in original coordinate system</param>
    /// <returns>New point in destination coordinate system</returns>
    public static XYZ TransformPoint(Transform t1i, Transform t2i, XYZ sp)
    {
        // Order matters: translate by the inverse origin first, then rotate, so rotation happens
        // about or1 rather than the world origin.
        var dp = t1i.OfPoint(sp);
        dp = t2i.OfPoint(dp);
        return dp;
    }

    /// <summary>
    /// Builds the translation and rotation transforms from the original to the destination coordinate system.
    /// </summary>
    /// <param name="n">Normalized vector direction to transform, i.e., rotation destination</param>
    /// <param name="t1">The transform of the origin from original coordinate system.
    ///   The transforms are only computed when this reference is null.</param>
    /// <param name="t1i">The inverse transform of the origin from original coordinate system</param>
    /// <param name="t2">The transform of the rotation from original coordinate system</param>
    /// <param name="t2i">The inverse transform of the rotation from original coordinate system</param>
    /// <param name="a1">The angle perpendicular to the plane determined by n (new normal) and z</param>
    /// <param name="ax1">The axis about which a1 rotates</param>
    /// <param name="or1">Origin whose location remains real</param>
    /// <param name="sp">Start point of rotation plane</param>
    /// <param name="ep">End point of rotation plane</param>
    public static void GetTransform(XYZ n, ref Transform t1, ref Transform t1i, ref Transform t2, ref Transform t2i, ref double a1, ref XYZ ax1, ref XYZ or1, XYZ sp, XYZ ep)
    {
        // Transforms are built once: a non-null t1 leaves every ref argument untouched, so callers
        // reuse the first origin and rotation for later calls.
        if (t1 == null)
        {
            or1 = sp;
            ax1 = (ep - sp).Normalize();
            t1 = Transform.CreateTranslation(or1);
            t1i = t1.Inverse;
            var axis = XYZ.BasisZ;
            a1 = -Math.PI / 2;
            // When n is parallel or antiparallel to Z the cross product with Z is zero and cannot
            // be normalized, so rotation is skipped with angle 0 about Z; the -PI/2 set above is
            // always overwritten on both branches.
            if (!n.IsAlmostEqualTo(XYZ.BasisZ) && !n.IsAlmostEqualTo(-XYZ.BasisZ))
            {
                axis = n.CrossProduct(XYZ.BasisZ).Normalize();
                a1 = -n.AngleTo(XYZ.BasisZ);
            }
            else
            {
                a1 = 0;
            }
            // This overwrites the direction from ep - sp computed above; ax1 ends up holding the
            // rotation axis, not the line direction.
            ax1 = axis;
            t2 = Transform.CreateRotation(ax1, a1);
            t2i = t2.Inverse;
        }
    }

    #region Parametric Printing Algorithm
    public static ModelCurve CreateModelCurve(Document doc, Line line)
    {
        ModelCurve mc = null;
        if (doc.IsFamilyDocument)
        {
            mc = doc.FamilyCreate.NewModelCurve(line, NewSketchPlaneFromLine(doc, line));
        }
        else
        {
            mc = doc.Create.NewModelCurve(line, NewSketchPlaneFromLine(doc, line));
        }
        return mc;
    }

    public static SketchPlane NewSketchPlaneFromLine(Document doc, Line line)
    {
        XYZ a = line.GetCurvePoint(0);
        XYZ b = line.GetCurvePoint(1);
        XYZ direction = b - a;
        XYZ c;
        if (a.X.EQ(b.X))
        {
            c = XYZ.BasisX;
        }
        else if (a.Y.EQ(b.Y))
        {
            c = XYZ.BasisY;
        }
        else
        {
            c = XYZ.BasisZ;
        }
        // Crossing twice yields a normal perpendicular to the line that lies in the plane of the
        // line and c, so the line lies in the sketch plane. The basis choice avoids c parallel to
        // the line, which would give a zero vector; a vertical line (equal X) uses BasisX.
        c = direction.CrossProduct(direction.CrossProduct(c)).Normalize();
        Plane plane = Generic.CreatePlane(c, a);
        return doc.CreateNewSketchPlane(plane);
    }
    #endregion

    /// <summary>
    /// Get an instance of a <see cref="Options"/> object
    /// for use with geometric serialization.
    /// </summary>
    /// <returns>An options object with the correct
    /// detail level.</returns>
    public static Options GetGeometryExportOptions(ViewDetailLevel detailLevel) => new()
    {
        DetailLevel = detailLevel,
        IncludeNonVisibleObjects = false
    };

    public static readonly char[] ProhibitedCharacters = @"\:{}[]|;<>?`~".ToCharArray();

    /// <summary>
    /// Split on every prohibited character and rejoin with nothing, so "a:b|c" becomes "abc"; an
    /// empty string stays empty.
    /// </summary>
    public static string RemoveProhibitedSymbols(this string unformatted) => string.Join(string.Empty, unformatted.Split(ProhibitedCharacters));
}

/// <summary>
/// Utility class to fix issues with DPI unaware winform windows.
/// </summary>
/// <see cref="https://learn.microsoft.com/en-us/revit-api/revit-life-cycle/migration-guide-for-revit-2023/compare-2022-vs-2023/breaking-change-guide-for-revit-2023/#behaviours-with-wpf-and-windows-forms-dialogs-with-multi-monitor-setup"/>
public class WindowHandle : IWin32Window
{
    /// <summary>
    /// Dpi scaling makes the form size itself by monitor DPI, which matters for Windows Forms
    /// dialogs in multi-monitor setups.
    /// </summary>
    public static void FixDisplayScaling(Form form) => form.AutoScaleMode = AutoScaleMode.Dpi;

    private readonly IntPtr _hwnd;

    public WindowHandle(IntPtr h) => _hwnd = h;

    public IntPtr Handle => _hwnd;
}

/// <summary>
/// Provides helper functions.
/// </summary>
/// <see cref="https://stackoverflow.com/a/20276209"/>
public class ProcessFocus
{
    // Define the Windows API functions we're interested in pinvoking.
    [DllImport("user32.dll")]
    private static extern IntPtr GetForegroundWindow();

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

    /// <summary>
    /// Gives dialogs the host main window as owner; this is zero if the process has no main window.
    /// </summary>
    public static WindowHandle GetCurrentProcessHandle() => new(Process.GetCurrentProcess().MainWindowHandle);

    public static List<int> GetRectangle(IntPtr h)
    {
        List<int> rect = [];
        // The return value is ignored, so on failure the list holds whatever the out struct
        // contains.
        GetWindowRect(h, out RECT lpRect);
        // The order is Left, Top, Right, Bottom; callers index the list by this order.
        rect.Add(lpRect.Left);      // x position of upper-left corner
        rect.Add(lpRect.Top);       // y position of upper-left corner
        rect.Add(lpRect.Right);     // x position of lower-right corner
        rect.Add(lpRect.Bottom);    // y position of lower-right corner
        return rect;
    }

    // Struct representing a rectangle.
    public struct RECT
    {
        public int Left, Top, Right, Bottom;
    }
}
