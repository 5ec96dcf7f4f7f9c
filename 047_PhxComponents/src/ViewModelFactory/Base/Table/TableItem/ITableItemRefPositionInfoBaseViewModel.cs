using System.Collections.ObjectModel;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;

using JetBrains.Annotations;

using Position = System.Windows.Point;

namespace Phx.Components.ViewModelFactory.Base.Table.TableItem;

/// <summary>
/// View model containing changeable position properties of abstract <see cref="ITableItemRefPositionInfoBase"/>.
/// </summary>
public interface ITableItemRefPositionInfoBaseViewModel : ITableItemRefBaseViewModel
{
    /// <inheritdoc cref="ITableItemRefPositionInfoBase"/>
    new ITableItemRefPositionInfoBase DataItem { get; }

    /// <inheritdoc cref="ITableItemRefPositionInfoBase.IsAbsolutePositionXFixedAllSizes"/>
    bool IsAbsolutePositionXFixedAllSizes { get; set; }

    /// <inheritdoc cref="ITableItemRefPositionInfoBase.IsAbsolutePositionYFixedAllSizes"/>
    bool IsAbsolutePositionYFixedAllSizes { get; set; }

    /// <inheritdoc cref="ITableItemRefPositionInfoBase.IsAbsolutePositionXMovedInternal"/>
    bool IsAbsolutePositionXMovedInternal { get; set; }

    /// <inheritdoc cref="ITableItemRefPositionInfoBase.IsAbsolutePositionYMovedInternal"/>
    bool IsAbsolutePositionYMovedInternal { get; set; }

    /// <inheritdoc cref="ITableItemRefPositionInfoBase.AbsolutePositionInCm"/>
    Position AbsolutePositionInCm { get; set; }

    /// <inheritdoc cref="ITableItemRefPositionInfoBase.TargetPositionInCm"/>
    Position TargetPositionInCm { get; set; }

    /// <inheritdoc cref="ITableItemRefPositionInfoBase.LastAbsolutePositionInCm"/>
    Position LastAbsolutePositionInCm { get; set; }

    /// <inheritdoc cref="ITableItemRefPositionInfoBase.AbsolutePositionInternalInCm"/>
    Position AbsolutePositionInternalInCm { get; set; }


    /// <inheritdoc cref="ITableItemRefPositionInfoBase.IsAbsolutePositionXFixedForGroupMove"/>
    bool IsAbsolutePositionXFixedForGroupMove { get; set; }

    /// <inheritdoc cref="ITableItemRefPositionInfoBase.IsAbsolutePositionYFixedForGroupMove"/>
    bool IsAbsolutePositionYFixedForGroupMove { get; set; }

    /// <inheritdoc cref="ITableItemRefPositionInfoBase.GroupPositionInPercentage"/>
    Position<double> GroupPositionInPercentage { get; set; }


    /// <inheritdoc cref="ITableItemRefPositionInfoBase.AbsolutePositionXInCm"/>
    double AbsolutePositionXInCm { get; set; }

    /// <inheritdoc cref="ITableItemRefPositionInfoBase.AbsolutePositionYInCm"/>
    double AbsolutePositionYInCm { get; set; }

    /// <inheritdoc cref="ITableItemRefPositionInfoBase.GradingPointKey"/>
    Key16 GradingPointKey { get; set; }

    /// <summary>
    /// Gets the <see cref="ITableItemGradingPointViewModel"/> directly from the <see cref="GradingPointKey"/>
    /// borrowed from the <see cref="DocumentWindowRepository"/> <see cref="IPatternProjectViewModel.ShapeCollection"/>.
    /// </summary>
    ITableItemGradingPointViewModel? TableItemGradingPointViewModel { get; }

    /// <summary>
    /// Gets a <see cref="ReadOnlyObservableCollection{T}"/> of the <see cref="TableItemKnittingRangePlacementViewModel"/>s using this <see cref="ITableItemRefPositionInfoBaseViewModel"/>.
    /// </summary>
    ReadOnlyObservableCollection<IKnittingRangePlacementDataViewModel> KnittingRangePlacementCollection { get; }

    /// <summary>
    /// Gets <c>false</c> by default.
    /// Will be overridden to return <c>true</c> if you expect the content is a <see cref="TableItemKnittingRangeLineViewModel"/>.
    /// </summary>
    bool IsShapeLine { get; }

    /// <summary>
    /// Gets <c>false</c> by default.
    /// Will be overridden to return <c>true</c> if you expect the content is a <see cref="ITableItemMarkViewModel"/>.
    /// </summary>
    bool IsShapeMark { get; }

    /// <summary>
    /// Gets the <see cref="ISingleShapeDataViewModel"/> directly from the <see cref="SingleShapeKey"/>
    /// borrowed from the <see cref="DocumentWindowRepository"/> <see cref="IPatternProjectViewModel.ShapeCollection"/>
    /// or <c>null</c>.
    /// </summary>
    ISingleShapeDataViewModel? SingleShapeDataViewModel { get; }

    /// <summary>
    /// Creates a new instance of a <see cref="IKnittingRangePlacementData"/> for this <see cref="ITableItemRefPositionInfoBaseViewModel"/>.
    /// </summary>
    /// <returns>The created <see cref="IKnittingRangePlacementData"/>.</returns>
    IKnittingRangePlacementData CreateKnittingRangePlacementData();

    /// <summary>
    /// Adds the specified <see cref="IKnittingRangePlacementData"/> to <see cref="KnittingRangePlacementCollection"/>.
    /// </summary>
    /// <param name="knittingRangePlacementData">The <see cref="IKnittingRangePlacementData"/> to be added.</param>
    /// <returns>The added <see cref="IKnittingRangePlacementDataViewModel"/> instance.</returns>
    /// <remarks>
    /// The passed <see cref="IKnittingRangePlacementData"/> instance needs to be created first by <see cref="CreateKnittingRangePlacementData"/> method.
    /// Usually, you want to add only one item.
    /// If you want to insert more items in one rush, then you need to use the <see cref="AddKnittingRangePlacementDataRange"/> method instead!
    /// </remarks>
    IKnittingRangePlacementDataViewModel AddKnittingRangePlacementData([NotNull] IKnittingRangePlacementData knittingRangePlacementData);

    /// <summary>
    /// Adds the specified <paramref name="knittingRangePlacementData"/> collection to <see cref="KnittingRangePlacementCollection"/>.
    /// </summary>
    /// <param name="knittingRangePlacementData">The <see cref="IKnittingRangePlacementData"/> collection to be added.</param>
    /// <remarks>
    /// The passed <paramref name="knittingRangePlacementData"/> collection needs to be created first by <see cref="CreateKnittingRangePlacementData"/> method.
    /// </remarks>
    void AddKnittingRangePlacementDataRange([NotNull] IKnittingRangePlacementData[] knittingRangePlacementData);

    /// <summary>
    /// Removes the specified <see cref="IKnittingRangePlacementData"/> to <see cref="KnittingRangePlacementCollection"/>.
    /// </summary>
    /// <param name="knittingRangePlacementData">The <see cref="IKnittingRangePlacementData"/> to be removed.</param>
    /// <returns><c>true</c> if the item has been removed, <c>false</c> if there was nothing to and didn't remove.</returns>
    /// <remarks>
    /// The passed <see cref="IKnittingRangePlacementData"/> instance needs to be part of <see cref="KnittingRangePlacementCollection"/>
    /// (e.g. to be added by method <see cref="AddKnittingRangePlacementData"/> or <see cref="AddKnittingRangePlacementDataRange"/>)
    /// by be removed.
    /// </remarks>
    bool RemoveKnittingRangePlacementData([NotNull] IKnittingRangePlacementData knittingRangePlacementData);

    /// <summary>
    /// Removes all <see cref="IKnittingRangePlacementData"/>s previously added to <see cref="KnittingRangePlacementCollection"/>.
    /// </summary>
    void ClearAllKnittingRangePlacementData();
}

/// <inheritdoc cref="ITableItemRefPositionInfoBaseViewModel"/>
/// <typeparam name="TDataTableItem">
///   The type of the abstract declared <see cref="ITableItemRefBaseViewModel{TDataTableItem}.DataItem"/>.
/// </typeparam>
public interface ITableItemRefPositionInfoBaseViewModel<out TDataTableItem> : ITableItemRefBaseViewModel<TDataTableItem>, ITableItemRefPositionInfoBaseViewModel
    where TDataTableItem : ITableItemRefPositionInfoBase
{
    /// <inheritdoc cref="ITableItemRefPositionInfoBaseViewModel.DataItem"/>
    new TDataTableItem DataItem { get; }

    /// <inheritdoc cref="ITableItemRefPositionInfoBase.AbsolutePositionInStitches"/>
    Position<int> AbsolutePositionInStitches { get; set; }

    /// <inheritdoc cref="ITableItemRefPositionInfoBase.AbsolutePositionXInStitches"/>
    int AbsolutePositionXInStitches { get; set; }

    /// <inheritdoc cref="ITableItemRefPositionInfoBase.AbsolutePositionYInStitches"/>
    int AbsolutePositionYInStitches { get; set; }
}
