/*
 * Holds a segment's kind, start, length and number, deriving the inclusive end.
 */
using Phx.Components.Business;
using System.Windows;
using Dalranix.Cps.Vision.Annotations;

namespace Phx.Components.Business
{
    internal class CASegment : ICASegment
    {
        public CaSegmentKind CaSegmentKind { get; set; }
        public int StartPosition { get; set; }

        public int EndPosition
        {
            get
            {
                // Start 5, count 3 gives 7; count 0 gives start minus one.
                return (StartPosition + Count) - 1;
            }
        }

        public int Count { get; set; }

        public int Number { get; set; }
    }
}
