/*
 * Builds a RAZ-kind evidence message for a knitting element that cannot be used for a fade out,
 * passing the fixed kind pair and false to the EvidenceMessage base. Both constructors store the
 * element name as the "Module" parameter and as a property. They then fill the inherited back
 * reference pin list, either from one position or from a sequence of pin tuples.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages;

public sealed class RAZ_FadeOutWrongKnittingElementMessage : EvidenceMessage
{
    /// <summary>
    /// Class represents a wrong fade out KE error message
    /// </summary>
    /// <param name="KnittingElement">KE reference of error</param>
    /// <param name="pinPosition">Back reference position</param>
    public RAZ_FadeOutWrongKnittingElementMessage(string KnittingElement, Position<uint> pinPosition) :
        base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_FadeOutWrongKnittingElement, false)
    {
        // The key is "Module", not the property name. Because ToString is called on the argument,
        // a null element name throws NullReferenceException here.
        AddParameter("Module", KnittingElement.ToString());

        this.KnittingElement = KnittingElement;
        // A single Position has no kind, so the stored tuple gets a null Kind and its X becomes a
        // non-null uint?.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Wrong knitting element for fade out";
    }

    /// <summary>
    /// Takes pins that may already carry a null X or a Kind and copies each tuple as given.
    /// </summary>
    public RAZ_FadeOutWrongKnittingElementMessage(string KnittingElement, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions) :
        base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_FadeOutWrongKnittingElement, false)
    {
        AddParameter("Module", KnittingElement.ToString());

        this.KnittingElement = KnittingElement;
 
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // A null sequence does not throw; the message ends up with an emptied pin list.
            BackReferencePins.PinPositions.Clear();
        }
        DevelopmentMessage = "Wrong knitting element for fade out";
    }

    /// <summary>
    /// Set only by the constructors.
    /// </summary>
    public string KnittingElement { get; private set; }



}
