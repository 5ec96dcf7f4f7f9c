/*
 * Writable counterpart returned by GetWriteable of the E read interface. Each setting reads back
 * as a nullable value but is written through a setter that takes a non-null value.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State
{
    [Guid("C491030E-6AF0-4191-8AA5-00061FFEB59F")]
    public interface IControlDataPresserFootERw : IControlDataBaseRw
    {
        PresserFootTypeKind? PresserFootType { get; }
        void SetPresserFootType(PresserFootTypeKind value);

        PresserFootSystemSide? SystemSide { get; }
        void SetSystemSide(PresserFootSystemSide value);
    }
}
