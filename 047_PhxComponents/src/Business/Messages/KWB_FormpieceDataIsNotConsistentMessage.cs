using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    ///     Class <see cref="KWB_FormpieceDataIsNotConsistentMessage" />.
    /// </summary>
    public sealed class KWB_FormpieceDataIsNotConsistentMessage : EvidenceMessage
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="KWB_FormpieceDataIsNotConsistentMessage" /> class.
        /// </summary>
        /// <param name="FormPieceName">The name of the form piece.</param>
        /// <param name="context">The context object of the message</param>
        /// <param name="selectionQuery">The selection query.</param>
        /// <param name="pinPosition">The position of the pin.</param>
        public KWB_FormpieceDataIsNotConsistentMessage(string FormPieceName, object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.KWB, KwShapeToRasterformMessageKind.KWB_FormpieceDataIsNotConsistent, true)
        {
            // FormPieceName must not be null, because calling ToString on it throws before the
            // message is built. The parameter is stored under the key "FormPieceName" and fills
            // the {0} placeholder of the development text.
            AddParameter("FormPieceName", FormPieceName.ToString());
            // The property keeps the raw name so callers can read it without parsing the parameter
            // list.
            this.FormPieceName = FormPieceName;

            // A missing pin position is allowed here, and the message is then created with no pin
            // pointing back into the pattern.
            if (pinPosition.HasValue)
            {
                // The pin has no kind, so null is passed as the third tuple element.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            // {0} is filled from the "FormPieceName" parameter added above, so the parameter must
            // be added before the text is used.
            DevelopmentMessage = @"Die Formteildaten von {0} sind nicht konsistent. Damit können die Grenzen des Formteils nicht eindeutig erkannt werden.";

            // A weak reference to the message context is kept
            Context = new WeakReference<object>(context);

            // Exactly one selection query is stored, even if it is null or empty.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="KWB_FormpieceDataIsNotConsistentMessage" /> class.
        /// </summary>
        /// <param name="FormPieceName">The name of the form piece.</param>
        /// <param name="context">The context object of the message</param>
        /// <param name="selectionQueryList">The selection queries.</param>
        /// <param name="pinPosition">The position of the pin.</param>
        public KWB_FormpieceDataIsNotConsistentMessage(string FormPieceName, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.KWB, KwShapeToRasterformMessageKind.KWB_FormpieceDataIsNotConsistent, true)
        {
            // FormPieceName must not be null here either. It is the only parameter, matching the
            // single {0} placeholder.
            AddParameter("FormPieceName", FormPieceName.ToString());
            this.FormPieceName = FormPieceName;

            // Position<uint> is not nullable in this overload, so exactly one pin is always added.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = @"Die Formteildaten von {0} sind nicht konsistent. Damit können die Grenzen des Formteils nicht eindeutig erkannt werden.";

            // A weak reference to the message context is kept
            Context = new WeakReference<object>(context);

            // selectionQueryList must not be null, because enumerating it throws. Queries are
            // added in their given order and duplicates are kept.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="KWB_FormpieceDataIsNotConsistentMessage" /> class.
        /// </summary>
        /// <param name="FormPieceName">The name of the form piece.</param>
        /// <param name="context">The context object of the message</param>
        /// <param name="selectionQueryList">The selection queries.</param>
        /// <param name="pinPositions">The positions of the pin.</param>
        public KWB_FormpieceDataIsNotConsistentMessage(string FormPieceName, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions)
            : base(EvidenceMessageKind.KWB, KwShapeToRasterformMessageKind.KWB_FormpieceDataIsNotConsistent, true)
        {
            // FormPieceName must not be null. This overload takes many pins with their kinds
            // instead of one position.
            AddParameter("FormPieceName", FormPieceName.ToString());
            this.FormPieceName = FormPieceName;

            DevelopmentMessage = @"Die Formteildaten von {0} sind nicht konsistent. Damit können die Grenzen des Formteils nicht eindeutig erkannt werden.";

            // A weak reference to the message context is kept
            Context = new WeakReference<object>(context);

            // selectionQueryList must not be null. The queries are copied one by one in
            // enumeration order.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // The pattern reads as "pinPositions is not null" compared with true. An empty
            // sequence passes this check and adds no pins.
            if (pinPositions is not null is true)
            {
                // Each tuple is added as given, including its X value, which may be null, and its
                // kind.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null sequence leaves the pin list empty, removing any pins that were already
                // there.
                BackReferencePins.PinPositions.Clear();
            }
            
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Get the <see cref="FormPieceName"/> property.
        /// </summary>
        public string FormPieceName { get; private set; }
        #endregion Properties
    }
}
