namespace Phx.Components.Data.PatternData.Machine {
    /// <summary>
    /// Yarn measuring options. Each settable value has a matching member in
    /// YarnMeasuringProperties.
    /// </summary>
    public interface IMcAttribYarnMeasuring : IDataContractRef {
        /// <summary>
        /// Carries a YarnMeasuringProperties value that names which of the four settings changed,
        /// or HasClientData.
        /// </summary>
        event EventHandler<EventArgs<YarnMeasuringProperties>> DataChanged;

        /// <summary>The current stixx option value.</summary>
        bool StixxOption { get; set; }

        /// <summary>The current stixx type id.</summary>
        StixxExtensionType StixxTypeId { get; set; }

        /// <summary>The current fournisseur type id.</summary>
        FournisseurType FournisseurTypeId { get; set; }

        /// <summary>The current yarn measuring mounting type id.</summary>
        YarnMeasuringMountingType YarnMeasuringMountingTypeId { get; set; }

        /// <summary>Copy machine attribut with all values.</summary>
        /// <param name="destination">Destination.</param>
        void CopyTo(IMcAttribYarnMeasuring destination);
    }
}
