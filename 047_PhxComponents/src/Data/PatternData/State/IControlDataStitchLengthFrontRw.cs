/*
 * Writable front stitch length key. Key may read as null, but SetKey requires a Key16 value.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State
{
    [Guid("F5BE8DBA-F256-47CD-A5C5-2E4D66AFE4B5")]
    public interface IControlDataStitchLengthFrontRw : IControlDataBaseRw
    {
        Key16? Key { get; }
        void SetKey(Key16 newKey);
    }
}
