/*
 * Builds a RAZ-kind evidence message for a shape element whose border element is not verified. The
 * element name is recorded twice, once as the "Module" message parameter and once as a read-only
 * property. Back reference pins come from one position, with a null kind, or from a caller-built
 * sequence. A null sequence leaves the pin list empty.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages;

public sealed class RAZ_InvalidBorderElementVerifiedMessage : EvidenceMessage
{
    /// <summary>
    /// Class represents a wrong border KE not verified error message
    /// </summary>
    /// <param name="KnittingElement">KE reference of error</param>
    /// <param name="pinPosition">Back reference position</param>
    public RAZ_InvalidBorderElementVerifiedMessage(string KnittingElement, Position<uint> pinPosition) :
        base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_InvalidBorderElementVerified, false)
    {
        // Runs first in the body, so a null element name throws here and nothing else is recorded.
        AddParameter("Module", KnittingElement.ToString());

        this.KnittingElement = KnittingElement;
        // X converts implicitly to uint? in the tuple. Kind stays null.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Border element for shape element is not verified";
    }

    /// <summary>
    /// Overload for pins gathered elsewhere. Each tuple keeps its own X, Y and Kind.
    /// </summary>
    public RAZ_InvalidBorderElementVerifiedMessage(string KnittingElement, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions) :
        base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_InvalidBorderElementVerified, false)
    {
        AddParameter("Module", KnittingElement.ToString());

        this.KnittingElement = KnittingElement;
 
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // Null is accepted; the result is a message whose pin list has been cleared.
            BackReferencePins.PinPositions.Clear();
        }
        DevelopmentMessage = "Border element for shape element is not verified";
    }

    /// <summary>
    /// Only the constructors assign it.
    /// </summary>
    public string KnittingElement { get; private set; }



}
