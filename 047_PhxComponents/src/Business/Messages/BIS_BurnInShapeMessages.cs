using Phx.Components.Data;
using Phx.Components.Infrastructure;

namespace Phx.Components.Business.Messages
{
    // The burn-in shape messages that BurnInShape raises (written: no file held them); their kinds
    // are the BurnInShapeMessageKind members of the same names.

    /// <summary>A pattern with more than one pending form, while several pending forms are not enabled.</summary>
    public sealed class BIS_MtsNotSupportedMessage : EvidenceMessage
    {
        public BIS_MtsNotSupportedMessage(string PatternName)
            : base(EvidenceMessageKind.BIS, BurnInShapeMessageKind.BIS_MtsNotSupported)
        {
            AddParameter("PatternName", PatternName);
            DevelopmentMessage = "The pattern {0} holds several pending forms; burning in several pending forms is not enabled.";
        }
    }

    /// <summary>A pending form whose shape is invalid or has no rastered form.</summary>
    public sealed class BIS_InvalidFormMessage : EvidenceMessage
    {
        public BIS_InvalidFormMessage()
            : base(EvidenceMessageKind.BIS, BurnInShapeMessageKind.BIS_InvalidForm)
        {
            DevelopmentMessage = "The form to burn in is not valid.";
        }
    }

    /// <summary>The pending forms of the pattern use different starts.</summary>
    public sealed class BIS_MtsMixedStartsMessage : EvidenceMessage
    {
        public BIS_MtsMixedStartsMessage(string PatternName)
            : base(EvidenceMessageKind.BIS, BurnInShapeMessageKind.BIS_MtsMixedStarts)
        {
            AddParameter("PatternName", PatternName);
            DevelopmentMessage = "The pending forms of the pattern {0} use different starts.";
        }
    }

    /// <summary>The pending forms of the pattern do not start on the same row.</summary>
    public sealed class BIS_MtsMustHaveSameYPositionMessage : EvidenceMessage
    {
        public BIS_MtsMustHaveSameYPositionMessage(string PatternName)
            : base(EvidenceMessageKind.BIS, BurnInShapeMessageKind.BIS_MtsMustHaveSameYPosition)
        {
            AddParameter("PatternName", PatternName);
            DevelopmentMessage = "The pending forms of the pattern {0} must start on the same row.";
        }
    }

    /// <summary>The row above the design start holds more than two areas.</summary>
    public sealed class BIS_MoreAreasAsSupportedMessage : EvidenceMessage
    {
        public BIS_MoreAreasAsSupportedMessage(int Count, Position<uint> pinPosition)
            : base(EvidenceMessageKind.BIS, BurnInShapeMessageKind.BIS_MoreAreasAsSupported)
        {
            AddParameter("Count", Count.ToString());
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "The row above the start holds {0} areas; at most two can be burnt in.";
        }
    }

    /// <summary>The row above the design start holds a separate area beside a cardigan (overlay) part.</summary>
    public sealed class BIS_MixedAreasNotSupportedMessage : EvidenceMessage
    {
        public BIS_MixedAreasNotSupportedMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.BIS, BurnInShapeMessageKind.BIS_MixedAreasNotSupported)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "The row above the start holds a separate area beside an overlay part; this cannot be burnt in.";
        }
    }
}
