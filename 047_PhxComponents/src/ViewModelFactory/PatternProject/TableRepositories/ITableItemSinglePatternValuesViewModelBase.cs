using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories
{
    /// <summary>
    /// ViewModel of a <see cref="ISinglePatternValuesRef"/>
    /// </summary>
    public interface ITableItemSinglePatternValuesViewModelBase : INotifyPropertyChanged, ICleanup
    {
        /// <summary>
        /// Gets the description of the <see cref="ISinglePatternValuesRef"/>
        /// </summary>
        string Description { [NotNull] get; }
    }
}
