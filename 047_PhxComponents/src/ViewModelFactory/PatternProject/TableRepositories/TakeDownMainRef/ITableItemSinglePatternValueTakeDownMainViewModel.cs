namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;


using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.StaticRepositories.BeltActionType;


/// <summary>
/// The type interface for WM/WMN options on a single pattern level.
/// </summary>
public interface ITableItemSinglePatternValueTakeDownMainViewModel
    : ITableItemSinglePatternValuesViewModelBase
{
    #region properties

    /// <summary>
    /// The different type of take down WMN and WM possibilities of pattern-based take down.
    /// </summary>
    WMNType Type { get; }

    /// <summary>
    /// The tension at cast-off and zero.
    /// </summary>
    double? Value { get; }

    /// <summary>
    /// The minimal needle count before return, ribber portion.
    /// </summary>
    double? MinValue { get; }

    /// <summary>
    /// The maximum needle count before return, ribber portion.
    /// </summary>
    double? MaxValue { get; }

    /// <summary>
    /// The minimal needle count before return, plain portion.
    /// </summary>
    ushort? MinNeedles { get; }

    /// <summary>
    /// The maximum needle count before return, plain portion.
    /// </summary>
    ushort? MaxNeedles { get; }

    /// <summary>
    /// Impulse power for each yarn feeder.
    /// </summary>
    byte? Impulse { get; }

    /// <summary>
    /// The turning needle count.
    /// </summary>
    ushort? TurnBack { get; }

    /// <summary>
    /// Stop-motion control of the needle selection.
    /// </summary>
    byte? StopMotionControl { get; }

    /// <summary>
    /// Needles-per-inch control ratio auto/B.
    /// </summary>
    byte? BlockingControl { get; }

    /// <summary>
    /// Needles-per-inch control ratio auto/K.
    /// </summary>
    byte? CombControl { get; }

    /// <summary>
    /// The type of belt action in the pattern.
    /// </summary>
    BeltActionType? BeltAction { get; }

    /// <summary>
    /// The belt action item.
    /// </summary>
    IBeltActionTypeItemViewModel BeltActionTypeItemViewModel { get; }

    /// <summary>
    /// The Wb tension value.
    /// </summary>
    double? BeltWbValue { get; }

    /// <summary>
    /// The Wb-relief tension value.
    /// </summary>
    byte? BeltRelieveValue { get; }

    #endregion properties
}
