/*
 * Holds one repeat area as public fields, with its start position, X and Y counts and range mark
 * kind. The constructor resets these to the origin, zero counts and an Empty mark.
 */
namespace Phx.Components.Technic
{
    using Phx.Components.Business;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.State;

    /// <summary>repeat area inner class.</summary>
    internal class RepeatArea
    {
        public Position<int> startPos;

        /// <summary>
        /// CntX and CntY are plain integers with no lower bound enforced here.
        /// </summary>
        public int CntX;

        public int CntY;

        public NeedleRangeMark RepeatRangeKind;

        public RepeatArea()
        {
            this.startPos.X = 0;
            this.startPos.Y = 0;
            this.CntX = 0;
            this.CntY = 0;
            this.RepeatRangeKind = NeedleRangeMark.Empty;
        }
    }
}
