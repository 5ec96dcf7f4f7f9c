using Phx.Extensions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages;

/// <summary>
/// Represents an evidence notification for a pattern element referenced by a knitting range that could not be found
/// will ShapeToFormValidation.
/// </summary>
/// <remarks>This message provides the description of the knitting range and the position of the error.
/// This type is part of the Raster ShapeToFormValidation infrastructure.</remarks>
public sealed class RAZ_PatternElementNotFoundRangeMessage : EvidenceMessage
{
    /// <summary>
    /// Initializes a new instance for a single pin position.
    /// </summary>
    /// <param name="KnittingRangeDescription">The description of the knitting range whose pattern element was not found.</param>
    /// <param name="pinPosition">The position of the error.</param>
    public RAZ_PatternElementNotFoundRangeMessage(string KnittingRangeDescription, Position<uint> pinPosition)
        : base(EvidenceMessageKind.RAZ,
            ShapeToFormMessageKind.RAZ_PatternElementNotFoundRange, false)
    {
        // The description is the only display parameter. A null description throws a
        // NullReferenceException at ToString.
        AddParameter("KnittingRangeDescription", KnittingRangeDescription.ToString());
        // The property keeps the same string as the parameter.
        this.KnittingRangeDescription = KnittingRangeDescription;
        // A single pin carries no control data kind.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        // This developer text has no placeholder for the description.
        DevelopmentMessage = "Verweis auf Musterteil eines Strickbereichs nicht gefunden";
    }

    /// <summary>
    /// Initializes a new instance for several pin positions.
    /// </summary>
    public RAZ_PatternElementNotFoundRangeMessage(string KnittingRangeDescription, IEnumerable<(uint? x, uint y, ControlDataKind? cdx)> pinPositions)
        : base(EvidenceMessageKind.RAZ,
            ShapeToFormMessageKind.RAZ_PatternElementNotFoundRange, false)
    {
        // The description must be non-null here as well. The key matches the single-pin
        // constructor.
        AddParameter("KnittingRangeDescription", KnittingRangeDescription.ToString());
        this.KnittingRangeDescription = KnittingRangeDescription;
        // A null sequence gives an empty pin list instead of an exception. Otherwise the tuples
        // are added as passed.
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
        // The developer text is the same as in the single-pin constructor.
        DevelopmentMessage = "Verweis auf Musterteil eines Strickbereichs nicht gefunden";
    }

    #region Properties

    /// <summary>
    /// Gets the knitting range description.
    /// </summary>
    public string KnittingRangeDescription { get; private set; }

    #endregion
}
