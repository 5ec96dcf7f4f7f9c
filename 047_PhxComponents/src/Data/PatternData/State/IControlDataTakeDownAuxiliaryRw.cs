/*
 * Writable auxiliary take-down key. Key may read as null, but SetKey requires a Key16 value.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State
{
    [Guid("76049666-4765-4B27-9792-6BF68DD9F659")]
    public interface IControlDataTakeDownAuxiliaryRw : IControlDataBaseRw
    {
        Key16? Key { get; }

        void SetKey(Key16 newKey);
    }
}
