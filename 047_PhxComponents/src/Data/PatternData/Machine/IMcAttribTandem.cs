namespace Phx.Components.Data.PatternData.Machine {
    /// <summary>Machine attribut <see cref="Machine.McAttribTandem"/>.</summary>
    public interface IMcAttribTandem : IDataContractRef {
        /// <summary>
        /// Carries a TandemProperties value: HasClientData, IsEnabled, CouplingWidth or IsAsychron.
        /// IsAvailable and IsEnabled below are declared new, so access through the base interface
        /// reaches the hidden members.
        /// </summary>
        event EventHandler<EventArgs<TandemProperties>> DataChanged;

        /// <summary>Flag if tandem option is available.</summary>
        new bool IsAvailable { get; }

        /// <summary>Flag if tandem option is enabled (active).</summary>
        new bool IsEnabled { get; set; }

        /// <summary>True, if asynchron mode is possible with this machine type.</summary>
        [Obsolete("vorbereitet - befindet sich in Entwicklung und soll nicht verwendet werden")]
        bool IsAsynchronPossible { get; }

        /// <summary>True, if Tandem asynchron (Full System stroke) is active.</summary>
        [Obsolete("vorbereitet - befindet sich in Entwicklung und soll nicht verwendet werden")]
        bool IsAsynchron { get; set; }

        /// <summary>System distance for each System.</summary>
        double SysDistance { get; }

        /// <summary>Current tandem coupling width.</summary>
        int CouplingWidth { get; set; }

        /// <summary>List of possible couplings.</summary>
        IReadOnlyList<IMcAttribTandemItem> PossibleTandemList { get; }

        /// <summary>Availabel needle bed width for needle stroke.</summary>
        double NeedleBedWidth { get; }

        /// <summary>Availabel needle count for needle stroke.</summary>
        int NeedleCount { get; }

        /// <summary>Copy machine attribut with all values.</summary>
        /// <param name="destination">Destination.</param>
        void CopyTo(IMcAttribTandem destination);
    }

    /// <summary>Machine attribut tandem coupling item.</summary>
    public interface IMcAttribTandemItem {
        /// <summary>Id of the coupling.</summary>
        int CouplingId { get; set; }

        /// <summary>Physical width of the coupling.</summary>
        int CouplingWidth { get; set; }

        /// <summary>The netto path of tandem needle stroke, reduced by the reverse area [mm].</summary>
        double NeedleBedArea { get; set; }

        /// <summary>Copy machine attribut with all values.</summary>
        /// <param name="destination">Destination.</param>
        void CopyTo(IMcAttribTandemItem destination);
    }
}
