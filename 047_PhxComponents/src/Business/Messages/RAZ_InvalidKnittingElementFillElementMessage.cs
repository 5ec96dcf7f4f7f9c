using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;
using Phx.Components.Infrastructure;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages;

/// <summary>
/// Represents an evidence notification for an invalid knitting element used as fill of a shape element will
/// ShapeToFormValidation.
/// </summary>
/// <remarks>This message is used to communicate details about an invalid knitting element filling a shape element.
/// It provides the specific invalid knitting element (KE/NA) and the position of the error. This type is part of the
/// Raster ShapeToFormValidation infrastructure.</remarks>
public sealed class RAZ_InvalidKnittingElementFillElementMessage : EvidenceMessage
{
    /// <summary>
    /// Initializes a new instance for a single pin position.
    /// </summary>
    /// <param name="KnittingElement">The KE/NA of the invalid knitting element.</param>
    /// <param name="pinPosition">The position of the error, indicating the specific knitting element.</param>
    public RAZ_InvalidKnittingElementFillElementMessage(string KnittingElement, Position<uint> pinPosition)
        : base(EvidenceMessageKind.RAZ,
            ShapeToFormMessageKind.RAZ_InvalidKnittingElementFillElement, false)
    {
        // The KE/NA is published under "Module". A null argument throws a NullReferenceException
        // at this ToString call.
        AddParameter("Module", KnittingElement.ToString());
        // The property keeps the same string that was passed to the parameter.
        this.KnittingElement = KnittingElement;
        // A single pin is stored without a control data kind.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        // This developer text has two placeholders, while only the "Module" parameter is added
        // here.
        DevelopmentMessage = "ShapeElement: {0} => KE/NA {1} invalid";
    }

    /// <summary>
    /// Initializes a new instance for several pin positions.
    /// </summary>
    public RAZ_InvalidKnittingElementFillElementMessage(string KnittingElement, IEnumerable<(uint? x, uint y, ControlDataKind? cdx)> pinPositions)
        : base(EvidenceMessageKind.RAZ,
            ShapeToFormMessageKind.RAZ_InvalidKnittingElementFillElement, false)
    {
        // The argument must be non-null, because ToString is called on it. The key matches the
        // single-pin constructor.
        AddParameter("Module", KnittingElement.ToString());
        this.KnittingElement = KnittingElement;
        // A null sequence results in an empty pin list. Otherwise the tuples are added unchanged,
        // nullable column included.
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
        // The developer text is the same as in the single-pin constructor.
        DevelopmentMessage = "ShapeElement: {0} => KE/NA {1} invalid";
    }

    #region Properties

    /// <summary>
    /// Gets the KE/NA value.
    /// </summary>
    public string KnittingElement { get; private set; }

    #endregion
}
