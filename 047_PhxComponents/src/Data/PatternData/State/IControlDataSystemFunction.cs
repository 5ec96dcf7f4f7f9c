/*
 * Read-only system function kind. As the CanBeNull annotation marks for analyzers, it may be null.
 */
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.State
{
    public interface IControlDataSystemFunction : IControlDataBase
    {
        [CanBeNull]
        SystemFunctionKind? SystemFunction { get; }

        IControlDataSystemFunctionRw GetWriteable();
    }
}
