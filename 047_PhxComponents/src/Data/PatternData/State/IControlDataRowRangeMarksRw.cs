/*
 * Editable collection of row range mark keys. Add, Remove and Clear change the keys, and Remove
 * returns a bool result.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State
{
    [Guid("D49AA4E1-B175-43CF-A75E-8C8373D6B5AB")]
    public interface IControlDataRowRangeMarksRw : IControlDataBaseRw
    {
        Key16[] Keys { get; }

        void Add(Key16 key);

        bool Remove(Key16 key);

        void Clear();

        int Count();

    }
}
