namespace SetupAccess.SetupData
{
    /// <summary>
    /// The presser foot corrections, in and out, of both sides (W and E).
    /// </summary>
    public class ESCIElement : SetupElementBase
    {
        public double WInCorrection { get; set; }

        public double WOutCorrection { get; set; }

        public double EInCorrection { get; set; }

        public double EOutCorrection { get; set; }
    }
}
