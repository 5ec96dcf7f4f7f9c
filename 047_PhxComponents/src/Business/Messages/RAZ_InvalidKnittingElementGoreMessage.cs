using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;
using Phx.Components.Infrastructure;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages;

/// <summary>
/// Represents an evidence notification for an invalid knitting element on a shape line (gore) of a PatternData will
/// ShapeToFormValidation.
/// </summary>
/// <remarks>This message provides the specific invalid knitting element (KE/NA) and the position of the error.
/// This type is part of the Raster ShapeToFormValidation infrastructure.</remarks>
public sealed class RAZ_InvalidKnittingElementGoreMessage : EvidenceMessage
{
    /// <summary>
    /// Initializes a new instance for a single pin position.
    /// </summary>
    /// <param name="KnittingElement">The KE/NA of the invalid knitting element.</param>
    /// <param name="pinPosition">The position of the error, indicating the specific knitting element.</param>
    public RAZ_InvalidKnittingElementGoreMessage(string KnittingElement, Position<uint> pinPosition)
        : base(EvidenceMessageKind.RAZ,
            ShapeToFormMessageKind.RAZ_InvalidKnittingElementGore, false)
    {
        // The KE/NA is published under "Module", as in the other KE/NA messages. A null argument
        // throws at ToString.
        AddParameter("Module", KnittingElement.ToString());
        // The property holds the same string as the parameter.
        this.KnittingElement = KnittingElement;
        // A single pin has its X in the nullable column slot and no control data kind.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        // The only placeholder is for the KE/NA.
        DevelopmentMessage = "ShapeLine: => KE/NA {0} invalid";
    }

    /// <summary>
    /// Initializes a new instance for several pin positions.
    /// </summary>
    public RAZ_InvalidKnittingElementGoreMessage(string KnittingElement, IEnumerable<(uint? x, uint y, ControlDataKind? cdx)> pinPositions)
        : base(EvidenceMessageKind.RAZ,
            ShapeToFormMessageKind.RAZ_InvalidKnittingElementGore, false)
    {
        // The argument must be non-null. The parameter key matches the single-pin constructor.
        AddParameter("Module", KnittingElement.ToString());
        this.KnittingElement = KnittingElement;
        // A null sequence empties the pin list instead of throwing. Otherwise the tuples are added
        // unchanged.
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
        // The developer text is the same as in the single-pin constructor.
        DevelopmentMessage = "ShapeLine: => KE/NA {0} invalid";
    }

    #region Properties

    /// <summary>
    /// Gets the KE/NA value.
    /// </summary>
    public string KnittingElement { get; private set; }

    #endregion
}
