namespace SelviZa.RuntimeTypes.CloudWorx
{
    /// <summary>
    /// 1 is the enabled state; ExportCoeCommand compares the same value as the literal 1.
    /// </summary>
    public enum LicenseState
    {
        CwDisabled = 0,
        CwEnabled = 1,
    }

    public enum ApplicableState
    {
        FlangeNotApplicable = 0,
        FlangeApplicable = 1,
    }
}
