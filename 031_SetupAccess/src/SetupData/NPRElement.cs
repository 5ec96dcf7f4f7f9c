namespace SetupAccess.SetupData
{
    /// <summary>
    /// The stitch length correction of the four bed sides.
    /// </summary>
    public class NPRElement : SetupElementBase
    {
        public double FrontLeft { get; set; }

        public double BackLeft { get; set; }

        public double FrontRight { get; set; }

        public double BackRight { get; set; }
    }
}
