/*
 * Defines five demonstration PER evidence messages, each a sealed EvidenceMessage subclass. Each
 * passes the base constructor its own PatternElementRepetitionMessageKind value and a flag, then
 * sets pin back-references and a fixed development text. Only the Demo04 message also stores a
 * weakly held context object and adds selection queries to BackReferenceStateSelections. Across
 * all classes the overloads differ only in how pins arrive: one required Position<uint>, an
 * optional one, or a sequence of (X, Y, MarkerKind) tuples. Construction is the whole lifecycle,
 * since no class here declares further members.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    /// NFMK-Demo 1: Simple warning without pin, etc.
    /// </summary>
    public sealed class PER_Demo01_SimpleWarningWithoutPinMessage : EvidenceMessage
    {
        
        /// <summary>
        /// Passes false as the base flag, where the otherwise identical Demo02 error message passes
        /// true.
        /// </summary>
        public PER_Demo01_SimpleWarningWithoutPinMessage(Position<uint> pinPosition) : base(                                   EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_Demo01_SimpleWarningWithoutPin, false)
        {
            // A single position becomes one tuple with X widened to uint? and MarkerKind left
            // null, so this overload can never record a marker kind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // Fixed text with no placeholders; no AddParameter call is made, so nothing is
            // substituted into it.
            this.DevelopmentMessage = "NFMK-Demo 1: Einfache Warnung ohne Pin, etc. (dev)";
        }
        

        /// <summary>
        /// Sequence overload: tuples are added as given, so a caller can supply a null X or a
        /// marker kind, neither of which the single-position overload allows.
        /// </summary>
        public PER_Demo01_SimpleWarningWithoutPinMessage(IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? MarkerKind)>? pinPositions) : base(                                   EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_Demo01_SimpleWarningWithoutPin, false)
        {
            // A null sequence is accepted rather than dereferenced; the else branch empties the
            // pin list, leaving the message with no pin back-references. An empty sequence
            // likewise adds nothing.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "NFMK-Demo 1: Einfache Warnung ohne Pin, etc. (dev)";
        }
    }
    
    
    /// <summary>
    /// NFMK-Demo 2: Simple error without pin, etc.
    /// </summary>
    public sealed class PER_Demo02_SimpleErrorWithoutPinMessage : EvidenceMessage
    {
        /// <summary>
        /// Same shape as the Demo01 warning message, but passes true as the base flag; the pin
        /// tuple again has a null MarkerKind.
        /// </summary>
        public PER_Demo02_SimpleErrorWithoutPinMessage(Position<uint> pinPosition) : base(                                   EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_Demo02_SimpleErrorWithoutPin, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "NFMK-Demo 2: Einfacher Fehler ohne Pin, etc. (dev)";
        }
        

        /// <summary>
        /// Adds each supplied tuple unchanged; a null sequence empties the pin list instead of
        /// throwing.
        /// </summary>
        public PER_Demo02_SimpleErrorWithoutPinMessage(IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? MarkerKind)>? pinPositions) : base(                                   EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_Demo02_SimpleErrorWithoutPin, true)
        {
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "NFMK-Demo 2: Einfacher Fehler ohne Pin, etc. (dev)";
        }
    }
    
    
    /// <summary>
    /// NFMK-Demo 2: Pin position in Needle area
    /// </summary>
    public sealed class PER_Demo03_PinPositionInNeedleAreaMessage : EvidenceMessage
    {
        /// <summary>
        /// Records exactly one pin at the given X and Y with no marker kind; the base flag is
        /// false.
        /// </summary>
        public PER_Demo03_PinPositionInNeedleAreaMessage(Position<uint> pinPosition) : base(                                   EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_Demo03_PinPositionInNeedleArea, false)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "NFMK-Demo 2: Pin-Position im Nadelbereich (dev)";
        }

        /// <summary>
        /// Mirrors the Demo01 sequence overload apart from the message kind and text.
        /// </summary>
        public PER_Demo03_PinPositionInNeedleAreaMessage(IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? MarkerKind)>? pinPositions) : base(                                   EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_Demo03_PinPositionInNeedleArea, false)
        {
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "NFMK-Demo 2: Pin-Position im Nadelbereich (dev)";
        }
    }


    /// <summary>
    /// NFMK-Demo 4: Pin-Position im Nadelbereich mit Selektion
    /// </summary>
    public sealed class PER_Demo04_PinPositionInNeedleAreaWithSelectionMessage : EvidenceMessage
    {
        
        /// <summary>
        /// A null pinPosition adds no pin, yet the context and the single selection query are
        /// always stored. Because Position&lt;uint&gt; is read through .Value, it is a value type
        /// wrapped in Nullable.
        /// </summary>
        public PER_Demo04_PinPositionInNeedleAreaWithSelectionMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(                                   EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_Demo04_PinPositionInNeedleAreaWithSelection, false)
        {
            if (pinPosition is not null)
            {
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            
            this.DevelopmentMessage = "NFMK-Demo 4: Pin-Position im Nadelbereich mit Selektion (dev)";
            // Held through WeakReference<object>, so this message does not keep the context alive
            // and a reader must use TryGetTarget and handle a collected target.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        
        /// <summary>
        /// Takes a list of queries and a required pin: every query is passed to
        /// SelectionQueries.Add in turn, and exactly one pin tuple is recorded.
        /// </summary>
        public PER_Demo04_PinPositionInNeedleAreaWithSelectionMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(                                   EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_Demo04_PinPositionInNeedleAreaWithSelection, false)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "NFMK-Demo 4: Pin-Position im Nadelbereich mit Selektion (dev)";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Queries are added before pins here. With a null pin sequence the pin list is emptied, so
        /// the message carries selections but no pins.
        /// </summary>
        public PER_Demo04_PinPositionInNeedleAreaWithSelectionMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? MarkerKind)>? pinPositions) : base(                                   EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_Demo04_PinPositionInNeedleAreaWithSelection, false)
        {
            this.DevelopmentMessage = "NFMK-Demo 4: Pin-Position im Nadelbereich mit Selektion (dev)";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
        }
    }


    /// <summary>
    /// NFMK-Demo 5: Mehrere Pin-Positionen im Nadelbereich
    /// </summary>
    public sealed class PER_Demo05_PinPositionsInNeedleAreaMessage : EvidenceMessage
    {
        /// <summary>
        /// Records exactly one pin; the sequence overload below is how several positions are
        /// attached.
        /// </summary>
        public PER_Demo05_PinPositionsInNeedleAreaMessage(Position<uint> pinPosition) : base(                                   EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_Demo05_PinPositionsInNeedleArea, false)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "NFMK-Demo 5: Mehrere Pin-Positionen im Nadelbereich (dev)";
        }
        
        /// <summary>
        /// Each tuple in the sequence becomes one pin back-reference; a null sequence leaves the
        /// pin list empty.
        /// </summary>
        public PER_Demo05_PinPositionsInNeedleAreaMessage(IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? MarkerKind)>? pinPositions) : base(                                   EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_Demo05_PinPositionsInNeedleArea, false)
        {
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "NFMK-Demo 5: Mehrere Pin-Positionen im Nadelbereich (dev)";
        }
    }
}
