using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.Node;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;

/// <summary>
/// Contract for a single iten of the table <see cref="ITableYpiViewModel" />
/// </summary>
public interface ITableItemNodeYpiViewModel : ITableItemNodeBaseViewModel<ITableItemRefNodeYpi>
{
    /// <summary>
    /// Gets or sets the engaging width left.
    /// </summary>
    /// <value>The engaging width left.</value>
    double? EngagingWidthLeft { get; set; }

    /// <summary>
    /// Gets or sets the engaging width right.
    /// </summary>
    /// <value>The engaging width right.</value>
    double? EngagingWidthRight { get; set; }

    /// <summary>
    /// Gets or sets the height offset to left.
    /// </summary>
    /// <value>The height offset to left.</value>
    double? HeightOffsetToLeft { get; set; }

    /// <summary>
    /// Gets or sets the height offset to right.
    /// </summary>
    /// <value>The height offset to right.</value>
    double? HeightOffsetToRight { get; set; }

    /// <summary>
    /// Gets the autarc lowest position.
    /// </summary>
    /// <value>The autarc lowest position.</value>
    double AutarcLowestPosition { get; }

    /// <summary>
    /// Gets the autarc highest position.
    /// </summary>
    /// <value>The autarc highest position.</value>
    double AutarcHighestPosition { get; }

    /// <summary>
    /// Gets the ypi index sortable.
    /// </summary>
    /// <value>The ypi index sortable.</value>
    uint? YpiIndexSortable { get; }

    /// <summary>
    /// Occurs when [node changed].
    /// </summary>
    event EventHandler<EventArgs<TableItemRefNodeYpiProperties>> NodeChanged;
}
