namespace SelviZa.CloudWorx
{
    public static class VarType
    {
        /// <summary>
        /// Ids select which value to read from the point-cloud engine. Each id fixes the shape of
        /// the result, as described on each entry, so the caller must read it with matching types.
        /// There is no id 11, so the ids are not contiguous and cannot be used as array indexes.
        /// </summary>
        public const int CWV_CONNECTION = 1;
        /// <summary>
        /// double array of size 6: xmin, ymin, zmin, xmax, ymax, zmax.
        /// The values are the limits of the complete sampled data.
        /// </summary>
        public const int CWV_BBOX = 2;

        /// <summary>
        /// double array of size 6: xmin, ymin, zmin, xmax, ymax, zmax.
        /// The values are the limits of the visualization box.
        /// This is the maximal extend of the box within which all data was already sampled at least once.
        /// </summary>
        public const int CWV_VBOX = 3;

        /// <summary>
        /// unsigned double array of size 16.
        /// The values are the four-by-four matrix of the current transformation.
        /// </summary>
        public const int CWV_TXF = 4;

        /// <summary>
        /// bool
        /// </summary>
        public const int CWV_HASVISPOINTS = 5;

        /// <summary>
        /// double array of size 6: xmin, ymin, zmin, xmax, ymax, zmax.
        /// The values are the current spatial range of the clipping box.
        /// </summary>
        public const int CWV_CBOX = 6;

        /// <summary>
        /// int array of size 6: xmin, ymin, zmin, xmax, ymax, zmax.
        /// The values are the current spatial range of the classification stack.
        /// </summary>
        public const int CWV_SBOX = 7;

        /// <summary>
        /// int.
        /// The entire number of loaded filtered points.
        /// </summary>
        public const int CWV_NPOINT = 8;

        /// <summary>
        /// int.
        /// The entire number of loaded points.
        /// </summary>
        public const int CWV_NVPOINT = 9;

        /// <summary>
        /// int.
        /// the current query mode. This allows to check whether queries are needed or not, which may affect how points are added or removed.
        /// </summary>
        public const int CWV_QUERYMODE = 10;

        /// <summary>
        /// int.
        /// a value indicating what the display option is.
        /// </summary>
        public const int CWV_RENDERVOXEL = 12;

        /// <summary>
        /// int.
        /// The entire number of loaded filtered points and loaded points.
        /// </summary>
        public const int CWV_NPOINTALL = 13;

        /// <summary>
        /// bool.
        /// <param name="false"/> if all filtered points have no intensity, <param name="true"/> if one of the filtered points has intensity.
        /// </summary>
        public const int CWV_HASINTENSITY = 14;

        /// <summary>
        /// bool.
        /// <param name="false"/> if all filtered points have no color, <param name="true"/> if one of the filtered points has color.
        /// </summary>
        public const int CWV_HASCOLOR = 15;

        /// <summary>
        /// double array of size 2: Intensityrange_min, Intensityrange_max.
        /// The values are the current intensity range of the intensity stack.
        /// </summary>
        public const int CWV_INTRANGE = 16;

        /// <summary>
        /// list of integers
        /// This attribute is for future use. The setupindice of all filters in the current file.
        /// </summary>
        public const int CWV_SETUPIDXS = 17;

        /// <summary>
        /// string
        /// The classes which are included in the current file.
        /// </summary>
        public const int CWV_CLASSMODELS = 18;

        /// <summary>
        /// A byte array containing all the points and their point data for all the current runs.
        /// This variable is used to determine how the colors will appear. 
        /// It is a packed array, meaning that data is preset for all requsted point types, but the data is defaulted if data is not present for a point.
		/// This also means that this array has an equal amount of data for all points, although not all points may have actual data from the pointcloud file.
		/// Data can be accessed using the <see cref="PM.XYZ_DATA"/>, <see cref="PM.INTENSITY_DATA"/>, <see cref="PM.COLOR_DATA"/>, <see cref="PM.NORMAL_DATA"/>, <see cref="PM.CLASSIFICATION"/>, <see cref="PM.SETUPIDX"/> flags.
        /// Keys for user-defined data have not yet been reserved.
		/// If the user data has one of these reserved flags, the default property value will be used (1=latitude, 2=longitude, 4=altitude, 8=horizontalPlusminus, 16=verticalPlusminus, 32=estimatedHorizontalPlusminus, 64=estimatedVerticalPlusminus).
        /// </summary>
        public const int CWV_RUNS = 19;
    }
}
