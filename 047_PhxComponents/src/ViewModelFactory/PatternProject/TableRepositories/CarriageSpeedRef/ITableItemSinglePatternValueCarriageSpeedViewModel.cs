using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef
{
    /// <summary>
    /// Represents the speed item of a single pattern, combining pattern-dependent <see cref="ITableItemCarriageSpeedViewModel" /> and global
    /// <see cref="ICarriageSpeedTableViewModel" /> data.
    /// </summary>
    public interface ITableItemSinglePatternValueCarriageSpeedViewModel : ITableItemSinglePatternValuesViewModelBase, INotifyPropertyChanged, ICleanup
    {
        /// <summary>
        /// Speed in meters per second.
        /// </summary>
        double? Speed { get; }
    } // interface ITableItemSinglePatternValueCarriageSpeedViewModel
} // namespace
