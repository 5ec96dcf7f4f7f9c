/*
 * Builds precondition messages about the needle bed distance: too large, too small, or possibly
 * too small for the presser foot in use. Each type passes its kind and false to the
 * EvidenceMessage base and stores the limit string both as the message parameter and as a
 * property. It then records pins, a weakly held context and state selection queries. The three
 * constructors per type differ only in how location and selection arrive: one query with an
 * optional position, a query list with one position, or a query list with pin tuples. The limit
 * arrives as a preformatted string, so no number formatting happens here.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

// Nadelbettabstand
public sealed class PRE_NeedlebedDistanceIsToLargeMessage : EvidenceMessage
{
   /// <summary>
   /// The limit is kept exactly as given and fills placeholder {0}, which stands just before the mm
   /// unit in the development text. For "12.5" the parameter is "12.5".
   /// </summary>
   public PRE_NeedlebedDistanceIsToLargeMessage(string MaxValue, object context, string selectionQuery, Position<uint>? pinPosition) :
      base(EvidenceMessageKind.PRE, (CheckPreConditionsMessageKind)CheckPreConditionsMessageKind.PRE_NeedlebedDistanceIsToLarge, false)
   {
      AddParameter("MaxValue", MaxValue.ToString());
      this.MaxValue = MaxValue;

      // A null position adds no pin, while the single selection query is still added.
      if (pinPosition.HasValue == true) {
         BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
      }

      DevelopmentMessage = "Der verwendete Nadebett-Abstand ist für die aktuelle Feinheit zu groß. Maximal erlaubter Wert: {0} mm";

      // Because the context is only weakly held, it may already be collected when the message is
      // read, so consumers must check the WeakReference before using it.
      Context = new WeakReference<object>(context);
      BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
   }

   /// <summary>
   /// The position is required here, so one pin with a null ControlDataKind is always recorded
   /// ahead of the query list.
   /// </summary>
   public PRE_NeedlebedDistanceIsToLargeMessage(string MaxValue, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) :
      base(EvidenceMessageKind.PRE, (CheckPreConditionsMessageKind)CheckPreConditionsMessageKind.PRE_NeedlebedDistanceIsToLarge, false)
   {
      AddParameter("MaxValue", MaxValue.ToString());
      this.MaxValue = MaxValue;

      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

      DevelopmentMessage = "Der verwendete Nadebett-Abstand ist für die aktuelle Feinheit zu groß. Maximal erlaubter Wert: {0} mm";

      Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
   }

   /// <summary>
   /// Pins come only from the tuple list, and a null list clears the pin collection instead of
   /// adding to it.
   /// </summary>
   public PRE_NeedlebedDistanceIsToLargeMessage(string MaxValue, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? pinPositionX, uint pinPositionY, ControlDataKind? controlDataKind)>? pinPositions) :
      base(EvidenceMessageKind.PRE, (CheckPreConditionsMessageKind)CheckPreConditionsMessageKind.PRE_NeedlebedDistanceIsToLarge, false)
   {
      AddParameter("MaxValue", MaxValue.ToString());
      this.MaxValue = MaxValue;

      DevelopmentMessage = "Der verwendete Nadebett-Abstand ist für die aktuelle Feinheit zu groß. Maximal erlaubter Wert: {0} mm";

      Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
      // Each tuple is added unchanged, so its ControlDataKind and possibly null X carry through.
      if (pinPositions != null) {
         pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
      } else {
         BackReferencePins.PinPositions.Clear();
      }
   }

   /// <summary>
   /// Der maximal erlaubte Wert.
   /// </summary>
   public string MaxValue { get; private set; }
}

/// <summary>
/// Diese Meldung wird ausgegeben,
/// wenn der verwendete Nadelbettabstand für die aktuelle Feinheit zu klein ist.
/// </summary>
public sealed class PRE_NeedlebedDistanceIsToSmallMessage : EvidenceMessage
{
   /// <summary>
   /// Mirrors the too-large message but stores the limit as MinValue. For "4" the parameter is "4",
   /// placed before the mm unit in the text.
   /// </summary>
   public PRE_NeedlebedDistanceIsToSmallMessage(string MinValue, object context, string selectionQuery, Position<uint>? pinPosition) :
      base(EvidenceMessageKind.PRE, (CheckPreConditionsMessageKind)CheckPreConditionsMessageKind.PRE_NeedlebedDistanceIsToSmall, false)
   {
      AddParameter("MinValue", MinValue.ToString());
      this.MinValue = MinValue;

      // Without a position no pin is recorded, but the query below is added anyway.
      if (pinPosition.HasValue == true) {
         BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
      }

      DevelopmentMessage = "Der verwendete Nadebett-Abstand ist für die aktuelle Feinheit zu klein. Minimal erlaubter Wert: {0} mm";

      Context = new WeakReference<object>(context);
      BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
   }

   /// <summary>
   /// Always records exactly one pin from the non-nullable position, then appends every query from
   /// the list in order.
   /// </summary>
   public PRE_NeedlebedDistanceIsToSmallMessage(string MinValue, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) :
      base(EvidenceMessageKind.PRE, (CheckPreConditionsMessageKind)CheckPreConditionsMessageKind.PRE_NeedlebedDistanceIsToSmall, false)
   {
      AddParameter("MinValue", MinValue.ToString());
      this.MinValue = MinValue;

      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

      DevelopmentMessage = "Der verwendete Nadebett-Abstand ist für die aktuelle Feinheit zu klein. Minimal erlaubter Wert: {0} mm";

      Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
   }

   /// <summary>
   /// Takes its pins only from the tuple list. A null list leaves the message without pins, since
   /// the collection is cleared.
   /// </summary>
   public PRE_NeedlebedDistanceIsToSmallMessage(string MinValue, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? pinPositionX, uint pinPositionY, ControlDataKind? controlDataKind)>? pinPositions) :
      base(EvidenceMessageKind.PRE, (CheckPreConditionsMessageKind)CheckPreConditionsMessageKind.PRE_NeedlebedDistanceIsToSmall, false)
   {
      AddParameter("MinValue", MinValue.ToString());
      this.MinValue = MinValue;

      DevelopmentMessage = "Der verwendete Nadebett-Abstand ist für die aktuelle Feinheit zu klein. Minimal erlaubter Wert: {0} mm";

      Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
      if (pinPositions != null) {
         pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
      } else {
         BackReferencePins.PinPositions.Clear();
      }
   }

   /// <summary>
   /// Der minimal erlaubte Wert.
   /// </summary>
   public string MinValue { get; private set; }
}

/// <summary>
/// Diese Meldung wird ausgegeben,
/// wenn der verwendete Nadelbettabstand mit dem Einstreifer konflikt
/// </summary>
public sealed class PRE_NeedlebedDistanceConflictWithPresserFootMessage : EvidenceMessage
{
   /// <summary>
   /// Uses the same MinValue parameter name as the too-small message but its own kind and text,
   /// which calls the distance only possibly too small for the presser foot.
   /// </summary>
   public PRE_NeedlebedDistanceConflictWithPresserFootMessage(string MinValue , object context, string selectionQuery, Position<uint>? pinPosition) :
      base(EvidenceMessageKind.PRE, (CheckPreConditionsMessageKind)CheckPreConditionsMessageKind.PRE_NeedlebedDistanceConflictWithPresserFoot, false)
   {
      AddParameter("MinValue", MinValue.ToString());
      this.MinValue = MinValue;

      // A missing position means no pin, while the selection query is still recorded.
      if (pinPosition.HasValue == true) {
         BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
      }

      DevelopmentMessage = "Der verwendete Nadebett-Abstand ist für den verwendeten Einstreifer möglichweise zu klein. Minimal erlaubter Wert: {0} mm";

      Context = new WeakReference<object>(context);
      BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
   }

   /// <summary>
   /// One pin from the required position is recorded before the queries.
   /// </summary>
   public PRE_NeedlebedDistanceConflictWithPresserFootMessage(string MinValue, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) :
      base(EvidenceMessageKind.PRE, (CheckPreConditionsMessageKind)CheckPreConditionsMessageKind.PRE_NeedlebedDistanceConflictWithPresserFoot, false)
   {
      AddParameter("MinValue", MinValue.ToString());
      this.MinValue = MinValue;

      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

      DevelopmentMessage = "Der verwendete Nadebett-Abstand ist für den verwendeten Einstreifer möglichweise zu klein. Minimal erlaubter Wert: {0} mm";

      Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
   }

   /// <summary>
   /// Neither the queries nor the pins are deduplicated; every list entry is appended as it comes.
   /// </summary>
   public PRE_NeedlebedDistanceConflictWithPresserFootMessage(string MinValue, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? pinPositionX, uint pinPositionY, ControlDataKind? controlDataKind)>? pinPositions) :
      base(EvidenceMessageKind.PRE, (CheckPreConditionsMessageKind)CheckPreConditionsMessageKind.PRE_NeedlebedDistanceConflictWithPresserFoot, false)
   {
      AddParameter("MinValue", MinValue.ToString());
      this.MinValue = MinValue;

      DevelopmentMessage = "Der verwendete Nadebett-Abstand ist für den verwendeten Einstreifer möglichweise zu klein. Minimal erlaubter Wert: {0} mm";

      Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
      // A null tuple list clears the pins, so no back-reference pin remains.
      if (pinPositions != null) {
         pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
      } else {
         BackReferencePins.PinPositions.Clear();
      }
   }

   /// <summary>
   /// Der minimal erlaubte Wert.
   /// </summary>
   public string MinValue { get; private set; }
}
