using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages;

/// <summary>
/// Represents an evidence notification for a pattern element referenced as fill of a shape element that could not
/// be found will ShapeToFormValidation.
/// </summary>
/// <remarks>This message provides the position of the error. This type is part of the Raster ShapeToFormValidation
/// infrastructure.</remarks>
public sealed class RAZ_PatternElementNotFoundFillElementMessage : EvidenceMessage
{
    /// <summary>
    /// Initializes a new instance for a single pin position.
    /// </summary>
    /// <param name="pinPosition">The position of the error.</param>
    public RAZ_PatternElementNotFoundFillElementMessage(Position<uint> pinPosition)
        : base(EvidenceMessageKind.RAZ,
            ShapeToFormMessageKind.RAZ_PatternElementNotFoundFillElement, false)
    {
        // The pin is the only stored detail, because no parameters are added. Its control data
        // kind is null.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        // This developer text has two placeholders, while this constructor supplies no parameters.
        DevelopmentMessage = "ShapeElement: {0} => KE/NA {1} invalid";
    }

    /// <summary>
    /// Initializes a new instance for several pin positions.
    /// </summary>
    public RAZ_PatternElementNotFoundFillElementMessage(IEnumerable<(uint? x, uint y, ControlDataKind? cdx)> pinPositions)
        : base(EvidenceMessageKind.RAZ,
            ShapeToFormMessageKind.RAZ_PatternElementNotFoundFillElement, false)
    {
        // A null sequence leaves the pin list empty. Otherwise each tuple is added unchanged.
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
        // The developer text is the same as in the single-pin constructor.
        DevelopmentMessage = "ShapeElement: {0} => KE/NA {1} invalid";
    }
}
