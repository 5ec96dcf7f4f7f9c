/*
 * Defines the PER message for a missing start or end range in the design rows of a repetition
 * region, passing true as its base flag. Each of the three constructors records the needle range
 * mark and region kind twice: as named parameters via AddParameter and as read-only properties.
 * They then set a development text with {0} and {1} placeholders, store the context weakly, and
 * add selection queries and pin back-references. The overloads differ only in taking one query or
 * a list, and one optional pin, one required pin or a tuple sequence.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    /// In repetition modul, the start or end-range is missing.
    /// </summary>
    public sealed class PER_MissingStartOrEndRangeInDesignRowsOfRegionMessage : EvidenceMessage
    {
        
        /// <summary>
        /// The parameter keys come from nameof on the properties, so they are the strings
        /// "NeedleRangeMark" and "RegionKind" and change if the properties are renamed. ToString on
        /// a null string argument throws NullReferenceException before any state is set.
        /// </summary>
        public PER_MissingStartOrEndRangeInDesignRowsOfRegionMessage(string NeedleRangeMark, string RegionKind, object context, string selectionQuery, Position<uint>? pinPosition) : base(                                   EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_MissingStartOrEndRangeInDesignRowsOfRegion, true)
        {
            this.AddParameter(nameof(this.NeedleRangeMark), NeedleRangeMark.ToString());
            this.AddParameter(nameof(this.RegionKind), RegionKind.ToString());
            this.NeedleRangeMark = NeedleRangeMark;
            this.RegionKind = RegionKind;
            if (pinPosition is not null)
            {
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            // {0} sits at the end of the text and {1} after "region:". The AddParameter calls
            // register NeedleRangeMark first and RegionKind second.
            this.DevelopmentMessage = "In design rows of repetition modul (region: {1}), start or end range is missing: {0}";
            // The weak reference does not extend the context's lifetime, so readers must allow for
            // it being collected.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        

        /// <summary>
        /// The pin is required here, so exactly one tuple with a null MarkerKind is recorded, and
        /// every query in the list is added.
        /// </summary>
        public PER_MissingStartOrEndRangeInDesignRowsOfRegionMessage(string NeedleRangeMark, string RegionKind, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(                                   EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_MissingStartOrEndRangeInDesignRowsOfRegion, true)
        {
            this.AddParameter(nameof(this.NeedleRangeMark), NeedleRangeMark.ToString());
            this.AddParameter(nameof(this.RegionKind), RegionKind.ToString());
            this.NeedleRangeMark = NeedleRangeMark;
            this.RegionKind = RegionKind;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "In design rows of repetition modul (region: {1}), start or end range is missing: {0}";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        

        /// <summary>
        /// Parameters, properties, text, context and queries are set as in the other overloads. A
        /// null pin sequence empties the pin list instead of adding to it.
        /// </summary>
        public PER_MissingStartOrEndRangeInDesignRowsOfRegionMessage(string NeedleRangeMark, string RegionKind, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? MarkerKind)>? pinPositions) : base(                                   EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_MissingStartOrEndRangeInDesignRowsOfRegion, true)
        {
            this.AddParameter(nameof(this.NeedleRangeMark), NeedleRangeMark.ToString());
            this.AddParameter(nameof(this.RegionKind), RegionKind.ToString());
            this.NeedleRangeMark = NeedleRangeMark;
            this.RegionKind = RegionKind;
            this.DevelopmentMessage = "In design rows of repetition modul (region: {1}), start or end range is missing: {0}";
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
        
        /// <summary>
        /// Assigned only in the constructors; it holds the same string registered as the
        /// NeedleRangeMark parameter.
        /// </summary>
        public string NeedleRangeMark { get; private set; }
    
        /// <summary>
        /// Assigned only in the constructors; it matches the RegionKind parameter shown as {1} in
        /// the development text.
        /// </summary>
        public string RegionKind { get; private set; }
    }
}
