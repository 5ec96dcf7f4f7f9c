using System.ComponentModel;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;

/// <summary>
/// Contract for a pattern-step value of the ypi pattern step.
/// </summary>
public interface ITableItemSinglePatternValueYpiViewModel : ITableItemSinglePatternValuesViewModelBase,
    INotifyPropertyChanged, ICleanup
{
    /// <summary>
    /// Gets the engaging width left.
    /// </summary>
    /// <value>The engaging width left.</value>
    double? EngagingWidthLeft { get; }

    /// <summary>
    /// Gets the engaging width right.
    /// </summary>
    /// <value>The engaging width right.</value>
    double? EngagingWidthRight { get; }

    /// <summary>
    /// Gets the height offset to left.
    /// </summary>
    /// <value>The height offset to left.</value>
    double? HeightOffsetToLeft { get; }

    /// <summary>
    /// Gets the height offset to right.
    /// </summary>
    /// <value>The height offset to right.</value>
    double? HeightOffsetToRight { get; }
}
