using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using CloudWorx;
using CloudWorx.Tools.ConnectMepCurves;
using Xunit;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace CloudWorx.Tests
{
    // Pipe buttons on two scanned 6" pipes (outside radius 0.276 ft) at z=5: one along x at y=5
    // (x 2..7.4), one along y at x=8 (y 5.6..10).
    public class MepJobTests : JobTest
    {
        public MepJobTests() : base("Pipes", Points()) { }

        private static List<string> Points()
        {
            var lines = new List<string>();
            for (int i = 0; i <= 54; i++)
                for (int k = 0; k < 24; k++)
                {
                    double a = Math.PI * k / 12, c = 0.276 * Math.Cos(a), s = 5 + 0.276 * Math.Sin(a);
                    lines.Add(FormattableString.Invariant($"{2 + i / 10.0} {5 + c} {s}"));
                    if (i <= 44)
                        lines.Add(FormattableString.Invariant($"{8 + c} {5.6 + i / 10.0} {s}"));
                }
            return lines;
        }

        private List<Pipe> Pipes() => new FilteredElementCollector(_document).OfClass(typeof(Pipe)).Cast<Pipe>().ToList();

        [Fact]
        public void FitPipeMakesOnePipeOfTheScannedSize()
        {
            Assert.Equal(Result.Succeeded, Run(new FitPipe(), new XYZ(5, 5.276, 5)));

            Pipe pipe = Assert.Single(Pipes());
            Assert.False(pipe.IsPlaceholder);
            Assert.Equal(0.552, pipe.get_Parameter(BuiltInParameter.CURVE_ELEM_DIAMETER).AsDouble(), 2);
        }

        [Fact]
        public void ConnectSystemsJoinsTwoPipesWithAnElbowAtTheirCrossing()
        {
            Assert.Equal(Result.Succeeded, Run(new FitPipe(), new XYZ(5, 5.276, 5)));
            Assert.Equal(Result.Succeeded, Run(new FitPipe(), new XYZ(8, 7, 5.276)));
            List<Pipe> pipes = Pipes();

            Assert.Equal(Result.Succeeded, Run(new ConnectSystems(), pipes[0].Id, pipes[1].Id));

            FamilyInstance elbow = Assert.Single(new FilteredElementCollector(_document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>());
            Assert.Equal("Pipe Elbow Round Radius", elbow.Symbol.FamilyName);
            Assert.True(new XYZ(8, 5, 5).IsAlmostEqualTo(((LocationPoint)elbow.Location).Point, 0.05), ((LocationPoint)elbow.Location).Point.ToString());
        }
    }
}
