namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;

/// <summary>
/// Contract for the ydi pattern step for yarn carrier value.
/// </summary>
public interface ITableItemSinglePatternValueYdiYarnCarrierViewModel
{
    /// <summary>
    /// Gets the position left.
    /// </summary>
    /// <value>The position left.</value>
    double? PositionLeft { get; }

    /// <summary>
    /// Gets the position right.
    /// </summary>
    /// <value>The position right.</value>
    double? PositionRight { get; }

    /// <summary>
    /// Gets the track.
    /// </summary>
    /// <value>The track.</value>
    byte Track { get; }
}
