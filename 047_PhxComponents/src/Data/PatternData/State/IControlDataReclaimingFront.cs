namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Reading version of control data that represent a reclaiming for front
    /// </summary>
    public interface IControlDataReclaimingFront : IControlDataBase
    {
        /// <summary>
        /// Key16 reference for the front reclaiming; null means no reclaiming is assigned to this
        /// row.
        /// </summary>
        Key16? Key { get; }

        IControlDataReclaimingFrontRw GetWriteable();

    }

}
