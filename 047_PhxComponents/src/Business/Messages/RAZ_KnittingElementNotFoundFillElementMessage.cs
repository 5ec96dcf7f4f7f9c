using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages;

/// <summary>
/// Represents an evidence notification for a knitting element referenced as fill of a shape element that could not
/// be found will ShapeToFormValidation.
/// </summary>
/// <remarks>This message provides the position of the error. This type is part of the Raster ShapeToFormValidation
/// infrastructure.</remarks>
public sealed class RAZ_KnittingElementNotFoundFillElementMessage : EvidenceMessage
{
    /// <summary>
    /// Initializes a new instance for a single pin position.
    /// </summary>
    /// <param name="pinPosition">The position of the error.</param>
    public RAZ_KnittingElementNotFoundFillElementMessage(Position<uint> pinPosition)
        : base(EvidenceMessageKind.RAZ,
            ShapeToFormMessageKind.RAZ_KnittingElementNotFoundFillElement, false)
    {
        // No display parameters are added, so the pin position is the only detail this message
        // carries. Its control data kind stays null.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        // This developer text has no placeholders and needs no parameters.
        DevelopmentMessage = "Verweis auf Strickelement als Füllungen eines Schnittelements nicht gefunden";
    }

    /// <summary>
    /// Initializes a new instance for several pin positions.
    /// </summary>
    public RAZ_KnittingElementNotFoundFillElementMessage(IEnumerable<(uint? x, uint y, ControlDataKind? cdx)> pinPositions)
        : base(EvidenceMessageKind.RAZ,
            ShapeToFormMessageKind.RAZ_KnittingElementNotFoundFillElement, false)
    {
        // A null sequence produces a message that marks no position. Otherwise every given tuple
        // is kept.
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
        // The developer text is the same as in the single-pin constructor.
        DevelopmentMessage = "Verweis auf Strickelement als Füllungen eines Schnittelements nicht gefunden";
    }
}
