/*
 * Writable separation flag. It reads as a nullable bool, but SetIsSeparation takes a plain bool,
 * so a write stores either true or false.
 */
using System.Runtime.InteropServices;

using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.State
{
    [Guid("59CA0A9F-D85A-4668-B6DE-1FAC9AFD7724")]
    public interface IControlDataSeparateKnitAndTransferRw : IControlDataBaseRw
    {
        [CanBeNull]
        bool? IsSeparation { get; }
        void SetIsSeparation(bool flag);
    }
}
