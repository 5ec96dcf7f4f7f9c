/*
 * Read-only flag for separating knit and transfer. As the CanBeNull annotation tells analyzers, it
 * may be null.
 */
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.State
{
    public interface IControlDataSeparateKnitAndTransfer : IControlDataBase
    {
        [CanBeNull]
        bool? IsSeparation { get; }

        IControlDataSeparateKnitAndTransferRw GetWriteable();
    }
}
