#nullable enable
using System.Collections.ObjectModel;

using JetBrains.Annotations;

using Phx.Components.Data.PatternData.Shape;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;

using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory;



namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;

#region interface ITableItemGradingPointViewModel
/// <summary>
/// A grading point with kind <see cref="GradingPointKind.Position"/> makes a point vary in the direction of the points shown.
/// </summary>
public interface ITableItemGradingPointViewModel : ITableItemRefBaseViewModel<ITableItemRefGradingPoint>, IHighlightMouseOverInformation
{
    /// <summary>
    /// Collection of <see cref="IGradingPointDependencyViewModel"/>
    /// </summary>
    ReadOnlyObservableCollection<IGradingPointDependencyViewModel> GradingPointDependenciesCollection { get; }

    /// <summary>
    /// True if the GradingPoint is on the symmetry axis which is perpendicular to the fabric parts symmetry axis.
    /// Used for scalable fabric pieces.
    /// </summary>
    bool IsOnSymmetryAxis { get; set; }

    /// <summary>
    /// The ShapeType control's key. The property identifies which shape type control (Tube or something else) this grading point is getting mirrored in.
    /// </summary>
    Guid ShapeTypeControlId { get; set; }

    /// <summary>
    /// Gets the shape collection ViewModel.
    /// </summary>
    IShapeCollectionViewModel ShapeCollectionViewModel { get; }

    /// <summary>
    /// Notification on prperty changed
    /// </summary>
    event EventHandler<EventArgs<TableItemRefGradingPointProperties>>? ItemChanged;

    /// <summary>
    /// True if grading point (or it's depmendency/s) has a mirror dependency, False otherwise.
    /// </summary>
    bool IsMirroredOnVerticalOriginAxis { get; }

    /// <summary>
    /// determines if <see cref="AdditionalShapeElement" />-Origin point is the mirroring axis
    /// </summary>
    bool IsMirroredOnAdditionalShapeElementOriginAxis { get; }

    /// <summary>
    /// Foreign key to ITableItemRefFabricPiece
    /// </summary>
    Key16 FabricPieceKey { get; set; }

    /// <summary>
    /// Lazy loads the ViewModel given by FabricPieceKey.
    /// </summary>
    ITableItemFabricPieceViewModel FabricPieceViewModel { get; }

    /// <summary>
    /// True if grading point has at least one element in mirror kind dependency collection, False otherwise. 
    /// </summary>
    bool HasMirroringDependency { get; }

    /// <summary>
    /// True if grading point has at least one element in axis kind dependency collection, False otherwise.
    /// </summary>
    bool HasAxisDependency { get; }

    /// <summary>
    /// True if grading point has at least one element in position kind dependency collection, False otherwise.
    /// </summary>
    bool HasPositionDependency { get; }

    /// <summary>
    /// Grading points can have origin kind User or FabricPieceAuxiliaryPattern. If origin kind User, then the grading point can
    /// be connected with other grading points. User - Grading points are intended to only act visually accross several shapesizes.
    /// FabricPieceAuxiliaryPattern - Grading points are used in dimensioning.
    /// </summary>
    OriginKind OriginKind { get; set; }

    /// <summary>
    /// gets the viewmodel of the TableGradingPointViewModel
    /// </summary>
    ITableGradingPointViewModel TableGradingPointViewModel { get; }


    /// <summary>
    /// Creates a dependency given the <paramref name="kind"/>.
    /// </summary>
    /// <param name="kind">What use to create the dependency for</param>
    /// <returns>IGradingPointDependencyRef</returns>
    IGradingPointDependencyRef CreateDependency(GradingPointDependendyKind kind);

    /// <summary>
    /// Adds a given dependency to the grading point.
    /// </summary>
    /// <param name="dependency">ITableItemRefGradingPoint</param>
    void AddDependency(IGradingPointDependencyRef dependency);

    /// <summary>
    /// Removes a given dependency from the grading point.
    /// </summary>
    /// <param name="dependency"></param>
    void RemoveDependency(IGradingPointDependencyRef dependency);

    /// <summary>
    /// Gets a ItemRefPositionInfo from tableReference given the <paramref name="shapeSizeDataViewModel"/>
    /// reference and the current state in the <paramref name="shapeSizeDataViewModel"/>
    /// </summary>
    /// <param name="shapeSizeDataViewModel">the shapeSizeDataViewModel to cover for</param>
    /// <returns><see cref="ITableItemRefPositionInfoBaseViewModel"/></returns>
    ITableItemRefPositionInfoBaseViewModel GetRefPositionInfoBaseVm(IShapeSizeDataViewModel shapeSizeDataViewModel);

    /// <summary>
    /// True if the grading point belongs to a grouping, False otherwise.
    /// </summary>
    bool IsGrouped { get; }

    /// <summary>
    /// Gets the grouping the grading point belongs to. Null if it is not grouped.
    /// </summary>
    [CanBeNull]
    ITableItemGradingPointGroupingViewModel? GetGradingPointGroupingViewModel();
}
#endregion
