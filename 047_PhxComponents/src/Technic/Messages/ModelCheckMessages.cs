/*
 * Builds the evidence messages that a CAC model check raises when a shape, reference or repeat
 * column holds an invalid symbol. Each of the three sealed classes passes EvidenceMessageKind.CAC,
 * its own CACheckMessageKind and true to the EvidenceMessage base. Each then fills the same
 * inherited state: a fixed DevelopmentMessage, a weak reference to the caller's context, the
 * selection queries that locate the offending state data, and the pin positions that point back
 * into the pattern. The three constructors of each class differ only in how many queries and pins
 * they take, so a check can report either one hit or a batch.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_InvalidSymbolsInShapeColumnsMessage : EvidenceMessage
    {
        /// <summary>
        /// Single-query form. A pin is recorded only when pinPosition has a value, so a message may
        /// carry a selection query and no pin at all.
        /// </summary>
        public CAC_InvalidSymbolsInShapeColumnsMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolsInShapeColumns, true)
        {
            if (pinPosition.HasValue)
            {
                // The third tuple element, the ControlDataKind, is always null for a pin given as
                // a Position; only the tuple-list constructor can supply one.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            DevelopmentMessage = "Invalid symbol found in the shape column!";
            // Holding the context through a WeakReference keeps the message from holding the
            // checked object alive, so readers of Context must handle a target that has been
            // collected.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Batch form with exactly one pin. Every query in selectionQueryList is added in
        /// enumeration order, duplicates included, and all of them share that single pin.
        /// </summary>
        public CAC_InvalidSymbolsInShapeColumnsMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolsInShapeColumns, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Invalid symbol found in the shape column!";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Fullest form. Pins arrive as ready-made tuples whose X may be null and which may carry a
        /// ControlDataKind, and they are added in the order given.
        /// </summary>
        public CAC_InvalidSymbolsInShapeColumnsMessage(object context, IEnumerable<string> selectionQueryList,     IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolsInShapeColumns, true)
        {
            DevelopmentMessage = "Invalid symbol found in the shape column!";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions != null)
            {
                pinPositions.ForEach(a =>
                {
                    BackReferencePins.PinPositions.Add(a);
                });
            }
            else
            {
                // A null pinPositions does not fail here. The pin list is emptied instead, so the
                // message ends with no pins even if entries were already present.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }

    public sealed class CAC_InvalidSymbolsInReferenceColumnsMessage : EvidenceMessage
    {
        /// <summary>
        /// Same three-constructor pattern as the shape-column message, differing only in the
        /// CACheckMessageKind and the text, so a change to one class usually has to be mirrored in
        /// the other two.
        /// </summary>
        public CAC_InvalidSymbolsInReferenceColumnsMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolsInReferenceColumns, true)
        {
            if (pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }            
            DevelopmentMessage = "Invalid symbol found in the reference column!";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        public CAC_InvalidSymbolsInReferenceColumnsMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolsInReferenceColumns, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Invalid symbol found in the reference column!";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        public CAC_InvalidSymbolsInReferenceColumnsMessage(object context, IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolsInReferenceColumns, true)
        {
            DevelopmentMessage = "Invalid symbol found in the reference column!";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // As in the shape-column variant, a null collection empties the pins rather than
            // adding any, while the queries above are still added.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a =>
                {
                    BackReferencePins.PinPositions.Add(a);
                });
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }
    }

    public sealed class CAC_InvalidSymbolsInRepeatColumnMessage : EvidenceMessage
    {
        /// <summary>
        /// Repeat-column variant. Note the singular Column in the kind and class name, unlike the
        /// shape and reference variants.
        /// </summary>
        public CAC_InvalidSymbolsInRepeatColumnMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolsInRepeatColumn, true)
        {
            if (pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }            
            DevelopmentMessage = "Invalid symbol found in the repeat column!";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAC_InvalidSymbolsInRepeatColumnMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolsInRepeatColumn, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Invalid symbol found in the repeat column!";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        public CAC_InvalidSymbolsInRepeatColumnMessage(object context, IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolsInRepeatColumn, true)
        {
            DevelopmentMessage = "Invalid symbol found in the repeat column!";
            Context = new WeakReference<object>(context);
            // Queries are added before the pin branch runs, so a null pinPositions still leaves
            // every query in place.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions != null)
            {
                pinPositions.ForEach(a =>
                {
                    BackReferencePins.PinPositions.Add(a);
                });
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
