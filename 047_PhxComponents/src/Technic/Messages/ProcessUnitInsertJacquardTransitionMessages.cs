/*
 * Defines five sealed IJT evidence messages for inserting jacquard transitions, each bound to a
 * ProcessUnitInsertJacquardTransitionMessageKind. Every class has a single-position constructor
 * and a pin-sequence constructor. Both run the same steps in order: the base call with kind and
 * flag, any parameters, the pins, then DevelopmentMessage. The unsupported-module message carries
 * a Guid and the variant-not-found message carries two strings. Each of these values is recorded
 * through AddParameter under its property name and also kept in a property with a private setter.
 * The flag is false for the first two classes and true for the three variant messages.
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
    /// Reports that no knitting element for the jacquard transition was found. It has no parameters
    /// and passes the flag false.
    /// </summary>
    public sealed class IJT_KeNotInDbMessage : EvidenceMessage
    {
		/// <summary>
		/// Single-pin overload that stores the tuple (X, Y, null).
		/// </summary>
		public IJT_KeNotInDbMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.IJT, (ProcessUnitInsertJacquardTransitionMessageKind.IJT_KeNotInDb), false)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Es wurde kein Strickelement für Jacquard-Übergang gefunden.";

        }

        public IJT_KeNotInDbMessage(IEnumerable<(uint? XPos, uint YPos, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.IJT,ProcessUnitInsertJacquardTransitionMessageKind.IJT_KeNotInDb,false)
        {
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null sequence leaves the pin list empty instead of throwing.
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Es wurde kein Strickelement für Jacquard-Übergang gefunden.";
        }
    }

    /// <summary>
    /// Reports an unsupported M1plus module, identified by the Substitude Guid.
    /// </summary>
    public sealed class IJT_UnsupportedM1ModuleMessage : EvidenceMessage
    {
		public IJT_UnsupportedM1ModuleMessage(Guid Substitude, Position<uint> pinPosition)
            : base(EvidenceMessageKind.IJT, (ProcessUnitInsertJacquardTransitionMessageKind.IJT_UnsupportedM1Module), false)
        {
            // This is the only parameter, and the text's single {0} placeholder sits in the same
            // position. The Guid is written in its default ToString form, which is 32 hex digits
            // split by hyphens.
            AddParameter("Substitude", Substitude.ToString());
            this.Substitude = Substitude;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "M1plus module {0} not supported";
        }

        /// <summary>
        /// Runs the same steps as the single-pin overload. Guid is a value type, so only the pin
        /// sequence can be null here.
        /// </summary>
        public IJT_UnsupportedM1ModuleMessage(Guid Substitude, IEnumerable<(uint? XPos, uint YPos, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.IJT,ProcessUnitInsertJacquardTransitionMessageKind.IJT_UnsupportedM1Module,false)
        {
            AddParameter("Substitude", Substitude.ToString());
            this.Substitude = Substitude;
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "M1plus module {0} not supported";
        }
        /// <summary>
        /// Assigned only in the constructors, so it always equals the value recorded by
        /// AddParameter.
        /// </summary>
        public Guid Substitude { get; private set; }
    }

    /// <summary>
    /// Reports that the chosen transition element has no variant for the '1x1' technique. The text
    /// holds a line break between the problem and the request to pick a variant and restart technic
    /// processing.
    /// </summary>
    public sealed class IJT_KeVariantError1x1Message : EvidenceMessage
    {
		public IJT_KeVariantError1x1Message(Position<uint> pinPosition)
            : base(EvidenceMessageKind.IJT, (ProcessUnitInsertJacquardTransitionMessageKind.IJT_KeVariantError1x1), true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Das ausgewählte Strickelement für Jacquard-Übergang enthält keine Variante für die Stricktechnik '1x1'!\nWählen Sie die gewünschte Variante aus und starten Sie die Technikbearbeitung erneut";

        }

        public IJT_KeVariantError1x1Message(IEnumerable<(uint? XPos, uint YPos, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.IJT,ProcessUnitInsertJacquardTransitionMessageKind.IJT_KeVariantError1x1,true)
        {
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Das ausgewählte Strickelement für Jacquard-Übergang enthält keine Variante für die Stricktechnik '1x1'!\nWählen Sie die gewünschte Variante aus und starten Sie die Technikbearbeitung erneut";
        }
    }

    /// <summary>
    /// Counterpart of the '1x1' message for the 'all needles' technique; only the kind and the text
    /// differ.
    /// </summary>
    public sealed class IJT_KeVariantErrorAllNeedlesMessage : EvidenceMessage
    {
		public IJT_KeVariantErrorAllNeedlesMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.IJT, (ProcessUnitInsertJacquardTransitionMessageKind.IJT_KeVariantErrorAllNeedles), true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Das ausgewählte Strickelement für Jacquard-Übergang enthält keine Variante für die Stricktechnik 'alle Nadeln'!\nWählen Sie die gewünschte Variante aus und starten Sie die Technikbearbeitung erneut";

        }

        public IJT_KeVariantErrorAllNeedlesMessage(IEnumerable<(uint? XPos, uint YPos, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.IJT,ProcessUnitInsertJacquardTransitionMessageKind.IJT_KeVariantErrorAllNeedles,true)
        {
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Das ausgewählte Strickelement für Jacquard-Übergang enthält keine Variante für die Stricktechnik 'alle Nadeln'!\nWählen Sie die gewünschte Variante aus und starten Sie die Technikbearbeitung erneut";
        }
    }

    /// <summary>
    /// Reports that no variant exists for a given picture side and sub-type. Its parameters are
    /// added as PictureSide then KeSubType, the same order as the {0} and {1} placeholders in the
    /// text.
    /// </summary>
    public sealed class IJT_KeVariantNotFoundErrorMessage : EvidenceMessage
    {
		public IJT_KeVariantNotFoundErrorMessage(string PictureSide, string KeSubType, Position<uint> pinPosition)
            : base(EvidenceMessageKind.IJT, (ProcessUnitInsertJacquardTransitionMessageKind.IJT_KeVariantNotFoundError), true)
        {
            // Calling ToString on a string returns that string. A null PictureSide or KeSubType
            // therefore throws NullReferenceException here, before any property or pin is set.
            AddParameter("PictureSide", PictureSide.ToString());
            AddParameter("KeSubType", KeSubType.ToString());
            this.PictureSide = PictureSide;
            this.KeSubType = KeSubType;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Das ausgewählte Strickelement für Jacquard-Übergang enthält keine Variante für Bildseite '{0}' und '{1}'!";

        }

        /// <summary>
        /// Takes the same steps as the single-pin overload, and treats a null pin sequence like the
        /// other classes do.
        /// </summary>
        public IJT_KeVariantNotFoundErrorMessage(string PictureSide, string KeSubType, IEnumerable<(uint? XPos, uint YPos, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.IJT,ProcessUnitInsertJacquardTransitionMessageKind.IJT_KeVariantNotFoundError,true)
        {
            AddParameter("PictureSide", PictureSide.ToString());
            AddParameter("KeSubType", KeSubType.ToString());
            this.PictureSide = PictureSide;
            this.KeSubType = KeSubType;
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Das ausgewählte Strickelement für Jacquard-Übergang enthält keine Variante für Bildseite '{0}' und '{1}'!";
        }

        /// <summary>
        /// Both properties are set once in the constructors and repeat the recorded parameter
        /// values.
        /// </summary>
        public string PictureSide { get; private set; }
        public string KeSubType { get; private set; }
    }
}
