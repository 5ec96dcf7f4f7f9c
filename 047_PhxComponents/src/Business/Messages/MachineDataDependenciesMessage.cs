/*
 * Declares eight sealed EvidenceMessage types that report what must be checked after a machine's
 * data changes, such as comb and clamp data, Sintral functions, yarn carrier types, technic
 * colours, take-down type, plating carriers, a CMS-to-BMS change, or a change to a machine without
 * a comb. Each type has two constructors that differ only in how they fill
 * BackReferencePins.PinPositions: one adds a single Position<uint>, the other adds a sequence of
 * tuples or clears the list when given null. Both constructors pass EvidenceMessageKind.MDD, the
 * type's own MachineDataDependenciesMessageKind value and a boolean to the base constructor, and
 * then set a fixed DevelopmentMessage. None of these types adds parameters, a Context or selection
 * queries.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    /// Melding für Kamm-Klemm Änderung, die Module müssen anschliessend überprüft werden
    /// </summary>
    public sealed class MDD_CombAndClampDataChangedMessage : EvidenceMessage
    {
        #region Constructor

        /// <inheritdoc cref="MDD_CombAndClampDataChangedMessage"/>
        /// <param name="pinPosition">Rod,X,Y,Jack Koordinate (0, 0, 0, 0) für Modul</param>
        public MDD_CombAndClampDataChangedMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.MDD, MachineDataDependenciesMessageKind.MDD_CombAndClampDataChanged, false)
        {
            // Only X and Y of the position go into the pin tuple. X widens to the tuple's uint?,
            // and the ControlDataKind slot is always null, so a pin built here never names a
            // control data kind.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // The text has no {0}-style placeholders, so no AddParameter call is needed and the
            // Parameters region stays empty. The same literal is repeated in the sequence
            // constructor, so a wording change must be made in both places.
            DevelopmentMessage = "Die Maschinenattribute (Klemm-/Schneidstellen) von der ausgewählten Maschine stimmen nicht mit dem Muster überein. Bitte korrigieren Sie bei Bedarf diese Einstellung.";
        }

        /// <inheritdoc cref="MDD_CombAndClampDataChangedMessage"/>
        /// <param name="pinPositions">Tupel (X, Y, ControlDataKind)</param>
        public MDD_CombAndClampDataChangedMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.MDD, MachineDataDependenciesMessageKind.MDD_CombAndClampDataChanged, false)
        {
            // A non-null sequence is appended to the existing pin list, one tuple at a time, in
            // enumeration order. An empty sequence adds nothing.
            if (pinPositions != null)
            {
                // The method group hands each tuple to Add exactly as given. Nothing is
                // deduplicated, and a null X or ControlDataKind passes through, so (null, 5, null)
                // becomes a pin that carries only Y = 5.
                pinPositions.ForEach(BackReferencePins.PinPositions.Add);
            }
            else
            {
                // Clear empties the list no matter what it held when the base constructor
                // finished, so passing null produces a message with no pins.
                BackReferencePins.PinPositions.Clear();
            }
            // The text is a fixed literal that does not read the pin list, so the constructor
            // could set it before or after the pins with the same result.
            DevelopmentMessage = "Die Maschinenattribute (Klemm-/Schneidstellen) von der ausgewählten Maschine stimmen nicht mit dem Muster überein. Bitte korrigieren Sie bei Bedarf diese Einstellung.";
        }

        #endregion
        #region Parameters
        #endregion
    }

    /// <summary>
    /// Melding für neu geladene Sintralfunktionen, die Sintralfunktionen müssen anschliessend überprüft werden
    /// </summary>
    public sealed class MDD_SintralFunctionsReloadedMessage : EvidenceMessage
    {
        #region Constructor

        /// <inheritdoc cref="MDD_SintralFunctionsReloadedMessage"/>
        /// <param name="pinPosition">Rod,X,Y,Jack Koordinate (0, 0, 0, 0) für Modul</param>
        public MDD_SintralFunctionsReloadedMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.MDD, MachineDataDependenciesMessageKind.MDD_SintralFunctionsReloaded, false)
        {
            // The pin is built the same way as in the comb-and-clamp message. Only the message
            // kind passed to the base constructor and the text differ.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // Has no placeholders, so the text is shown as written, whatever the pin position.
            DevelopmentMessage = "Die verwendeten Sintralfunktionen wurden aktualisiert, bitte Sintralfunktionen prüfen!";
        }

        /// <inheritdoc cref="MDD_SintralFunctionsReloadedMessage"/>
        /// <param name="pinPositions">Tupel (X, Y, ControlDataKind)</param>
        public MDD_SintralFunctionsReloadedMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.MDD, MachineDataDependenciesMessageKind.MDD_SintralFunctionsReloaded, false)
        {
            // With null, this constructor leaves no pin at all. The single-position overload
            // always leaves one pin, because a Position<uint> value cannot be null.
            if (pinPositions != null)
            {
                pinPositions.ForEach(BackReferencePins.PinPositions.Add);
            }
            else
            {
                // This runs only for a null argument. An empty but non-null sequence takes the
                // other branch and leaves the list untouched rather than cleared.
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Die verwendeten Sintralfunktionen wurden aktualisiert, bitte Sintralfunktionen prüfen!";
        }

        #endregion
        #region Parameters
        #endregion
    }

    /// <summary>
    /// Melding für Fadenführertyp Änderung.
    /// </summary>
    public sealed class MDD_YarnCarrierTypeChangedMessage : EvidenceMessage
    {
        #region Constructor

        /// <inheritdoc cref="MDD_YarnCarrierTypeChangedMessage"/>
        /// <param name="pinPosition">Rod,X,Y,Jack Koordinate (0, 0, 0, 0) für Modul</param>
        public MDD_YarnCarrierTypeChangedMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.MDD, MachineDataDependenciesMessageKind.MDD_YarnCarrierTypeChanged, false)
        {
            // The single-position constructor adds exactly one pin and never clears the list
            // first, so it appends to whatever the base constructor left there.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // Fixed German text without placeholders. The base class receives no carrier names for
            // this message.
            DevelopmentMessage = "Für die geänderte Maschine wurden nicht zulässige Fadenführertypen angepasst. Bitte Fadenführertypen prüfen!";
        }

        /// <inheritdoc cref="MDD_YarnCarrierTypeChangedMessage"/>
        /// <param name="pinPositions">Tupel (X, Y, ControlDataKind)</param>
        public MDD_YarnCarrierTypeChangedMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.MDD, MachineDataDependenciesMessageKind.MDD_YarnCarrierTypeChanged, false)
        {
            // Same null/non-null split as the other sequence constructors. Tuples arrive as named
            // tuples (X, Y, ControlDataKind) and are stored in that element order.
            if (pinPositions != null)
            {
                pinPositions.ForEach(BackReferencePins.PinPositions.Add);
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Für die geänderte Maschine wurden nicht zulässige Fadenführertypen angepasst. Bitte Fadenführertypen prüfen!";
        }

        #endregion
        #region Parameters
        #endregion
    }

    /// <summary>
    /// Melding für Technikfarben verschobene Änderung.
    /// </summary>
    public sealed class MDD_TechnicColorMovedMessage : EvidenceMessage
    {
        #region Constructor

        /// <inheritdoc cref="MDD_TechnicColorMovedMessage"/>
        /// <param name="pinPosition">Rod,X,Y,Jack Koordinate (0, 0, 0, 0) für Modul</param>
        public MDD_TechnicColorMovedMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.MDD, MachineDataDependenciesMessageKind.MDD_TechnicColorMoved, false)
        {
            // The position's X is a plain uint here and widens to uint?, so the pin added by this
            // constructor always has a non-null X.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // The text carries no values, so which colours were moved is not recorded in this
            // message. Only the pin points to the location.
            DevelopmentMessage = "Für die geänderte Maschine wurden nicht zulässige Technikfarben verschoben. Bitte Technikfarben prüfen!";
        }

        /// <inheritdoc cref="MDD_TechnicColorMovedMessage"/>
        /// <param name="pinPositions">Tupel (X, Y, ControlDataKind)</param>
        public MDD_TechnicColorMovedMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.MDD, MachineDataDependenciesMessageKind.MDD_TechnicColorMoved, false)
        {
            // Any ControlDataKind given in the tuples is kept, unlike the single-position
            // constructor, which always stores null for it.
            if (pinPositions != null)
            {
                pinPositions.ForEach(BackReferencePins.PinPositions.Add);
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Für die geänderte Maschine wurden nicht zulässige Technikfarben verschoben. Bitte Technikfarben prüfen!";
        }

        #endregion
        #region Parameters
        #endregion
    }


    /// <summary>
    /// Melding für TakeDown Typ Änderung.
    /// </summary>
    public sealed class MDD_TakeDownTypeChangedMessage : EvidenceMessage
    {
        #region Constructor

        /// <inheritdoc cref="MDD_TakeDownTypeChangedMessage"/>
        /// <param name="pinPosition">Rod,X,Y,Jack Koordinate (0, 0, 0, 0) für Modul</param>
        public MDD_TakeDownTypeChangedMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.MDD, MachineDataDependenciesMessageKind.MDD_TakeDownTypeChanged, false)
        {
            // Passes false to the base constructor, like every other type in this file except the
            // comb-less machine-change message.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // The configuration section name in quotes is plain text in the literal and is not
            // checked against anything in this code.
            DevelopmentMessage = "Beim Maschinenwechsel das verwendete Einstrick-Modul prüfen. Diese Einstellung kann in der Konfiguration unter 'Kamm, Klemmen' geändert werden.";
        }

        /// <inheritdoc cref="MDD_TakeDownTypeChangedMessage"/>
        /// <param name="pinPositions">Tupel (X, Y, ControlDataKind)</param>
        public MDD_TakeDownTypeChangedMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.MDD, MachineDataDependenciesMessageKind.MDD_TakeDownTypeChanged, false)
        {
            // The outcome for a null argument is decided before the text is assigned. Both
            // branches fall through to the same DevelopmentMessage assignment.
            if (pinPositions != null)
            {
                pinPositions.ForEach(BackReferencePins.PinPositions.Add);
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Beim Maschinenwechsel das verwendete Einstrick-Modul prüfen. Diese Einstellung kann in der Konfiguration unter 'Kamm, Klemmen' geändert werden.";
        }

        #endregion
        #region Parameters
        #endregion
    }

    /// <summary>
    /// Melding für Plattierfadenführer Änderung. In der Plattiertabelle in mindestens einer Zeile wurde der Schussfadenführer geändert.
    /// </summary>
    public sealed class MDD_PlatingYarnCarrierTypeChangedForPlatingColorMessage : EvidenceMessage
    {
        #region Constructor

        /// <inheritdoc cref="MDD_PlatingYarnCarrierTypeChangedForPlatingColorMessage"/>
        /// <param name="pinPosition">Rod,X,Y,Jack Koordinate (0, 0, 0, 0) für Modul</param>
        public MDD_PlatingYarnCarrierTypeChangedForPlatingColorMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.MDD, MachineDataDependenciesMessageKind.MDD_PlatingYarnCarrierTypeChangedForPlatingColor, false)
        {
            // Only X and Y are copied, so any other coordinates a Position<uint> may hold do not
            // reach the pin list.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // The text speaks of at least one plating colour, but the message stores no count or
            // colour. The pins are its only link to the affected data.
            DevelopmentMessage = "Der Schussfadenführer für mindestens eine Plattierfarbe in der Plattiertabelle wurde geändert. Bitte Plattierfarben prüfen!";
        }

        /// <inheritdoc cref="MDD_PlatingYarnCarrierTypeChangedForPlatingColorMessage"/>
        /// <param name="pinPositions">Tupel (X, Y, ControlDataKind)</param>
        public MDD_PlatingYarnCarrierTypeChangedForPlatingColorMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.MDD, MachineDataDependenciesMessageKind.MDD_PlatingYarnCarrierTypeChangedForPlatingColor, false)
        {
            // A sequence with several tuples yields several pins in one message. For example,
            // passing (1, 2, null) and (3, 4, null) adds two entries in that order.
            if (pinPositions != null)
            {
                pinPositions.ForEach(BackReferencePins.PinPositions.Add);
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Der Schussfadenführer für mindestens eine Plattierfarbe in der Plattiertabelle wurde geändert. Bitte Plattierfarben prüfen!";
        }

        #endregion
        #region Parameters
        #endregion
    }

    /// <summary>
    /// Melding für Wechsel von CMS auf BMS, das Schutzreihen-Modul muss in der Konfiguration geprüft werden.
    /// </summary>
    public sealed class MDD_McChangeFromCMStoBMSInfoMessage : EvidenceMessage
    {
        #region Constructor

        /// <inheritdoc cref="MDD_McChangeFromCMStoBMSInfoMessage"/>
        /// <param name="pinPosition">Rod,X,Y,Jack Koordinate (0, 0, 0, 0) für Modul</param>
        public MDD_McChangeFromCMStoBMSInfoMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.MDD, MachineDataDependenciesMessageKind.MDD_McChangeFromCMStoBMSInfo, false)
        {
            // Takes the single-pin form with a null ControlDataKind, like the other
            // single-position constructors in this file.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // Unlike the other texts in this file, this one is in English.
            DevelopmentMessage = "When changing the machine type, the protection row module has to be checked inside the configuration!";
        }

        /// <inheritdoc cref="MDD_McChangeFromCMStoBMSInfoMessage"/>
        /// <param name="pinPositions">Tupel (X, Y, ControlDataKind)</param>
        public MDD_McChangeFromCMStoBMSInfoMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.MDD, MachineDataDependenciesMessageKind.MDD_McChangeFromCMStoBMSInfo, false)
        {
            // Apart from the kind value and the text, this mirrors every other sequence
            // constructor here. A change to the pin handling has to be repeated in all eight
            // types.
            if (pinPositions != null)
            {
                pinPositions.ForEach(BackReferencePins.PinPositions.Add);
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "When changing the machine type, the protection row module has to be checked inside the configuration!";
        }

        #endregion
        #region Parameters
        #endregion
    }

    /// <summary>
    /// Melding für einen Maschinenwechsel/Reimport eines Musters beim dem die Zieklmaschine keinen Kamm hat.
    /// </summary>
    public sealed class MDD_McChangeWhileMstIsActiveTOMcWithoutCombMessage : EvidenceMessage
    {
        #region Constructor

        /// <inheritdoc cref="MDD_McChangeWhileMstIsActiveTOMcWithoutCombMessage"/>
        /// <param name="pinPosition">Rod,X,Y,Jack Koordinate (0, 0, 0, 0) für Modul</param>
        public MDD_McChangeWhileMstIsActiveTOMcWithoutCombMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.MDD, MachineDataDependenciesMessageKind.MDD_McChangeWhileMstIsActiveTOMcWithoutComb, true)
        {
            // This is the only type in the file that passes true as the base constructor's third
            // argument. What that flag controls lies in EvidenceMessage.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // Fixed text without placeholders, so no AddParameter call is needed for the
            // true-flagged message either.
            DevelopmentMessage = "Ein Maschinenwechsel für Muster mit mehrteiligen Stricken ist auf eine Maschine ohne Kamm nicht möglich.";
        }

        /// <inheritdoc cref="MDD_McChangeWhileMstIsActiveTOMcWithoutCombMessage"/>
        /// <param name="pinPositions">Tupel (X, Y, ControlDataKind)</param>
        public MDD_McChangeWhileMstIsActiveTOMcWithoutCombMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.MDD, MachineDataDependenciesMessageKind.MDD_McChangeWhileMstIsActiveTOMcWithoutComb, true)
        {
            // The true flag is passed for both constructors of this type, so the choice between a
            // single pin and a sequence does not change it.
            if (pinPositions != null)
            {
                pinPositions.ForEach(BackReferencePins.PinPositions.Add);
            }
            else
            {
                // For this type too, a null sequence leaves the message without any pin to
                // navigate to.
                BackReferencePins.PinPositions.Clear();
            }
            // The literal is duplicated from the single-position constructor and must be kept
            // identical to it.
            DevelopmentMessage = "Ein Maschinenwechsel für Muster mit mehrteiligen Stricken ist auf eine Maschine ohne Kamm nicht möglich.";
        }

        #endregion
        #region Parameters
        #endregion
    }
}
