namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Reading version of control data that represent a reclaiming for rear
    /// </summary>
    public interface IControlDataReclaimingRear : IControlDataBase
    {
        /// <summary>
        /// Key16 reference for the rear reclaiming; null means no reclaiming is assigned to this
        /// row.
        /// </summary>
        Key16? Key { get; }

        IControlDataReclaimingRearRw GetWriteable();
    }
}
