/*
 * Exercises the point-data commands on six coloured points: DXF export, the engine's load limit
 * and the accelerated-graphics toggle. Dialogs are answered through _onDialog, and results are
 * read from the written file or back from CwApi.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx;
using SelviZa.CloudWorx;
using Xunit;

namespace CloudWorx.Tests
{
    // Point data buttons on three red points (x 0..2, y 0) and three blue points (x 0..2, y 1).
    public class PointDataJobTests : JobTest
    {
        /// <summary>
        /// Each x gives one red point at y = 0 and one blue point at y = 1, written as x y z r g b.
        /// </summary>
        public PointDataJobTests() : base("Colours", Enumerable.Range(0, 3).SelectMany(x => new[] { $"{x} 0 0 255 0 0", $"{x} 1 0 0 0 255" })) { }

        [Fact]
        public void ExportPointsWritesEachPointWithTheColourNumberOfItsOwnColour()
        {
            string dxf = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dxf");
            _onDialog = form => TypeFileName(form, dxf);
            Assert.Equal(Result.Succeeded, Run(new PublishPointsAsDxf()));

            // Each POINT entity: "0 POINT", handle, layer, "62" colour number, "10/20/30" x, y, z (offset and scaled).
            string[] lines = File.ReadAllLines(dxf).Select(l => l.Trim()).ToArray();
            File.Delete(dxf);
            // For each POINT, the next "62" group code is found: i + 1 is its colour number, and i
            // + 5 is the y value that follows "10", x and "20". Grouping by y and sorting
            // numerically puts the red row first, so 1 (red) and 5 (blue) appear three times each.
            var rows = Enumerable.Range(0, lines.Length).Where(i => lines[i] == "POINT").Select(i => Array.IndexOf(lines, "62", i))
                .GroupBy(i => lines[i + 5], i => lines[i + 1]).OrderBy(g => double.Parse(g.Key, System.Globalization.CultureInfo.InvariantCulture));
            Assert.Equal(new[] { "1 1 1", "5 5 5" }, rows.Select(g => string.Join(" ", g)));  // red row, blue row
        }

        [Fact]
        public void LoadLimitOnABririvoProjectSetsTheEnginesDisplayLimitAndShowsItNextTime()
        {
            // The project is reopened under a .cp3 copy of its file.
            string cp3 = Path.ChangeExtension(_file, ".cp3");
            File.Copy(_file, cp3, true);
            Environment.SetEnvironmentVariable("CW_PROJECT_FILE", cp3);
            Run(new CloseProject());
            Assert.Equal(Result.Succeeded, Run(new OpenProject()));
            File.Delete(cp3);

            _onDialog = form => Find<TextBox>(form, "DisplayMaxTextBox").Text = "60";
            Assert.Equal(Result.Succeeded, Run(new LoadMaxSetting()));
            CwApi.GetLoadMax(out int fill, out int memLimit, out int _);
            // Typing 60 gives a memory limit of 60 << 20 = 62,914,560 and a fill four times that.
            Assert.Equal(new[] { 60 << 20, 240 << 20 }, new[] { memLimit, fill });

            string shown = null;
            _onDialog = form => shown = Find<TextBox>(form, "DisplayMaxTextBox").Text;
            Run(new LoadMaxSetting());
            Assert.Equal("60", shown);
        }

        [Fact]
        public void AcceleratedGraphicsSaysWhatItSwitchedTo()
        {
            // The mode is read after the first toggle, so it is the state the message names; the
            // second Run switches it back.
            string shown = RunPrinting(new AcceleratedGraphics());
            bool on = CwApi.GetHSPCFastPointListMode();
            Run(new AcceleratedGraphics());
            Assert.Contains(on ? "Accelerated graphics is now on." : "Accelerated graphics is now off.", shown);
        }
    }
}
