/*
 * Fits pipes and connects them, as the host runs these buttons, on a point file of two scanned
 * pipe runs. Each test queues its picks (scan points or element ids) through the base class's Run,
 * which answers every dialog with OK, and then reads the result back from the document with
 * collectors. The connect tests first make two pipes or ducts and then pass both ids as picks. A
 * test that needs other dialog settings sets _onDialog before Run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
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
                    // Each ring has 24 points, 15° apart; c is the offset across the pipe and s is
                    // the height, so k=6 gives c≈0 and s=5.276, the pipe's top.
                    double a = Math.PI * k / 12, c = 0.276 * Math.Cos(a), s = 5 + 0.276 * Math.Sin(a);
                    // i from 0 to 54 gives rings at x 2, 2.1, … 7.4.
                    lines.Add(FormattableString.Invariant($"{2 + i / 10.0} {5 + c} {s}"));
                    // The second run has 45 rings, y 5.6 to 10, so the runs never touch; their
                    // axes cross at (8, 5, 5).
                    if (i <= 44)
                        lines.Add(FormattableString.Invariant($"{8 + c} {5.6 + i / 10.0} {s}"));
                }
            return lines;
        }

        private List<Pipe> Pipes() => new FilteredElementCollector(_document).OfClass(typeof(Pipe)).Cast<Pipe>().ToList();

        [Fact]
        public void FitPipeMakesOnePipeOfTheScannedSize()
        {
            // The pick is the k=0 point of the ring at x=5, on the pipe's side at y=5.276.
            Assert.Equal(Result.Succeeded, Run(new FitPipe(), new XYZ(5, 5.276, 5)));

            Pipe pipe = Assert.Single(Pipes());
            Assert.False(pipe.IsPlaceholder);
            // 0.552 is twice the scanned radius 0.276, checked to two decimals.
            Assert.Equal(0.552, pipe.get_Parameter(BuiltInParameter.CURVE_ELEM_DIAMETER).AsDouble(), 2);
        }

        [Fact]
        public void ConnectSystemsJoinsTwoPipesWithAnElbowAtTheirCrossing()
        {
            Assert.Equal(Result.Succeeded, Run(new FitPipe(), new XYZ(5, 5.276, 5)));
            // The k=6 point of the ring at y=7, on the top of the second run.
            Assert.Equal(Result.Succeeded, Run(new FitPipe(), new XYZ(8, 7, 5.276)));
            List<Pipe> pipes = Pipes();

            Assert.Equal(Result.Succeeded, Run(new ConnectSystems(), pipes[0].Id, pipes[1].Id));

            FamilyInstance elbow = Assert.Single(new FilteredElementCollector(_document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>());
            Assert.Equal("Pipe Elbow Round Radius", elbow.Symbol.FamilyName);
            // The elbow stands where the two axes cross, within 0.05 ft.
            Assert.True(new XYZ(8, 5, 5).IsAlmostEqualTo(((LocationPoint)elbow.Location).Point, 0.05), ((LocationPoint)elbow.Location).Point.ToString());
        }

        [Fact]
        public void ConnectSystemsSplitsAnInsulatedPipeKeepingItsInsulationTypeAndRefusesAFittingsInsulation()
        {
            Assert.Equal(Result.Succeeded, Run(new FitPipe(), new XYZ(5, 5.276, 5)));
            Pipe main = Assert.Single(Pipes());
            // The side pipe has the main pipe's system, pipe type and level and stops 1 ft short
            // of the main axis at y=5.
            Pipe side = Draw(() => Pipe.Create(_document, main.MEPSystem.GetTypeId(), main.PipeType.Id, main.ReferenceLevel.Id,
                new XYZ(4.7, 9, 5), new XYZ(4.7, 6, 5)));
            // A duplicated type named Foam tells the test's insulation apart from the project's
            // own types.
            var foam = Draw(() => new FilteredElementCollector(_document).OfClass(typeof(PipeInsulationType)).Cast<ElementType>().First().Duplicate("Foam"));
            // Insulation 1 in (1/12 ft) thick on the main pipe only.
            Draw(() => PipeInsulation.Create(_document, main.Id, foam.Id, 1 / 12.0));

            Assert.Equal(Result.Succeeded, Run(new ConnectSystems(), main.Id, side.Id));

            List<PipeInsulation> insulations = new FilteredElementCollector(_document).OfClass(typeof(PipeInsulation)).Cast<PipeInsulation>().ToList();
            // Splitting for the tee leaves a second pipe piece, which must carry insulation too.
            Assert.Contains(insulations, i => i.HostElementId != main.Id && _document.GetElement(i.HostElementId) is Pipe);
            Assert.All(insulations, i => Assert.Equal(foam.Id, i.GetTypeId()));

            // A click on the tee's insulation is refused and asked again (here cancelled).
            PipeInsulation onFitting = insulations.Single(i => _document.GetElement(i.HostElementId) is FamilyInstance);
            // Only one pick is queued, so the repeated prompt finds the queue empty and the
            // command ends Cancelled.
            Assert.Equal(Result.Cancelled, Run(new ConnectSystems(), onFitting.Id));
        }

        [Fact]
        public void ConnectSystemsMakesARoundDuctElbowOfTheChosenRatioInAnImperialProject()
        {
            Level level = new FilteredElementCollector(_document).OfClass(typeof(Level)).Cast<Level>().First();
            ElementId system = new FilteredElementCollector(_document).OfClass(typeof(MechanicalSystemType)).FirstElementId();
            ElementId round = new FilteredElementCollector(_document).OfClass(typeof(DuctType)).Cast<DuctType>().First(t => t.Shape == ConnectorProfileType.Round).Id;
            // Two round ducts meet end to end at (5, 0, 5) at a right angle.
            Duct first = Draw(() => Duct.Create(_document, system, round, level.Id, new XYZ(0, 0, 5), new XYZ(5, 0, 5)));
            Duct second = Draw(() => Duct.Create(_document, system, round, level.Id, new XYZ(5, 0, 5), new XYZ(5, 5, 5)));
            _onDialog = form =>
            {
                // The handler sees every open form on each tick; only the connect dialog is
                // changed.
                if (form.Name != "ConnectPipesForm")
                    return;
                // Insert elbow off and on again enables the ratio box, as for the user.
                Find<CheckBox>(form, "InsertConnectorCheckBox").Checked = false;
                Find<CheckBox>(form, "InsertConnectorCheckBox").Checked = true;
                Find<CheckBox>(form, "CenterRadiusRatioCheckBox").Checked = true;
                Find<TextBox>(form, "CenterRadiusRatioTextBox").Text = "1.5";
            };

            Assert.Equal(Result.Succeeded, Run(new ConnectSystems(), first.Id, second.Id));

            FamilyInstance elbow = Assert.Single(new FilteredElementCollector(_document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>());
            Assert.Equal("Round Elbow", elbow.Symbol.FamilyName);
            // The chosen ratio is read back from the elbow type's Radius Multiplier.
            Assert.Equal(1.5, elbow.Symbol.GetParameters("Radius Multiplier")[0].AsDouble(), 3);
        }
    }
}
