/*
 * Defines two BIO evidence messages for binding-off problems: a module that is invalid and will
 * not be used, and a binding-off module placed where knitting needle actions are missing. Each
 * constructor passes a fixed kind pair and flag to EvidenceMessage. It then fills the inherited
 * pin back-references and development text and, where present, a named parameter, a weak context
 * reference and selection queries. Overloads differ only in whether pins arrive as one position or
 * as a sequence of (X, Y, ControlData) tuples.
 */
using System;
using System.Collections.Generic;
using Phx.Components;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Schwerwiegende Fehler, die im BoundOff (Abkettler) auftreten
    /// </summary>
    public sealed class BIO_InvalidKnittingElementMessage : EvidenceMessage
    {
        #region Constructor
        /// <summary>
        /// Builds the message for one pin, stored as X and Y with a null ControlData. ModuleName
        /// must not be null, because ToString is called on it before anything is stored.
        /// </summary>
        public BIO_InvalidKnittingElementMessage(string ModuleName, Position<uint> pinPosition
            )
            : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_InvalidKnittingElement, true)
        {
            AddParameter("ModuleName", ModuleName.ToString());
            this.ModuleName = ModuleName;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Module \"{0}\" is invalid and will not be used.";
        }

        public BIO_InvalidKnittingElementMessage(string ModuleName, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions
            )
            : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_InvalidKnittingElement, true)
        {
            AddParameter("ModuleName", ModuleName.ToString());
            this.ModuleName = ModuleName;
            // Appends every given tuple in order, keeping its ControlData. A null sequence appends
            // nothing and the pin list is then cleared, so the message carries no pin references.
            pinPositions?.ForEach(a => BackReferencePins.PinPositions.Add(a));
            if (pinPositions is null) BackReferencePins.PinPositions.Clear();
            DevelopmentMessage = "Module \"{0}\" is invalid and will not be used.";
        }
        #endregion

        #region public Properties
        public string ModuleName { get; private set; }

        #endregion


    }

    /// <summary>
    /// Kettelreihen-Modul eingesetzt auf strickender Nadel
    /// </summary>
    public sealed class BIO_MissingKnittingActionsMessage : EvidenceMessage
    {
        #region Constructor
        /// <summary>
        /// A pinPosition without a value leaves the pin list untouched. This message adds no
        /// parameters, and its development text has no placeholder.
        /// </summary>
        public BIO_MissingKnittingActionsMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_MissingKnittingActions, false)
        {
            if (pinPosition.HasValue)
                base.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            DevelopmentMessage = "Abkettelmodule können nur auf strickende Nadelaktionen eingesetzt werden!";

            // A WeakReference does not keep the context alive, so a reader must handle
            // TryGetTarget returning false once the context has been collected.
            Context = new System.WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public BIO_MissingKnittingActionsMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_MissingKnittingActions, false)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Abkettelmodule können nur auf strickende Nadelaktionen eingesetzt werden!";

            Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach((a) => BackReferenceStateSelections.SelectionQueries.Add(a));
        }

        /// <summary>
        /// Kettelreihen-Modul eingesetzt auf strickender Nadel
        /// </summary>
        public BIO_MissingKnittingActionsMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_MissingKnittingActions, false)
        {
            DevelopmentMessage = "Abkettelmodule können nur auf strickende Nadelaktionen eingesetzt werden!";

            Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach((a) => BackReferenceStateSelections.SelectionQueries.Add(a));
            pinPositions?.ForEach((a) => BackReferencePins.PinPositions.Add(a));
            if (pinPositions is null) BackReferencePins.PinPositions.Clear();
        }
        #endregion


    }

}
