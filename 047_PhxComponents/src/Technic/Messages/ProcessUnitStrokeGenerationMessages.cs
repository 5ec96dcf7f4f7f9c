using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using Phx.Extensions;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Definiert die Meldung STG_TransferFromAndToAddionalBedIsWrongMessage, welche angibt,
    /// dass mindestens ein Umhängeblock -aufwärts oder -abwärts- nicht korrekt aufgebaut wurde.
    /// </summary>
    public sealed class STG_TransferFromAndToAddionalBedIsWrongMessage : EvidenceMessage
    {
        /// <summary>
        /// Erzeugt eine Instanz.
        /// </summary>
        /// <param name="context">Der Kontext der Meldung.</param>
        /// <param name="selectionQuery"><see cref="SynchronizedStateElementSelectionQueryMessageExtension.SelectionQueries"/></param>
        /// <param name="pinPosition"><see cref="SynchronizedStateElementSelectionQueryMessageExtension.PinPositions"/></param>
        public STG_TransferFromAndToAddionalBedIsWrongMessage(object context,
                                                              string selectionQuery,
                                                              Position<uint>? pinPosition)
            : base(EvidenceMessageKind.STG,
                   ProcessUnitStrokeGenerationMessageKind.STG_TransferFromAndToAddionalBedIsWrong,
                   true)
        {
            // Position<uint>? is a nullable value, so a missing position leaves the message
            // without any pin rather than adding one at a default position.
            if (pinPosition != null)
            {
                // A single position never carries a control data kind, so the third element of the
                // tuple is always null here.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            // The same text appears in all three overloads of this message; a change to the
            // wording has to be made in each of them.
            DevelopmentMessage = "Die Umhängeaktionen auf ein Zusatzbett hinauf und vom Zusatzbett herunter sind nicht korrekt.";
            // Held only weakly, so the message never keeps the context object alive. Once the
            // context has been collected, TryGetTarget on this reference returns false, and
            // anything reading the context has to cope with that.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Erzeugt eine Instanz.
        /// </summary>
        /// <param name="context">Der Kontext der Meldung.</param>
        /// <param name="selectionQueryList"><see cref="SynchronizedStateElementSelectionQueryMessageExtension.SelectionQueries"/></param>
        /// <param name="pinPosition"><see cref="SynchronizedStateElementSelectionQueryMessageExtension.PinPositions"/></param>
        public STG_TransferFromAndToAddionalBedIsWrongMessage(object context,
                                                              IEnumerable<string> selectionQueryList,
                                                              Position<uint> pinPosition)
            : base(EvidenceMessageKind.STG,
                   ProcessUnitStrokeGenerationMessageKind.STG_TransferFromAndToAddionalBedIsWrong,
                   true)
        {
            // This overload takes a non-nullable Position<uint>, so it always adds exactly one
            // pin.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Die Umhängeaktionen auf ein Zusatzbett hinauf und vom Zusatzbett herunter sind nicht korrekt.";
            Context = new WeakReference<object>(context);
            // Each query goes to Add in the order the sequence yields it.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Erzeugt eine Instanz.
        /// </summary>
        /// <param name="context">Der Kontext der Meldung.</param>
        /// <param name="selectionQueryList"><see cref="SynchronizedStateElementSelectionQueryMessageExtension.SelectionQueries"/></param>
        /// <param name="pinPositions"><see cref="SynchronizedStateElementSelectionQueryMessageExtension.PinPositions"/></param>
        public STG_TransferFromAndToAddionalBedIsWrongMessage(object context,
                                                              IEnumerable<string> selectionQueryList,
                                                              IEnumerable<(uint? X, uint Y, ControlDataKind? DataKind)> pinPositions)
            : base(EvidenceMessageKind.STG,
                   ProcessUnitStrokeGenerationMessageKind.STG_TransferFromAndToAddionalBedIsWrong,
                   true)
        {
            DevelopmentMessage = "Die Umhängeaktionen auf ein Zusatzbett hinauf und vom Zusatzbett herunter sind nicht korrekt.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Null and empty are handled differently: an empty sequence adds no pins, while null
            // takes the else branch.
            if (pinPositions != null)
            {
                // Entries are added as given, so a null X or a null DataKind reaches the pin list
                // unchanged. The single-position overloads, by contrast, always set X and leave
                // DataKind null.
                pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                // A null pinPositions does not just add nothing: the pin list is emptied, so this
                // message ends up with no pins at all, whatever the list held before this line. An
                // empty sequence, by contrast, adds nothing and removes nothing.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }

    /// <summary>
    /// Definiert die Meldung STG_AsyncTandemKnittingWithLeftRightKnittingInSameRowMessage, welche besagt,
    /// dass die Struktur eines Tandemabschnittes, bei dem der Nadelbereich Left und Right in derselben
    /// Strickreihe Stricken. Die beiden Schlitten von Left und Right müssen dafür im Kämmer mindestens soweit
    /// auseinanderfahren können, wie "Direct Tandem Carriage Distance" in den Steuerdatenparametern beschreibt.
    /// Die Länge dieses Tandemabschnitts entspricht der Anzahl von "Rows With Tandem Knitting".
    /// </summary>
    public sealed class STG_AsyncTandemKnittingWithLeftRightKnittingInSameRowMessage : EvidenceMessage
    {
        /// <summary>
        /// Erzeugt eine Instanz.
        /// </summary>
        /// <param name="context">Der Kontext der Meldung.</param>
        /// <param name="selectionQuery"><see cref="SynchronizedStateElementSelectionQueryMessageExtension.SelectionQueries"/></param>
        /// <param name="pinPosition"><see cref="SynchronizedStateElementSelectionQueryMessageExtension.PinPositions"/></param>
        public STG_AsyncTandemKnittingWithLeftRightKnittingInSameRowMessage(object context,
                                                                            string selectionQuery,
                                                                            Position<uint>? pinPosition)
            : base(EvidenceMessageKind.STG,
                   ProcessUnitStrokeGenerationMessageKind.STG_AsyncTandemKnittingWithLeftRightKnittingInSameRow,
                   true)
        {
            // A missing position adds no pin; a present one adds exactly one, with no control data
            // kind.
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            // Identical wording in all three overloads; keep them in step when changing it.
            DevelopmentMessage = "Bei auseinander gekoppelten Schlitten wurden in einer Strickreihe Strickaktionen für den linken und rechten Schlitten gefunden.";
            // Weak reference, as elsewhere in this file: the message does not keep the context
            // alive.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Erzeugt eine Instanz.
        /// </summary>
        /// <param name="context">Der Kontext der Meldung.</param>
        /// <param name="selectionQueryList"><see cref="SynchronizedStateElementSelectionQueryMessageExtension.SelectionQueries"/></param>
        /// <param name="pinPosition"><see cref="SynchronizedStateElementSelectionQueryMessageExtension.PinPositions"/></param>
        public STG_AsyncTandemKnittingWithLeftRightKnittingInSameRowMessage(object context,
                                                                            IEnumerable<string> selectionQueryList,
                                                                            Position<uint> pinPosition)
            : base(EvidenceMessageKind.STG,
                   ProcessUnitStrokeGenerationMessageKind.STG_AsyncTandemKnittingWithLeftRightKnittingInSameRow,
                   true)
        {
            // The position is not nullable here, so exactly one pin is always added.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Bei auseinander gekoppelten Schlitten wurden in einer Strickreihe Strickaktionen für den linken und rechten Schlitten gefunden.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Erzeugt eine Instanz.
        /// </summary>
        /// <param name="context">Der Kontext der Meldung.</param>
        /// <param name="selectionQueryList"><see cref="SynchronizedStateElementSelectionQueryMessageExtension.SelectionQueries"/></param>
        /// <param name="pinPositions"><see cref="SynchronizedStateElementSelectionQueryMessageExtension.PinPositions"/></param>
        public STG_AsyncTandemKnittingWithLeftRightKnittingInSameRowMessage(object context,
                                                                            IEnumerable<string> selectionQueryList,
                                                                            IEnumerable<(uint? X, uint Y, ControlDataKind? DataKind)> pinPositions)
            : base(EvidenceMessageKind.STG,
                   ProcessUnitStrokeGenerationMessageKind.STG_AsyncTandemKnittingWithLeftRightKnittingInSameRow,
                   true)
        {
            DevelopmentMessage = "Bei auseinander gekoppelten Schlitten wurden in einer Strickreihe Strickaktionen für den linken und rechten Schlitten gefunden.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions != null)
            {
                // Pins are added unchanged, including a null X or a null DataKind.
                pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                // Null empties the pin list instead of leaving it as it was; an empty sequence
                // leaves it untouched.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }


    /// <summary>
    /// Definiert die Meldung STG_NoSystemIsConfiguredForNotSunkenStitchMessage (mit Error Evidence), welche angibt, dass kein System die Nadelaktion
    /// "nicht kulierte Masche" auf beiden Nadelbetten stricken kann bzw. das System, das beide Nadelbetten stricken könnte,
    /// von der Strickmaschine aufgrund der Systemkonfiguration nicht gewählt wird.
    /// </summary>
    public sealed class STG_NoSystemIsConfiguredForNotSunkenStitchMessage : EvidenceMessage
    {
        /// <summary>
        /// Das oder die Nadelbetten, auf dem die Nadelaktion "nicht kulierte Masche" nirgendwo gestrickt werden kann.
        /// </summary>
        public string Needlebed { get; private set; }

        /// <summary>
        /// Erzeugt eine Instanz.
        /// </summary>
        /// <param name="Needlebed">Das oder die Nadelbetten, auf dem die Nadelaktion "nicht kulierte Masche" nirgendwo gestrickt werden kann.</param>
        /// <param name="context">Der Kontext der Meldung.</param>
        /// <param name="selectionQuery"><see cref="SynchronizedStateElementSelectionQueryMessageExtension.SelectionQueries"/></param>
        /// <param name="pinPosition"><see cref="SynchronizedStateElementSelectionQueryMessageExtension.PinPositions"/></param>
        public STG_NoSystemIsConfiguredForNotSunkenStitchMessage(string Needlebed,
                                                                 object context,
                                                                 string selectionQuery,
                                                                 Position<uint>? pinPosition)
            : base(EvidenceMessageKind.STG,
                   ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForNotSunkenStitch,
                   true)
        {
            // Needlebed must not be null: calling ToString on a null string throws a
            // NullReferenceException here, before any other member of the message is set. For a
            // non-null string, ToString returns that same string.
            AddParameter("Needlebed", Needlebed.ToString());
            // Also exposed through the Needlebed property, which has a private setter and is only
            // assigned in these constructors.
            this.Needlebed = Needlebed;
            // Without a position the message carries no pin, only the needlebed parameter and the
            // selection query.
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            // The {0} placeholder stands for the needlebed. "Needlebed" is the only parameter this
            // message adds, and every overload adds it first.
            DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion 'nicht kulierte Masche' auf dem Nadelbett {0} stricken.";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Erzeugt eine Instanz.
        /// </summary>
        /// <param name="Needlebed">Das oder die Nadelbetten, auf dem die Nadelaktion "nicht kulierte Masche" nirgendwo gestrickt werden kann.</param>
        /// <param name="context">Der Kontext der Meldung.</param>
        /// <param name="selectionQueryList"><see cref="SynchronizedStateElementSelectionQueryMessageExtension.SelectionQueries"/></param>
        /// <param name="pinPosition"><see cref="SynchronizedStateElementSelectionQueryMessageExtension.PinPositions"/></param>
        public STG_NoSystemIsConfiguredForNotSunkenStitchMessage(string Needlebed,
                                                                 object context,
                                                                 IEnumerable<string> selectionQueryList,
                                                                 Position<uint> pinPosition)
            : base(EvidenceMessageKind.STG,
                   ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForNotSunkenStitch,
                   true)
        {
            // Same null rule as the first overload: a null Needlebed throws here.
            AddParameter("Needlebed", Needlebed.ToString());
            this.Needlebed = Needlebed;
            // Always exactly one pin, with its data kind left null.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion 'nicht kulierte Masche' auf dem Nadelbett {0} stricken.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Erzeugt eine Instanz.
        /// </summary>
        /// <param name="Needlebed">Das oder die Nadelbetten, auf dem die Nadelaktion "nicht kulierte Masche" nirgendwo gestrickt werden kann.</param>
        /// <param name="context">Der Kontext der Meldung.</param>
        /// <param name="selectionQueryList"><see cref="SynchronizedStateElementSelectionQueryMessageExtension.SelectionQueries"/></param>
        /// <param name="pinPositions"><see cref="SynchronizedStateElementSelectionQueryMessageExtension.PinPositions"/></param>
        public STG_NoSystemIsConfiguredForNotSunkenStitchMessage(string Needlebed,
                                                                 object context,
                                                                 IEnumerable<string> selectionQueryList,
                                                                 IEnumerable<(uint? X, uint Y, ControlDataKind? DataKind)> pinPositions)
            : base(EvidenceMessageKind.STG,
                   ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForNotSunkenStitch,
                   true)
        {
            // A null Needlebed throws here, before the pin sequence is looked at.
            AddParameter("Needlebed", Needlebed.ToString());
            this.Needlebed = Needlebed;
            DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion 'nicht kulierte Masche' auf dem Nadelbett {0} stricken.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions != null)
            {
                // Pins are added unchanged, including a null X or a null DataKind.
                pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                // Null empties the pin list; an empty sequence adds nothing and clears nothing.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }


    /// <summary>
    /// Definiert die Meldung STG_CollisionWithSinkerFromCorrectionOfInlayposInCurrentSystemMessage, welche  angibt,
    /// dass mit den aktuellen YCI-Korrekturen zumindest eine Kollision entsteht.
    /// </summary>
    public sealed class STG_CollisionWithSinkerFromCorrectionOfInlayposInCurrentSystemMessage : EvidenceMessage
    {
        /// <summary>
        /// Erzeugt eine Instanz.
        /// </summary>
        /// <param name="context">Der Kontext der Meldung.</param>
        /// <param name="selectionQuery"><see cref="SynchronizedStateElementSelectionQueryMessageExtension.SelectionQueries"/></param>
        /// <param name="pinPosition"><see cref="SynchronizedStateElementSelectionQueryMessageExtension.PinPositions"/></param>
        public STG_CollisionWithSinkerFromCorrectionOfInlayposInCurrentSystemMessage(object context,
                                                                                     string selectionQuery,
                                                                                     Position<uint>? pinPosition)
            : base(EvidenceMessageKind.STG,
                   ProcessUnitStrokeGenerationMessageKind.STG_CollisionWithSinkerFromCorrectionOfInlayposInCurrentSystem,
                   true)
        {
            // A missing position adds no pin; a present one adds a single pin without a control
            // data kind.
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            DevelopmentMessage = "Über YCI ist die Einlegeposition mindestens eines Fadenführers so weit korrigiert, dass es " +
                                 " zu einer Kollision mit dem W-Einstreifer des aktuellen Systems kommt.";
            // Weak reference: the message never keeps the context alive.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Erzeugt eine Instanz.
        /// </summary>
        /// <param name="context">Der Kontext der Meldung.</param>
        /// <param name="selectionQueryList"><see cref="SynchronizedStateElementSelectionQueryMessageExtension.SelectionQueries"/></param>
        /// <param name="pinPosition"><see cref="SynchronizedStateElementSelectionQueryMessageExtension.PinPositions"/></param>
        public STG_CollisionWithSinkerFromCorrectionOfInlayposInCurrentSystemMessage(object context,
                                                                                     IEnumerable<string> selectionQueryList,
                                                                                     Position<uint> pinPosition)
            : base(EvidenceMessageKind.STG,
                   ProcessUnitStrokeGenerationMessageKind.STG_CollisionWithSinkerFromCorrectionOfInlayposInCurrentSystem,
                   true)
        {
            // Non-nullable position, so exactly one pin is always added.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // The text is built from two literals and is repeated in all three overloads; change
            // every copy together.
            DevelopmentMessage = "Über YCI ist die Einlegeposition mindestens eines Fadenführers so weit korrigiert, dass es " +
                                 " zu einer Kollision mit dem W-Einstreifer des aktuellen Systems kommt.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Erzeugt eine Instanz.
        /// </summary>
        /// <param name="context">Der Kontext der Meldung.</param>
        /// <param name="selectionQueryList"><see cref="SynchronizedStateElementSelectionQueryMessageExtension.SelectionQueries"/></param>
        /// <param name="pinPositions"><see cref="SynchronizedStateElementSelectionQueryMessageExtension.PinPositions"/></param>
        public STG_CollisionWithSinkerFromCorrectionOfInlayposInCurrentSystemMessage(object context,
                                                                                     IEnumerable<string> selectionQueryList,
                                                                                     IEnumerable<(uint? X, uint Y, ControlDataKind? DataKind)> pinPositions)
            : base(EvidenceMessageKind.STG,
                   ProcessUnitStrokeGenerationMessageKind.STG_CollisionWithSinkerFromCorrectionOfInlayposInCurrentSystem,
                   true)
        {
            DevelopmentMessage = "Über YCI ist die Einlegeposition mindestens eines Fadenführers so weit korrigiert, dass es " +
                                 " zu einer Kollision mit dem W-Einstreifer des aktuellen Systems kommt.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions != null)
            {
                // Pins are added unchanged, including a null X or a null DataKind.
                pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                // Null empties the pin list, leaving this message with no pins; an empty sequence
                // just adds none.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
