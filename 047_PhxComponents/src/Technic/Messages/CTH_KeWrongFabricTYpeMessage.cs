/*
 * Builds a CTH evidence message of kind CTH_KeWrongFabricType for a comb-thread module, named by
 * keName, that does not fit the current pattern type. Unlike the other CTH messages in these
 * files, both constructors pass false as the base's third argument. Otherwise they store keName as
 * a parameter and as a property, and attach pins from one position or from a sequence.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;


namespace Phx.Components.Technic.Messages
{
    public sealed class CTH_KeWrongFabricTypeMessage
        : EvidenceMessage
    {
        #region Constructors

        /// <summary>
        /// Konstruktor
        /// </summary>
        public
        CTH_KeWrongFabricTypeMessage(
            String keName,
            Position<UInt32> pinPosition
        ) : base(
                EvidenceMessageKind.CTH,
                ProcessUnitCombThreadMessageKind.CTH_KeWrongFabricType,
                false
            )
        {
            // Throws NullReferenceException for a null keName.
            this.AddParameter(nameof(keName), keName.ToString());

            this.keName         = keName;

            // One pin, with no control data kind attached.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Module for comb thread '{0}' does not conform to the current pattern type!";
        }


        /// <summary>
        /// Konstruktor
        /// </summary>
        public
        CTH_KeWrongFabricTypeMessage(
            String keName,
            IEnumerable<(UInt32? x, UInt32 y, ControlDataKind? controlDataKind)>? pinPositions
        )
            : base(
                EvidenceMessageKind.CTH,
                ProcessUnitCombThreadMessageKind.CTH_KeWrongFabricType,
                false
            )
        {
            this.AddParameter(nameof(keName), keName.ToString());

            this.keName         = keName;

            // A non-null sequence is appended entry by entry, keeping each entry's own x, y and
            // control data kind, including a null x; null clears PinPositions.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = "Module for comb thread '{0}' does not conform to the current pattern type!";
        }


        #endregion

        #region Properties

        /// <summary>
        /// Only the constructors set this.
        /// </summary>
        public String keName
        {
            get; private set;
        }

        #endregion
    }
}
