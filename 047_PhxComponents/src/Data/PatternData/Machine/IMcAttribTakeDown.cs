namespace Phx.Components.Data.PatternData.Machine {
    /// <summary>Machine attribut <see cref="Machine.McAttribTakeDown"/>.</summary>
    public interface IMcAttribTakeDown : IDataContract {
        bool Check { get; }
        int RollerTypeId { get; }
        int Sensors { get; }
        int WmfIndizes { get; }
        /// <summary>
        /// Lower and upper bounds. NeedleBedMin and NeedleBedMax form a second such pair.
        /// </summary>
        double ValueMin { get; }
        double ValueMax { get; }
        double NeedleBedMin { get; }
        double NeedleBedMax { get; }

        /// <summary>Copy machine attribut with all values.</summary>
        /// <param name="destination">Destination.</param>
        void CopyTo(IMcAttribTakeDown destination);
    }
}
