/*
 * Writable system function. The getter is annotated as possibly null, while SetSystemFunction
 * takes a concrete SystemFunctionKind.
 */
using System.Runtime.InteropServices;

using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.State
{
    [Guid("3E21E868-78C3-4D4D-86A3-DF0F0D77F170")]
    public interface IControlDataSystemFunctionRw : IControlDataBaseRw
    {
        [CanBeNull]
        SystemFunctionKind? SystemFunction { get; }
        void SetSystemFunction(SystemFunctionKind value);
    }
}
