/*
 * Measures the distance between two picked point-cloud points and shows the result in a dialog.
 * Execute asks for two picks, formats both points, and computes three lengths through the static
 * helpers: the straight 3D distance, the distance in the XY plane, and the absolute Z difference.
 * Each length is formatted with the document's units and the unit symbol appended. The lines are
 * joined with newlines and shown in one modal dialog. If either pick returns null, the command
 * ends as Failed before any dialog appears.
 */
using Autodesk.Revit.Attributes;
using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace CloudWorx.UI
{
    /// <summary>
    /// Manual mode means Revit does not open a transaction for this command; it only reads the
    /// model and opens none itself.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class MeasureDistance : CwExternalCommand
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            var uidoc = commandData.Application.ActiveUIDocument;
            var p1 = PickTool.PickPointCloud(uidoc, ResManager.GetString(Properties.Resources.PickCloudPointCan), false);
            if (p1 == null)
                return Result.Failed;

            // Both picks use the same prompt, and the second pick happens only after the first one
            // succeeds.
            var p2 = PickTool.PickPointCloud(uidoc, ResManager.GetString(Properties.Resources.PickCloudPointCan), false); 
            if (p2 == null)
                return Result.Failed;

            var units = uidoc.Document.GetUnits();

            var details = new List<string>();

            var formattedP1 = WinFormUtil.GetFormatedPoint(units, new XYZ(p1.X, p1.Y, p1.Z), 1);
            details.Add(ResManager.GetString(Properties.Resources.SelectPoint) + " 1: " + formattedP1);

            var formattedP2 = WinFormUtil.GetFormatedPoint(units, new XYZ(p2.X, p2.Y, p2.Z), 1);
            details.Add(ResManager.GetString(Properties.Resources.SelectPoint) + " 2: " + formattedP2);

            var formatValueOptions = new FormatValueOptions() { AppendUnitSymbol = true };

            // Example: p1 (0,0,0) and p2 (3,4,12) give a 3D distance of 13, a horizontal distance
            // of 5 and a vertical distance of 12, all in the raw coordinate units.
            var distance = CalculateDistance(p1,p2);
            var formattedDistance = RevitVerUtil.FormatLength(units, distance, formatValueOptions);
            details.Add(string.Format(ResManager.GetString(Properties.Resources.Distance3D), formattedDistance));

            var horizontalDistance = GetHorizontalDistance(p1, p2);
            var formattedHorizontalDistance = RevitVerUtil.FormatLength(units, horizontalDistance, formatValueOptions);
            details.Add(string.Format(ResManager.GetString(Properties.Resources.HorizontalDistance), formattedHorizontalDistance));

            var verticalDistance = GetVerticalDistance(p1, p2);
            var formattedVerticalDistance = RevitVerUtil.FormatLength(units, verticalDistance, formatValueOptions);
            details.Add(string.Format(ResManager.GetString(Properties.Resources.VerticalDistance), formattedVerticalDistance));

            ResultsDialog.ShowDialog(string.Join("\n", details.ToArray()), ResManager.GetString(Properties.Resources.DistanceResultsTitle));
            return Result.Succeeded;
        }

        /// <summary>
        /// Euclidean distance over all three axes. The order of the points does not matter because
        /// each difference is squared.
        /// </summary>
        public static double CalculateDistance(XYZ p1, XYZ p2)
        {
            var dist_x = Math.Pow((p2.X - p1.X), 2);
            var dist_y = Math.Pow((p2.Y - p1.Y), 2);
            var dist_z = Math.Pow((p2.Z - p1.Z), 2);
            return Math.Sqrt(dist_x + dist_y + dist_z);
        }

        /// <summary>
        /// Drops Z, so two points stacked vertically give 0.
        /// </summary>
        public static double GetHorizontalDistance(XYZ p1, XYZ p2)
        {
            var dist_x = Math.Pow((p2.X - p1.X), 2);
            var dist_y = Math.Pow((p2.Y - p1.Y), 2);
            return Math.Sqrt(dist_x + dist_y);
        }

        /// <summary>
        /// Abs keeps the result non-negative whichever point is higher.
        /// </summary>
        public static double GetVerticalDistance(XYZ p1, XYZ p2)
        {
            return Math.Abs(p2.Z - p1.Z);
        }
    }
}
