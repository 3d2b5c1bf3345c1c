namespace SelviZa.CloudWorx.CoClass
{
    /// <summary>
    /// ColorMapping Overview:
    ///
    ///
    /// Cm_StandardMap
    /// This standard mode will use the standard lut saved inside hm_&lt;vendor&gt;.cpp.
    ///
    /// Cm_SplitMap
    /// This split mode will map the min and max of the data into a LUT. V_total is set by the total amount of colors in the LUT.
    /// This mode will give the information about low and high but do no scale into a detailed reagon.
    ///
    /// Cm_TargetMap
    /// This target mode will allocate Count_1-1 colors on the lut between min1 and max1. count_1 can be set on the UI.
    /// This allows to color with more details, but not covering the whole data.
    ///
    /// Cm_TargetColorSplit
    /// This target mode will allocate Count_1-1 regions in the AColor1 and Count_2-1 regions in the Acolor2.
    /// As base the Min1 Max1 values are used.
    /// The high values are used in AColor2 the low ones in AColor1. (If you want change this use a negative value for OffsetBetweenSeries )
    ///
    ///
    /// </summary>
    public class CwColorMapping : Interface.ICwColorMapping
    {
        /// <summary>
        /// SDK class constructor
        /// </summary>
        private CwColorMapping() : base() { }
    }
}
