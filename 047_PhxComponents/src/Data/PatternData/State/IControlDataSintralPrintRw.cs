/*
 * Editable print key collection with Add, Remove, Clear and Count. Only Add carries the ThreadSafe
 * attribute.
 */
using Phx.Components.Data.PatternData;
using System;

using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State
{
    [Guid("D84D99BE-8110-46F6-8FD0-6D8553EDA88E")]
    public interface IControlDataSintralPrintRw : IControlDataBaseRw
    {
        Key16[] Keys { get; }

        [ThreadSafe]
        void Add(Key16 key);

        bool Remove(Key16 key);

        void Clear();

        int Count();
    }

}
