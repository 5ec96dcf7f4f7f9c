/*
 * Writable row number. SetNumber takes a plain int, while Number reads back as int? and may be
 * null.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State 
{
    [Guid("E6D5C625-8016-4272-BF12-C291A4758A26")]
    public interface IControlDataSintralRowNoRw : IControlDataBaseRw
    {
        int? Number { get; }

        void SetNumber(int value);
    }
}
