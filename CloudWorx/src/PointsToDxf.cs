/*
 * Exports the visible points to an ASCII DXF file of POINT entities, and imports a DXF file into
 * the active Revit view. PublishPointsAsDxf checks the visible count against two limits and asks
 * for a file name. ConvertPoints then pulls points in batches through a CwApi query and shifts
 * them by the CloudWorx offset. It maps each point's RGB, intensity or a fixed gray to the nearest
 * AutoCAD color index through FindAciOfRgb. All points and colors are held in memory before any
 * DXF text is written. ImportDXFToFamily runs a Revit DWG import inside a SafeTransaction.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SelviZa.CloudWorx;
using SelviZa.CloudWorx.Interface;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using CloudWorx.Properties;
using CloudWorx.UI;
using CloudWorx.UIDialog.Helpers;

namespace CloudWorx
{
	/// <summary>
	/// Saves visible points to a DXF file.
	/// </summary>
    static class PointsToDxf
    {
        #region AutoCAD colors

        /// <summary>
        /// Sets how many AciColors entries are converted and searched; the table must hold at least
        /// this many entries, or the static constructor throws.
        /// </summary>
        const int NumAciColor = 256;

        /// <summary>
        /// Packed integer colors; the position of each value in the array is the color index that
        /// gets written to the DXF.
        /// </summary>
        static int[] AciColors =
	        {
		        0, 255, 65535, 65280, 16776960, 16711680, 16711935, 16777215, 8421504, 12632256,
		        255, 8421631, 166, 5460902, 128, 4210816, 76, 2500172, 38, 1250086,
		        16639, 8429567, 10662, 5466278, 8320, 4214912, 4940, 2502732, 2598, 1251366,
		        33023, 8437759, 21414, 5471398, 16512, 4219008, 9804, 2505036, 4902, 1252646,
		        49151, 8445951, 31910, 5476774, 24704, 4223104, 14668, 2507596, 7462, 1253670,
		        65535, 8454143, 42662, 5482150, 32896, 4227200, 19532, 2509900, 9766, 1254950,
		        65471, 8454111, 42620, 5482129, 32864, 4227184, 19513, 2509891, 9757, 1254945,
		        65408, 8454079, 42579, 5482108, 32832, 4227168, 19494, 2509881, 9747, 1254941,
		        65344, 8454047, 42537, 5482088, 32800, 4227152, 19475, 2509872, 9738, 1254936,
		        65280, 8454016, 42496, 5482067, 32768, 4227136, 19456, 2509862, 9728, 1254931,
		        4259584, 10485632, 2729472, 6858323, 2129920, 5275712, 1264640, 3165222, 665088, 1582611,
		        8453888, 12582784, 5481984, 8169043, 4227072, 6324288, 2509824, 3755046, 1254912, 1910291,
		        12582656, 14679936, 8168960, 9545299, 6324224, 7372864, 3755008, 4410406, 1910272, 2172435,
		        16776960, 16777088, 10921472, 10921555, 8421376, 8421440, 5000192, 5000230, 2500096, 2500115,
		        16760576, 16768896, 10910720, 10916179, 8413184, 8417344, 4995328, 4997926, 2497792, 2498835,
		        16744448, 16760704, 10900224, 10910803, 8404992, 8413248, 4990464, 4995366, 2495232, 2497811,
		        16728064, 16752512, 10889472, 10905683, 8396800, 8409152, 4985600, 4993062, 2492928, 2496531,
		        16711680, 16744576, 10878976, 10900307, 8388608, 8405056, 4980736, 4990502, 2490368, 2495251,
		        16711744, 16744607, 10879017, 10900328, 8388640, 8405072, 4980755, 4990512, 2490378, 2495256,
		        16711808, 16744639, 10879059, 10900348, 8388672, 8405088, 4980774, 4990521, 2490387, 2495261,
		        16711871, 16744671, 10879100, 10900369, 8388704, 8405104, 4980793, 4990531, 2490397, 2495265,
		        16711935, 16744703, 10879142, 10900390, 8388736, 8405120, 4980812, 4990540, 2490406, 2495270,
		        12517631, 14647551, 8126630, 9524134, 6291584, 7356544, 3735628, 4400716, 1900582, 2167590,
		        8388863, 12550399, 5439654, 8147878, 4194432, 6307968, 2490444, 3745356, 1245222, 1905446,
		        4194559, 10453247, 2687142, 6837158, 2097280, 5259392, 1245260, 3155532, 655398, 1577766,
		        5526612, 5987163, 10000536, 12303291, 14540253, 16777215
	        };

        /// <summary>
        /// The static constructor fills this once, so each per-point search compares already
        /// unpacked components instead of unpacking every packed value again.
        /// </summary>
        static CwRGBA[] AciRgbColors = new CwRGBA[NumAciColor];

        // Static constructor
        static PointsToDxf()
        {
            for (int i = 0; i < NumAciColor; ++i)
	            AciRgbColors[i] = new CwRGBA(AciColors[i]);
        }

        #endregion

        /// <summary>
        /// Scans all NumAciColor entries for the smallest weighted squared RGB difference; the
        /// square root is left out because it does not change which entry is smallest. Because of
        /// the strict comparison, ties keep the lower index, and with a non-empty table the result
        /// is never -1. For example, input (200,100,50) against an entry (190,100,60) gives D =
        /// 100*0.0894 + 0 + 100*0.013 = 10.24. The method is called once per exported point.
        /// </summary>
        public static int FindAciOfRgb(int r, int g, int b)
        {
	        // Compute weighted Euclidian distance
	        double wr = 0.0894, wg = 0.3466, wb = 0.013;	// human eye is most sensitive to green
	        double Dmin = double.MaxValue;
	        int imin = -1;
	        for (int i = 0; i < NumAciColor; ++i)
	        {
		        CwRGBA c = AciRgbColors[i];
		        double D = (r - c.R) * (r - c.R) * wr +
			        (g - c.G) * (g - c.G) * wg +
			        (b - c.B) * (b - c.B) * wb;
		        if (D < Dmin)
		        {
			        Dmin = D;
			        imin = i;
		        }
	        }
	        return imin;
        }
    }

    [Transaction(TransactionMode.Manual)]
    public class PublishPointsAsDxf : CwExternalCommand
    {
        /// <summary>
        /// Maximum number of points to write to the DXF file. Zero for unlimited.
        /// </summary>
        const int MaxPoints = 4000000;
        /// <summary>
        /// If number of points exceeds this considerable time may elapse converting the data and writing the DXF file.
        /// </summary>
        const int MidPoints = 2000000;
        /// <summary>
        /// Negative sentinels that ConvertPoints returns instead of a point count, so they cannot
        /// be mistaken for a real count.
        /// </summary>
        const int NOPOINTS = -2;
        const int DXFERROR = -3;

        public override Result Execute(ExternalCommandData commandData)
        {
            int numVisPoints = 0;
            CwApi.GetVariable(9, ref numVisPoints);
            // With no visible points the command reports an error and fails before any dialog is
            // shown.
            if (numVisPoints == 0)
            {
	            CrLog.MessageBox(ResManager.GetString(Resources.Error), ResManager.GetString(Resources.NoVisiblePointsFound));
	            return Result.Failed;
            }
			// Counts above MaxPoints are refused outright, and counts between MidPoints and
			// MaxPoints ask Yes/No first. For example, 3,000,000 points prompts the user, while
			// 5,000,000 fails.
			if (numVisPoints > MaxPoints)
			{
				CrLog.MessageBox(ResManager.GetString(Resources.Error), ResManager.GetString(Resources.TooManyPointsForFamily), numVisPoints);
				return Result.Failed;
			}
			if (numVisPoints > MidPoints &&	CrLog.MessageBox(TaskDialogCommonButtons.No | TaskDialogCommonButtons.Yes, ResManager.GetString(Resources.Warning),
				ResManager.GetString(Resources.WarnExportManyPointsForFamilyFmt), numVisPoints) == TaskDialogResult.No)
			{
				return Result.Cancelled;
			}

			var sfd = new SaveFileDialog();
			sfd.Title = ResManager.GetString(Resources.ExportPointsToFile);
			sfd.Filter = ResManager.GetString(Resources.DxfFileFilter);
			sfd.FilterIndex = 1;
			if (sfd.ShowDialog(UITool.GetRevitWindowHandle(commandData.Application.ActiveUIDocument)) != DialogResult.OK)
				return Result.Cancelled;

			string dxfFileName = sfd.FileName;

			// ConvertPoints receives MaxPoints, not numVisPoints, as its limit, and returns either
			// a count or one of the sentinels.
			int numConvPoints = ConvertPoints(dxfFileName, numVisPoints, MaxPoints);
			// This can happen even though numVisPoints was nonzero, when the query cannot be
			// created or yields nothing.
			if (numConvPoints == NOPOINTS)
			{
				CrLog.MessageBox(ResManager.GetString(Resources.Error), ResManager.GetString(Resources.NoVisiblePointsFound));
				return Result.Failed;
			}
			else if (numConvPoints == DXFERROR)
			{
				CrLog.MessageBox(ResManager.GetString(Resources.Error), ResManager.GetString(Resources.FailWriteToFileFmt), dxfFileName);
				return Result.Failed;
			}
			else
			{
				CrLog.MessageBox(ResManager.GetString(Resources.ExportPoints), ResManager.GetString(Resources.ExportToDXFFmt), numConvPoints, dxfFileName);
				return Result.Succeeded;
			}
        }
        
        private int ConvertPoints(string dxfFileName, int numVisPoints, int maxPoints)
        {
            // DXF file writer that mimics RiSCAN PRO
            double scaleLength = CwApi.GetLengthScale();

            int receivedPts = 0;
            // With a positive maxPoints, both lists are preallocated at that size (4,000,000 here)
            // whatever numVisPoints is.
            int allPoints = (maxPoints > 0) ? maxPoints : numVisPoints;
            var points = new List<CwDouble3D>(allPoints);
            var colors = new List<int>(allPoints);

            CwDouble3D cwOff = CloudWorxProj.GetCwOffset();

            int propertyTypes = CwApi.QueryPropertyTypes();
			// RGB takes precedence, so intensity is used only when the data has no RGB.
			bool hasRgb = (propertyTypes & (int)CwApi.eQueryPropFlags.RGB) != 0;
			bool hasIntensity = (!hasRgb && (propertyTypes & (int)CwApi.eQueryPropFlags.Intensity) != 0);
			// The same variable is reused: from here it holds query pusher flags, with points
			// always set plus at most one of RGB or intensity.
			propertyTypes = (int)CwApi.eQueryPusher.Points; // always
			if (hasRgb)
				propertyTypes |= (int)CwApi.eQueryPusher.RGB;
			if (hasIntensity)
				propertyTypes |= (int)CwApi.eQueryPusher.Intensity;
			nint handleQuery = CwApi.QueryCreate(IntPtr.Zero, propertyTypes, true, 0.001, maxPoints);
            // A zero handle skips reading entirely, which leaves receivedPts at 0 and returns
            // NOPOINTS.
            if (handleQuery != IntPtr.Zero)
            {
	            const int	bufSize = 81920;
	            PNT3D[] pts = new PNT3D[bufSize];
	            float[] intensity = new float[bufSize];
	            byte[] bgra = new byte[4 * bufSize];
                // Each call fills up to bufSize points into the reused buffers. The loop ends when
                // a call returns 0 or, with a positive maxPoints, once the running total reaches
                // it. That check comes only after a whole batch has been appended.
                do
                {
	                int rtn = CwApi.QueryMoveNext(handleQuery, bufSize, 2, pts, intensity, bgra, null);
                    if (rtn == 0) 
	                    break;
	                // j steps four bytes per point. The bytes are passed as red = j+2, green = j+1
	                // and blue = j, matching BGRA order.
	                for (int i = 0, j = 0; i < rtn; ++i, j += 4)
	                {
		                PNT3D p = pts[i];
		                var pt = new CwDouble3D(p.x, p.y, p.z);
		                points.Add(pt - cwOff);
		                if (hasRgb)
			                colors.Add(PointsToDxf.FindAciOfRgb(bgra[j + 2], bgra[j + 1], bgra[j]));
		                else if (hasIntensity)
		                {
			                // Intensity is scaled by 255 and truncated to a gray value; for
			                // example, 0.5 becomes 127, which is matched as (127,127,127).
			                int g = (int)(intensity[i] * 255d);
			                colors.Add(PointsToDxf.FindAciOfRgb(g, g, g));
                        }
		                else
			                colors.Add(PointsToDxf.FindAciOfRgb(127, 127, 127));
	                }
	                receivedPts += rtn;
                } while (maxPoints <= 0 || receivedPts < maxPoints);
                // The query handle is freed before the file is written, because every point is
                // already held in the lists.
                CwApi.FreeHandle(ref handleQuery);
            }
            if (receivedPts == 0)
                return NOPOINTS;

            // Write DXF file
            try
            {
	            // Formatting with the invariant culture keeps '.' as the decimal separator
	            // whatever the user's locale is.
	            CultureInfo invCulture = System.Globalization.CultureInfo.InvariantCulture;
	            CrLog.WriteLine("Exporting {0:n} points to DXF.", receivedPts);
	            using (var sw = new StreamWriter(dxfFileName, false, System.Text.Encoding.ASCII))
	            {
		            // DXF group-code/value pairs make up a HEADER section with $ACADVER, $LUNITS 2
		            // and $LUPREC 6. The precision of 6 matches the F6 coordinate formatting
		            // below.
		            sw.WriteLine("  0\nSECTION\n  2\nHEADER");
		            sw.WriteLine("  9\n$ACADVER\n  1\nAC1009");
		            sw.WriteLine("  9\n$LUNITS\n 70\n     2");
		            sw.WriteLine("  9\n$LUPREC\n 70\n     6");
		            sw.WriteLine("  0\nENDSEC");
		            sw.WriteLine("  0\nSECTION\n  2\nENTITIES");
		            // Each POINT gets a hex handle (group 5) counting up from 0x201, so the first
		            // is "201" and the second "202". It also gets layer 0 (group 8), its color
		            // index (group 62) and X/Y/Z (groups 10/20/30).
		            int handle = 0x201;
		            for (int i = 0; i < receivedPts; ++i)
		            {
			            sw.WriteLine("  0\nPOINT\n  5\n{0:X}\n  8\n0", handle++);
			            sw.WriteLine(" 62\n{0}", colors[i]);
			            // Coordinates are divided by scaleLength; for example, X 3.0 with
			            // scaleLength 2 is written as "1.500000".
			            sw.WriteLine(" 10\n{0}\n 20\n{1}\n 30\n{2}", (points[i].X / scaleLength).ToString("F6", invCulture),
				            (points[i].Y / scaleLength).ToString("F6", invCulture), (points[i].Z / scaleLength).ToString("F6", invCulture));
		            }
		            sw.WriteLine("  0\nENDSEC\n  0\nEOF");
	            }
            }
            catch
            {
	            // Any exception while writing becomes DXFERROR, and Execute then reports the file
	            // name as unwritable.
	            return DXFERROR;
            }
            return receivedPts;
        }
    }

    [Transaction(TransactionMode.Manual)]
	public class ImportDXFToFamily : CwExternalCommandProjectlessFamily
    {
        public override Result Execute(ExternalCommandData commandData)
        {
			var ofd = new OpenFileDialog {Title = ResManager.GetString(Resources.ImportPointsToFamily)};
			ofd.Filter = ResManager.GetString(Resources.DxfFileFilter);
			ofd.CheckFileExists = true;
			ofd.FilterIndex = 1;
			ofd.Multiselect = false;
			if (ofd.ShowDialog(UITool.GetRevitWindowHandle(commandData.Application.ActiveUIDocument)) != DialogResult.OK)
				return Result.Cancelled;
			string dxfFileName = ofd.FileName;
			if (dxfFileName == null || dxfFileName.Length == 0 || !System.IO.File.Exists(dxfFileName))
				return Result.Failed;
			try
			{
				// The transaction is committed whenever ImportDXF returns, even with Failed. An
				// exception skips Commit, and leaving the using block disposes the transaction.
				using (var t = new SafeTransaction(commandData.Application.ActiveUIDocument.Document, "import dxf"))
				{
					t.Start();
					Result result = ImportDXF(commandData, dxfFileName);
					t.Commit();
					return result;
				}
			}
			catch (Exception)
			{
			}
			// This is reached only through a caught exception; a Failed result from ImportDXF
			// returns above without this message.
			CrLog.MessageBox(CloudWorx.UI.ResManager.GetString(CloudWorx.Properties.Resources.Failed), CloudWorx.UI.ResManager.GetString(CloudWorx.Properties.Resources.FailedToImportDxf));
			return Result.Failed;
		}

		private Result ImportDXF(ExternalCommandData commandData, string dxfFileName)
		{
			// Imports in meters, placed at the origin, into the active view; the element id of the
			// import is discarded.
			var opt = new DWGImportOptions();
			opt.Unit = ImportUnit.Meter;
			opt.Placement = ImportPlacement.Origin;

			Autodesk.Revit.DB.View view = commandData.Application.ActiveUIDocument.ActiveView;
			if (!commandData.Application.ActiveUIDocument.Document.Import(dxfFileName, opt, view, out _))
				return Result.Failed;

			CrLog.MessageBox(ResManager.GetString(Resources.Info), ResManager.GetString(Resources.PointsImportedSingleObj));
			return Result.Succeeded;
		}
	}
}
