namespace Phx.Components.Data.PatternData.Machine {
    using C = Phx.Components.Data.PatternData.State.IControlDataEnums;
    using Phx.Components.Data.PatternData.State;

    /// <summary>Machine attribut <see cref="Machine.McAttribPlush"/> available or not.</summary>
    public interface IMcAttribPlush : IDataContractRef {
        /// <summary>
        /// Raised with a PlushProperties value naming what changed, which is either HasClientData
        /// or IsEnabled.
        /// </summary>
        event EventHandler<EventArgs<PlushProperties>> DataChanged;

        /// <summary>
        /// Settable switch for the plush option. IsAvailable below is read-only, so setting this
        /// flag does not make the option available.
        /// </summary>
        bool IsEnabled { get; set; }
        /// <summary>
        /// Read-only, so availability comes from the machine data and cannot be changed through
        /// this interface.
        /// </summary>
        bool IsAvailable { get; }

        /// <summary>System <see cref="System"/> connected to PlusDevice1.</summary>
        C.KnittingSystem System1 { get; }

        /// <summary>System <see cref="System"/> connected to PlusDevice2.</summary>
        C.KnittingSystem System2 { get; }

        /// <summary>System <see cref="System"/> connected to Tandem1.</summary>
        C.KnittingSystem TandemSystem1 { get; }

        /// <summary>System <see cref="System"/> connected to Tandem2.</summary>
        C.KnittingSystem TandemSystem2 { get; }

        /// <summary>Copy machine attribut with all values.</summary>
        /// <param name="destination">Destination.</param>
        void CopyTo(IMcAttribPlush destination);
    }
}
