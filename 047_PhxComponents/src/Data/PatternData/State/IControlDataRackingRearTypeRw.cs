/*
 * Writable rear racking type. The getter may yield null, while SetRackingType takes a concrete
 * RackingTypeKind.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State
{
    [Guid("E6DD8F4C-DFE6-48FD-9F38-13F6B2CE22B7")]
    public interface IControlDataRackingRearTypeRw : IControlDataBaseRw
    {
        RackingTypeKind? RackingType { get; }
        void SetRackingType(RackingTypeKind value);
    }
}
