/*
 * Writable presser-foot type and side settings. It declares the same members as
 * IControlDataPresserFootERw but is a separate interface with its own Guid, so the two are not
 * interchangeable.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State
{
    [Guid("B9A49300-9B84-448E-BF53-8A878029457D")]
    public interface IControlDataPresserFootWRw : IControlDataBaseRw
    {
        PresserFootTypeKind? PresserFootType { get; }
        void SetPresserFootType(PresserFootTypeKind value);

        PresserFootSystemSide? SystemSide { get; }
        void SetSystemSide(PresserFootSystemSide value);
    }
}
