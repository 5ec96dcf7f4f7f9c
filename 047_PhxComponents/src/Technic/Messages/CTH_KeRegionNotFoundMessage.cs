/*
 * Builds a CTH evidence message of kind CTH_KeRegionNotFound, reporting that a variant inside the
 * knitting element named by keName was not found. Both constructors pass the same kind pair and
 * the flag true, and record keName as the single named parameter and as a property. They attach
 * pin back-references either from one position or from a sequence.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;


namespace Phx.Components.Technic.Messages
{
    public sealed class CTH_KeRegionNotFoundMessage
        : EvidenceMessage
    {
        #region Constructors

        /// <summary>
        /// Konstruktor
        /// </summary>
        public
        CTH_KeRegionNotFoundMessage(
            String keName,
            Position<UInt32> pinPosition
        ) : base (
                EvidenceMessageKind.CTH,
                ProcessUnitCombThreadMessageKind.CTH_KeRegionNotFound,
                true
            )
        {
            // Runs first, so a null keName throws NullReferenceException before the pins are
            // touched.
            this.AddParameter(nameof(keName), keName.ToString());

            this.keName         = keName;

            // Example: a position with X 12 and Y 40 is stored as (12, 40, null).
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Variant in knitting element '{0}' not found!";
        }


        /// <summary>
        /// Konstruktor
        /// </summary>
        public
        CTH_KeRegionNotFoundMessage(
            String keName,
            IEnumerable<(UInt32? x, UInt32 y, ControlDataKind? controlDataKind)>? pinPositions
        )
            : base (
                EvidenceMessageKind.CTH,
                ProcessUnitCombThreadMessageKind.CTH_KeRegionNotFound,
                true
            )
        {
            this.AddParameter(nameof(keName), keName.ToString());

            this.keName         = keName;

            // A null sequence clears the pin list; two tuples passed in give two added entries.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = "Variant in knitting element '{0}' not found!";
        }


        #endregion

        #region Properties

        /// <summary>
        /// Read-only to callers; set once per constructor.
        /// </summary>
        public String keName
        {
            get; private set;
        }

        #endregion
    }
}
