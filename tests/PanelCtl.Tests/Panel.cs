namespace PanelCtl.Tests
{
    /// <summary>
    /// The board the profile MxOsdProfile[X10H170E00].json belongs to.
    /// </summary>
    public static class Panel
    {
        public const string BoardOptions = "Manufacturer;X10H170E00-RT-----MS-V2.0";
    }
}
