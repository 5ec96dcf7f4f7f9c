/*
 * Writable rear stitch length key. Key may read as null, but SetKey requires a Key16 value.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State
{
    [Guid("6106F9FC-FB8F-4000-9ACF-72DF3C272292")]
    public interface IControlDataStitchLengthRearRw : IControlDataBaseRw
    {
        Key16? Key { get; }
        void SetKey(Key16 newKey);
    }
}
