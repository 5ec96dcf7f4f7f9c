using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;
using Phx.Components.Infrastructure;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages;

/// <summary>
/// Represents an evidence notification for no rows and no columns in a PatternData will
/// ShapeToFormValidation.
/// </summary>
/// <remarks>This message is used to communicate details about no rows or columns when rasterizing.
/// the shape. It provides information about the position of the error.
/// This type is part of the Raster ShapeToFormValidation infrastructure.</remarks>
public sealed class RAZ_TargetPatternElementWithoutRowsOrColumnsMessage : EvidenceMessage
{
    /// <summary>
    /// Initializes a new instance for a single pin position.
    /// </summary>
    /// <param name="pinPosition">The position of the error.</param>
    public RAZ_TargetPatternElementWithoutRowsOrColumnsMessage(Position<uint> pinPosition)
        : base(EvidenceMessageKind.RAZ,
            ShapeToFormMessageKind.RAZ_TargetPatternElementWithoutRowsOrColumns, true)
    {
        // No parameters are added, so only the marked position tells where the empty result arose.
        // Its control data kind is null.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        // This developer text has no placeholders.
        DevelopmentMessage = "The rasterized target form pattern element has no rows or columns";
    }

    /// <summary>
    /// Initializes a new instance for several pin positions.
    /// </summary>
    public RAZ_TargetPatternElementWithoutRowsOrColumnsMessage(IEnumerable<(uint? x, uint y, ControlDataKind? cdx)> pinPositions)
        : base(EvidenceMessageKind.RAZ,
            ShapeToFormMessageKind.RAZ_TargetPatternElementWithoutRowsOrColumns, true)
    {
        // A null sequence leaves no position marked. Otherwise every tuple is kept unchanged.
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
        // The developer text is the same as in the single-pin constructor.
        DevelopmentMessage = "The rasterized target form pattern element has no rows or columns";
    }
}
