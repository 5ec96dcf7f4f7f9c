namespace Phx.Components.Data.PatternData.Machine {
    /// <summary>Machine attribut <see cref="Machine.McAttribStitchLength"/>.</summary>
    public interface IMcAttribStitchLength : IDataContract {
        /// <summary>Minimal and maximal value of motor wheel values.</summary>
        /// <returns>Min Max values.</returns>
        StitchCamMinMax MinMaxValues();

        /// <summary>Get item from list with np value.</summary>
        /// <param name="np">Search value.</param>
        /// <returns>Item with motor wheel value.</returns>
        StitchCamItem SearchWithNp(ushort np);

        /// <summary>Get item from list with millimeter value.</summary>
        /// <param name="mm">Search value.</param>
        /// <returns>Item with motor wheel value.</returns>
        StitchCamItem SearchWithMillimeter(ushort mm);

        /// <summary>Copy machine attribut with all values.</summary>
        /// <param name="destination">Destination.</param>
        void CopyTo(IMcAttribStitchLength destination);
    }
}
