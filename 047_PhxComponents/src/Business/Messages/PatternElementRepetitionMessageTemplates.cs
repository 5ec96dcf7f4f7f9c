/*
 * Builds error evidence records for checks on repetition modules in pattern data. Each sealed
 * class passes the evidence kind PER, its own repetition message kind and the error flag to the
 * base constructor, then fills the inherited pin list, development text, context and selection
 * queries. Most classes offer three constructors that differ only in how locations arrive: one
 * selection query with an optional pin, a list of queries with exactly one pin, or a list of
 * queries with pins already in tuple form. The two design-row classes take no context or queries,
 * and the classes with a mark or region record it both as a named parameter and as a read-only
 * property.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages
{
	/// <summary>
	/// Error evidence that vertically neighbouring repetition units in a module with start and end
	/// ranges differ in horizontal offset; callers pick a constructor by the shape of the location
	/// data they hold.
	/// </summary>
	public sealed class PER_VerticalNeighboursOfRepetitionUnitsHasNotSameOffsetXInComplexMessage: EvidenceMessage
	{
		/// <summary>
		/// Evidence for: In Repetition modul with start/end range: vertical repetition units neighbours has different horizontal offset!
		/// </summary>
		public PER_VerticalNeighboursOfRepetitionUnitsHasNotSameOffsetXInComplexMessage(object context, string selectionQuery, Position<uint>? pinPosition):
			base( EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_VerticalNeighboursOfRepetitionUnitsHasNotSameOffsetXInComplex, isError: true )
		{
			// The pin is optional here. A null position leaves the pin list as the base built it,
			// so the message points at no cell. Otherwise X and Y fill the first two tuple slots
			// and the third, a ControlDataKind, stays null.
			if (pinPosition != null)
				BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
			this.DevelopmentMessage = "In Repetition modul with start/end range: vertical repetition units neighbours has different horizontal offset!";
			// A weak reference lets the garbage collector reclaim the context while this message
			// is still alive, so anything reading Context must handle a target that is already
			// gone.
			this.Context = new System.WeakReference<object>(context);
			// Exactly one query is added, whatever its value; nothing here checks it for null or
			// empty text.
			this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

        /// <summary>
        /// Unlike the first constructor, the position is not nullable, so exactly one pin is always
        /// added, ahead of the queries.
        /// </summary>
        public PER_VerticalNeighboursOfRepetitionUnitsHasNotSameOffsetXInComplexMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) :
            base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_VerticalNeighboursOfRepetitionUnitsHasNotSameOffsetXInComplex, isError: true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "In Repetition modul with start/end range: vertical repetition units neighbours has different horizontal offset!";
            this.Context = new System.WeakReference<object>(context);

            // Queries are appended in the order the sequence yields them. Duplicates are kept.
            selectionQueryList.ForEach((string query) => this.BackReferenceStateSelections.SelectionQueries.Add(query));
        }

        /// <summary>
        /// Takes pins already in tuple form, so a caller can fill the third slot, a
        /// ControlDataKind, which the position-based constructors always leave null.
        /// </summary>
        public PER_VerticalNeighboursOfRepetitionUnitsHasNotSameOffsetXInComplexMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? pageId, uint y, ControlDataKind? critical)> pinPositions) :
            base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_VerticalNeighboursOfRepetitionUnitsHasNotSameOffsetXInComplex, isError: true)
        {
            this.DevelopmentMessage = "In Repetition modul with start/end range: vertical repetition units neighbours has different horizontal offset!";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach((string query) => this.BackReferenceStateSelections.SelectionQueries.Add(query));

            // A null pin sequence empties the pin list rather than skipping it, so the message
            // ends with no pins. A non-null but empty sequence adds nothing. Each tuple is added
            // unchanged and in order.
            if (pinPositions != null)
                pinPositions.ForEach((a) => this.BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }

    }

    /// <summary>
    /// Error evidence that horizontally neighbouring repetition units have repeat ranges of
    /// different height. The three constructors follow the same steps as the vertical-offset
    /// message above; only the message kind and text differ.
    /// </summary>
    public sealed class PER_HorizontalNeighboursOfRepetitionUnitsHasNotSameHeightOfRepeatRangeInComplexMessage: EvidenceMessage
	{
		/// <summary>
		/// Evidence for: In Repetition modul with start/end range: horizontal repetition units neighbours has different height of repeatrange!
		/// </summary>
		public PER_HorizontalNeighboursOfRepetitionUnitsHasNotSameHeightOfRepeatRangeInComplexMessage(object context, string selectionQuery, Position<uint>? pinPosition):
			base( EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_HorizontalNeighboursOfRepetitionUnitsHasNotSameHeightOfRepeatRangeInComplex, isError: true )
		{
			// With a null position no pin is added. Given a position, X goes into the first tuple
			// slot and Y into the second.
			if (pinPosition != null)
				BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
			this.DevelopmentMessage = "In Repetition modul with start/end range: horizontal repetition units neighbours has different height of repeatrange!";
			// Stored weakly, as in the other classes, so this message does not keep the context
			// object alive.
			this.Context = new System.WeakReference<object>(context);
			this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

        /// <summary>
        /// This overload always records one pin, because the position cannot be null.
        /// </summary>
        public PER_HorizontalNeighboursOfRepetitionUnitsHasNotSameHeightOfRepeatRangeInComplexMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) :
            base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_HorizontalNeighboursOfRepetitionUnitsHasNotSameHeightOfRepeatRangeInComplex, isError: true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "In Repetition modul with start/end range: horizontal repetition units neighbours has different height of repeatrange!";
            this.Context = new System.WeakReference<object>(context);

            // For example, two queries given as a list end up as two entries, in list order, after
            // any entries the base already holds.
            selectionQueryList.ForEach((string query) => this.BackReferenceStateSelections.SelectionQueries.Add(query));
        }

        /// <summary>
        /// This is the only overload here whose pins can carry their own critical kind.
        /// </summary>
        public PER_HorizontalNeighboursOfRepetitionUnitsHasNotSameHeightOfRepeatRangeInComplexMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? pageId, uint y, ControlDataKind? critical)> pinPositions) :
            base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_HorizontalNeighboursOfRepetitionUnitsHasNotSameHeightOfRepeatRangeInComplex, isError: true)
        {
            this.DevelopmentMessage = "In Repetition modul with start/end range: horizontal repetition units neighbours has different height of repeatrange!";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach((string query) => this.BackReferenceStateSelections.SelectionQueries.Add(query));

            // Null clears the pin list; an empty sequence leaves it untouched. So the two inputs
            // can give different results if the base starts the list with entries.
            if (pinPositions != null)
                pinPositions.ForEach((a) => this.BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }
    }

    /// <summary>
    /// Error evidence for horizontal neighbours whose vertical offset differs, the other-axis
    /// counterpart of the first check in this file. It is built the same three ways.
    /// </summary>
    public sealed class PER_HorizontalNeighboursOfRepetitionUnitsHasNotSameOffsetYInComplexMessage: EvidenceMessage
	{
		/// <summary>
		/// Evidence for: In Repetition modul with start/end range: horizontal repetition units neighbours has different vertical offset!
		/// </summary>
		public PER_HorizontalNeighboursOfRepetitionUnitsHasNotSameOffsetYInComplexMessage(object context, string selectionQuery, Position<uint>? pinPosition):
			base( EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_HorizontalNeighboursOfRepetitionUnitsHasNotSameOffsetYInComplex, isError: true )
		{
			// Skipped when the position is null, so a message built with no position and one query
			// still carries the query but no pin.
			if (pinPosition != null)
				BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
			this.DevelopmentMessage = "In Repetition modul with start/end range: horizontal repetition units neighbours has different vertical offset!";
            this.Context = new System.WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

        /// <summary>
        /// The pin is added before the context and queries. No step reads another, so this order
        /// has no effect on the result.
        /// </summary>
        public PER_HorizontalNeighboursOfRepetitionUnitsHasNotSameOffsetYInComplexMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) :
            base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_HorizontalNeighboursOfRepetitionUnitsHasNotSameOffsetYInComplex, isError: true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "In Repetition modul with start/end range: horizontal repetition units neighbours has different vertical offset!";
            this.Context = new System.WeakReference<object>(context);

            selectionQueryList.ForEach((string query) => this.BackReferenceStateSelections.SelectionQueries.Add(query));
        }

        /// <summary>
        /// The queries are taken before the pins, which are then either appended or, if null,
        /// cleared.
        /// </summary>
        public PER_HorizontalNeighboursOfRepetitionUnitsHasNotSameOffsetYInComplexMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? pageId, uint y, ControlDataKind? critical)> pinPositions) :
            base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_HorizontalNeighboursOfRepetitionUnitsHasNotSameOffsetYInComplex, isError: true)
        {
            this.DevelopmentMessage = "In Repetition modul with start/end range: horizontal repetition units neighbours has different vertical offset!";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach((string query) => this.BackReferenceStateSelections.SelectionQueries.Add(query));

            // Tuples are copied into the list one at a time. If the sequence is lazy, it is
            // enumerated here, once.
            if (pinPositions != null)
                pinPositions.ForEach((a) => this.BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }
    }

    /// <summary>
    /// Error evidence that a repetition module defines no repeat range at all. It adds no
    /// parameter, and its text has no placeholder to fill.
    /// </summary>
    public sealed class PER_NoRepeatRangeFoundMessage: EvidenceMessage
	{
		/// <summary>
		/// Evidence for: In Repetition modul no repeat range was defined
		/// </summary>
		public PER_NoRepeatRangeFoundMessage(object context, string selectionQuery, Position<uint>? pinPosition):
			base( EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_NoRepeatRangeFound, isError: true )
		{
			// As in the other single-query constructors, a missing position means a pinless
			// message, not an error.
			if (pinPosition != null)
				BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
			this.DevelopmentMessage = "In Repetition modul no repeat range was defined";
            this.Context = new System.WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}
        /// <summary>
        /// Required position, so the pin list always gains one entry here.
        /// </summary>
        public PER_NoRepeatRangeFoundMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) :
            base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_NoRepeatRangeFound, isError: true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "In Repetition modul no repeat range was defined";

            this.Context = new System.WeakReference<object>(context);

            // Every query in the list is kept, so one record can point at several state
            // selections.
            selectionQueryList.ForEach((string query) => this.BackReferenceStateSelections.SelectionQueries.Add(query));
        }
        /// <summary>
        /// A null pin sequence clears the list, so the message ends with no pins.
        /// </summary>
        public PER_NoRepeatRangeFoundMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? pageId, uint y, ControlDataKind? critical)> pinPositions) :
            base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_NoRepeatRangeFound, isError: true)
        {
            this.DevelopmentMessage = "In Repetition modul no repeat range was defined";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach((string query) => this.BackReferenceStateSelections.SelectionQueries.Add(query));

            if (pinPositions != null)
                pinPositions.ForEach((a) => this.BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }

    }

    /// <summary>
    /// Error evidence that a start or end range is missing. The mark passed in is the one value
    /// that varies between instances.
    /// </summary>
    public sealed class PER_MissingStartOrEndRangeMessage: EvidenceMessage
	{
		/// <summary>
		/// Evidence for: In Repetition modul, start or end ranges is missing: {0}
		/// </summary>
		public PER_MissingStartOrEndRangeMessage(string NeedleRangeMark, object context, string selectionQuery, Position<uint>? pinPosition):
			base( EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_MissingStartOrEndRange, isError: true )
		{
			// ToString on a string returns it unchanged, but a null mark throws
			// NullReferenceException here, before any pin, context or query is set.
			AddParameter("NeedleRangeMark", NeedleRangeMark.ToString());
            // The mark is held twice, as the named parameter above and in the property, so both
            // must be given the same value if either changes.
            this.NeedleRangeMark = NeedleRangeMark;
			if (pinPosition != null)
				BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
			// The text has one {0} slot, and the mark is the only parameter this message adds.
			this.DevelopmentMessage = "In Repetition modul, start or end ranges is missing: {0}";
            this.Context = new System.WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

        /// <summary>
        /// Same order as the single-query form, parameter first, with the pin now always present.
        /// </summary>
        public PER_MissingStartOrEndRangeMessage(string NeedleRangeMark, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) :
            base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_MissingStartOrEndRange, isError: true)
        {
            AddParameter("NeedleRangeMark", NeedleRangeMark.ToString());
            this.NeedleRangeMark = NeedleRangeMark;
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "In Repetition modul, start or end ranges is missing: {0}";

            this.Context = new System.WeakReference<object>(context);

            selectionQueryList.ForEach((string query) => this.BackReferenceStateSelections.SelectionQueries.Add(query));
        }

        /// <summary>
        /// A null mark still throws at the parameter step, so the pin sequence is never examined in
        /// that case.
        /// </summary>
        public PER_MissingStartOrEndRangeMessage(string NeedleRangeMark, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? pageId, uint y, ControlDataKind? critical)> pinPositions) :
            base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_MissingStartOrEndRange, isError: true)
        {
            AddParameter("NeedleRangeMark", NeedleRangeMark.ToString());
            this.NeedleRangeMark = NeedleRangeMark;
            this.DevelopmentMessage = "In Repetition modul, start or end ranges is missing: {0}";

            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach((string query) => this.BackReferenceStateSelections.SelectionQueries.Add(query));

            if (pinPositions != null)
                pinPositions.ForEach((a) => this.BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }

        /// <summary>
        /// Set only by the constructors, and never changed from outside the class.
        /// </summary>
        public string NeedleRangeMark { get; private set; }
	}

	/// <summary>
	/// Error evidence for design rows with no repeat range. Its constructors take neither a context
	/// nor selection queries, so Context and the query list keep whatever the base gives them.
	/// </summary>
	public sealed class PER_NoRepeatRangeFoundInDesignRowsMessage: EvidenceMessage
	{
		/// <summary>
		/// Evidence for: In design rows of repetition modul, no repeat range was defined.
		/// </summary>
		public PER_NoRepeatRangeFoundInDesignRowsMessage(Position<uint> pinPosition):
			base( EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_NoRepeatRangeFoundInDesignRows, isError: true )
		{
			// The position is required, so exactly one pin is recorded, with a null third slot.
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			this.DevelopmentMessage = "In design rows of repetition modul, no repeat range was defined.";
		}

        public PER_NoRepeatRangeFoundInDesignRowsMessage(IEnumerable<(uint? pageId, uint y, ControlDataKind? critical)> pinPositions) :
            base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_NoRepeatRangeFoundInDesignRows, isError: true)
        {
            // Pins are handled before the text here. Neither step depends on the other, so the
            // order does not change the result.
            if (pinPositions != null)
                pinPositions.ForEach((a) => this.BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
            this.DevelopmentMessage = "In design rows of repetition modul, no repeat range was defined.";
        }
    }

    /// <summary>
    /// Design-row form of the missing start-or-end-range evidence: a mark plus pins, with no
    /// context or queries.
    /// </summary>
    public sealed class PER_MissingStartOrEndRangeInDesignRowsMessage: EvidenceMessage
	{
		/// <summary>
		/// Evidence for: In design rows of repetition modul, start or end range is missing: {0}
		/// </summary>
		public PER_MissingStartOrEndRangeInDesignRowsMessage(string NeedleRangeMark, Position<uint> pinPosition):
			base( EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_MissingStartOrEndRangeInDesignRows, isError: true )
		{
			// A null mark fails here, before the pin is added.
			AddParameter("NeedleRangeMark", NeedleRangeMark.ToString());
            this.NeedleRangeMark = NeedleRangeMark;
			// One pin always, since the position parameter is not nullable.
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			this.DevelopmentMessage = "In design rows of repetition modul, start or end range is missing: {0}";
		}

        /// <summary>
        /// For example, a mark with a null pin sequence yields a message that has the mark as a
        /// parameter and an empty pin list.
        /// </summary>
        public PER_MissingStartOrEndRangeInDesignRowsMessage(string NeedleRangeMark, IEnumerable<(uint? pageId, uint y, ControlDataKind? critical)> pinPositions) :
            base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_MissingStartOrEndRangeInDesignRows, isError: true)
        {
            AddParameter("NeedleRangeMark", NeedleRangeMark.ToString());
            this.NeedleRangeMark = NeedleRangeMark;

            // Null clears the list, and each supplied tuple keeps its own page id and critical
            // kind.
            if (pinPositions != null)
                pinPositions.ForEach((a) => this.BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
            this.DevelopmentMessage = "In design rows of repetition modul, start or end range is missing: {0}";
        }

        /// <summary>
        /// Mirrors the parameter set in the constructors; it is read-only outside the class.
        /// </summary>
        public string NeedleRangeMark { get; private set; }
	}

    /// <summary>
    /// Error evidence that design rows in a given region of a repetition module define no repeat
    /// range. The region text is the varying value, and the constructor shapes match the
    /// context-bearing classes above.
    /// </summary>
    public sealed class PER_NoRepeatRangeFoundInDesignRowsOfRegionMessage : EvidenceMessage
    {
        /// <summary>
        /// Evidence for: In design rows of repetition modul (region: {0}), no repeat range was defined.
        /// </summary>
        public PER_NoRepeatRangeFoundInDesignRowsOfRegionMessage(string RegionKind, object context, string selectionQuery, Position<uint>? pinPosition) :
            base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_NoRepeatRangeFoundInDesignRowsOfRegion, isError: true)
        {
            // A null region throws NullReferenceException here, so nothing else on the message is
            // set.
            AddParameter("RegionKind", RegionKind.ToString());
            // The region is kept both as the named parameter and as the property below.
            this.RegionKind = RegionKind;
            // No pin when the position is null; otherwise X and Y go into the first two tuple
            // slots.
            if (pinPosition != null)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            // The {0} slot has one parameter added here, the region.
            this.DevelopmentMessage = "In design rows of repetition modul (region: {0}), no repeat range was defined.";
            this.Context = new System.WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// The region is recorded first, then one pin, which is always present because the position
        /// is required.
        /// </summary>
        public PER_NoRepeatRangeFoundInDesignRowsOfRegionMessage(string RegionKind, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) :
            base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_NoRepeatRangeFoundInDesignRowsOfRegion, isError: true)
        {
            AddParameter("RegionKind", RegionKind.ToString());
            this.RegionKind = RegionKind;
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "In design rows of repetition modul (region: {0}), no repeat range was defined.";
            this.Context = new System.WeakReference<object>(context);

            selectionQueryList.ForEach((string query) => this.BackReferenceStateSelections.SelectionQueries.Add(query));
        }

        /// <summary>
        /// This is the only region overload that accepts pins with page ids and critical kinds
        /// already set.
        /// </summary>
        public PER_NoRepeatRangeFoundInDesignRowsOfRegionMessage(string RegionKind, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? pageId, uint y, ControlDataKind? critical)> pinPositions) :
            base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_NoRepeatRangeFoundInDesignRowsOfRegion, isError: true)
        {
            AddParameter("RegionKind", RegionKind.ToString());
            this.RegionKind = RegionKind;
            this.DevelopmentMessage = "In design rows of repetition modul (region: {0}), no repeat range was defined.";

            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach((string query) => this.BackReferenceStateSelections.SelectionQueries.Add(query));

            // A null sequence leaves the message with an empty pin list. An empty sequence adds
            // nothing.
            if (pinPositions != null)
                pinPositions.ForEach((a) => this.BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }

        /// <summary>
        /// Holds the same string that was passed to AddParameter, fixed after construction.
        /// </summary>
        public string RegionKind { get; private set; }
    }
}
