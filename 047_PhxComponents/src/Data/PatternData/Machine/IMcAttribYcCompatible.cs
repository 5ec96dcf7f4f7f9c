using Newtonsoft.Json;


namespace Phx.Components.Data.PatternData.Machine {
    /// <summary>Machine attribut <see cref="Machine.McAttribYcCompatible"/>.</summary>
    public interface IMcAttribYcCompatible : IDataContract {
        /// <summary>
        /// Two-level lookup. The outer key is one carrier type, the inner key is another, and the
        /// value is their YcCompatibility. Both levels are read-only to callers.
        /// </summary>
        IReadOnlyDictionary<YcType, IReadOnlyDictionary<YcType, YcCompatibility>> YcCompatibleTypeMapping { get; }

        /// <summary>Copy machine attribut with all values.</summary>
        /// <param name="destination">Destination.</param>
        void CopyTo(IMcAttribYcCompatible destination);
    }
}
