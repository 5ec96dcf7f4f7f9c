namespace SetupAccess.SetupData
{
    /// <summary>
    /// The yarn feeder tensions of one SFOI entry. A null tension was left empty in the file.
    /// </summary>
    public class SFOIElement : SetupElementBase
    {
        public double? WorkTension { get; set; }

        public double? LowerTension { get; set; }

        public double? PendulumTension { get; set; }

        public int FeedWheelTension { get; set; }

        public int? TensionReturnCorrection { get; set; }
    }
}
