namespace Phx.Components.Data.PatternData.Machine {
    /// <summary>Machine attribut <see cref="Machine.McAttribTrackYcConfig"/>.</summary>
    public interface IMcAttribTrackYcConfig : IDataContractRef {
        /// <summary>
        /// TrackYcConfigProperties has only HasClientData and UsedConfigId. A change to the
        /// selected config id is the only specific change this event can name.
        /// </summary>
        event EventHandler<EventArgs<TrackYcConfigProperties>> DataChanged;

        /// <summary>Count of tracks.</summary>
        int TrackCount { get; }

        /// <summary>Count of yarn carriers per track.</summary>
        int YcCountPerTrack { get; }

        /// <summary>Count of yarn carriers per track for KAW stitch.</summary>
        int YcCountPerTrackKaW { get; }

        /// <summary>Count of yarn carriers per track for clamp stitch.</summary>
        int YcCountPerTrackClamp { get; }

        /// <summary>Count of yarn carriers per system.</summary>
        int YcCountPerSystem { get; }

        /// <summary>The high yarn carrier resolution flag.</summary>
        bool HighResolution { get; }

        /// <summary>The current selected track config id.</summary>
        int UsedConfigId { get; set; }

        /// <summary>All config ids.</summary>
        int[] ConfigIds { get; }

        /// <summary>Get all config items of current config id.</summary>
        /// <param name="configId">Configuration Id.</param>
        /// <returns>List of config items.</returns>
        IEnumerable<IMcAttribTrackYcConfigItem> GetTrackYcConfig(int configId);

        /// <summary>Copy machine attribut with all values.</summary>
        /// <param name="destination">Destination.</param>
        void CopyTo(IMcAttribTrackYcConfig destination);
    }

    /// <summary>Machine item for track yarn carrier configuration.</summary>
    public interface IMcAttribTrackYcConfigItem {
        /// <summary>Id of the configuration.</summary>
        int ConfigId { get; }

        /// <summary>Track number.</summary>
        int Track { get; }

        /// <summary>Count yarn carrier on a track.</summary>
        int YcCount { get; }

        /// <summary>All yarn carrier types left left of a track.</summary>
        YcType[] YcTypesLL { get; }

        /// <summary>All yarn carrier types left of a track.</summary>
        YcType[] YcTypesL { get; }

        /// <summary>All yarn carrier types right of a track.</summary>
        YcType[] YcTypesR { get; }

        /// <summary>All yarn carrier types right right of a track.</summary>
        YcType[] YcTypesRR { get; }

        /// <summary>All yarn carrier types of a track.</summary>
        YcType[] YcTypes { get; }

        /// <summary>Copy machine attribut with all values.</summary>
        /// <param name="destination">Destination.</param>
        void CopyTo(IMcAttribTrackYcConfigItem destination);
    }
}
