namespace Phx.Components.Data.PatternData.Machine {
    /// <summary>Machine attribut <see cref="Machine.McAttribSetup"/>.</summary>
    public interface IMcAttribSetup : IDataContractRef {
        /// <summary>
        /// Carries a SetupProperties value, either HasClientData or Type. Type is declared new, so
        /// a caller holding only IDataContractRef reaches the inherited member, not this setter.
        /// </summary>
        event EventHandler<EventArgs<SetupProperties>> DataChanged;


        /// <summary>The current setup type.</summary>
        new SetupType Type { get; set; }

        /// <summary>All possible setup types.</summary>
        SetupType[] PossibleSetupTypes { get; }

        /// <summary>Copy machine attribut with all values.</summary>
        /// <param name="destination">Destination.</param>
        void CopyTo(IMcAttribSetup destination);
    }
}
