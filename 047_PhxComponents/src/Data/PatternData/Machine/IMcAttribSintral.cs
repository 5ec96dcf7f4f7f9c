namespace Phx.Components.Data.PatternData.Machine {
    /// <summary>Machine attribut <see cref="Machine.McAttribSintral"/>.</summary>
    public interface IMcAttribSintral : IDataContract {
        /// <summary>Type name.</summary>
        string TypeNameSintral { get; }

        /// <summary>Jacquard - File - Länge.</summary>
        int JacLineCount { get; }

        /// <summary>Sintral - File - Länge.</summary>
        int SintralLineCount { get; }

        /// <summary>Sintral - File - Breite.</summary>
        int SintralLinesWidth { get; }

        /// <summary>Pattern - File - Breite.</summary>
        int PABufferWidth { get; }

        /// <summary>Pattern - File - Breite - mit Neuem Pointer.</summary>
        int PANPBufferWidth { get; }

        /// <summary>Copy machine attribut with all values.</summary>
        /// <param name="destination">Destination.</param>
        void CopyTo(IMcAttribSintral destination);
    }
}
