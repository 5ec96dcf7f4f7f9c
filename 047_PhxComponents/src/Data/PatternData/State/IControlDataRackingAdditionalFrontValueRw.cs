/*
 * Writable additional front racking value. SetValue takes an sbyte, so any value written lies
 * between -128 and 127.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State
{
    [Guid("AA9F8C91-C4B2-4052-B73C-56C1C68B6C0E")]
    public interface IControlDataRackingAdditionalFrontValueRw : IControlDataBaseRw
    {
        sbyte? Value { get; }
        void SetValue(sbyte newValue);
    }
}
