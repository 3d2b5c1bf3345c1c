/*
 * Holds the Revit document with candidate levels, piping system types, pipe types and segments in
 * FitPipeInput, and the chosen values with insulation and catalog options in FitPipeOutput.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using System.Collections.Generic;

namespace CloudWorx.UIDialog
{
    public class FitPipeInput
    {
        public Document Document { get; set; }
        public List<Level> Levels { get; set; }
        public List<PipingSystemType> PipeSystemTypes { get; set; }
        public List<PipeType> PipeTypes { get; set; }
        public List<PipeSegment> PipeSegments { get; set; }
    }

    public class FitPipeOutput
    {
        public Level Level { get; set; }
        public PipingSystemType PipingSystemType { get; set; }
        public PipeType PipeType { get; set; }
        public bool CreateInsulation { get; set; }
        public double InsulationThickness { get; set; }
        /// <summary>
        /// For example, a thickness of 0.1 gives 0.2; the result is 0 whenever CreateInsulation is
        /// false, whatever InsulationThickness holds.
        /// </summary>
        public double InsulationDiameterThickness
        { get { return 2d * (CreateInsulation ? InsulationThickness : 0d); } } //double because we need both sides
        public string PickType { get; set; }
        public bool AlignPipe { get; set; }
        /// <summary>
        /// The internal setter lets only code in this assembly assign the segment.
        /// </summary>
        public PipeSegment PipeSegment { get; internal set; }
        public bool UseCatalog { get; set; }
        private string catalog;
        public string Catalog
        {
            get
            {
                // The stored value stays in the field while UseCatalog is off, so turning it back
                // on returns it again.
                if (!UseCatalog) { return string.Empty; }
                return catalog;
            }
            set
            {
                catalog = value;
            }
        }

    }
}
