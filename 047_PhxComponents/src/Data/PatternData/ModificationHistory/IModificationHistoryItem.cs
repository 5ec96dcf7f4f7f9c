using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.ModificationHistory {
    /// <summary>Modification history.</summary>
    public interface IModificationHistoryItem: IDataContract {
        /// <summary>
        /// Annotated non-null, so implementations must return a string even when nothing is known.
        /// </summary>
        [NotNull]
        string Processor { get; }

        /// <summary>
        /// The interface does not fix the DateTime kind. Compare timestamps only when their kinds
        /// match.
        /// </summary>
        DateTime Timestamp { get; }

        /// <summary>
        /// Text form kept alongside Timestamp, also annotated non-null.
        /// </summary>
        [NotNull]
        string TimestampAsText { get; }

        /// <summary>Version information of Unity, when editing has done.</summary>
        [NotNull]
        string Version { get; }

        /// <summary>Change type.</summary>
        ModificationHistoryClassification Modification { get; }
    }
}
