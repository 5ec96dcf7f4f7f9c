namespace Phx.Components.Data.PatternData.Machine {
    /// <summary>Machine attribut <see cref="Machine.McAttribServo"/>.</summary>
    public interface IMcAttribServo : IDataContract {
        /// <summary>Rampenlaenge beim Starten.</summary>
        double RampLengthStart { get; }

        /// <summary>Rampenlaenge beim Stoppen.</summary>
        double RampLengthStopp { get; }

        /// <summary>Referenzgeschwindigkeit.</summary>
        double VRef { get; }

        /// <summary>Geschwindigkeitsfaktor.</summary>
        double VFactor { get; }

        /// <summary>Umrechnungsfaktor motor Umdrehungen &lt;-&gt; Positionsgeber Counts.</summary>
        double DistanceRotationFactor { get; }

        /// <summary>Ramp Typ.</summary>
        int RampType { get; }

        /// <summary>Motor Typ.</summary>
        int Type { get; }

        /// <summary>Schnelles Zurück.</summary>
        int FastTurningBack { get; }

        /// <summary>Sollwert Vorwärts Endschalter.</summary>
        int SWEndSwitchLeft { get; }

        /// <summary>Sollwert Rückwärts Endschalter.</summary>
        int SWEndSwitchRight { get; }

        /// <summary>Copy machine attribut with all values.</summary>
        /// <param name="destination">Destination.</param>
        void CopyTo(IMcAttribServo destination);
    }
}
