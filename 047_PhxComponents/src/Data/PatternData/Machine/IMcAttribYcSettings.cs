namespace Phx.Components.Data.PatternData.Machine {
    /// <summary>ATTENTION this attribute has no DataChanged event. Don't plant in material selection or any other dialog.</summary>
    public interface IMcAttribYcSettings : IDataContract {
        /// <summary>
        /// Filters the settings by the clamp and kw flags. This interface raises no change event,
        /// so results are not refreshed automatically.
        /// </summary>
        IReadOnlyList<IMcAttribYcSettingItem> PossibleDalranixYcSettings(bool clamp, bool kw);

        /// <summary>Copy machine attribut with all values.</summary>
        /// <param name="destination">Destination.</param>
        void CopyTo(IMcAttribYcSettings destination);
    }
}
