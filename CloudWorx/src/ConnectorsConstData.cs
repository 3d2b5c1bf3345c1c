/*
 * Keeps as constants the family names of the elbow fittings for pipe, round, oval and rectangular
 * duct, and conduit, together with the parameter name that holds an elbow's bend ratio.
 */
using System;

namespace CloudWorx
{
    internal static class ConnectorsConstData
    {
        public const String PipeElbowFamily = "Pipe Elbow Round Radius";

        public const String DuctElbowRoundFamily = "Round Elbow";

        public const String DuctElbowOvalFamily = "Duct Elbow Oval Radius";

        public const String DuctElbowRectangularFamily = "Rectangular Elbow - Radius";

        public const String BendRatioParameter = "Radius Multiplier";

        public const String ConduitElbowFamily = "Conduit Elbow - without Fittings - RNC";
    }
}
