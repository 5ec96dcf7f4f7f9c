/*
 * Builds a comb-thread evidence message of kind CTH_KeCheckFailed that names one module by keName
 * and points back at the pattern pins involved. Both constructors pass the same kind pair and the
 * flag true to the base. Each records keName both as a named message parameter and as a property,
 * and sets a development text with one {0} placeholder. They differ only in how the pin
 * back-references are filled.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;


namespace Phx.Components.Technic.Messages
{
    public sealed class CTH_KeCheckFailedMessage
               : EvidenceMessage
    {
        #region Constructors

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="keName">
        /// Name des Moduls für das Strickelement
        /// </param>
        public
        CTH_KeCheckFailedMessage(
            String keName,
            Position<UInt32> pinPosition
        ) : base (
                EvidenceMessageKind.CTH,
                ProcessUnitCombThreadMessageKind.CTH_KeCheckFailed,
                true
            )
        {
            // keName.ToString() throws NullReferenceException when keName is null, so a null name
            // aborts construction before any pin is recorded.
            this.AddParameter(nameof(keName), keName.ToString());

            this.keName         = keName;

            // The single position becomes one pin entry whose control data kind is null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Module for the comb thread '{0}' is invalid!";
        }


        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="keName">
        /// Name des Moduls für das Strickelement
        /// </param>
        public
        CTH_KeCheckFailedMessage(
            String keName,
            IEnumerable<(UInt32? x, UInt32 y, ControlDataKind? controlDataKind)>? pinPositions
        )
            : base (
                EvidenceMessageKind.CTH,
                ProcessUnitCombThreadMessageKind.CTH_KeCheckFailed,
                true
            )
        {
            this.AddParameter(nameof(keName), keName.ToString());

            this.keName         = keName;

            // A null sequence clears PinPositions instead, leaving the message with no pin
            // back-references; an empty sequence adds nothing.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = "Module for the comb thread '{0}' is invalid!";
        }


        #endregion

        #region Properties

        /// <summary>
        /// Set only by the constructors; the private setter keeps it read-only to callers.
        /// </summary>
        public String keName
        {
            get; private set;
        }

        #endregion

    }
}
