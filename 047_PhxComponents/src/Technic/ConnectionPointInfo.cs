/*
 * Holds the settable state of one connection point as plain auto-properties behind
 * IConnectionPointInfo. The class has no logic or validation, so every value, including IsValid,
 * is only what callers assign.
 */
namespace Phx.Components.Technic
{
    using System.Diagnostics.CodeAnalysis;
    using Phx.Components.Business;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.State;

    /// <summary>The info about knit directions and splits segments.</summary>
    public class ConnectionPointInfo : IConnectionPointInfo
    {
        public KeTile KeTile { get; set; }
        /// <summary>
        /// The four knit in and out offsets are independent integers, and no ordering such as left
        /// not exceeding right is enforced here.
        /// </summary>
        public int KnitInOffsetXLeft { get; set; }

        public int KnitInOffsetXRight { get; set; }

        public int KnitOutOffsetXLeft { get; set; }

        public int KnitOutOffsetXRight { get; set; }

        /// <summary>
        /// Min and max offsets are set separately, so nothing keeps the minimum at or below the
        /// maximum.
        /// </summary>
        public int MinOffsetXWithNa { get; set; }

        public int MaxOffsetXWithNa { get; set; }

        public ConnectionPointKind CpKind { get; set; }

        public Key16 Color { get; set; }

        public bool IsLeftIn { get; set; }

        public bool IsLeftOut { get; set; }

        public Position<int> FirstPoint { get; set; }

        public Position<int> SecondPoint { get; set; }

        public PhxSpan<int> RepetitionSpan { get; set; }

        public int RangeKey { get; set; }

        public PhxSpan<int> NeedleRangeSpan { get; set; }
        public int SubTileNr { get; set; }

        public bool IsDirectionForced { get; set; }

        public bool IsConstantDirection { get; set; }

        public bool IsNested { get; set; }

        public bool IsValid { get; set; }
    }
}
