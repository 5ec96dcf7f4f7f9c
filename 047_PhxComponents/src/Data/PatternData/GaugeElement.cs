namespace Phx.Components.Data.PatternData
{
    /// <summary>
    /// One gauge (machine fineness) a machine knits with: its id as stored in the machine data and
    /// pattern files, its name as shown after "E" (e.g. "7" for E7, "7.2" for a multi gauge) and
    /// its needles per inch. The entries come from the gauge table of the machine database, see
    /// <see cref="GaugeDefinition"/>.
    /// </summary>
    public class GaugeElement
    {
        public GaugeElement(byte id, string gauge, double needlesPerInch)
        {
            this.Id = id;
            this.Gauge = gauge;
            this.NeedlesPerInch = needlesPerInch;
        }

        public byte Id { get; }

        public string Gauge { get; }

        public double NeedlesPerInch { get; }

        public override string ToString()
        {
            return this.Gauge;
        }
    }
}
