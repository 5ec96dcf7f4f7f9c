/*
 * Writable additional rear racking value. SetValue takes an sbyte, so a value such as 200 cannot
 * be passed.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State
{
    [Guid("47527E4A-2768-4E0B-99C7-2E6F86CE106D")]
    public interface IControlDataRackingAdditionalRearValueRw : IControlDataBaseRw
    {
        sbyte? Value { get; }
        void SetValue(sbyte newValue);
    }
}
