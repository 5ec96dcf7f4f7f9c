using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;


namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Reports that no part is defined for a gauge in a knitting element for the comb thread. The
    /// last base argument is true here, as for the other comb-thread messages except the wrong
    /// fabric type one.
    /// </summary>
    public sealed class CTH_NoGaugeMessage
        : EvidenceMessage
    {
        #region Constructors

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="Gauge"> Die Nadelteilung die nicht abgedeckt ist. </param>
        /// <param name="keName">
        /// Name des Strickelements für das keine Nadelteilung gefunden wurde, wenn Name leer ist handelt es sich um kein Strickelement
        /// </param>
        public
        CTH_NoGaugeMessage(
            String Gauge,
            String keName,
            Position<UInt32> pinPosition
        ) : base (
                EvidenceMessageKind.CTH,
                ProcessUnitCombThreadMessageKind.CTH_NoGauge,
                true
            )
        {
            // The parameters are added in this order so that Gauge fills {0} and keName fills {1}
            // in the message text. A null Gauge or keName throws here, because ToString is called
            // on it.
            this.AddParameter(nameof(Gauge), Gauge.ToString());
            this.AddParameter(nameof(keName), keName.ToString());

            this.Gauge         = Gauge;
            this.keName         = keName;
            
            // The single position always gets a null control data kind, so it points at a pin and
            // not at a control column.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            // The placeholders refer to the parameters in the order they were added above.
            DevelopmentMessage = "There is no part defined for gauge {0} in knitting element ´{1}´ for comb thread";
        }
        

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="Gauge"> Die Nadelteilung die nicht abgedeckt ist. </param>
        /// <param name="keName">
        /// Name des Strickelements für das keine Nadelteilung gefunden wurde, wenn Name leer ist handelt es sich um kein Strickelement
        /// </param>
        public
        CTH_NoGaugeMessage(
            String Gauge,
            String keName,
            IEnumerable<(UInt32? x, UInt32 y, ControlDataKind? controlDataKind)>? pinPositions
        )
            : base (
                EvidenceMessageKind.CTH,
                ProcessUnitCombThreadMessageKind.CTH_NoGauge,
                true
            )
        {
            this.AddParameter(nameof(Gauge), Gauge.ToString());
            this.AddParameter(nameof(keName), keName.ToString());

            this.Gauge         = Gauge;
            this.keName         = keName;

            // A null list leaves no pin reference at all. A message built this way still reports
            // the gauge and element name, but it points at no pin.
            if (pinPositions is not null)
            {
                // Each tuple is copied as given, including a null x and any control data kind.
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = "There is no part defined for gauge {0} in knitting element ´{1}´ for comb thread";
        }


#endregion

        #region Properties

        public String Gauge
        {
            get; private set;
        }

        public String keName
        {
            get; private set;
        }

        #endregion

    }
}
