#nullable enable
using System.ComponentModel;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;

#region interface IGradingPointDependencyViewModel
/// <summary>
/// A grading point can depend on many other gradingpoints, this class represents such a dependency.
/// </summary>
public interface IGradingPointDependencyViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    /// <summary>
    /// gets the dependency data
    /// </summary>
    IGradingPointDependencyRef GradingPointDependencyData { get; }

    /// <summary>
    /// True if the depending grading point is mirrored on the vertical origin axis, False otherwise. 
    /// </summary>
    bool IsMirroredOnVerticalOriginAxis { get; }

    /// <summary>
    /// Kind of dependency. Contains the meaning of a dependency. 
    /// </summary>
    GradingPointDependendyKind Kind { get; }

    /// <summary>
    /// Foreign key to ITableItemRefGradingPoint
    /// </summary>
    Key16? KindAxisGradingPoint1 { get; set; }

    /// <summary>
    /// Lazy load the ViewModel given by KindAxisGradingPoint1 
    /// </summary>
    [CanBeNull]
    ITableItemGradingPointViewModel? KindAxisGradingPoint1ViewModel { get; }

    /// <summary>
    /// Foreign key to ITableItemRefGradingPoint
    /// </summary>
    Key16? KindAxisGradingPoint2 { get; set; }

    /// <summary>
    /// Lazy load the ViewModel given by KindAxisGradingPoint2
    /// </summary>
    [CanBeNull]
    ITableItemGradingPointViewModel? KindAxisGradingPoint2ViewModel { get; }

    /// <summary>
    /// Foreign key to ITableItemRefGradingPoint
    /// </summary>
    Key16? KindMirrorGradingPointAxis { get; set; }

    /// <summary>
    /// Lazy load the ViewModel given by KindMirrorGradingPointAxis
    /// </summary>
    [CanBeNull]
    ITableItemGradingPointViewModel? KindMirrorGradingPointAxisViewModel { get; }

    /// <summary>
    /// Foreign key to ITableItemRefGradingPoint
    /// </summary>
    Key16? KindMirrorGradingPointMirrored { get; set; }

    /// <summary>
    /// Lazy load the ViewModel given by KindMirrorGradingPointMirrored
    /// </summary>
    [CanBeNull]
    ITableItemGradingPointViewModel? KindMirrorGradingPointMirroredViewModel { get; }

    /// <summary>
    /// Foreign key to ITableItemRefGradingPoint
    /// </summary>
    Key16? KindPositionGradingPoint { get; set; }

    /// <summary>
    /// Lazy load the ViewModel given by KindPositionGradingPoint
    /// </summary>
    [CanBeNull]
    ITableItemGradingPointViewModel? KindPositionGradingPointViewModel { get; }

    /// <summary>
    /// Orientation of the dependency, only relevant if mirrored
    /// </summary>
    GradingPointDependencyOrientation Orientation { get; set; }

    #region events
    /// <summary>
    /// Raised with the GradingPointDependencyRefProperties member that changed. Depending on Kind,
    /// only one group of grading-point keys is meaningful: the two axis keys, the two mirror keys,
    /// or the single position key.
    /// </summary>
    event EventHandler<EventArgs<GradingPointDependencyRefProperties>>? Changed;
    #endregion
}
#endregion
