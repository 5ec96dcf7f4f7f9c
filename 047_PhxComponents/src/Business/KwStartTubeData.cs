/*
 * Plain holder with public fields and no logic, grouping one start tube's name, width and row-skip
 * values, start data, span and row index.
 */
namespace Phx.Components.Business
{
    using Phx.Components.Data.PatternData.Start;
    using Phx.Components.Data;

    public class KwStartTubeData
    {
        public string StartTubeName;
        public int WidthReduction;
        public int SkipRowsPercentage;
        public IStartData StartData;
        public PhxSpan<int> TubeSpan;
        public int RowIndex;
    }
}
