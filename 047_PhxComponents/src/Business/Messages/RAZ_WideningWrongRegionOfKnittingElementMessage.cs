/*
 * Builds a RAZ-kind evidence message for a widening that uses a knitting element from the wrong
 * region. Both constructors store the element name under "Module" and the region under "Region",
 * as parameters and as properties. They then fill the back reference pins from one position or
 * from a tuple sequence.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages;

public sealed class RAZ_WideningWrongRegionOfKnittingElementMessage : EvidenceMessage
{
    /// <summary>
    /// Class represents a wrong region ofKE error message
    /// </summary>
    /// <param name="KnittingElement">KE reference of error</param>
    /// <param name="Region">Region name of error</param>
    /// <param name="pinPosition">Back reference position</param>
    public RAZ_WideningWrongRegionOfKnittingElementMessage(string KnittingElement, string Region, Position<uint> pinPosition) :
        base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_WideningWrongRegionOfKnittingElement, false)
    {
        // The element goes in under "Module", not its property name. A null element throws here,
        // before Region is touched.
        AddParameter("Module", KnittingElement.ToString());
        // nameof gives "Region". A null region throws NullReferenceException after "Module" has
        // already been added.
        AddParameter(nameof(Region), Region.ToString());

        this.KnittingElement = KnittingElement;
        this.Region = Region;
        // Single pin with X and Y from the position and a null Kind.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Wrong region of knitting element for widening: ShapeLine #{0} => KE/NA {1}";
    }

    /// <summary>
    /// Same two parameters and properties, but the pins come from the caller's tuples unchanged.
    /// </summary>
    public RAZ_WideningWrongRegionOfKnittingElementMessage(string KnittingElement, string Region, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions) :
        base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_WideningWrongRegionOfKnittingElement, false)
    {
        AddParameter("Module", KnittingElement.ToString());
        AddParameter(nameof(Region), Region.ToString());

        this.KnittingElement = KnittingElement;
        this.Region = Region;
 
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // Null is accepted; the message then has a cleared pin list.
            BackReferencePins.PinPositions.Clear();
        }
        DevelopmentMessage = "Wrong region of knitting element for widening: ShapeLine #{0} => KE/NA {1}";
    }

    /// <summary>
    /// Matches the "Module" parameter value.
    /// </summary>
    public string KnittingElement { get; private set; }

    /// <summary>
    /// Matches the "Region" parameter value.
    /// </summary>
    public string Region { get; private set; }



}
