namespace SelviZa.Coexchange
{
    /// <summary>
    /// Parameter names shared by the COE writer and readers.
    /// </summary>
    public static class CoeNames
    {
        /// <summary>
        /// Names of the two end caps of a cappable object: cap 0 and cap 1.
        /// </summary>
        public static readonly string[] gnamCap = { "cap0", "cap1" };
    }
}
