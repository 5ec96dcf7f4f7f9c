/*
 * Defines sealed evidence message types for three processing kinds: jacquard net transition
 * insertion (IJT), yarn carrier insertion (IYC) and Intarsia border processing (IBO). Each
 * constructor passes its kind, a specific message kind and a boolean flag to the EvidenceMessage
 * base. It then registers at most one named parameter, appends pin positions to BackReferencePins
 * and, in most overloads, stores the context weakly and appends selection queries to
 * BackReferenceStateSelections. A development message template is set as well. The overloads of
 * one class differ only in whether they take a single pin position, an optional one or a whole
 * sequence, and one query or a list.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// The constructor of the IJT_LocalizedKeInvalidMessage class.
    /// </summary>
    /// <param name="KeName"> The Ke name parameter</param>
    /// <param name="pinPosition">The pin position</param>
    public sealed class IJT_LocalizedKeInvalidMessage : EvidenceMessage
    {
        /// <summary>
        /// Single-pin overload: the one position is appended with a null control data kind, and no
        /// context or selection query is recorded.
        /// </summary>
        public IJT_LocalizedKeInvalidMessage(string KeName, Data.Position<uint> pinPosition) : base(EvidenceMessageKind.IJT, ProcessUnitInsertJacquardTransitionMessageKind.IJT_LocalizedKeInvalid, true)
        {

            // The name is stored both as a message parameter under the key "KeName" and as the
            // KeName property; a null name makes ToString throw a NullReferenceException before
            // anything else is set.
            AddParameter("KeName", KeName.ToString());
            this.KeName = KeName;
            // Position<uint> gives uint coordinates; X widens to the tuple's uint? slot, and
            // ControlDataKind is filled with null because a bare position carries no control data.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Locale Knitting element '{0}' for the jacquard net transition is invalid!";
        }

        /// <summary>
        /// Sequence overload: each tuple is copied into BackReferencePins as given, keeping its own
        /// nullable X and control data kind.
        /// </summary>
        public IJT_LocalizedKeInvalidMessage(string KeName, IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? ControlDataKind)> pinPositions) : base(EvidenceMessageKind.IJT, ProcessUnitInsertJacquardTransitionMessageKind.IJT_LocalizedKeInvalid, true)
        {
            AddParameter("KeName", KeName.ToString());
            this.KeName = KeName;
            // A non-null sequence adds its items, and an empty one adds nothing. A null sequence
            // instead clears the pin list, removing any entries it already held.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Locale Knitting element '{0}' for the jacquard net transition is invalid!";
        }

        /// <summary>
        /// Read-only outside the constructor, and holds the same value that was registered as the
        /// "KeName" parameter.
        /// </summary>
        public string KeName { get; private set; }
    }

    /// <summary>
    /// The constructor of the IJT_CannotInsertTransitionWithOverwriteInStartMessage class.
    /// </summary>
    /// <param name="KeName"> The Ke name parameter</param>
    /// <param name="pinPosition">The pin position</param>
    public sealed class IJT_CannotInsertTransitionWithOverwriteInStartMessage : EvidenceMessage
    {
        /// <summary>
        /// The pin position is nullable here, so a caller without a concrete pin can still raise
        /// the message; the other two overloads of this class take a required position or a
        /// sequence.
        /// </summary>
        public IJT_CannotInsertTransitionWithOverwriteInStartMessage(string KeName, object context, string selectionQuery, Data.Position<uint>? pinPosition) : base(EvidenceMessageKind.IJT, ProcessUnitInsertJacquardTransitionMessageKind.IJT_CannotInsertTransitionWithOverwriteInStart, false)
        {

            AddParameter("KeName", KeName.ToString());
            this.KeName = KeName;
            // Position<uint>? is a Nullable struct, so the coordinates are read through Value only
            // after this check; without a position no pin is added at all.
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            DevelopmentMessage = "Jacquard net pick up cannot be placed into a start area!";
            // Holding the context in a WeakReference means this message does not keep that object
            // alive, so readers must check whether the target is still available.
            Context = new WeakReference<object>(context);
            // A single query is appended as-is, so a null query becomes a null entry in
            // SelectionQueries.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// List overload with one required pin. Every query in selectionQueryList is appended in
        /// enumeration order, and duplicates are kept.
        /// </summary>
        public IJT_CannotInsertTransitionWithOverwriteInStartMessage(string KeName, object context, IEnumerable<string> selectionQueryList, Data.Position<uint> pinPosition) : base(EvidenceMessageKind.IJT, ProcessUnitInsertJacquardTransitionMessageKind.IJT_CannotInsertTransitionWithOverwriteInStart, false)
        {

            AddParameter("KeName", KeName.ToString());
            this.KeName = KeName;
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Jacquard net pick up cannot be placed into a start area!";
            Context = new WeakReference<object>(context);
            // The Add method group is passed straight to the ForEach extension, so each element is
            // added once, in order.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Fullest overload: both queries and pins come as sequences. Queries are appended before
        /// the pins, but the two lists are independent, so the order does not change the result.
        /// </summary>
        public IJT_CannotInsertTransitionWithOverwriteInStartMessage(string KeName, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? ControlDataKind)> pinPositions) : base(EvidenceMessageKind.IJT, ProcessUnitInsertJacquardTransitionMessageKind.IJT_CannotInsertTransitionWithOverwriteInStart, false)
        {

            AddParameter("KeName", KeName.ToString());
            this.KeName = KeName;
            DevelopmentMessage = "Jacquard net pick up cannot be placed into a start area!";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Same null rule as the other sequence overloads: null clears the pin list, while an
            // empty sequence leaves it untouched.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }

        /// <summary>
        /// Mirrors the "KeName" parameter and is set once in each constructor.
        /// </summary>
        public string KeName { get; private set; }
    }

    /// <summary>
    /// The constructor of the IJT_CannotInsertTransitionWithOverwriteInJacquardMessage class.
    /// </summary>
    /// <param name="KeName"> The Ke name parameter</param>
    /// <param name="pinPosition">The pin position</param>
    public sealed class IJT_CannotInsertTransitionWithOverwriteInJacquardMessage : EvidenceMessage
    {
        /// <summary>
        /// Same three-overload shape as the start-area message, differing only in the message kind
        /// and template text.
        /// </summary>
        public IJT_CannotInsertTransitionWithOverwriteInJacquardMessage(string KeName, object context, string selectionQuery, Data.Position<uint>? pinPosition) : base(EvidenceMessageKind.IJT, ProcessUnitInsertJacquardTransitionMessageKind.IJT_CannotInsertTransitionWithOverwriteInJacquard, false)
        {

            AddParameter("KeName", KeName.ToString());
            this.KeName = KeName;
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            DevelopmentMessage = "Jacquard net pick up cannot be placed into a jacquard area!";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// The required pin is added with a null control data kind, and the context is kept only
        /// weakly.
        /// </summary>
        public IJT_CannotInsertTransitionWithOverwriteInJacquardMessage(string KeName, object context, IEnumerable<string> selectionQueryList, Data.Position<uint> pinPosition) : base(EvidenceMessageKind.IJT, ProcessUnitInsertJacquardTransitionMessageKind.IJT_CannotInsertTransitionWithOverwriteInJacquard, false)
        {

            AddParameter("KeName", KeName.ToString());
            this.KeName = KeName;
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Jacquard net pick up cannot be placed into a jacquard area!";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Sequence form. Pins are copied verbatim after the selection queries have been appended.
        /// </summary>
        public IJT_CannotInsertTransitionWithOverwriteInJacquardMessage(string KeName, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? ControlDataKind)> pinPositions) : base(EvidenceMessageKind.IJT, ProcessUnitInsertJacquardTransitionMessageKind.IJT_CannotInsertTransitionWithOverwriteInJacquard, false)
        {

            AddParameter("KeName", KeName.ToString());
            this.KeName = KeName;
            DevelopmentMessage = "Jacquard net pick up cannot be placed into a jacquard area!";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }

        public string KeName { get; private set; }
    }

    /// <summary>
    /// The constructor of the IYC_ColorNotValidMessage class.
    /// </summary>
    /// <param name="ColorInPattern"> The ColorInPattern parameter</param>
    /// <param name="pinPosition">The pin position</param>
    public sealed class IYC_ColorNotValidMessage : EvidenceMessage
    {
        /// <summary>
        /// The color is passed as a ushort and stored under the parameter "ColorInPattern". As with
        /// the other overloads, the pin is optional here.
        /// </summary>
        public IYC_ColorNotValidMessage(ushort ColorInPattern, object context, string selectionQuery, Data.Position<uint>? pinPosition) : base(EvidenceMessageKind.IYC, ProcessUnitInsertYarnCarrierMessageKind.IYC_ColorNotValid, true)
        {

            // ushort.ToString gives the decimal form, so a color of 12 is stored as "12".
            AddParameter("ColorInPattern", ColorInPattern.ToString());
            this.ColorInPattern = ColorInPattern;
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            // The template has one {0} placeholder, and ColorInPattern is the only parameter this
            // constructor registers.
            DevelopmentMessage = "Actual color {0} ist not valid for yc calculation";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Required-pin overload: a position such as X=4, Y=9 is stored as the tuple (4, 9, null).
        /// </summary>
        public IYC_ColorNotValidMessage(ushort ColorInPattern, object context, IEnumerable<string> selectionQueryList, Data.Position<uint> pinPosition) : base(EvidenceMessageKind.IYC, ProcessUnitInsertYarnCarrierMessageKind.IYC_ColorNotValid, true)
        {

            AddParameter("ColorInPattern", ColorInPattern.ToString());
            this.ColorInPattern = ColorInPattern;
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Actual color {0} ist not valid for yc calculation";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Sequence overload with the same null-clears and empty-adds-nothing behaviour for pins as
        /// the other classes.
        /// </summary>
        public IYC_ColorNotValidMessage(ushort ColorInPattern, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? ControlDataKind)> pinPositions) : base(EvidenceMessageKind.IYC, ProcessUnitInsertYarnCarrierMessageKind.IYC_ColorNotValid, true)
        {

            AddParameter("ColorInPattern", ColorInPattern.ToString());
            this.ColorInPattern = ColorInPattern;
            DevelopmentMessage = "Actual color {0} ist not valid for yc calculation";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }

        /// <summary>
        /// UInt16 is the same type as the constructors' ushort parameter, so the value is kept
        /// without conversion.
        /// </summary>
        public UInt16 ColorInPattern { get; private set; }
    }

    /// <summary>
    /// The constructor of the IBO_KeNotInDbMessage class.
    /// </summary>
    /// <param name="pinPosition">The pin position</param>
    public sealed class IBO_KeNotInDbMessage : EvidenceMessage
    {
        /// <summary>
        /// Carries no parameters, context or selection queries, only the pin and the development
        /// template.
        /// </summary>
        public IBO_KeNotInDbMessage(Data.Position<uint> pinPosition) : base(EvidenceMessageKind.IBO, ProcessUnitIntarsiaBorderMessageKind.IBO_KeNotInDb, true)
        {

            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Knitting element for Intarsia border processing not found!";
        }

        /// <summary>
        /// With a null sequence the pin list is cleared, so such a message can end up with no pin
        /// reference at all.
        /// </summary>
        public IBO_KeNotInDbMessage(IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? ControlDataKind)> pinPositions) : base(EvidenceMessageKind.IBO, ProcessUnitIntarsiaBorderMessageKind.IBO_KeNotInDb, true)
        {

            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Knitting element for Intarsia border processing not found!";
        }
    }

    /// <summary>
    /// The constructor of the IBO_KeCheckFailedMessage class.
    /// </summary>
    /// <param name="keName"> The ke name parameter</param>
    /// <param name="pinPosition">The pin position</param>
    public sealed class IBO_KeCheckFailedMessage : EvidenceMessage
    {
        /// <summary>
        /// The parameter key and the property are both spelled "keName" with a lower-case k, unlike
        /// the IJT classes, so lookups by key must use that exact spelling.
        /// </summary>
        public IBO_KeCheckFailedMessage(string keName, Data.Position<uint> pinPosition) : base(EvidenceMessageKind.IBO, ProcessUnitIntarsiaBorderMessageKind.IBO_KeCheckFailed, true)
        {

            // The name string is registered as the only parameter, so it is the one value
            // available for the {0} in the template.
            AddParameter("keName", keName.ToString());
            this.keName = keName;
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Knitting element {0} for Intarsia border processing is invalid!";
        }

        public IBO_KeCheckFailedMessage(string keName, IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? ControlDataKind)> pinPositions) : base(EvidenceMessageKind.IBO, ProcessUnitIntarsiaBorderMessageKind.IBO_KeCheckFailed, true)
        {

            AddParameter("keName", keName.ToString());
            this.keName = keName;
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Knitting element {0} for Intarsia border processing is invalid!";
        }

        /// <summary>
        /// Set only in the constructors and mirrors the "keName" parameter.
        /// </summary>
        public string keName { get; private set; }
    }

    /// <summary>
    /// The constructor of the IBO_NotEnoughPositionsForBorderTreatmentEntryMessage class.
    /// </summary>
    /// <param name="pinPosition">The pin position</param>
    public sealed class IBO_NotEnoughPositionsForBorderTreatmentEntryMessage : EvidenceMessage
    {
        /// <summary>
        /// No parameters are registered; the message consists of its kind, the optional pin, the
        /// weak context and the selection query.
        /// </summary>
        public IBO_NotEnoughPositionsForBorderTreatmentEntryMessage(object context, string selectionQuery, Data.Position<uint>? pinPosition) : base(EvidenceMessageKind.IBO, ProcessUnitIntarsiaBorderMessageKind.IBO_NotEnoughPositionsForBorderTreatmentEntry, true)
        {

            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            // The template contains no placeholder, which matches the fact that no parameter is
            // added.
            DevelopmentMessage = "Nicht genügend Platz, um Randbearbeitung einzutragen";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Required-pin variant. It appends the single position and then every query from the list.
        /// </summary>
        public IBO_NotEnoughPositionsForBorderTreatmentEntryMessage(object context, IEnumerable<string> selectionQueryList, Data.Position<uint> pinPosition) : base(EvidenceMessageKind.IBO, ProcessUnitIntarsiaBorderMessageKind.IBO_NotEnoughPositionsForBorderTreatmentEntry, true)
        {

            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Nicht genügend Platz, um Randbearbeitung einzutragen";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Sequence variant. The queries are appended first, then the pins are either copied or,
        /// for a null sequence, cleared.
        /// </summary>
        public IBO_NotEnoughPositionsForBorderTreatmentEntryMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? ControlDataKind)> pinPositions) : base(EvidenceMessageKind.IBO, ProcessUnitIntarsiaBorderMessageKind.IBO_NotEnoughPositionsForBorderTreatmentEntry, true)
        {

            DevelopmentMessage = "Nicht genügend Platz, um Randbearbeitung einzutragen";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
