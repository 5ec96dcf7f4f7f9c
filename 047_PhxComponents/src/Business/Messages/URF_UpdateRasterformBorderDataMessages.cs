/*
 * Defines eight sealed URF evidence messages, each reporting one problem found in raster form
 * border data. The problems are a form step or shape symbol lacking its partner, a border color or
 * fade out symbol lacking a border reference, disconnected areas, unpaired neckline symbols and
 * misdirected align symbols. Every class has the same three constructors, which differ only in how
 * pins arrive: one optional position with one selection query, one required position with a list
 * of queries, or a ready list of pin tuples. Each constructor passes the URF kind and its own
 * sub-kind to the EvidenceMessage base. It then fills the inherited DevelopmentMessage, Context,
 * selection query and pin collections. The classes share no state; a caller picks the class
 * matching the detected problem and the overload matching the data it holds.
 */
namespace Phx.Components.Business.Messages {
    using System;
    using System.Collections.Generic;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.State;
    using Phx.Extensions;
    using Infrastructure;

    /// <summary>
    /// This class represents an message showing there is no shape symbol assigned to a form/border combination.
    /// </summary>
    public sealed class URF_FormStepWithoutFormModuleMessage : EvidenceMessage {

        /// <summary>
        /// Single-query overload: the position is optional, so a caller with no known location
        /// still gets a message carrying its one selection query but no pin.
        /// </summary>
        public URF_FormStepWithoutFormModuleMessage(object context, string selectionQuery, Position <uint>? pinPosition)
            : base(EvidenceMessageKind.URF, UpdateRasterformBorderDataMessageKind.URF_FormStepWithoutFormModule, false) {
            // Only a present position becomes a pin. The third tuple member is left at default,
            // which for the nullable ControlDataKind is null, so position (12, 40) is stored as
            // (12, 40, null).
            if (pinPosition != null) {
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            }

            // All three overloads of this class set the same text, so messages of this kind read
            // alike whichever overload built them.
            this.DevelopmentMessage = "For form step couldn't be assigned a form module.";
            // The context is held only weakly, so the message does not keep that object alive;
            // anyone reading Context must cope with the target having been collected.
            this.Context = new WeakReference<object>(context);
            // The query is added as given, with no check for null or empty text.
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// List overload with a required position: exactly one pin is added, followed by every
        /// query from the list in enumeration order.
        /// </summary>
        public URF_FormStepWithoutFormModuleMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.URF, UpdateRasterformBorderDataMessageKind.URF_FormStepWithoutFormModule, false) {
            // There is no null test here because a non-nullable Position always holds a value; X
            // and Y widen into the tuple's uint? and uint slots.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            this.DevelopmentMessage = "For form step couldn't be assigned a form module.";
            this.Context = new WeakReference<object>(context);
            // The Add method group is handed to the ForEach extension, so each query is appended
            // to the inherited collection one at a time.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Tuple overload for callers that already hold several pins, including pins with no first
        /// coordinate or with a control data kind, which the other two overloads cannot express.
        /// </summary>
        public URF_FormStepWithoutFormModuleMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.URF, UpdateRasterformBorderDataMessageKind.URF_FormStepWithoutFormModule, false) {
            this.DevelopmentMessage = "For form step couldn't be assigned a form module.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // Pins are copied tuple by tuple in the given order; an empty sequence adds none.
            if (pinPositions != null) {
                pinPositions.ForEach(pin => this.BackReferencePins.PinPositions.Add(pin));
            } else {
                // A null sequence is accepted rather than rejected: the pin collection is cleared,
                // so the message ends up with no pins at all.
                this.BackReferencePins.PinPositions.Clear();
            }
        }

    }

    /// <summary>
    /// This class represents an message showing there is a border color element not assigned to a shape symbol.
    /// </summary>
    public sealed class URF_BorderColorWithoutFormFlagMessage : EvidenceMessage {

        /// <summary>
        /// Reports a border color element with no shape symbol; this overload adds a pin only when
        /// a position is supplied.
        /// </summary>
        public URF_BorderColorWithoutFormFlagMessage(object context, string selectionQuery, Position <uint>? pinPosition)
            : base(EvidenceMessageKind.URF, UpdateRasterformBorderDataMessageKind.URF_BorderColorWithoutFormFlag, false) {
            // With a null position no pin is added, and the message still records the selection
            // query below.
            if (pinPosition != null) {
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            }

            // The wording matches the other two constructors of this class.
            this.DevelopmentMessage = "Border color without shape symbol.";
            // A weak reference, so a discarded context can be garbage collected while the message
            // lives on.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Always records exactly one pin, built from the required position with a null control
        /// data kind.
        /// </summary>
        public URF_BorderColorWithoutFormFlagMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.URF, UpdateRasterformBorderDataMessageKind.URF_BorderColorWithoutFormFlag, false) {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            this.DevelopmentMessage = "Border color without shape symbol.";
            this.Context = new WeakReference<object>(context);
            // Queries are appended in the order the list yields them; an empty list leaves the
            // query collection as the base constructor left it.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Takes whole pin tuples, so a caller can pass a null first coordinate or a specific
        /// control data kind unchanged.
        /// </summary>
        public URF_BorderColorWithoutFormFlagMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.URF, UpdateRasterformBorderDataMessageKind.URF_BorderColorWithoutFormFlag, false) {
            this.DevelopmentMessage = "Border color without shape symbol.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // Each supplied tuple is added as is, with no filtering or reordering.
            if (pinPositions != null) {
                pinPositions.ForEach(pin => this.BackReferencePins.PinPositions.Add(pin));
            } else {
                // For a null sequence the collection is emptied instead, which also drops any
                // entries it held before this point.
                this.BackReferencePins.PinPositions.Clear();
            }
        }

    }

    /// <summary>
    /// This class represents an message showing there is a shape symbol which has no border color to refer to.
    /// </summary>
    public sealed class URF_FormFlagWithoutBorderColorMessage : EvidenceMessage {

        /// <summary>
        /// Reports a shape symbol that has no border color to refer to, and follows the same
        /// pattern as the classes above.
        /// </summary>
        public URF_FormFlagWithoutBorderColorMessage(object context, string selectionQuery, Position <uint>? pinPosition)
            : base(EvidenceMessageKind.URF, UpdateRasterformBorderDataMessageKind.URF_FormFlagWithoutBorderColor, false) {
            // Position (3, 7) here becomes the single pin (3, 7, null); a missing position leaves
            // the pin list untouched.
            if (pinPosition != null) {
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            }

            // Only the sub-kind passed to the base and this text distinguish this class from its
            // siblings.
            this.DevelopmentMessage = "Shape symbol without border color.";
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Required-position overload; the single pin is added before the text, context and
        /// queries, and none of those steps depends on the others.
        /// </summary>
        public URF_FormFlagWithoutBorderColorMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.URF, UpdateRasterformBorderDataMessageKind.URF_FormFlagWithoutBorderColor, false) {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            this.DevelopmentMessage = "Shape symbol without border color.";
            this.Context = new WeakReference<object>(context);
            // Every query in the list is forwarded to the inherited collection.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Pin tuple overload: unlike the other two, it adds the queries before handling pins.
        /// </summary>
        public URF_FormFlagWithoutBorderColorMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.URF, UpdateRasterformBorderDataMessageKind.URF_FormFlagWithoutBorderColor, false) {
            this.DevelopmentMessage = "Shape symbol without border color.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // A non-null sequence of, say, two tuples yields two pins in that order.
            if (pinPositions != null) {
                pinPositions.ForEach(pin => this.BackReferencePins.PinPositions.Add(pin));
            } else {
                // A null pin sequence ends with an empty pin collection.
                this.BackReferencePins.PinPositions.Clear();
            }
        }

    }

    /// <summary>
    /// This class represents a message showing that there is a border color element which has no reference any form/border combination.
    /// </summary>
    public sealed class URF_BorderColorWithoutBorderReferenceMessage : EvidenceMessage {

        /// <summary>
        /// Reports a border color that no form or border combination refers to; this is the
        /// single-query overload with an optional pin.
        /// </summary>
        public URF_BorderColorWithoutBorderReferenceMessage(object context, string selectionQuery, Position <uint>? pinPosition)
            : base(EvidenceMessageKind.URF, UpdateRasterformBorderDataMessageKind.URF_BorderColorWithoutBorderReference, false) {
            // Checks HasValue through the null comparison before reading Value, which would throw
            // on an empty nullable.
            if (pinPosition != null) {
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            }

            // The text names the missing border reference and is shared by all three overloads.
            this.DevelopmentMessage = "Border color without any reference to a form border.";
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// This overload cannot express a missing position; callers without one use the nullable
        /// overload.
        /// </summary>
        public URF_BorderColorWithoutBorderReferenceMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.URF, UpdateRasterformBorderDataMessageKind.URF_BorderColorWithoutBorderReference, false) {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            this.DevelopmentMessage = "Border color without any reference to a form border.";
            this.Context = new WeakReference<object>(context);
            // Appends each query from the list; nothing is deduplicated here.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// For callers holding several pins, each possibly carrying a ControlDataKind.
        /// </summary>
        public URF_BorderColorWithoutBorderReferenceMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.URF, UpdateRasterformBorderDataMessageKind.URF_BorderColorWithoutBorderReference, false) {
            this.DevelopmentMessage = "Border color without any reference to a form border.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // Tuples are copied unchanged, including null first coordinates.
            if (pinPositions != null) {
                pinPositions.ForEach(pin => this.BackReferencePins.PinPositions.Add(pin));
            } else {
                // Clearing on null gives a message that points at no pin positions.
                this.BackReferencePins.PinPositions.Clear();
            }
        }

    }

    /// <summary>
    /// This class represents a message showing that there are multiple bundle start points found in a form/border combination. Such are a fractionted shape can't be.created.
    /// </summary>
    public sealed class URF_HoleInShapeElementMessage : EvidenceMessage {

        /// <summary>
        /// Reports disconnected areas within one form or border combination; the single query and
        /// optional pin follow the shared pattern.
        /// </summary>
        public URF_HoleInShapeElementMessage(object context, string selectionQuery, Position <uint>? pinPosition)
            : base(EvidenceMessageKind.URF, UpdateRasterformBorderDataMessageKind.URF_HoleInShapeElement, false) {
            // Without a position the message locates the problem only through its selection query.
            if (pinPosition != null) {
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            }

            // The text names the disconnected areas; the same string is set in every overload of
            // this class.
            this.DevelopmentMessage = "Not connected areas.";
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// List overload: one fixed pin plus all given queries.
        /// </summary>
        public URF_HoleInShapeElementMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.URF, UpdateRasterformBorderDataMessageKind.URF_HoleInShapeElement, false) {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            this.DevelopmentMessage = "Not connected areas.";
            this.Context = new WeakReference<object>(context);
            // Queries keep the order in which the caller enumerated them.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Pin tuple overload for disconnected areas found at several places.
        /// </summary>
        public URF_HoleInShapeElementMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.URF, UpdateRasterformBorderDataMessageKind.URF_HoleInShapeElement, false) {
            this.DevelopmentMessage = "Not connected areas.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // Each tuple becomes one pin, in order.
            if (pinPositions != null) {
                pinPositions.ForEach(pin => this.BackReferencePins.PinPositions.Add(pin));
            } else {
                // A null sequence leaves the message without pins.
                this.BackReferencePins.PinPositions.Clear();
            }
        }

    }

    /// <summary>
    /// This class represents a message showing that are are fill neckline symbols incomplete.
    /// </summary>
    public sealed class URF_NecklineSymbolsNotPairwiseMessage : EvidenceMessage {

        /// <summary>
        /// Reports fill neckline symbols that are unpaired or interchanged, in the single-query
        /// form.
        /// </summary>
        public URF_NecklineSymbolsNotPairwiseMessage(object context, string selectionQuery, Position <uint>? pinPosition)
            : base(EvidenceMessageKind.URF, UpdateRasterformBorderDataMessageKind.URF_NecklineSymbolsNotPairwise, false) {
            // The pin's control data kind stays null because a Position carries only X and Y.
            if (pinPosition != null) {
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            }

            // The same text covers both the unpaired and the interchanged case; the kind alone
            // does not tell them apart.
            this.DevelopmentMessage = "Fill Neckline symbols not pairwise or interchanged.";
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// One required position plus a list of queries, so several selections can point at one
        /// neckline location.
        /// </summary>
        public URF_NecklineSymbolsNotPairwiseMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.URF, UpdateRasterformBorderDataMessageKind.URF_NecklineSymbolsNotPairwise, false) {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            this.DevelopmentMessage = "Fill Neckline symbols not pairwise or interchanged.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Several pins can mark each symbol of an unpaired or interchanged pair.
        /// </summary>
        public URF_NecklineSymbolsNotPairwiseMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.URF, UpdateRasterformBorderDataMessageKind.URF_NecklineSymbolsNotPairwise, false) {
            this.DevelopmentMessage = "Fill Neckline symbols not pairwise or interchanged.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // Copies the given pins in order.
            if (pinPositions != null) {
                pinPositions.ForEach(pin => this.BackReferencePins.PinPositions.Add(pin));
            } else {
                // With no pin sequence the collection is cleared.
                this.BackReferencePins.PinPositions.Clear();
            }
        }

    }

    /// <summary>
    /// This class represents a message showing that there are align symbols which were set in the wrong direction.
    /// </summary>
    public sealed class URF_WrongDirectionOfAlignSymbolMessage : EvidenceMessage {

        /// <summary>
        /// Reports align symbols set in the wrong direction, with an optional pin.
        /// </summary>
        public URF_WrongDirectionOfAlignSymbolMessage(object context, string selectionQuery, Position <uint>? pinPosition)
            : base(EvidenceMessageKind.URF, UpdateRasterformBorderDataMessageKind.URF_WrongDirectionOfAlignSymbol, false) {
            // A null position skips the pin while the query is still recorded below.
            if (pinPosition != null) {
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            }

            // Text shared with the two other constructors of this class.
            this.DevelopmentMessage = "Wrong direction of Align symbols.";
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Required-position overload; the position always yields one pin with a null control data
        /// kind.
        /// </summary>
        public URF_WrongDirectionOfAlignSymbolMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.URF, UpdateRasterformBorderDataMessageKind.URF_WrongDirectionOfAlignSymbol, false) {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            this.DevelopmentMessage = "Wrong direction of Align symbols.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Several misdirected align symbols can be reported at once through this tuple overload.
        /// </summary>
        public URF_WrongDirectionOfAlignSymbolMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.URF, UpdateRasterformBorderDataMessageKind.URF_WrongDirectionOfAlignSymbol, false) {
            this.DevelopmentMessage = "Wrong direction of Align symbols.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // Each tuple is copied into the pin collection unchanged.
            if (pinPositions != null) {
                pinPositions.ForEach(pin => this.BackReferencePins.PinPositions.Add(pin));
            } else {
                // Null input empties the pin collection.
                this.BackReferencePins.PinPositions.Clear();
            }
        }

    }

    /// <summary>
    /// This class represents a message showing that there is a fade out symbol that has no reference to a form/border element.
    /// </summary>
    public sealed class URF_FadeOutSymbolWithoutBorderReferenceMessage : EvidenceMessage {

        /// <summary>
        /// Reports a fade out symbol with no reference to a form or border element, with an
        /// optional pin.
        /// </summary>
        public URF_FadeOutSymbolWithoutBorderReferenceMessage(object context, string selectionQuery, Position <uint>? pinPosition)
            : base(EvidenceMessageKind.URF, UpdateRasterformBorderDataMessageKind.URF_FadeOutSymbolWithoutBorderReference, false) {
            // A given position becomes one pin whose control data kind is null.
            if (pinPosition != null) {
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            }

            // All three overloads of this class set this text.
            this.DevelopmentMessage = "Fade out without any reference to a form border found.";
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// One required position plus a list of queries.
        /// </summary>
        public URF_FadeOutSymbolWithoutBorderReferenceMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.URF, UpdateRasterformBorderDataMessageKind.URF_FadeOutSymbolWithoutBorderReference, false) {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            this.DevelopmentMessage = "Fade out without any reference to a form border found.";
            this.Context = new WeakReference<object>(context);
            // Queries are appended one by one in list order.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Tuple overload; the queries are recorded before the pins, as in every tuple overload
        /// here.
        /// </summary>
        public URF_FadeOutSymbolWithoutBorderReferenceMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.URF, UpdateRasterformBorderDataMessageKind.URF_FadeOutSymbolWithoutBorderReference, false) {
            this.DevelopmentMessage = "Fade out without any reference to a form border found.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // Pins are taken over in the given order.
            if (pinPositions != null) {
                pinPositions.ForEach(pin => this.BackReferencePins.PinPositions.Add(pin));
            } else {
                // A null sequence results in no pins at all.
                this.BackReferencePins.PinPositions.Clear();
            }
        }

    }

} // namespace
