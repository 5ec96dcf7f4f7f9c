using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;
using Phx.Components.Infrastructure;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages;

/// <summary>
/// Represents an evidence notification for a missing knitting element of a fade-out will
/// ShapeToFormValidation.
/// </summary>
/// <remarks>This message provides the position of the error. This type is part of the Raster ShapeToFormValidation
/// infrastructure.</remarks>
public sealed class RAZ_FadeOutKnittingElementNotFoundMessage : EvidenceMessage
{
    /// <summary>
    /// Initializes a new instance for a single pin position.
    /// </summary>
    /// <param name="pinPosition">The position of the error.</param>
    public RAZ_FadeOutKnittingElementNotFoundMessage(Position<uint> pinPosition)
        : base(EvidenceMessageKind.RAZ,
            ShapeToFormMessageKind.RAZ_FadeOutKnittingElementNotFound, false)
    {
        // The pin is the only detail stored, since no parameters are added. Its control data kind
        // is null.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        // This developer text has no placeholders.
        DevelopmentMessage = "Knitting element missing for fadeout";
    }

    /// <summary>
    /// Initializes a new instance for several pin positions.
    /// </summary>
    public RAZ_FadeOutKnittingElementNotFoundMessage(IEnumerable<(uint? x, uint y, ControlDataKind? cdx)> pinPositions)
        : base(EvidenceMessageKind.RAZ,
            ShapeToFormMessageKind.RAZ_FadeOutKnittingElementNotFound, false)
    {
        // A null sequence yields no marked positions. Otherwise the tuples are added as given.
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
        // The developer text is the same as in the single-pin constructor.
        DevelopmentMessage = "Knitting element missing for fadeout";
    }
}
