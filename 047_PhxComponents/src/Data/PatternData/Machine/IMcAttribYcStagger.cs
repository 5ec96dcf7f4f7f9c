namespace Phx.Components.Data.PatternData.Machine {
    /// <summary>Machine attribut <see cref="Machine.McAttribYcStagger"/>.</summary>
    public interface IMcAttribYcStagger : IDataContractRef {
        /// <summary>
        /// Carries a YcStaggerProperties value. Besides HasClientData and YDF, there is one member
        /// per stagger table: YcStagger, YcStaggerClamp and YcStaggerKaw.
        /// </summary>
        event EventHandler<EventArgs<YcStaggerProperties>> DataChanged;

        /// <summary>YDF.</summary>
        int YDF { get; set; }

        /// <summary>Stagger values for a given track number.</summary>
        /// <param name="track">Track number.</param>
        /// <param name="left">Out: left value.</param>
        /// <param name="right">Out: right value.</param>
        void GetStagger(int track, out int left, out int right);

        /// <summary>Stagger clamp values for a given track number.</summary>
        /// <param name="track">Track number.</param>
        /// <param name="left">Out: left value.</param>
        /// <param name="right">Out: right value.</param>
        void GetStaggerClamp(int track, out int left, out int right);

        /// <summary>Stagger KAW values for a given track number.</summary>
        /// <param name="track">Track number.</param>
        /// <param name="left">Out: left value.</param>
        /// <param name="right">Out: right value.</param>
        void GetStaggerKaw(int track, out int left, out int right);

        /// <summary>Copy machine attribut with all values.</summary>
        /// <param name="destination">Destination.</param>
        void CopyTo(IMcAttribYcStagger destination);
    }

    /// <summary>Machine item <see cref="Machine.McAttribYcStaggerItem"/>.</summary>
    internal interface IMcAttribYcStaggerItem : IDataContract {
        /// <summary>Track number.</summary>
        int TrackNumber { get; }

        /// <summary>Left value.</summary>
        int NormalLeft { get; }

        /// <summary>Right value.</summary>
        int NormalRight { get; }

        /// <summary>Stagger clamp left value.</summary>
        int ClampLeft { get; }

        /// <summary>Stagger clamp right value.</summary>
        int ClampRight { get; }

        /// <summary>Stagger KAW left value.</summary>
        int KawLeft { get; }

        /// <summary>Stagger KAW right value.</summary>
        int KawRight { get; }

        /// <summary>Copy machine item with all values.</summary>
        /// <param name="destination">Destination.</param>
        void CopyTo(IMcAttribYcStaggerItem destination);
    }
}
