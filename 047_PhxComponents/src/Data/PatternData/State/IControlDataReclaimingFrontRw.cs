/*
 * Writable front reclaiming key. Key may read as null, while SetKey takes a non-null Key16.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State
{
    [Guid("FBD7A0B7-3B1F-48E6-9300-EA413D6A8BF7")]
    public interface IControlDataReclaimingFrontRw : IControlDataBaseRw
    {
        Key16? Key { get; }

        void SetKey(Key16 newKey);
    }

}
