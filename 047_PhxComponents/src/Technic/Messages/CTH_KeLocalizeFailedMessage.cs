/*
 * Builds a CTH evidence message of kind CTH_KeLocalizeFailed for a knitting element, identified by
 * keName, that could not be localized. Each constructor hands the base the CTH kind, this message
 * kind and the flag true, and stores keName as a parameter and as a property. The constructors
 * differ only in how pins are attached.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;


namespace Phx.Components.Technic.Messages
{
    public sealed class CTH_KeLocalizeFailedMessage
        : EvidenceMessage
    {
        #region Constructors

        /// <summary>
        /// Konstruktor
        /// </summary>
        public
        CTH_KeLocalizeFailedMessage(
            String keName,
            Position<UInt32> pinPosition
        ) : base(
                EvidenceMessageKind.CTH,
                ProcessUnitCombThreadMessageKind.CTH_KeLocalizeFailed,
                true
            )
        {
            // A null keName makes ToString() throw NullReferenceException here, before any other
            // state is set.
            this.AddParameter(nameof(keName), keName.ToString());

            this.keName         = keName;

            // X converts to the nullable x of the tuple; the control data kind stays null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            // The text has one placeholder, {0}, and keName is the only parameter added.
            DevelopmentMessage = "Knitting element'{0}' could not be localized!";
        }


        /// <summary>
        /// Konstruktor
        /// </summary>
        public
        CTH_KeLocalizeFailedMessage(
            String keName,
            IEnumerable<(UInt32? x, UInt32 y, ControlDataKind? controlDataKind)>? pinPositions
        )
            : base(
                EvidenceMessageKind.CTH,
                ProcessUnitCombThreadMessageKind.CTH_KeLocalizeFailed,
                true
            )
        {
            this.AddParameter(nameof(keName), keName.ToString());

            this.keName         = keName;

            // For a sequence of (x, y, kind) tuples each one is added; passing null clears
            // PinPositions so no pins remain.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = "Knitting element'{0}' could not be localized!";
        }


        #endregion

        #region Properties

        /// <summary>
        /// Assigned only in the constructors.
        /// </summary>
        public String keName
        {
            get; private set;
        }

        #endregion
    }
}
