using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Writing version of control data that represent a reclaiming for rear
    /// </summary>
    [Guid("E237C067-0EAB-4DF8-B829-B6E9C07B80E2")]
    public interface IControlDataReclaimingRearRw : IControlDataBaseRw
    {
        /// <summary>
        /// Null means unassigned; once SetKey is called, this view has no way to clear the key
        /// again.
        /// </summary>
        Key16? Key { get; }

        void SetKey(Key16 newKey);
    }
}
