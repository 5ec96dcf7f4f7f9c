/*
 * Defines the FIX evidence messages for border fixation. They cover no tile with the needed
 * carriage direction and side, no matching row, and a knitting element that cannot be localized,
 * is invalid, has the wrong fabric type or is not found, plus a variant missing from an element.
 * Every constructor hands a fixed kind pair and flag to EvidenceMessage, then fills inherited
 * state: named parameters via AddParameter, pin back-references and the development text. For the
 * tile and row messages it also stores a weak context reference and selection queries. Each
 * message has overloads for one pin position or a sequence of (X, Y, ControlData) tuples, and a
 * single position is stored with a null ControlData.
 */
using System;
using System.Collections.Generic;
using Phx.Components;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Keine freie Kachel gefunden fuer Saum mit Schlitten-Ausrichtung gefunden
    /// </summary>
    public sealed class FIX_NoTileFoundMessage : EvidenceMessage
    {
        #region Constructor

        /// <summary>
        /// The pin is added only when pinPosition has a value, so passing null yields a message
        /// with a selection back-reference but no pin. Name is read with ToString before anything
        /// is stored, so a null Name throws NullReferenceException.
        /// </summary>
        public FIX_NoTileFoundMessage(string Name, object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.FIX, ProcessUnitBorderFixationMessageKind.FIX_NoTileFound, false)
        {
            AddParameter("Name", Name.ToString());
            this.Name = Name;

            if (pinPosition.HasValue)
                base.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            DevelopmentMessage = "Keine Kachel mit benötigter Schlittenrichtung und Seite gefunden! Das Modul wurde nicht eingesetzt";

            // A WeakReference does not keep the context alive; after collection TryGetTarget
            // returns false, so consumers must handle a vanished context.
            Context = new System.WeakReference<object>(context);
            // The single query is added without any check on its content.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Keine freie Kachel gefunden fuer Saum mit Schlitten-Ausrichtung gefunden
        /// </summary>
        public FIX_NoTileFoundMessage(string Name, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.FIX, ProcessUnitBorderFixationMessageKind.FIX_NoTileFound, false)
        {
            AddParameter("Name", Name.ToString());
            this.Name = Name;

            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Keine Kachel mit benötigter Schlittenrichtung und Seite gefunden! Das Modul wurde nicht eingesetzt";

            Context = new System.WeakReference<object>(context);
            // Queries keep their enumeration order in SelectionQueries.
            selectionQueryList.ForEach((a) => BackReferenceStateSelections.SelectionQueries.Add(a));
        }


        /// <summary>
        /// Keine freie Kachel gefunden fuer Saum mit Schlitten-Ausrichtung gefunden
        /// </summary>
        public FIX_NoTileFoundMessage(string Name, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(EvidenceMessageKind.FIX, ProcessUnitBorderFixationMessageKind.FIX_NoTileFound, false)
        {
            AddParameter("Name", Name.ToString());
            this.Name = Name;

            DevelopmentMessage = "Keine Kachel mit benötigter Schlittenrichtung und Seite gefunden! Das Modul wurde nicht eingesetzt";

            Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach((a) => BackReferenceStateSelections.SelectionQueries.Add(a));
            // Tuples are appended as given, keeping any ControlData. A null sequence appends
            // nothing and the pin list is then cleared, leaving the message without pin
            // references.
            pinPositions?.ForEach(a => BackReferencePins.PinPositions.Add(a));
            if (pinPositions is null) BackReferencePins.PinPositions.Clear();
        }


        #endregion

        #region public Properties

        /// <summary>
        /// Name is kept both as this typed property and as the string parameter "Name". The private
        /// setter fixes it after construction.
        /// </summary>
        public string Name { get; private set; }

        #endregion
    }

    /// <summary>
    /// Keine Matching-Reihe im Modul gefunden
    /// </summary>
    public sealed class FIX_NoMatchingRowsMessage : EvidenceMessage
    {
        #region Constructor

        /// <summary>
        /// Mirrors the first FIX_NoTileFoundMessage constructor and differs only in its kind and
        /// development text. A null pinPosition leaves the pin list untouched.
        /// </summary>
        public FIX_NoMatchingRowsMessage(string Name, object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.FIX, ProcessUnitBorderFixationMessageKind.FIX_NoMatchingRows, false)
        {
            AddParameter("Name", Name.ToString());
            this.Name = Name;

            if (pinPosition.HasValue)
                base.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            DevelopmentMessage = "Keine Matching-Reihe im Modul gefunden! Das Modul wurde nicht eingesetzt";

            Context = new System.WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Keine Matching-Reihe im Modul gefunden
        /// </summary>
        public FIX_NoMatchingRowsMessage(string Name, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.FIX, ProcessUnitBorderFixationMessageKind.FIX_NoMatchingRows, false)
        {
            AddParameter("Name", Name.ToString());
            this.Name = Name;

            // One pin is added unconditionally, with a null ControlData because a plain position
            // carries none.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Keine Matching-Reihe im Modul gefunden! Das Modul wurde nicht eingesetzt";

            Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach((a) => BackReferenceStateSelections.SelectionQueries.Add(a));
        }


        /// <summary>
        /// Keine Matching-Reihe im Modul gefunden
        /// </summary>
        public FIX_NoMatchingRowsMessage(string Name, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(EvidenceMessageKind.FIX, ProcessUnitBorderFixationMessageKind.FIX_NoMatchingRows, false)
        {
            AddParameter("Name", Name.ToString());
            this.Name = Name;

            DevelopmentMessage = "Keine Matching-Reihe im Modul gefunden! Das Modul wurde nicht eingesetzt";

            Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach((a) => BackReferenceStateSelections.SelectionQueries.Add(a));
            // A null pinPositions ends with an empty pin list. An empty sequence adds nothing and
            // clears nothing.
            pinPositions?.ForEach(a => BackReferencePins.PinPositions.Add(a));
            if (pinPositions is null) BackReferencePins.PinPositions.Clear();
        }


        #endregion

        #region public Properties

        public string Name { get; private set; }

        #endregion
    }


    /// <summary>
    /// Strickelement konnte nicht lokalisiert werden
    /// </summary>
    public sealed class FIX_LocalizingErrorMessage : EvidenceMessage
    {
        #region Constructor
        /// <summary>
        /// Unlike the tile and row messages, this one takes no context or selection queries and
        /// passes true as the third base argument. Only the module parameter and the pin identify
        /// the problem.
        /// </summary>
        public FIX_LocalizingErrorMessage(string Module, Position<uint> pinPosition
            )
            : base(EvidenceMessageKind.FIX, ProcessUnitBorderFixationMessageKind.FIX_LocalizingError, true)
        {
            AddParameter("Module", Module.ToString());

            this.Module = Module;

            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // The text holds one placeholder {0}, and Module is the only parameter this class
            // adds.
            DevelopmentMessage = "Knitting element ‘{0}’ could not be localized!";
        }

        public FIX_LocalizingErrorMessage(string Module, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions
            )
            : base(EvidenceMessageKind.FIX, ProcessUnitBorderFixationMessageKind.FIX_LocalizingError, true)
        {
            AddParameter("Module", Module.ToString());

            this.Module = Module;

            // A null sequence adds nothing and then clears the pin list.
            pinPositions?.ForEach(a => BackReferencePins.PinPositions.Add(a));
            if (pinPositions is null) BackReferencePins.PinPositions.Clear();
            DevelopmentMessage = "Knitting element ‘{0}’ could not be localized!";
        }
        #endregion

        #region public Properties
        /// <summary>
        /// Set once in the constructor, with the same value as the "Module" parameter.
        /// </summary>
        public string Module { get; private set; }

        #endregion


    }

    /// <summary>
    /// FIX_IvalidKnittingElement
    /// </summary>
    public sealed class FIX_IvalidKnittingElementMessage : EvidenceMessage
    {
        #region Constructor
        /// <summary>
        /// Same shape as FIX_LocalizingErrorMessage, but keyed by the FIX_IvalidKnittingElement
        /// kind. It stores the name under the parameter key "ModuleName" rather than "Module".
        /// </summary>
        public FIX_IvalidKnittingElementMessage(string ModuleName, Position<uint> pinPosition
            )
            : base(EvidenceMessageKind.FIX, ProcessUnitBorderFixationMessageKind.FIX_IvalidKnittingElement, true)
        {
            AddParameter("ModuleName", ModuleName.ToString());

            this.ModuleName = ModuleName;

            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Knitting element ‘{0}’ is invalid!";
        }

        public FIX_IvalidKnittingElementMessage(string ModuleName, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions
            )
            : base(EvidenceMessageKind.FIX, ProcessUnitBorderFixationMessageKind.FIX_IvalidKnittingElement, true)
        {
            AddParameter("ModuleName", ModuleName.ToString());

            this.ModuleName = ModuleName;

            pinPositions?.ForEach(a => BackReferencePins.PinPositions.Add(a));
            if (pinPositions is null) BackReferencePins.PinPositions.Clear();
            DevelopmentMessage = "Knitting element ‘{0}’ is invalid!";
        }
        #endregion

        #region public Properties
        public string ModuleName { get; private set; }

        #endregion
    }
    /// <summary>
    /// Strickelement passt nicht zum aktuellen Mustertyp
    /// </summary>
    public sealed class FIX_WrongFabricTypeMessage : EvidenceMessage
    {
        #region Constructor

        /// <summary>
        /// Strickelement passt nicht zum aktuellen Mustertyp
        /// </summary>
        public FIX_WrongFabricTypeMessage(string Module, Position<uint> pinPosition
            )
            : base(EvidenceMessageKind.FIX, ProcessUnitBorderFixationMessageKind.FIX_WrongFabricType, false)
        {
            // Passes false as the third base argument. The localizing, invalid, not-found and
            // variant messages in this group pass true. The parameter key is "Module".
            AddParameter("Module", Module.ToString());
            this.Module = Module;

            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Knitting element ‘{0}’ does not conform to the current pattern type!";
        }

        public FIX_WrongFabricTypeMessage(string Module, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions
            )
            : base(EvidenceMessageKind.FIX, ProcessUnitBorderFixationMessageKind.FIX_WrongFabricType, false)
        {
            AddParameter("Module", Module.ToString());
            this.Module = Module;

            pinPositions?.ForEach(a => BackReferencePins.PinPositions.Add(a));
            if (pinPositions is null) BackReferencePins.PinPositions.Clear();
            DevelopmentMessage = "Knitting element ‘{0}’ does not conform to the current pattern type!";
        }
        #endregion

        #region public Properties
        public string Module { get; private set; }

        #endregion
    }


    /// <summary>
    /// Strickelement fuer Saumfixierung nicht gefunden
    /// </summary>
    public sealed class FIX_KnittingElementNotFoundMessage : EvidenceMessage
    {
        #region Constructor
        /// <summary>
        /// Takes only pin data: no name, parameters or context, and its development text has no
        /// placeholder.
        /// </summary>
        public FIX_KnittingElementNotFoundMessage(Position<uint> pinPosition
            )
            : base(EvidenceMessageKind.FIX, ProcessUnitBorderFixationMessageKind.FIX_KnittingElementNotFound, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Knitting element for border fixation not found!";
        }

        public FIX_KnittingElementNotFoundMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions
            )
            : base(EvidenceMessageKind.FIX, ProcessUnitBorderFixationMessageKind.FIX_KnittingElementNotFound, true)
        {
            pinPositions?.ForEach(a => BackReferencePins.PinPositions.Add(a));
            if (pinPositions is null) BackReferencePins.PinPositions.Clear();
            DevelopmentMessage = "Knitting element for border fixation not found!";
        }
        #endregion


    }


    /// <summary>
    /// Fehlende Variante im Modul
    /// </summary>
    public sealed class FIX_RegionNotFoundMessage : EvidenceMessage
    {
        #region Constructor
        /// <summary>
        /// The text reports a missing variant in the element given by Module, which is added as the
        /// single parameter "Module".
        /// </summary>
        public FIX_RegionNotFoundMessage(string Module, Position<uint> pinPosition
            )
            : base(EvidenceMessageKind.FIX, ProcessUnitBorderFixationMessageKind.FIX_RegionNotFound, true)
        {
            AddParameter("Module", Module.ToString());
            this.Module = Module;

            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Variant in knitting element ‘{0}’ not found!";
        }

        public FIX_RegionNotFoundMessage(string Module, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions
            )
            : base(EvidenceMessageKind.FIX, ProcessUnitBorderFixationMessageKind.FIX_RegionNotFound, true)
        {
            AddParameter("Module", Module.ToString());
            this.Module = Module;

            // With null pinPositions nothing is appended and the pin list is cleared afterwards.
            pinPositions?.ForEach(a => BackReferencePins.PinPositions.Add(a));
            if (pinPositions is null) BackReferencePins.PinPositions.Clear();
            DevelopmentMessage = "Variant in knitting element ‘{0}’ not found!";
        }
        #endregion

        #region public Properties
        public string Module { get; private set; }

        #endregion


    }
}
