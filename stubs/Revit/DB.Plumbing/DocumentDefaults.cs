// Stand-in of the host's API: the MEP content of a new project document, as a host template gives
// it (piping, duct and electrical types, systems, segment sizes, duct, conduit and tray size tables).
// Sizes are the common trade sizes, in inches converted to feet.
using System.Collections.Generic;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        // Nominal, inner and outer diameters of steel pipe, schedule 40 (inches).
        private static readonly double[,] s_schedule40 =
        {
            { 0.5, 0.622, 0.840 }, { 0.75, 0.824, 1.050 }, { 1, 1.049, 1.315 }, { 1.25, 1.380, 1.660 },
            { 1.5, 1.610, 1.900 }, { 2, 2.067, 2.375 }, { 2.5, 2.469, 2.875 }, { 3, 3.068, 3.500 },
            { 4, 4.026, 4.500 }, { 6, 6.065, 6.625 }, { 8, 7.981, 8.625 }, { 10, 10.020, 10.750 },
            { 12, 11.938, 12.750 }
        };

        // Trade size, inner and outer diameters of EMT conduit (inches).
        private static readonly double[,] s_emt =
        {
            { 0.5, 0.622, 0.706 }, { 0.75, 0.824, 0.922 }, { 1, 1.049, 1.163 }, { 1.25, 1.380, 1.510 },
            { 1.5, 1.610, 1.740 }, { 2, 2.067, 2.197 }
        };

        // Round duct diameters and rectangular duct sides (inches).
        private static readonly double[] s_roundDuctSizes = { 3, 4, 5, 6, 7, 8, 9, 10, 12, 14, 16, 18, 20, 22, 24 };
        private static readonly double[] s_rectangularDuctSizes = { 4, 6, 8, 10, 12, 14, 16, 18, 20, 22, 24, 30, 36 };

        // Cable tray widths and heights (inches).
        private static readonly double[] s_traySizes = { 2, 4, 6, 9, 12, 18, 24, 30, 36 };

        partial void SeedSubNamespaceDefaults()
        {
            if (IsFamilyDocument)
                return;

            var segment = AddElement(new PipeSegment("Steel - Schedule 40"));
            for (int i = 0; i < s_schedule40.GetLength(0); i++)
                segment.m_sizes.Add(new MEPSize(s_schedule40[i, 0] / 12, s_schedule40[i, 1] / 12, s_schedule40[i, 2] / 12, true, true));
            var pipeType = AddElement(new PipeType("Standard"));
            pipeType.m_rules.Add(new KeyValuePair<RoutingPreferenceRuleGroupType, RoutingPreferenceRule>(
                RoutingPreferenceRuleGroupType.Segments, new RoutingPreferenceRule(segment.Id, "")));
            AddElement(new PipingSystemType("Domestic Cold Water"));
            AddElement(new PipingSystemType("Domestic Hot Water"));
            AddElement(new PipeInsulationType("Fiberglass"));

            AddElement(new MechanicalSystemType("Supply Air"));
            var round = AddElement(new DuctType("Taps", "Round Duct", ConnectorProfileType.Round));
            round.m_defaultDiameter = 1.0;
            var rectangular = AddElement(new DuctType("Radius Elbows / Taps", "Rectangular Duct", ConnectorProfileType.Rectangular));
            rectangular.m_defaultWidth = 2.0;
            rectangular.m_defaultHeight = 1.0;

            DuctSizeSettings ductSizes = DuctSizeSettings.GetDuctSizeSettings(this);
            foreach (double s in s_roundDuctSizes)
                ductSizes.AddSize(DuctShape.Round, new MEPSize(s / 12, s / 12, s / 12, true, true));
            foreach (double s in s_rectangularDuctSizes)
                ductSizes.AddSize(DuctShape.Rectangular, new MEPSize(s / 12, s / 12, s / 12, true, true));

            AddElement(new CableTrayType("Default"));
            AddElement(new ConduitType("Default", "EMT"));
            CableTraySizes traySizes = CableTraySizes.GetCableTraySizes(this);
            foreach (double s in s_traySizes)
                traySizes.AddSize(new MEPSize(s / 12, s / 12, s / 12, true, true));
            ConduitSizeSettings conduitSizes = ConduitSizeSettings.GetConduitSizeSettings(this);
            for (int i = 0; i < s_emt.GetLength(0); i++)
                conduitSizes.AddSize("EMT", new ConduitSize(s_emt[i, 0] / 12, s_emt[i, 1] / 12, s_emt[i, 2] / 12, 6 * s_emt[i, 2] / 12, true, true));
        }
    }
}
