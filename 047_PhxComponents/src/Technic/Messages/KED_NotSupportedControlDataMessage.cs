/*
 * Builds a KED evidence message of kind KED_NotSupportedControlData for control columns from the
 * modules that evaluation does not support yet. The German text asks for a report to the software
 * department and ends in a {0} placeholder. Both constructors pass false as the base's third
 * argument and record Steuerspalte as the one named parameter and as a property. They attach pins
 * from one position or from a sequence.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;


namespace Phx.Components.Technic.Messages
{
    public sealed class KED_NotSupportedControlDataMessage
        : EvidenceMessage
    {
        #region Constructors
        /// <summary>
        /// Konstruktor
        /// </summary>
        public
        KED_NotSupportedControlDataMessage(
            String Steuerspalte,
            Position<UInt32> pinPosition
        ) : base(
                EvidenceMessageKind.KED,
                ProcessUnitEvaluateKeDataMessageKind.KED_NotSupportedControlData,
                false
            )
        {
            // A null Steuerspalte throws NullReferenceException at ToString().
            this.AddParameter(nameof(Steuerspalte), Steuerspalte.ToString());

            this.Steuerspalte         = Steuerspalte;
            // One pin with a null control data kind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Es gibt Steuerspalten, die beim Auswerten aus den Modulen noch nicht unterstützt werden. Bitte der Softwareabteilung melden. {0}";
        }


        /// <summary>
        /// Konstruktor
        /// </summary>
        public
        KED_NotSupportedControlDataMessage(
            String Steuerspalte,
            IEnumerable<(UInt32? x, UInt32 y, ControlDataKind? controlDataKind)>? pinPositions
        )
            : base(
                EvidenceMessageKind.KED,
                ProcessUnitEvaluateKeDataMessageKind.KED_NotSupportedControlData,
                false
            )
        {
            this.AddParameter(nameof(Steuerspalte), Steuerspalte.ToString());

            this.Steuerspalte = Steuerspalte;
            
            // Null clears PinPositions; otherwise every tuple is added with its own control data
            // kind.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = "Es gibt Steuerspalten, die beim Auswerten aus den Modulen noch nicht unterstützt werden. Bitte der Softwareabteilung melden. {0}";
        }


        #endregion

        #region Properties

        /// <summary>
        /// Set only inside the constructors.
        /// </summary>
        public String Steuerspalte
        {
            get; private set;
        }
        #endregion
    }
}
