using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    #region ProcessUnitoptimizeYd

    /// <summary>
    /// Event raised when yarn carrier yd is too small
    /// </summary>
    public sealed class OYD_YDTooSmallMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OYD_YDTooSmallMessage"/> class.
        /// </summary>
        /// <param name="YarnCarrier">The yarn carrier.</param>
        /// <param name="RowNumber">The row number.</param>
        /// <param name="context">The MessageContext.</param>
        /// <param name="selectionQuery">The selectionQuery.</param>
        public OYD_YDTooSmallMessage(string YarnCarrier, int RowNumber, object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.OYD, ProcessUnitoptimizeYdMessageKind.OYD_YDTooSmall, true)
        {
        
            // YarnCarrier.ToString() is called on the string itself, so a null YarnCarrier throws
            // NullReferenceException here, before any state is stored.
            this.AddParameter("YarnCarrier", YarnCarrier.ToString());
            // The parameters are added in the same order as the {0} and {1} placeholders in
            // DevelopmentMessage. Keep the two in step when changing either.
            this.AddParameter("RowNumber", RowNumber.ToString());
        
            this.YarnCarrier = YarnCarrier;
            this.RowNumber = RowNumber;

            if (pinPosition.HasValue)
            {
                // A null pinPosition adds no pin, so the message carries no pin reference. Only a
                // given position adds one entry, with no control data kind.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default(ControlDataKind?)));
            }

            this.DevelopmentMessage = "Den Fadenführer {0} steht in Technikreihe {1} aufgrund der YD-Vorgabe im Einstreifer-Schwenkbwereich. Bitte die YD-Werte ändern oder die YD-Optimierung verwenden.";
        
            // Only a weak reference to the context is kept, so the message does not keep it alive.
            // Readers must expect the target to have been collected.
            this.Context = new WeakReference<object>(context);
            // This overload adds exactly one selection query, which may be null, as it is given.
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OYD_YDTooSmallMessage"/> class.
        /// </summary>
        /// <param name="YarnCarrier">The yarn carrier.</param>
        /// <param name="RowNumber">The row number.</param>
        /// <param name="context">The MessageContext.</param>
        /// <param name="selectionQueryList">The selectionQuery list.</param>
        public OYD_YDTooSmallMessage(string YarnCarrier, int RowNumber, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.OYD, ProcessUnitoptimizeYdMessageKind.OYD_YDTooSmall, true)
        {
        
            this.AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.AddParameter("RowNumber", RowNumber.ToString());
        
            this.YarnCarrier = YarnCarrier;
            this.RowNumber = RowNumber;

            // The position is not nullable here, so this overload always adds exactly one pin. Its
            // uint X widens to the uint? X slot of the tuple.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(ControlDataKind?)));

            this.DevelopmentMessage = "Den Fadenführer {0} steht in Technikreihe {1} aufgrund der YD-Vorgabe im Einstreifer-Schwenkbwereich. Bitte die YD-Werte ändern oder die YD-Optimierung verwenden.";
        
            this.Context = new WeakReference<object>(context);
            // Every query is appended in enumeration order, and duplicates are kept.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="OYD_YDTooSmallMessage"/> class.
        /// </summary>
        /// <param name="YarnCarrier">The yarn carrier.</param>
        /// <param name="RowNumber">The row number.</param>
        /// <param name="context">The MessageContext.</param>
        /// <param name="selectionQueryList">The selectionQuery list.</param>
        public OYD_YDTooSmallMessage(string YarnCarrier, int RowNumber, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions) : base(EvidenceMessageKind.OYD, ProcessUnitoptimizeYdMessageKind.OYD_YDTooSmall, true)
        {
        
            this.AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.AddParameter("RowNumber", RowNumber.ToString());
        
            this.YarnCarrier = YarnCarrier;
            this.RowNumber = RowNumber;

            // This overload sets no pin from a single position. Pins come only from pinPositions
            // below.
            this.DevelopmentMessage = "Den Fadenführer {0} steht in Technikreihe {1} aufgrund der YD-Vorgabe im Einstreifer-Schwenkbwereich. Bitte die YD-Werte ändern oder die YD-Optimierung verwenden.";
        
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // A non-null pinPositions is copied entry by entry and keeps each entry's own X, which
            // may be null, and its control data kind.
            if (pinPositions != null)
            {
               pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
               // A null pinPositions leaves the message with an empty pin list. Clear also removes
               // any entries already present at this point, not only the new ones.
               BackReferencePins.PinPositions.Clear();
            }
        }

        /// <summary>
        /// Gets the yarn carrier.
        /// </summary>
        public string YarnCarrier { get; private set; }
        
        /// <summary>
        /// Gets the row number.
        /// </summary>
        public int RowNumber { get; private set; }
    }
    
    /// <summary>
    /// Event raised when yarn carrier yd is too large
    /// </summary>
    public sealed class OYD_YDTooLargeMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OYD_YDTooLargeMessage"/> class.
        /// </summary>
        /// <param name="YarnCarrier">The yarn carrier.</param>
        /// <param name="RowNumber">The row number.</param>
        /// <param name="context">The MessageContext.</param>
        /// <param name="selectionQuery">The selectionQuery.</param>
        public OYD_YDTooLargeMessage(string YarnCarrier, int RowNumber, object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.OYD, ProcessUnitoptimizeYdMessageKind.OYD_YDTooLarge, true)
        {
        
            // A null YarnCarrier throws NullReferenceException from ToString() before any state is
            // set.
            this.AddParameter("YarnCarrier", YarnCarrier.ToString());
            // The parameters are added in the order YarnCarrier then RowNumber, matching
            // placeholders {0} and {1} in DevelopmentMessage.
            this.AddParameter("RowNumber", RowNumber.ToString());
        
            this.YarnCarrier = YarnCarrier;
            this.RowNumber = RowNumber;

            // A pin is added only when a position is supplied. With null, the message navigates by
            // its selection query alone.
            if (pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default(ControlDataKind?)));
            }

            this.DevelopmentMessage = "Den Fadenführer {0} kollidiert in Technikreihe {1} aufgrund der YD-Vorgabe mit einem unbenutzten Fadenführer. Bitte die YD-Werte ändern oder die YD-Optimierung verwenden.";
        
            // The context is held weakly, so it may be gone by the time the message is shown.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OYD_YDTooLargeMessage"/> class.
        /// </summary>
        /// <param name="YarnCarrier">The yarn carrier.</param>
        /// <param name="RowNumber">The row number.</param>
        /// <param name="context">The MessageContext.</param>
        /// <param name="selectionQueryList">The selectionQuery list.</param>
        public OYD_YDTooLargeMessage(string YarnCarrier, int RowNumber, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.OYD, ProcessUnitoptimizeYdMessageKind.OYD_YDTooLarge, true)
        {
        
            this.AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.AddParameter("RowNumber", RowNumber.ToString());
        
            this.YarnCarrier = YarnCarrier;
            this.RowNumber = RowNumber;

            // This overload always records exactly one pin, with no control data kind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(ControlDataKind?)));

            this.DevelopmentMessage = "Den Fadenführer {0} kollidiert in Technikreihe {1} aufgrund der YD-Vorgabe mit einem unbenutzten Fadenführer. Bitte die YD-Werte ändern oder die YD-Optimierung verwenden.";
        
            this.Context = new WeakReference<object>(context);
            // The queries are appended in order, and duplicates are not removed.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="OYD_YDTooLargeMessage"/> class.
        /// </summary>
        /// <param name="YarnCarrier">The yarn carrier.</param>
        /// <param name="RowNumber">The row number.</param>
        /// <param name="context">The MessageContext.</param>
        /// <param name="selectionQueryList">The selectionQuery list.</param>
        public OYD_YDTooLargeMessage(string YarnCarrier, int RowNumber, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions) : base(EvidenceMessageKind.OYD, ProcessUnitoptimizeYdMessageKind.OYD_YDTooLarge, true)
        {
        
            this.AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.AddParameter("RowNumber", RowNumber.ToString());
        
            this.YarnCarrier = YarnCarrier;
            this.RowNumber = RowNumber;

            this.DevelopmentMessage = "Den Fadenführer {0} kollidiert in Technikreihe {1} aufgrund der YD-Vorgabe mit einem unbenutzten Fadenführer. Bitte die YD-Werte ändern oder die YD-Optimierung verwenden.";
        
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // Supplied pins are added as given, including a null X and any control data kind.
            if (pinPositions != null)
            {
               pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
               // A null pinPositions results in an empty pin list. Clear drops everything in the
               // list, not just what this call would have added.
               BackReferencePins.PinPositions.Clear();
            }
        }

        /// <summary>
        /// Gets the yarn carrier.
        /// </summary>
        public string YarnCarrier { get; private set; }
        
        /// <summary>
        /// Gets the row number.
        /// </summary>
        public int RowNumber { get; private set; }
    }
    #endregion // ProcessUnitoptimizeYd
    
    #region ProcessUnitPatternCheck

    /// <summary>
    /// MessageEventArgs to inform about sintral check message.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1813:AvoidUnsealedAttributes", Justification = "The class is an specialization of EvidenceMessage.")]
    public sealed class CHK_SintralCheckMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CHK_SintralCheckMessage"/> class.
        /// </summary>
        /// <param name="context">The MessageContext.</param>
        /// <param name="selectionQuery">The selectionQuery.</param>
        public CHK_SintralCheckMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.CHK, ProcessUnitPatternCheckMessageKind.CHK_SintralCheck, true)
        {
        
            // This message has no parameters, so DevelopmentMessage has no placeholders to fill. A
            // pin is added only when a position is given.
            if (pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default(ControlDataKind?)));
            }

            this.DevelopmentMessage = "Sintral check reports an error";
        
            // A weak reference means this message never extends the context's lifetime.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CHK_SintralCheckMessage"/> class.
        /// </summary>
        /// <param name="context">The MessageContext.</param>
        /// <param name="selectionQueryList">The selectionQuery list.</param>
        public CHK_SintralCheckMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.CHK, ProcessUnitPatternCheckMessageKind.CHK_SintralCheck, true)
        {

            // The non-nullable position always produces exactly one pin entry.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(ControlDataKind?)));

            this.DevelopmentMessage = "Sintral check reports an error";
        
            this.Context = new WeakReference<object>(context);
            // Each query is appended in enumeration order, and duplicates are kept.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="CHK_SintralCheckMessage"/> class.
        /// </summary>
        /// <param name="context">The MessageContext.</param>
        /// <param name="selectionQueryList">The selectionQuery list.</param>
        public CHK_SintralCheckMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions) : base(EvidenceMessageKind.CHK, ProcessUnitPatternCheckMessageKind.CHK_SintralCheck, true)
        {

            this.DevelopmentMessage = "Sintral check reports an error";
        
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // A non-null sequence is copied unchanged, entry by entry.
            if (pinPositions != null)
            {
               pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
               // A null sequence leaves the message without pins. Clear removes any entry already
               // in the list.
               BackReferencePins.PinPositions.Clear();
            }
        }
    }
    #endregion // ProcessUnitPatternCheck
    
    #region ProcessUnitProtectionRows

    /// <summary>
    /// Event raised when needle is not in database
    /// </summary>
    public sealed class PRR_KeNotInDbMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PRR_KeNotInDbMessage"/> class.
        /// </summary>
        /// <param name="context">The MessageContext.</param>
        /// <param name="selectionQuery">The selectionQuery.</param>
        public PRR_KeNotInDbMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.PRR, ProcessUnitProtectionRowsMessageKind.PRR_KeNotInDb, false)
        {
        
            // This kind is built with false as the last base argument, where the optimize and
            // check messages pass true. A pin is added only for a non-null position.
            if (pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default(ControlDataKind?)));
            }

            // The text is fixed and has no placeholders, because this message records no
            // parameters.
            this.DevelopmentMessage = "Knitting element for protection rows not found";
        
            // The context is held weakly and may be collected while the message still exists.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PRR_KeNotInDbMessage"/> class.
        /// </summary>
        /// <param name="context">The MessageContext.</param>
        /// <param name="selectionQueryList">The selectionQuery list.</param>
        public PRR_KeNotInDbMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.PRR, ProcessUnitProtectionRowsMessageKind.PRR_KeNotInDb, false)
        {

            // This overload always adds one pin, and its control data kind is left null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(ControlDataKind?)));

            this.DevelopmentMessage = "Knitting element for protection rows not found";
        
            this.Context = new WeakReference<object>(context);
            // The queries are appended in the order given.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="PRR_KeNotInDbMessage"/> class.
        /// </summary>
        /// <param name="context">The MessageContext.</param>
        /// <param name="selectionQueryList">The selectionQuery list.</param>
        public PRR_KeNotInDbMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions) : base(EvidenceMessageKind.PRR, ProcessUnitProtectionRowsMessageKind.PRR_KeNotInDb, false)
        {

            this.DevelopmentMessage = "Knitting element for protection rows not found";
        
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // Given pins are added unchanged, keeping their nullable X and control data kind.
            if (pinPositions != null)
            {
               pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
               // With null, the pin list ends up empty, including anything present before this
               // point.
               BackReferencePins.PinPositions.Clear();
            }
        }
    }
    
    /// <summary>
    /// Event raised when Knitting element for protection rows contains no element for 1x1
    /// </summary>
    public sealed class PRR_KeVariantError1x1Message : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PRR_KeVariantError1x1Message"/> class.
        /// </summary>
        /// <param name="Module">The module.</param>
        /// <param name="context">The MessageContext.</param>
        /// <param name="selectionQuery">The selectionQuery.</param>
        public PRR_KeVariantError1x1Message(string Module, object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.PRR, ProcessUnitProtectionRowsMessageKind.PRR_KeVariantError1x1, false)
        {
        
            // Module.ToString() throws NullReferenceException for a null Module before any other
            // state is set.
            this.AddParameter("Module", Module.ToString());
        
            // The raw Module string is kept on the property alongside its parameter copy.
            this.Module = Module;

            // A pin is recorded only when a position is supplied.
            if (pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default(ControlDataKind?)));
            }

            // The text has no {0} placeholder, so the Module parameter is carried only as a
            // parameter and does not appear in this development text.
            this.DevelopmentMessage = "Das ausgewählte Strickelement für Schutzreihen enthält keine Variante für die Stricktechnik '1x1'!\nWählen Sie die gewünschte Variante aus und starten Sie die Technikbearbeitung erneut";
        
            // The context is held weakly and so is not kept alive by the message.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PRR_KeVariantError1x1Message"/> class.
        /// </summary>
        /// <param name="Module">The module.</param>
        /// <param name="context">The MessageContext.</param>
        /// <param name="selectionQueryList">The selectionQuery list.</param>
        public PRR_KeVariantError1x1Message(string Module, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.PRR, ProcessUnitProtectionRowsMessageKind.PRR_KeVariantError1x1, false)
        {
        
            this.AddParameter("Module", Module.ToString());
        
            this.Module = Module;

            // This overload always records exactly one pin.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(ControlDataKind?)));

            this.DevelopmentMessage = "Das ausgewählte Strickelement für Schutzreihen enthält keine Variante für die Stricktechnik '1x1'!\nWählen Sie die gewünschte Variante aus und starten Sie die Technikbearbeitung erneut";
        
            this.Context = new WeakReference<object>(context);
            // The selection queries are appended in order, and duplicates are kept.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="PRR_KeVariantError1x1Message"/> class.
        /// </summary>
        /// <param name="Module">The module.</param>
        /// <param name="context">The MessageContext.</param>
        /// <param name="selectionQueryList">The selectionQuery list.</param>
        public PRR_KeVariantError1x1Message(string Module, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions) : base(EvidenceMessageKind.PRR, ProcessUnitProtectionRowsMessageKind.PRR_KeVariantError1x1, false)
        {
        
            this.AddParameter("Module", Module.ToString());
        
            this.Module = Module;

            this.DevelopmentMessage = "Das ausgewählte Strickelement für Schutzreihen enthält keine Variante für die Stricktechnik '1x1'!\nWählen Sie die gewünschte Variante aus und starten Sie die Technikbearbeitung erneut";
        
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // A non-null sequence is copied as given.
            if (pinPositions != null)
            {
               pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
               // A null sequence leaves no pins. Any existing entries are removed as well.
               BackReferencePins.PinPositions.Clear();
            }
        }

        /// <summary>
        /// Gets the module.
        /// </summary>
        public string Module { get; private set; }
    }
    
    /// <summary>
    /// Event raised when Knitting element for protection rows contains no element for all needles (alle Nadeln)
    /// </summary>
    public sealed class PRR_KeVariantErrorAllNeedlesMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PRR_KeVariantErrorAllNeedlesMessage"/> class.
        /// </summary>
        /// <param name="Module">The module.</param>
        /// <param name="context">The MessageContext.</param>
        /// <param name="selectionQuery">The selectionQuery.</param>
        public PRR_KeVariantErrorAllNeedlesMessage(string Module, object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.PRR, ProcessUnitProtectionRowsMessageKind.PRR_KeVariantErrorAllNeedles, false)
        {
        
            // A null Module throws NullReferenceException from ToString() before anything is
            // stored.
            this.AddParameter("Module", Module.ToString());
        
            this.Module = Module;

            // A null position adds no pin.
            if (pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default(ControlDataKind?)));
            }

            // The text contains no placeholder for Module, which travels only as a parameter.
            this.DevelopmentMessage = "Das ausgewählte Strickelement für Schutzreihen enthält keine Variante für die Stricktechnik 'alle Nadeln'!\nWählen Sie die gewünschte Variante aus und starten Sie die Technikbearbeitung erneut";
        
            // The context is held weakly and may be collected before the message is read.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PRR_KeVariantErrorAllNeedlesMessage"/> class.
        /// </summary>
        /// <param name="Module">The module.</param>
        /// <param name="context">The MessageContext.</param>
        /// <param name="selectionQueryList">The selectionQuery list.</param>
        public PRR_KeVariantErrorAllNeedlesMessage(string Module, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.PRR, ProcessUnitProtectionRowsMessageKind.PRR_KeVariantErrorAllNeedles, false)
        {
        
            this.AddParameter("Module", Module.ToString());
        
            this.Module = Module;

            // This overload always adds exactly one pin, with a null control data kind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(ControlDataKind?)));

            this.DevelopmentMessage = "Das ausgewählte Strickelement für Schutzreihen enthält keine Variante für die Stricktechnik 'alle Nadeln'!\nWählen Sie die gewünschte Variante aus und starten Sie die Technikbearbeitung erneut";
        
            this.Context = new WeakReference<object>(context);
            // Every query is appended in enumeration order.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="PRR_KeVariantErrorAllNeedlesMessage"/> class.
        /// </summary>
        /// <param name="Module">The module.</param>
        /// <param name="context">The MessageContext.</param>
        /// <param name="selectionQueryList">The selectionQuery list.</param>
        public PRR_KeVariantErrorAllNeedlesMessage(string Module, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions) : base(EvidenceMessageKind.PRR, ProcessUnitProtectionRowsMessageKind.PRR_KeVariantErrorAllNeedles, false)
        {
        
            this.AddParameter("Module", Module.ToString());
        
            this.Module = Module;

            this.DevelopmentMessage = "Das ausgewählte Strickelement für Schutzreihen enthält keine Variante für die Stricktechnik 'alle Nadeln'!\nWählen Sie die gewünschte Variante aus und starten Sie die Technikbearbeitung erneut";
        
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // Supplied pins are copied unchanged.
            if (pinPositions != null)
            {
               pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
               // A null pinPositions leaves an empty pin list, cleared of any earlier entries too.
               BackReferencePins.PinPositions.Clear();
            }
        }

        /// <summary>
        /// Gets the module.
        /// </summary>
        public string Module { get; private set; }
    }
    
    /// <summary>
    /// Event raised when Knitting element for protection rows contains an unsupported M1plus module
    /// </summary>
    public sealed class PRR_UnsupportedM1ModuleMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PRR_UnsupportedM1ModuleMessage"/> class.
        /// </summary>
        /// <param name="Substitude">The substitude.</param>
        /// <param name="context">The MessageContext.</param>
        /// <param name="selectionQuery">The selectionQuery.</param>
        public PRR_UnsupportedM1ModuleMessage(System.Guid Substitude, object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.PRR, ProcessUnitProtectionRowsMessageKind.PRR_UnsupportedM1Module, false)
        {
        
            // Guid.ToString() uses the default "D" format, 32 hex digits in hyphenated groups, 36
            // characters in all, for example 00000000-0000-0000-0000-000000000001. A Guid cannot
            // be null, so this step cannot throw.
            this.AddParameter("Substitude", Substitude.ToString());
        
            // The Guid value itself is kept on the property, and the parameter holds its formatted
            // string for the {0} placeholder.
            this.Substitude = Substitude;

            // A pin is added only when a position is given.
            if (pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default(ControlDataKind?)));
            }

            // {0} is filled from the single Substitude parameter added above.
            this.DevelopmentMessage = "M1plus module {0} not supported";
        
            // The context is held weakly, so the message does not keep it alive.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PRR_UnsupportedM1ModuleMessage"/> class.
        /// </summary>
        /// <param name="Substitude">The substitude.</param>
        /// <param name="context">The MessageContext.</param>
        /// <param name="selectionQueryList">The selectionQuery list.</param>
        public PRR_UnsupportedM1ModuleMessage(System.Guid Substitude, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.PRR, ProcessUnitProtectionRowsMessageKind.PRR_UnsupportedM1Module, false)
        {
        
            this.AddParameter("Substitude", Substitude.ToString());
        
            this.Substitude = Substitude;

            // The non-nullable position always yields exactly one pin entry.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(ControlDataKind?)));

            this.DevelopmentMessage = "M1plus module {0} not supported";
        
            this.Context = new WeakReference<object>(context);
            // The queries are appended in order, without removing duplicates.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="PRR_UnsupportedM1ModuleMessage"/> class.
        /// </summary>
        /// <param name="Substitude">The substitude.</param>
        /// <param name="context">The MessageContext.</param>
        /// <param name="selectionQueryList">The selectionQuery list.</param>
        public PRR_UnsupportedM1ModuleMessage(System.Guid Substitude, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions) : base(EvidenceMessageKind.PRR, ProcessUnitProtectionRowsMessageKind.PRR_UnsupportedM1Module, false)
        {
        
            this.AddParameter("Substitude", Substitude.ToString());
        
            this.Substitude = Substitude;

            this.DevelopmentMessage = "M1plus module {0} not supported";
        
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // A non-null sequence is copied entry by entry, keeping each entry's nullable X.
            if (pinPositions != null)
            {
               pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
               // With null, the pin list is emptied, including entries already present.
               BackReferencePins.PinPositions.Clear();
            }
        }

        /// <summary>
        /// Gets the substitude.
        /// </summary>
        public System.Guid Substitude { get; private set; }
    }
    #endregion // ProcessUnitProtectionRows
}
