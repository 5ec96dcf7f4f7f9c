/*
 * Builds a RAZ-kind evidence message for a shape mark that lies outside the form. The mark is
 * stored both as a message parameter and as a property. Pins that point back to where the problem
 * occurs are taken from one position or from a tuple sequence. Unlike the knitting element
 * messages, the parameter key comes from nameof and is therefore "ShapeMark".
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages;

public sealed class RAZ_MarkPositionOutsideFormMessage : EvidenceMessage
{
    /// <summary>
    /// Class represents a mark position error message
    /// </summary>
    /// <param name="ShapeMark">KE reference of error</param>
    /// <param name="pinPosition">Back reference position</param>
    public RAZ_MarkPositionOutsideFormMessage(string ShapeMark, Position<uint> pinPosition) :
        base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MarkPositionOutsideForm, false)
    {
        // nameof yields "ShapeMark", so renaming the property also changes the parameter key. A
        // null mark throws NullReferenceException on ToString.
        AddParameter(nameof(ShapeMark), ShapeMark.ToString());

        this.ShapeMark = ShapeMark;
        // One pin is stored, with X widened to uint? and Kind set to null.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Schnittmarkierung für Nadelaktion befindet sich außerhalb Form";
    }

    /// <summary>
    /// Copies supplied tuples unchanged, including any null X or non-null Kind.
    /// </summary>
    public RAZ_MarkPositionOutsideFormMessage(string ShapeMark, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions) :
        base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MarkPositionOutsideForm, false)
    {
        AddParameter(nameof(ShapeMark), ShapeMark.ToString());

        this.ShapeMark = ShapeMark;
 
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // A null sequence is tolerated and yields no pins.
            BackReferencePins.PinPositions.Clear();
        }
        DevelopmentMessage = "Schnittmarkierung für Nadelaktion befindet sich außerhalb Form";
    }

    /// <summary>
    /// Same value as the "ShapeMark" parameter.
    /// </summary>
    public string ShapeMark { get; private set; }



}
