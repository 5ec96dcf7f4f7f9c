namespace SetupAccess.SetupData
{
    /// <summary>
    /// A stitch length entry (NP, NPS, NPK, PNP). <see cref="IsMM"/> tells that the value was given
    /// in millimetres.
    /// </summary>
    public class NPElement : SetupElementBase
    {
        public double Value { get; set; }

        public bool IsMM { get; set; }
    }
}
