namespace Phx.Components.Data.PatternData.Machine {
    /// <summary>Machine attribut <see cref="Phx.Components.Data.PatternData.Machine.McAttribValueRanges"/>.</summary>
    public interface IMcAttribValueRanges : IDataContractRef {
        /// <summary>Minimum allowed size to lift/lower yarn carriers when high needle selection is inactive.</summary>
        double AutarcLowestPosition { get; }

        /// <summary>Maximum allowed size to lift/lower yarn carriers when high needle selection is active.</summary>
        double AutarcHighestPosition { get; }

        /// <summary>Copy machine attribut with all values.</summary>
        /// <param name="destination">Destination.</param>
        void CopyTo(IMcAttribValueRanges destination);
    }
}
