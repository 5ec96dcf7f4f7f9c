namespace Phx.Components.Data.PatternData.Yarn.Common
{
    /// <summary>
    /// Attribute names of the stitch geometry data set (dataset351) as StitchGeometryData.Save
    /// writes them; they are the names whose kinds its Load reads (XmlKind.ds351_a0 ... ds351_a8
    /// and XmlKind.v).
    /// </summary>
    internal static class ds351Attributes
    {
        public const string a0 = "ds351_a0";
        public const string a1 = "ds351_a1";
        public const string a2 = "ds351_a2";
        public const string a3 = "ds351_a3";
        public const string a4 = "ds351_a4";
        public const string a5 = "ds351_a5";
        public const string a6 = "ds351_a6";
        public const string a7 = "ds351_a7";
        public const string a8 = "ds351_a8";
        public const string v = "v";
    }
}
