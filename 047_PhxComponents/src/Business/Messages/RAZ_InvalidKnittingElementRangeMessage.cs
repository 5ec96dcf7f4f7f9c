using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;
using Phx.Components.Infrastructure;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages;

/// <summary>
/// Represents an evidence notification for invalid knitting elements within a specified range of a PatternData will
/// ShapeToFormValidation.
/// </summary>
/// <remarks>This message is used to communicate details about invalid knitting elements within a knitting range.
/// It provides the description of the range where the error was detected, the specific invalid
/// knitting element (KE/NA), and the position of the error. This type is part of the Raster ShapeToFormValidation
/// infrastructure.</remarks>
public sealed class RAZ_InvalidKnittingElementRangeMessage : EvidenceMessage
{
    /// <summary>
    /// Initializes a new instance for a single pin position.
    /// </summary>
    /// <param name="KnittingRangeDescription">The description of the knitting range where the invalid knitting element was found.</param>
    /// <param name="KnittingElement">The KE/NA of the invalid knitting element.</param>
    /// <param name="pinPosition">The position of the error, indicating the specific knitting element.</param>
    public RAZ_InvalidKnittingElementRangeMessage(string KnittingRangeDescription, string KnittingElement, Position<uint> pinPosition)
        : base(EvidenceMessageKind.RAZ,
            ShapeToFormMessageKind.RAZ_InvalidKnittingElementRange, false)
    {
        // Calling ToString on a null string throws a NullReferenceException, so neither text
        // argument may be null.
        AddParameter("KnittingRangeDescription", KnittingRangeDescription.ToString());
        // The knitting element is published under the key "Module" and not under its property
        // name. A display template has to use "Module".
        AddParameter("Module", KnittingElement.ToString());
        // The range description and the KE/NA are kept as given, alongside their parameter copies.
        this.KnittingRangeDescription = KnittingRangeDescription;
        this.KnittingElement = KnittingElement;
        // A single pin carries no control data kind. Its X always fills the nullable column slot.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        // The first placeholder is for the range description and the second for the KE/NA.
        DevelopmentMessage = "KnittingRangeTypeKey: {0} => KE/NA {1} invalid";
    }

    /// <summary>
    /// Initializes a new instance for several pin positions.
    /// </summary>
    public RAZ_InvalidKnittingElementRangeMessage(string KnittingRangeDescription, string KnittingElement, IEnumerable<(uint? x, uint y, ControlDataKind? cdx)> pinPositions)
        : base(EvidenceMessageKind.RAZ,
            ShapeToFormMessageKind.RAZ_InvalidKnittingElementRange, false)
    {
        // Both strings must be non-null here too, because ToString is called on each of them.
        AddParameter("KnittingRangeDescription", KnittingRangeDescription.ToString());
        // The "Module" key is shared with the single-pin constructor and the other KE/NA messages.
        AddParameter("Module", KnittingElement.ToString());
        this.KnittingRangeDescription = KnittingRangeDescription;
        this.KnittingElement = KnittingElement;
        // A null sequence leaves no pins to mark. Otherwise each tuple is added exactly as passed.
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
        DevelopmentMessage = "KnittingRangeTypeKey: {0} => KE/NA {1} invalid";
    }

    #region Properties

    /// <summary>
    /// Gets the knitting range description.
    /// </summary>
    public string KnittingRangeDescription { get; private set; }

    /// <summary>
    /// Gets the KE/NA value.
    /// </summary>
    public string KnittingElement { get; private set; }

    #endregion
}
