/*
 * Defines two precondition messages about Qs yarn feeders that need a W presser foot: one for a
 * machine that does not support it, one for a presser foot that is not active. Both pass true to
 * the EvidenceMessage base and carry no parameters, context or selection queries. They differ only
 * in kind and development text. Each offers a single-position constructor and a pin-tuple
 * constructor, and both must set the same development text.
 */
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

/// <summary>
/// Diese Meldung wird ausgegeben,
/// wenn beim Plattieren Qs-Fadenführer verwendet werden, der notwendige Einstreifer aber nicht unterstützt wird.
/// </summary>
public sealed class PRE_YarnfeederQsWeaveInPresserfootNotSupportedMessage : EvidenceMessage
{
   /// <summary>
   /// The single position becomes one pin with a null ControlDataKind, since a bare position
   /// carries no control data kind.
   /// </summary>
   public PRE_YarnfeederQsWeaveInPresserfootNotSupportedMessage(Position<uint> pinPosition) :
      base( EvidenceMessageKind.PRE, (CheckPreConditionsMessageKind)CheckPreConditionsMessageKind.PRE_YarnfeederQsWeaveInPresserfootNotSupported, true )
   {
      BackReferencePins.PinPositions.Add( (pinPosition.X, pinPosition.Y, null) );

      DevelopmentMessage = "Beim Plattieren werden Qs-Fadenführer verwendet. Der notwendige W-Einstreifer wird aber von der Maschine nicht unterstützt.";
   }

   /// <summary>
   /// Tuples are added as given. A null list clears the pins, so none remain.
   /// </summary>
   public PRE_YarnfeederQsWeaveInPresserfootNotSupportedMessage(IEnumerable<(uint? pinPositionX, uint pinPositionY, ControlDataKind? controlDataKind)>? pinPositions) :
      base( EvidenceMessageKind.PRE, (CheckPreConditionsMessageKind)CheckPreConditionsMessageKind.PRE_YarnfeederQsWeaveInPresserfootNotSupported, true )
   {
      if (pinPositions != null) {
         pinPositions.ForEach( a => { BackReferencePins.PinPositions.Add( a ); } );
      } else {
         BackReferencePins.PinPositions.Clear();
      }

      DevelopmentMessage = "Beim Plattieren werden Qs-Fadenführer verwendet. Der notwendige W-Einstreifer wird aber von der Maschine nicht unterstützt.";
   }
}

/// <summary>
/// Diese Meldung wird ausgegeben,
/// wenn ein Qs-Fadenführer verwendet wird, aber der Einstreifer nicht aktiviert ist.
/// </summary>
public sealed class PRE_YarnfeederQsWithoutWeaveInPresserfootMessage : EvidenceMessage
{
   /// <summary>
   /// Built the same way as the unsupported-presser-foot message, differing only in kind and
   /// development text.
   /// </summary>
   public PRE_YarnfeederQsWithoutWeaveInPresserfootMessage(Position<uint> pinPosition) :
      base(EvidenceMessageKind.PRE, (CheckPreConditionsMessageKind)CheckPreConditionsMessageKind.PRE_YarnfeederQsWithoutWeaveInPresserfoot, true)
   {
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

      DevelopmentMessage = "Beim Plattieren werden Qs-Fadenführer verwendet. Der notwendige W-Einstreifer ist nicht aktiv.";
   }

   /// <summary>
   /// Each tuple keeps its own ControlDataKind. A null list leaves the message with an empty pin
   /// collection.
   /// </summary>
   public PRE_YarnfeederQsWithoutWeaveInPresserfootMessage(IEnumerable<(uint? pinPositionX, uint pinPositionY, ControlDataKind? controlDataKind)>? pinPositions) :
      base(EvidenceMessageKind.PRE, (CheckPreConditionsMessageKind)CheckPreConditionsMessageKind.PRE_YarnfeederQsWithoutWeaveInPresserfoot, true)
   {
      if (pinPositions != null) {
         pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
      } else {
         BackReferencePins.PinPositions.Clear();
      }

      DevelopmentMessage = "Beim Plattieren werden Qs-Fadenführer verwendet. Der notwendige W-Einstreifer ist nicht aktiv.";
   }
}
