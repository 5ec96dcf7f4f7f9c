/*
 * Writable function key. Key may read as null, while SetKey requires a Key16 value.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State
{
    [Guid("5F51AEB9-E256-4F91-A7DA-FECCA6BF3F75")]
    public interface IControlDataSintralFunctionRw : IControlDataBaseRw
    {
        Key16? Key { get; }

        void SetKey(Key16 newKey);
    }

}
