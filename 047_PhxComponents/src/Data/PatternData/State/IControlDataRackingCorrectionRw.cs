/*
 * Editable racking correction key. Key may read as null, but SetKey requires a Key16 value.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State
{
    [Guid("63326B1A-6FBE-4B23-9C07-BBF178FDE5D5")]
    public interface IControlDataRackingCorrectionRw : IControlDataBaseRw
    {
        Key16? Key { get; }
        void SetKey(Key16 value);
    }
}
