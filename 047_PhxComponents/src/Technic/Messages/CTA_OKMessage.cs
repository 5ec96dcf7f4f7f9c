/*
 * Defines the CTA evidence messages produced while checking yarn carrier track assignment. They
 * cover a success message, messages marking the row where a magazin or yarn color begins, and
 * messages about technical, plating and multisystem colors. Each one passes
 * EvidenceMessageKind.CTA, its own kind value and false to the EvidenceMessage base. Each stores
 * its values twice, as string parameters through AddParameter and as read-only typed properties,
 * adding them in the order of the {0} and {1} placeholders in its development text. Only the
 * color-begins messages also keep a weak context and selection queries.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Message kind to show that the track assignment is OK
    /// </summary>
    public sealed class CTA_OKMessage : EvidenceMessage
    {
        /// <summary>
        /// Takes no context or selection query: the success message is tied to one pin position,
        /// which is always added with a null Control.
        /// </summary>
        public CTA_OKMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_OK, false)
        {

            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Track Assignement is OK";
        }

        public CTA_OKMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? Control)> pinPositions)
            : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_OK, false)
        {

            // A null sequence leaves the message with an emptied pin list rather than failing;
            // otherwise each tuple is added as given.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Track Assignement is OK";
        }
    }
    /// <summary>
    /// Message kind to show the row in which a magazin color begins
    /// </summary>
    public sealed class CTA_MagazinColorFoundMessage : EvidenceMessage
    {
        /// <summary>
        /// Color and Row are added as parameters and properties before the pins, in the order of
        /// the {0} and {1} slots of the text; Color 3 and Row 12 give ("Color", "3") then ("Row",
        /// "12").
        /// </summary>
        public CTA_MagazinColorFoundMessage(int Color, int Row, object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_MagazinColorFound, false)
        {
            this.AddParameter(nameof(Color), Color.ToString());
            this.AddParameter(nameof(Row), Row.ToString());
            this.Color = Color;
            this.Row = Row;
            // Without a pin position, the row is identified only through the selection query and
            // the context.
            if (pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = "Magazin color {0} found beginning in Row {1}";
            // The context is held weakly, so this message does not keep the context object alive.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Same as above, but with a required pin and several selection queries, each added in
        /// enumeration order.
        /// </summary>
        public CTA_MagazinColorFoundMessage(int Color, int Row, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_MagazinColorFound, false)
        {
            this.AddParameter(nameof(Color), Color.ToString());
            this.AddParameter(nameof(Row), Row.ToString());
            this.Color = Color;
            this.Row = Row;
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Magazin color {0} found beginning in Row {1}";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CTA_MagazinColorFoundMessage(int Color, int Row, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Control)> pinPositions)
            : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_MagazinColorFound, false)
        {
            this.AddParameter(nameof(Color), Color.ToString());
            this.AddParameter(nameof(Row), Row.ToString());
            this.Color = Color;
            this.Row = Row;
            this.DevelopmentMessage = "Magazin color {0} found beginning in Row {1}";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // When pinPositions is null the pin list is emptied; Color, Row, the context and the
            // queries are still set.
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
        /// Typed copy of the Color parameter; the private setter means only the constructors assign
        /// it.
        /// </summary>
        public int Color { get; private set; }

        /// <summary>
        /// Typed copy of the Row parameter, assigned only by the constructors.
        /// </summary>
        public int Row { get; private set; }
    }
    /// <summary>
    /// Message kind to show the row in which a yarn color begins
    /// </summary>
    public sealed class CTA_YarnColorFoundMessage : EvidenceMessage
    {
        /// <summary>
        /// Mirrors the magazin color message for a yarn color: Color and Row become parameters {0}
        /// and {1} and typed properties, and the pin is optional.
        /// </summary>
        public CTA_YarnColorFoundMessage(int Color, int Row, object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_YarnColorFound, false)
        {
            this.AddParameter(nameof(Color), Color.ToString());
            this.AddParameter(nameof(Row), Row.ToString());
            this.Color = Color;
            this.Row = Row;
            if (pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            // Differs from the magazin message only in this text and in the kind value passed to
            // the base.
            this.DevelopmentMessage = "Yarn color {0} found beginning in Row {1}";
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CTA_YarnColorFoundMessage(int Color, int Row, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_YarnColorFound, false)
        {
            this.AddParameter(nameof(Color), Color.ToString());
            this.AddParameter(nameof(Row), Row.ToString());
            this.Color = Color;
            this.Row = Row;
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Yarn color {0} found beginning in Row {1}";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Takes full pin tuples, so Control values supplied by the caller are kept instead of
        /// being set to null.
        /// </summary>
        public CTA_YarnColorFoundMessage(int Color, int Row, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Control)> pinPositions)
            : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_YarnColorFound, false)
        {
            this.AddParameter(nameof(Color), Color.ToString());
            this.AddParameter(nameof(Row), Row.ToString());
            this.Color = Color;
            this.Row = Row;
            this.DevelopmentMessage = "Yarn color {0} found beginning in Row {1}";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A null sequence empties the pin list after the queries have been added.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }

        public int Color { get; private set; }

        public int Row { get; private set; }
    }

    /// <summary>
    /// Message kind to show that a technical color has no yarn carrier assigned
    /// </summary>
    public sealed class CTA_TechnicalColorHasNoYarnCarrierMessage : EvidenceMessage
    {
        /// <summary>
        /// Carries only the color and one pin; no context or selection query is stored for this
        /// message.
        /// </summary>
        public CTA_TechnicalColorHasNoYarnCarrierMessage(int Color, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_TechnicalColorHasNoYarnCarrier, false)
        {

            // Color is the only parameter, matching the single {0} in the text; color 5 gives
            // ("Color", "5").
            this.AddParameter(nameof(Color), Color.ToString());
            this.Color = Color;
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "The Technical Color {0} has no Yarn Carrier Assigned";
        }

        public CTA_TechnicalColorHasNoYarnCarrierMessage(int Color, IEnumerable<(uint? X, uint Y, ControlDataKind? Control)> pinPositions)
            : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_TechnicalColorHasNoYarnCarrier, false)
        {
            this.AddParameter(nameof(Color), Color.ToString());
            this.Color = Color;
            // Null pins empty the list, but the color parameter was already added above, so the
            // message still names the color.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "The Technical Color {0} has no Yarn Carrier Assigned";
        }

        public int Color { get; private set; }
    }

    /// <summary>
    /// Message kind to show that a plating color references a yarn color
    /// </summary>
    public sealed class CTA_PlatingColorContainsYarnColorMessage : EvidenceMessage
    {
        /// <summary>
        /// PlatingColor is a string, so ToString returns the same text, and a null PlatingColor
        /// throws NullReferenceException here; YarnColor is formatted from its int value.
        /// </summary>
        public CTA_PlatingColorContainsYarnColorMessage(string PlatingColor, int YarnColor, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_PlatingColorContainsYarnColor, false)
        {
            this.AddParameter(nameof(PlatingColor), PlatingColor.ToString());
            this.AddParameter(nameof(YarnColor), YarnColor.ToString());
            this.PlatingColor = PlatingColor;
            this.YarnColor = YarnColor;
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // PlatingColor lines up with {0} and YarnColor with {1}, following the order of the
            // AddParameter calls.
            this.DevelopmentMessage = "The Plating Color {0} references Yarn color {1}";
        }

        public CTA_PlatingColorContainsYarnColorMessage(string PlatingColor, int YarnColor, IEnumerable<(uint? X, uint Y, ControlDataKind? Control)> pinPositions)
            : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_PlatingColorContainsYarnColor, false)
        {
            this.AddParameter(nameof(PlatingColor), PlatingColor.ToString());
            this.AddParameter(nameof(YarnColor), YarnColor.ToString());
            this.PlatingColor = PlatingColor;
            this.YarnColor = YarnColor;
            // A null sequence empties the pin list; both parameters and both properties are set
            // either way.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "The Plating Color {0} references Yarn color {1}";
        }

        /// <summary>
        /// Kept as a string, unlike the int YarnColor, and assigned only by the constructors.
        /// </summary>
        public string PlatingColor { get; private set; }

        public int YarnColor { get; private set; }
    }

    /// <summary>
    /// Message kind to show that a multisystem color references a yarn color
    /// </summary>
    public sealed class CTA_MultisystemColorContainsYarnColorMessage : EvidenceMessage
    {
        /// <summary>
        /// Same shape as the plating message, for a multisystem color: a string color matched to
        /// {0}, an int yarn color to {1}, and one pin with a null Control.
        /// </summary>
        public CTA_MultisystemColorContainsYarnColorMessage(string MultisystemColor, int YarnColor, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_MultisystemColorContainsYarnColor, false)
        {
            // A null MultisystemColor throws NullReferenceException at this ToString call, before
            // any parameter or property is set.
            this.AddParameter(nameof(MultisystemColor), MultisystemColor.ToString());
            this.AddParameter(nameof(YarnColor), YarnColor.ToString());
            this.MultisystemColor = MultisystemColor;
            this.YarnColor = YarnColor;
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "The Multisystem Color {0} references Yarn color {1}";
        }

        public CTA_MultisystemColorContainsYarnColorMessage(string MultisystemColor, int YarnColor, IEnumerable<(uint? X, uint Y, ControlDataKind? Control)> pinPositions)
            : base(EvidenceMessageKind.CTA, ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_MultisystemColorContainsYarnColor, false)
        {
            this.AddParameter(nameof(MultisystemColor), MultisystemColor.ToString());
            this.AddParameter(nameof(YarnColor), YarnColor.ToString());
            this.MultisystemColor = MultisystemColor;
            this.YarnColor = YarnColor;
            // With a null sequence the pin list is emptied, while both parameters stay recorded.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "The Multisystem Color {0} references Yarn color {1}";
        }

        /// <summary>
        /// Typed copy of the string parameter; the private setter leaves the constructors as the
        /// only writers.
        /// </summary>
        public string MultisystemColor { get; private set; }

        /// <summary>
        /// Typed copy of the yarn color parameter, assigned only by the constructors.
        /// </summary>
        public int YarnColor { get; private set; }
    }
}
