/*
 * Writable stroke number. SetNumber takes a ushort, so a value such as 70000 cannot be passed.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State
{
    [Guid("D6AAC3D5-5778-4A24-BE02-5C94ECEBF9B2")]
    public interface IControlDataStrokeNumberRw : IControlDataBaseRw
    {
        ushort? Number { get; }
        void SetNumber(ushort value);
    }
}
