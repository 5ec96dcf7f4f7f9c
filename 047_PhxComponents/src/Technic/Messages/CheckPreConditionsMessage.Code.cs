/*
 * Defines precondition-check messages. Each passes a fixed kind and flag to the EvidenceMessage
 * base, then fills in the base's parameters, pin back-references and development text; two of them
 * also keep a weakly held context and state selection queries. Each type has one constructor per
 * way a caller can describe the affected location: a single Position<uint>, sometimes nullable, or
 * a ready list of (x, y, ControlDataKind?) tuples. The context-bearing types also accept either
 * one selection query or a list of them. No constructor chains to another, so every overload
 * repeats the same development text and all of them must be edited together.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

/// <summary>
/// Reports a table index used more than once. The table name and index are kept both as string
/// parameters for the message text and as typed properties.
/// </summary>
public sealed class PRE_DuplicateIndexInTableAsErrorMessage : EvidenceMessage
{
   /// <summary>
   /// Records one pin from the given position, with a null ControlDataKind because a bare position
   /// carries none.
   /// </summary>
   public PRE_DuplicateIndexInTableAsErrorMessage(string Table, ushort Index, Position<uint> pinPosition) :
      base(EvidenceMessageKind.PRE, (CheckPreConditionsMessageKind)CheckPreConditionsMessageKind.PRE_DuplicateIndexInTableAsError, true)
   {
      // Table is added before Index, in the same order as the placeholders {0} and {1} in the
      // development text; for table "X" and index 7 the parameters become "X" and "7".
      AddParameter("Table", Table.ToString());
      AddParameter("Index", Index.ToString());
      this.Table = Table;
      this.Index = Index;

      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

      DevelopmentMessage = "In der Tabelle {0} wird der Index {1} mehrfach verwendet. Sintral/Setup kann nicht erstellt werden.";
   }

   /// <summary>
   /// Takes the pin tuples as given, so each keeps its own ControlDataKind and a null X passes
   /// through unchanged.
   /// </summary>
   public PRE_DuplicateIndexInTableAsErrorMessage(string Table, ushort Index, IEnumerable<(uint? pinPositionX, uint pinPositionY, ControlDataKind? controlDataKind)>? pinPositions) :
      base(EvidenceMessageKind.PRE, (CheckPreConditionsMessageKind)CheckPreConditionsMessageKind.PRE_DuplicateIndexInTableAsError, true)
   {
      AddParameter("Table", Table.ToString());
      AddParameter("Index", Index.ToString());
      this.Table = Table;
      this.Index = Index;

      // With a null list the pin collection is cleared, so the message ends with no pin references
      // whatever the base constructor may have put there.
      if (pinPositions != null) {
         pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
      } else {
         BackReferencePins.PinPositions.Clear();
      }

      DevelopmentMessage = "In der Tabelle {0} wird der Index {1} mehrfach verwendet. Sintral/Setup kann nicht erstellt werden.";
   }

   /// <summary>
   /// Die fehlerhafte Tabelle.
   /// </summary>
   public string Table { get; private set; }

   /// <summary>
   /// Der doppelte Index.
   /// </summary>
   public ushort Index { get; private set; }
}

/// <summary>
/// Diese Meldung wird vom bestimmten Prüfmethoden ausgegeben.<br />
/// Die Entwicklungsmeldung ist als Platzhalter für eine aussagekräftige Meldung dieses Typs gedacht.
/// </summary>
public sealed class PRE_MissingKwKnittingLayerMessage : EvidenceMessage
{
   /// <summary>
   /// The pin is only recorded when a position is supplied, while the selection query is added in
   /// every case.
   /// </summary>
   public PRE_MissingKwKnittingLayerMessage(object context, string selectionQuery, Position<uint>? pinPosition) :
      base(EvidenceMessageKind.PRE, (CheckPreConditionsMessageKind)CheckPreConditionsMessageKind.PRE_MissingKwKnittingLayer, true)
   {
      if (pinPosition.HasValue == true) {
         // X is cast to uint? to fit the tuple's nullable first slot.
         BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, null));
      }

      DevelopmentMessage = "Fehlende oder unvollständige Kw-Stricklagen, ein Einfügen der Aussetzreihen ist nicht möglich.";

      // Because the context is held through a WeakReference, the message does not keep it alive,
      // and whoever reads it must handle the case that it has already been collected.
      Context = new WeakReference<object>(context);
      BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
   }

   /// <summary>
   /// Unlike the first overload, the position is not nullable here, so exactly one pin is always
   /// recorded before the queries are appended.
   /// </summary>
   public PRE_MissingKwKnittingLayerMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) :
      base(EvidenceMessageKind.PRE, (CheckPreConditionsMessageKind)CheckPreConditionsMessageKind.PRE_MissingKwKnittingLayer, true)
   {
      BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, null));

      DevelopmentMessage = "Fehlende oder unvollständige Kw-Stricklagen, ein Einfügen der Aussetzreihen ist nicht möglich.";

      Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
   }

   /// <summary>
   /// This overload has no single position: pins come only from the tuple list, and a null list
   /// leaves none.
   /// </summary>
   public PRE_MissingKwKnittingLayerMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? pinPositionX, uint pinPositionY, ControlDataKind? controlDataKind)>? pinPositions) :
      base(EvidenceMessageKind.PRE, (CheckPreConditionsMessageKind)CheckPreConditionsMessageKind.PRE_MissingKwKnittingLayer, true)
   {
      DevelopmentMessage = "Fehlende oder unvollständige Kw-Stricklagen, ein Einfügen der Aussetzreihen ist nicht möglich.";

      Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
      if (pinPositions != null) {
         pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
      } else {
         BackReferencePins.PinPositions.Clear();
      }
   }
}

/// <summary>
/// Diese Meldung wird vom bestimmten Prüfmethoden ausgegeben.<br />
/// Die Entwicklungsmeldung ist als Platzhalter für eine aussagekräftige Meldung dieses Typs gedacht.
/// </summary>
public sealed class PRE_NeedleActionAutoTransferToOutsideFormMessage : EvidenceMessage
{
   /// <summary>
   /// Built the same way as the missing-layer message, but passes false as the third base argument,
   /// where the duplicate-index and missing-layer messages pass true.
   /// </summary>
   public PRE_NeedleActionAutoTransferToOutsideFormMessage(object context, string selectionQuery, Position<uint>? pinPosition) :
      base(EvidenceMessageKind.PRE, (CheckPreConditionsMessageKind)CheckPreConditionsMessageKind.PRE_NeedleActionAutoTransferToOutsideForm, false)
   {
      if (pinPosition.HasValue == true) {
         BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, null));
      }

      DevelopmentMessage = "Nadelaktion 'Optionales Umhängen' wird im markierten Bereich gelöscht!";

      Context = new WeakReference<object>(context);
      BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
   }

   public PRE_NeedleActionAutoTransferToOutsideFormMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) :
      base(EvidenceMessageKind.PRE, (CheckPreConditionsMessageKind)CheckPreConditionsMessageKind.PRE_NeedleActionAutoTransferToOutsideForm, false)
   {
      BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, null));

      DevelopmentMessage = "Nadelaktion 'Optionales Umhängen' wird im markierten Bereich gelöscht!";

      Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
   }

   /// <summary>
   /// Queries are appended before the pins. The two collections are separate, so this order does
   /// not change the result.
   /// </summary>
   public PRE_NeedleActionAutoTransferToOutsideFormMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? pinPositionX, uint pinPositionY, ControlDataKind? controlDataKind)>? pinPositions) :
      base(EvidenceMessageKind.PRE, (CheckPreConditionsMessageKind)CheckPreConditionsMessageKind.PRE_NeedleActionAutoTransferToOutsideForm, false)
   {
      DevelopmentMessage = "Nadelaktion 'Optionales Umhängen' wird im markierten Bereich gelöscht!";

      Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
      if (pinPositions != null) {
         pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
      } else {
         BackReferencePins.PinPositions.Clear();
      }
   }
}

/// <summary>
/// Diese Meldung wird ausgegeben,
/// wenn in den Zyklustabellen Reihenrapport und Spaltenrapport der selbe Index verwendet wird.
/// </summary>
public sealed class PRE_DuplicateIndexInCycleTablesMessage : EvidenceMessage
{
   /// <summary>
   /// Index is the only parameter here, so it fills placeholder {0} of the development text; index
   /// 3 becomes "3".
   /// </summary>
   public PRE_DuplicateIndexInCycleTablesMessage(ushort Index, Position<uint> pinPosition) :
      base(EvidenceMessageKind.PRE, (CheckPreConditionsMessageKind)CheckPreConditionsMessageKind.PRE_DuplicateIndexInCycleTables, true)
   {
      AddParameter("Index", Index.ToString());
      this.Index = Index;

      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

      DevelopmentMessage = "In den Tabellen Reihenrapport und Spaltenrapport wird der Index {0} mehrfach verwendet.";
   }

   /// <summary>
   /// Pins come solely from the tuple list, and a null list clears them instead of adding any.
   /// </summary>
   public PRE_DuplicateIndexInCycleTablesMessage(ushort Index, IEnumerable<(uint? pinPositionX, uint pinPositionY, ControlDataKind? controlDataKind)>? pinPositions) :
      base(EvidenceMessageKind.PRE, (CheckPreConditionsMessageKind)CheckPreConditionsMessageKind.PRE_DuplicateIndexInCycleTables, true)
   {
      AddParameter("Index", Index.ToString());
      this.Index = Index;

      if (pinPositions != null) {
         pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
      } else {
         BackReferencePins.PinPositions.Clear();
      }

      DevelopmentMessage = "In den Tabellen Reihenrapport und Spaltenrapport wird der Index {0} mehrfach verwendet.";
   }

   /// <summary>
   /// Der doppelte Index.
   /// </summary>
   public ushort Index { get; private set; }
}
