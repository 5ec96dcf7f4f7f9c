/*
 * Builds evidence messages for two check stages, tagged IBO and KIS. Each class is a sealed
 * EvidenceMessage whose constructor passes a fixed stage kind, a message kind and a boolean flag
 * to the base. It then fills some of the inherited members: named parameters, back-reference pins,
 * selection queries, a weakly held context and a development text with numbered placeholders. The
 * overloads of a class differ only in how pin positions arrive: as one optional position, one
 * required position, or a sequence of (x, y, control data kind) tuples. Instances share no state,
 * and nothing has to be called after construction.
 */
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Holds the element name and search attributes twice: as typed properties and as named message
    /// parameters, so either form can be read later.
    /// </summary>
    public sealed class IBO_NotAllPositionsMatchedMessage : Phx.Components.Infrastructure.EvidenceMessage
    {
        #region public properties

        /// <summary>
        /// Holds the same value passed as the keName parameter; the private setter means only the
        /// constructors assign it.
        /// </summary>
        public string keName { get; private set; }

        public string Suchattribute { get; private set; }

        #endregion public properties

        #region override constructors

        /// <summary>
        /// This overload takes a single selection query and an optional pin. A null pinPosition
        /// records no pin, but the query is added even when it is null.
        /// </summary>
        public IBO_NotAllPositionsMatchedMessage(string keName, string Suchattribute, object context, string selectionQuery, Phx.Components.Data.Position<uint>? pinPosition)
            :
            base(EvidenceMessageKind.IBO, ProcessUnitIntarsiaBorderMessageKind.IBO_NotAllPositionsMatched, true)
        {
            // Calling ToString on a null keName or Suchattribute throws a NullReferenceException,
            // so both must be non-null. For a non-null string, ToString returns the same value.
            this.AddParameter("keName", keName.ToString());
            this.AddParameter("Suchattribute", Suchattribute.ToString());

            this.keName = keName;
            this.Suchattribute = Suchattribute;

            // Only a present position becomes a pin; for example, a position of (3, 12) is stored
            // as the tuple (3, 12, null), with no control data kind.
            if (pinPosition.HasValue)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            // The {0} and {1} placeholders follow the order in which keName and Suchattribute were
            // added as parameters above.
            this.DevelopmentMessage = "Nicht zu allen Positionen konnte eine passende Nadelbelegung gefunden werden. Bitte Kachel kontrollieren. Modul: {0}. Suchattribute der verwendeten Kachel: {1}";
            // A WeakReference lets the garbage collector reclaim the context even while this
            // message is alive, so a reader has to check TryGetTarget before using it.
            this.Context = new WeakReference<object>(context);

            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// This overload takes several selection queries and a required pin, which is recorded
        /// every time, with a null control data kind.
        /// </summary>
        public IBO_NotAllPositionsMatchedMessage(string keName, string Suchattribute, object context, IEnumerable<string> selectionQueryList, Phx.Components.Data.Position<uint> pinPosition)
            :
            base(EvidenceMessageKind.IBO, ProcessUnitIntarsiaBorderMessageKind.IBO_NotAllPositionsMatched, true)
        {
            this.AddParameter("keName", keName.ToString());
            this.AddParameter("Suchattribute", Suchattribute.ToString());

            this.keName = keName;
            this.Suchattribute = Suchattribute;

            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Nicht zu allen Positionen konnte eine passende Nadelbelegung gefunden werden. Bitte Kachel kontrollieren. Modul: {0}. Suchattribute der verwendeten Kachel: {1}";
            this.Context = new WeakReference<object>(context);

            // Queries are appended in the order the sequence yields them, after the pin has
            // already been stored.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// This overload takes pins as full tuples, so each pin keeps the control data kind it was
        /// given instead of receiving null.
        /// </summary>
        public IBO_NotAllPositionsMatchedMessage(string keName, string Suchattribute, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, Phx.Components.Data.PatternData.State.ControlDataKind? cdk)> pinPositions)
            :
            base(EvidenceMessageKind.IBO, ProcessUnitIntarsiaBorderMessageKind.IBO_NotAllPositionsMatched, true)
        {
            this.AddParameter("keName", keName.ToString());
            this.AddParameter("Suchattribute", Suchattribute.ToString());

            this.keName = keName;
            this.Suchattribute = Suchattribute;

            this.DevelopmentMessage = "Nicht zu allen Positionen konnte eine passende Nadelbelegung gefunden werden. Bitte Kachel kontrollieren. Modul: {0}. Suchattribute der verwendeten Kachel: {1}";
            this.Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // A null pin sequence clears the pin list, so the message ends up with no pins instead
            // of failing. An empty sequence adds nothing and keeps any existing entries.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }

        #endregion override constructors
    }

    /// <summary>
    /// Follows the same three-overload pattern as the class above, but keName is its only
    /// parameter, so its text uses only the {0} placeholder.
    /// </summary>
    public sealed class IBO_WeftYarnAndWeftFixRowsProblemMessage : Phx.Components.Infrastructure.EvidenceMessage
    {
        #region public properties

        public string keName { get; private set; }

        #endregion public properties

        #region override constructors

        /// <summary>
        /// Takes an optional pin and one selection query; a missing position records no pin, and
        /// the query is added as given.
        /// </summary>
        public IBO_WeftYarnAndWeftFixRowsProblemMessage(string keName, object context, string selectionQuery, Phx.Components.Data.Position<uint>? pinPosition)
            :
            base(EvidenceMessageKind.IBO, ProcessUnitIntarsiaBorderMessageKind.IBO_WeftYarnAndWeftFixRowsProblem, true)
        {
            // keName must be non-null, because ToString is called on it before anything else is
            // stored.
            this.AddParameter("keName", keName.ToString());

            this.keName = keName;

            // The nullable position is unwrapped only when it has a value; the stored tuple always
            // has a null control data kind.
            if (pinPosition.HasValue)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            this.DevelopmentMessage = "Schussfaden Einlegereihen und Schussfaden Fixierreihen dürfen nicht durch mehrreihige Strickelemente voneinander getrennt werden. Modul: {0}";
            this.Context = new WeakReference<object>(context);

            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// The required pin is stored unconditionally, so this overload always leaves exactly one
        /// pin added by the constructor.
        /// </summary>
        public IBO_WeftYarnAndWeftFixRowsProblemMessage(string keName, object context, IEnumerable<string> selectionQueryList, Phx.Components.Data.Position<uint> pinPosition)
            :
            base(EvidenceMessageKind.IBO, ProcessUnitIntarsiaBorderMessageKind.IBO_WeftYarnAndWeftFixRowsProblem, true)
        {
            this.AddParameter("keName", keName.ToString());

            this.keName = keName;

            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Schussfaden Einlegereihen und Schussfaden Fixierreihen dürfen nicht durch mehrreihige Strickelemente voneinander getrennt werden. Modul: {0}";
            this.Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Pins from the tuple sequence are copied in order with their own x, y and control data
        /// kind.
        /// </summary>
        public IBO_WeftYarnAndWeftFixRowsProblemMessage(string keName, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, Phx.Components.Data.PatternData.State.ControlDataKind? cdk)> pinPositions)
            :
            base(EvidenceMessageKind.IBO, ProcessUnitIntarsiaBorderMessageKind.IBO_WeftYarnAndWeftFixRowsProblem, true)
        {
            this.AddParameter("keName", keName.ToString());

            this.keName = keName;

            this.DevelopmentMessage = "Schussfaden Einlegereihen und Schussfaden Fixierreihen dürfen nicht durch mehrreihige Strickelemente voneinander getrennt werden. Modul: {0}";
            this.Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // When pinPositions is null, the pin list is emptied rather than left with whatever it
            // already held.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }

        #endregion override constructors
    }

    /// <summary>
    /// Carries no name or search attributes, so no constructor adds parameters, and its text has no
    /// placeholders to fill.
    /// </summary>
    public sealed class IBO_NotEnoughPositionsForIntarsiaBindingEntryMessage : Phx.Components.Infrastructure.EvidenceMessage
    {
        #region override constructors

        /// <summary>
        /// A null pinPosition adds no pin; the selection query is appended regardless.
        /// </summary>
        public IBO_NotEnoughPositionsForIntarsiaBindingEntryMessage(object context, string selectionQuery, Phx.Components.Data.Position<uint>? pinPosition)
            :
            base(EvidenceMessageKind.IBO, ProcessUnitIntarsiaBorderMessageKind.IBO_NotEnoughPositionsForIntarsiaBindingEntry, true)
        {
            if (pinPosition.HasValue)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            this.DevelopmentMessage = "Nicht genügend Platz, um Intarsiabindung einzutragen";
            this.Context = new WeakReference<object>(context);

            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// The position is converted to a tuple with its X and Y and a null control data kind.
        /// </summary>
        public IBO_NotEnoughPositionsForIntarsiaBindingEntryMessage(object context, IEnumerable<string> selectionQueryList, Phx.Components.Data.Position<uint> pinPosition)
            :
            base(EvidenceMessageKind.IBO, ProcessUnitIntarsiaBorderMessageKind.IBO_NotEnoughPositionsForIntarsiaBindingEntry, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Nicht genügend Platz, um Intarsiabindung einzutragen";
            this.Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Unlike the two overloads above, this one records no single position; pins come only from
        /// the tuple sequence.
        /// </summary>
        public IBO_NotEnoughPositionsForIntarsiaBindingEntryMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, Phx.Components.Data.PatternData.State.ControlDataKind? cdk)> pinPositions)
            :
            base(EvidenceMessageKind.IBO, ProcessUnitIntarsiaBorderMessageKind.IBO_NotEnoughPositionsForIntarsiaBindingEntry, true)
        {
            this.DevelopmentMessage = "Nicht genügend Platz, um Intarsiabindung einzutragen";
            this.Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // A null sequence clears the pins instead of throwing; otherwise each tuple is added
            // unchanged.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }

        #endregion override constructors
    }

    /// <summary>
    /// Neither overload sets Context or adds selection queries; the message carries only the name
    /// parameter and the pins.
    /// </summary>
    public sealed class IBO_KeRegionNotFoundMessage : Phx.Components.Infrastructure.EvidenceMessage
    {
        #region public properties

        public string keName { get; private set; }

        #endregion public properties

        #region constructor

        /// <summary>
        /// Records exactly one pin built from the given position.
        /// </summary>
        public IBO_KeRegionNotFoundMessage(
            string keName, Phx.Components.Data.Position<uint> pinPosition)
            :
            base(EvidenceMessageKind.IBO, ProcessUnitIntarsiaBorderMessageKind.IBO_KeRegionNotFound, true)
        {
            this.AddParameter("keName", keName.ToString());

            this.keName = keName;

            // For the nullable control data kind, default is null, so this produces the same tuple
            // shape as the null literal used in other classes.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            this.DevelopmentMessage = "Variant in knitting element '{0}' not found!";
        }
        /// <summary>
        /// This overload takes its pins from a tuple sequence, and a null sequence leaves the pin
        /// list cleared.
        /// </summary>
        public IBO_KeRegionNotFoundMessage(
            string keName, IEnumerable<(uint? x, uint y, Phx.Components.Data.PatternData.State.ControlDataKind? cdk)> pinPositions)
            :
            base(EvidenceMessageKind.IBO, ProcessUnitIntarsiaBorderMessageKind.IBO_KeRegionNotFound, true)
        {
            // keName must be non-null, because of the ToString call.
            this.AddParameter("keName", keName.ToString());

            this.keName = keName;

            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();

            this.DevelopmentMessage = "Variant in knitting element '{0}' not found!";
        }

        #endregion constructor
    }

    /// <summary>
    /// Same shape as IBO_KeRegionNotFoundMessage, but its base call passes false where most classes
    /// here pass true.
    /// </summary>
    public sealed class IBO_KeWrongFabricTypeMessage : Phx.Components.Infrastructure.EvidenceMessage
    {
        #region public properties

        public string keName { get; private set; }

        #endregion public properties

        #region constructor

        /// <summary>
        /// The single position becomes one pin with a default, meaning null, control data kind.
        /// </summary>
        public IBO_KeWrongFabricTypeMessage(
            string keName, Phx.Components.Data.Position<uint> pinPosition)
            :
            base(EvidenceMessageKind.IBO, ProcessUnitIntarsiaBorderMessageKind.IBO_KeWrongFabricType, false)
        {
            this.AddParameter("keName", keName.ToString());

            this.keName = keName;

            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            this.DevelopmentMessage = "Strickelement '{0}' entspricht nicht der aktuellen Musterart";
        }
        /// <summary>
        /// A null pinPositions empties the pin list; otherwise every tuple is appended in sequence
        /// order.
        /// </summary>
        public IBO_KeWrongFabricTypeMessage(
            string keName, IEnumerable<(uint? x, uint y, Phx.Components.Data.PatternData.State.ControlDataKind? cdk)> pinPositions)
            :
            base(EvidenceMessageKind.IBO, ProcessUnitIntarsiaBorderMessageKind.IBO_KeWrongFabricType, false)
        {
            // keName must not be null, since ToString is called on it before the property is
            // assigned.
            this.AddParameter("keName", keName.ToString());

            this.keName = keName;

            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();

            this.DevelopmentMessage = "Strickelement '{0}' entspricht nicht der aktuellen Musterart";
        }

        #endregion constructor
    }

    /// <summary>
    /// Has the same two-overload layout as the two classes before it: a name parameter and pins
    /// only, with no context and no selection queries.
    /// </summary>
    public sealed class IBO_KeLocalizeFailedMessage : Phx.Components.Infrastructure.EvidenceMessage
    {
        #region public properties

        public string keName { get; private set; }

        #endregion public properties

        #region constructor

        /// <summary>
        /// The position is stored as one pin; for example, (0, 4) becomes (0, 4, null).
        /// </summary>
        public IBO_KeLocalizeFailedMessage(
            string keName, Phx.Components.Data.Position<uint> pinPosition)
            :
            base(EvidenceMessageKind.IBO, ProcessUnitIntarsiaBorderMessageKind.IBO_KeLocalizeFailed, true)
        {
            this.AddParameter("keName", keName.ToString());

            this.keName = keName;

            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            this.DevelopmentMessage = "Knitting element '{0}' could not be localized!";
        }
        /// <summary>
        /// Copies tuple pins one by one, and a null sequence clears the list instead.
        /// </summary>
        public IBO_KeLocalizeFailedMessage(
            string keName, IEnumerable<(uint? x, uint y, Phx.Components.Data.PatternData.State.ControlDataKind? cdk)> pinPositions)
            :
            base(EvidenceMessageKind.IBO, ProcessUnitIntarsiaBorderMessageKind.IBO_KeLocalizeFailed, true)
        {
            this.AddParameter("keName", keName.ToString());

            this.keName = keName;


            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();

            this.DevelopmentMessage = "Knitting element '{0}' could not be localized!";
        }

        #endregion constructor
    }

    #region KIS

    /// <summary>
    /// The only KIS message here without a name. It takes pins alone, adds no parameters, context
    /// or queries, and passes false as the base flag.
    /// </summary>
    public sealed class KIS_KeNotInDbMessage : Phx.Components.Infrastructure.EvidenceMessage
    {
        #region constructor

        public KIS_KeNotInDbMessage(
            Phx.Components.Data.Position<uint> pinPosition)
            :
            base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_KeNotInDb, false)
        {
            // The single position becomes one pin whose control data kind is the default null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            this.DevelopmentMessage = "Es wurde kein Strickelement für Einstricken vor Anfang gefunden.";
        }
        /// <summary>
        /// This overload takes a tuple sequence of pins instead of a single position.
        /// </summary>
        public KIS_KeNotInDbMessage(
            IEnumerable<(uint? x, uint y, Phx.Components.Data.PatternData.State.ControlDataKind? cdk)> pinPositions)
            :
            base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_KeNotInDb, false)
        {
            // A null sequence leaves the pin list cleared; otherwise each tuple is appended in
            // order.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();

            this.DevelopmentMessage = "Es wurde kein Strickelement für Einstricken vor Anfang gefunden.";
        }

        #endregion constructor
    }

    /// <summary>
    /// The KIS counterpart of the three-overload pattern: keName plus context, selection queries
    /// and pins, with the base flag set to true.
    /// </summary>
    public sealed class KIS_WrongCarriageDirInKeMessage : Phx.Components.Infrastructure.EvidenceMessage
    {
        #region public properties

        public string keName { get; private set; }

        #endregion public properties

        #region override constructors

        /// <summary>
        /// Takes an optional pin and one query; a null position adds no pin, while the query is
        /// added as given, including null.
        /// </summary>
        public KIS_WrongCarriageDirInKeMessage(string keName, object context, string selectionQuery, Phx.Components.Data.Position<uint>? pinPosition)
            :
            base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_WrongCarriageDirInKe, true)
        {
            // keName must be non-null for this ToString call, and the {0} placeholder in the text
            // below lines up with it.
            this.AddParameter("keName", keName.ToString());

            this.keName = keName;

            if (pinPosition.HasValue)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            this.DevelopmentMessage = "Die Schlittenrichtung im Muster und in der Referenzreihe im Strickelement ist unterschiedlich. Das Strickelement {0} kann deshalb nicht eingesetzt werden. Vermutliche Ursache für das Problem: falsche Grundstellungsseite für einen Bundfadenführer";
            // The context is held weakly, so it may already be collected when the message is read
            // later.
            this.Context = new WeakReference<object>(context);

            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Takes a required pin, which is always stored, and several queries that are appended
        /// after it.
        /// </summary>
        public KIS_WrongCarriageDirInKeMessage(string keName, object context, IEnumerable<string> selectionQueryList, Phx.Components.Data.Position<uint> pinPosition)
            :
            base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_WrongCarriageDirInKe, true)
        {
            this.AddParameter("keName", keName.ToString());

            this.keName = keName;

            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Die Schlittenrichtung im Muster und in der Referenzreihe im Strickelement ist unterschiedlich. Das Strickelement {0} kann deshalb nicht eingesetzt werden. Vermutliche Ursache für das Problem: falsche Grundstellungsseite für einen Bundfadenführer";
            this.Context = new WeakReference<object>(context);

            // Every query from the sequence is added, in enumeration order.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Tuple overload: pins keep the control data kind supplied by the caller instead of a null
        /// one.
        /// </summary>
        public KIS_WrongCarriageDirInKeMessage(string keName, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, Phx.Components.Data.PatternData.State.ControlDataKind? cdk)> pinPositions)
            :
            base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_WrongCarriageDirInKe, true)
        {
            this.AddParameter("keName", keName.ToString());

            this.keName = keName;

            this.DevelopmentMessage = "Die Schlittenrichtung im Muster und in der Referenzreihe im Strickelement ist unterschiedlich. Das Strickelement {0} kann deshalb nicht eingesetzt werden. Vermutliche Ursache für das Problem: falsche Grundstellungsseite für einen Bundfadenführer";
            this.Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // When pinPositions is null, the pin list is cleared, so the message carries no pins
            // at all.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }

        #endregion override constructors
    }

    #endregion KIS
}
