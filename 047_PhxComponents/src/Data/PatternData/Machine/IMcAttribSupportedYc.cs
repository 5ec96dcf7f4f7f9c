namespace Phx.Components.Data.PatternData.Machine {
    /// <summary>Machine attribut <see cref="Phx.Components.Data.PatternData.Machine.McAttribSupportedYc"/>.</summary>
    public interface IMcAttribSupportedYc : IDataContractRef {
        /// <summary>
        /// Carries a SupportedYcProperties value: HasClientData, IntarsiaYarnCarrierDriveType or
        /// PossibleYarnCarrierTypes.
        /// </summary>
        event EventHandler<EventArgs<SupportedYcProperties>> DataChanged;

        /// <summary>The current selected yarn carrier drive type.</summary>
        IntarsiaYarnCarrierDriveType IntarsiaYarnCarrierDriveType { get; set; }

        /// <summary>All possible yarn carrier types.</summary>
        ICollection<IMcAttribSupportedYcItem> PossibleYcTypes { get; set; }

        /// <summary>Each item is an autarc</summary>
        bool IsYcTypeAutarc { get; }

        /// <summary>
        /// Read-only sequence of the same item type as the settable PossibleYcTypes collection.
        /// </summary>
        IEnumerable<IMcAttribSupportedYcItem> AllSupportedYcTypes { get; }

        /// <summary>Get availability for YC types.</summary>
        /// <param name="x">YC type.</param>
        /// <returns>True is available.</returns>
        bool YcTypeOption(YcType x);

        /// <summary>Copy machine attribut with all values.</summary>
        /// <param name="destination">Destination.</param>
        void CopyTo(IMcAttribSupportedYc destination);

        /// <summary>
        /// Takes no argument, so the comparison runs only on data the implementation already holds.
        /// </summary>
        bool CompareClientDalranix();
    }

    /// <summary>Machine item for specific supported yarn caarrier.</summary>
    public interface IMcAttribSupportedYcItem {
        /// <summary>The current yarn carrier type.</summary>
        YcType YcType { get; }

        /// <summary>Yarn carrier width.</summary>
        double Width { get; set; }

        /// <summary>For autarkic yarn carriers, minimal needed width.</summary>
        double? MinWidth { get; set; }

        /// <summary>For autarkic yarn carriers, maximal needed width.</summary>
        double? MaxWidth { get; set; }

        /// <summary>
        /// Nullable like MinWidth and MaxWidth, so a carrier type can leave this value unset.
        /// Callers must handle null.
        /// </summary>
        double? OverRunPathStraight { get; set; }

        double? OverRunPathSwivel { get; set; }

        /// <summary>
        /// The three width offsets are separate nullable values. Any of them can be unset on its
        /// own.
        /// </summary>
        double? WidthOffset { get; set; }

        double? WidthOffsetNegativ { get; set; }

        double? WidthOffsetLR { get; set; }

        /// <summary>
        /// Engaging width and its bounds are integers, while Width is a double. All three are
        /// nullable.
        /// </summary>
        int? EngagingWidth { get; set; }
        int? EngagingWidthMin { get; set; }
        int? EngagingWidthMax { get; set; }

        int? BoltDropWidth { get; set; }

        int? RequiredYcDrive { get; set; }

        string Comment { get; set; }

        /// <summary>
        /// Nullable bool, so there are three states: true, false and unset.
        /// </summary>
        bool? AutarkicMovementsPossible { get; set; }

        double? SwivelArea { get; set; }

        double? SwivelAreaOffsetKnit { get; set; }

        double? SwivelAreaOffsetSplit { get; set; }

        /// <summary>
        /// A mutable List exposed with a setter. Editing or replacing it changes this item
        /// directly.
        /// </summary>
        List<int> AvailableOnRails { get; set; }


        /// <summary>[Obsolete] Yarn carrier settings id.</summary>
        [Obsolete("YcTypeId: Not supported")]
        int YcTypeId { get; set; }

        /// <summary>Copy machine item with all values.</summary>
        /// <param name="destination">Destination.</param>
        void CopyTo(IMcAttribSupportedYcItem destination);
    }
}
