using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;
using Phx.Components.Infrastructure;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages;

/// <summary>
/// Represents an evidence notification for a knitting element with a wrong region for a multi widening will
/// ShapeToFormValidation.
/// </summary>
/// <remarks>This message provides the knitting element (KE/NA), its region and the position of the error.
/// This type is part of the Raster ShapeToFormValidation infrastructure.</remarks>
public sealed class RAZ_MultiWideningWrongRegionOfKnittingElementMessage : EvidenceMessage
{
    /// <summary>
    /// Initializes a new instance for a single pin position.
    /// </summary>
    /// <param name="KnittingElement">The KE/NA of the knitting element.</param>
    /// <param name="Region">The region of the knitting element.</param>
    /// <param name="pinPosition">The position of the error, indicating the specific knitting element.</param>
    public RAZ_MultiWideningWrongRegionOfKnittingElementMessage(string KnittingElement, string Region, Position<uint> pinPosition)
        : base(EvidenceMessageKind.RAZ,
            ShapeToFormMessageKind.RAZ_MultiWideningWrongRegionOfKnittingElement, false)
    {
        // The KE/NA goes under "Module" and the region under "Region". Both strings must be
        // non-null, because ToString is called on each.
        AddParameter("Module", KnittingElement.ToString());
        AddParameter("Region", Region.ToString());
        // Both strings are kept as properties in their original form.
        this.KnittingElement = KnittingElement;
        this.Region = Region;
        // A single pin carries no control data kind.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        // The developer text has no placeholders, so the two parameters appear only in the display
        // parameters.
        DevelopmentMessage = "Wrong region of knitting element for multi widening";
    }

    /// <summary>
    /// Initializes a new instance for several pin positions.
    /// </summary>
    public RAZ_MultiWideningWrongRegionOfKnittingElementMessage(string KnittingElement, string Region, IEnumerable<(uint? x, uint y, ControlDataKind? cdx)> pinPositions)
        : base(EvidenceMessageKind.RAZ,
            ShapeToFormMessageKind.RAZ_MultiWideningWrongRegionOfKnittingElement, false)
    {
        // Both arguments must be non-null. The keys are the same as in the single-pin constructor.
        AddParameter("Module", KnittingElement.ToString());
        AddParameter("Region", Region.ToString());
        // The properties mirror the parameter values.
        this.KnittingElement = KnittingElement;
        this.Region = Region;
        // A null sequence leaves the pin list empty. Otherwise the tuples are added unchanged.
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
        // The developer text is the same as in the single-pin constructor.
        DevelopmentMessage = "Wrong region of knitting element for multi widening";
    }

    #region Properties

    /// <summary>
    /// Gets the KE/NA value.
    /// </summary>
    public string KnittingElement { get; private set; }

    /// <summary>
    /// Gets the region of the knitting element.
    /// </summary>
    public string Region { get; private set; }

    #endregion
}
