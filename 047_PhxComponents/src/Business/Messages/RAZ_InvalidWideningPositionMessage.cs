using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;
using Phx.Components.Infrastructure;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages;

/// <summary>
/// Represents an evidence notification for a widening mark that cannot be placed will
/// ShapeToFormValidation.
/// </summary>
/// <remarks>This message provides the position of the error. This type is part of the Raster ShapeToFormValidation
/// infrastructure.</remarks>
public sealed class RAZ_InvalidWideningPositionMessage : EvidenceMessage
{
    /// <summary>
    /// Initializes a new instance for a single pin position.
    /// </summary>
    /// <param name="pinPosition">The position of the error.</param>
    public RAZ_InvalidWideningPositionMessage(Position<uint> pinPosition)
        : base(EvidenceMessageKind.RAZ,
            ShapeToFormMessageKind.RAZ_InvalidWideningPosition, false)
    {
        // The pin is the only detail carried, since no parameters are added. Its control data kind
        // is null.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        // This developer text contains no placeholders.
        DevelopmentMessage = "Die Zunahmemarkierung kann nicht platziert werden";
    }

    /// <summary>
    /// Initializes a new instance for several pin positions.
    /// </summary>
    public RAZ_InvalidWideningPositionMessage(IEnumerable<(uint? x, uint y, ControlDataKind? cdx)> pinPositions)
        : base(EvidenceMessageKind.RAZ,
            ShapeToFormMessageKind.RAZ_InvalidWideningPosition, false)
    {
        // A null sequence leaves no position marked. Otherwise each tuple is added as passed.
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
        // The developer text is the same as in the single-pin constructor.
        DevelopmentMessage = "Die Zunahmemarkierung kann nicht platziert werden";
    }
}
