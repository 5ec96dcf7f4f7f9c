#nullable enable
using System.Collections.ObjectModel;
using System.ComponentModel;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.PrintData;
using Phx.Components.Data.PatternData.Shape;

using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.BackgroundImageRef;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;

#region public interface IShapeSizeDataViewModel
/// <summary>
/// One garment size of the shape collection. Exactly one size per collection is the current size
/// (IsCurrent), and one is the base size.
/// </summary>
public interface IShapeSizeDataViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    /// <summary>
    /// Optional free text; null means no description has been given.
    /// </summary>
    string? Description { get; set; }

    /// <summary>
    /// Id
    /// </summary>
    Guid Id { get; set; }

    /// <summary>
    /// Sort index for printing out the shapes in a certain order: pos 1 - n
    /// </summary>
    int SortIndex { get; set; }

    /// <summary>
    /// Base size, big knitting pieces have to scale differently, so one size is always the base size.
    /// </summary>
    bool IsBase { get; set; }

    /// <summary>
    /// Indicates that the shape size is the current size.
    /// </summary>
    bool IsCurrent { get; }

    /// <summary>
    /// Name of the shape size.
    /// </summary>
    string Name { get; set; }

    /// <summary>
    /// Gets the validation for the name of the shapesize. it cannot be empty.
    /// </summary>
    Validator NameValidation { get; }

    /// <summary>
    /// Print layouts of the shape size.
    /// </summary>
    IEnumerable<IShapeSizeLayout> PrintLayouts { get; }

    /// <summary>
    /// Gets the shape collection ViewModel.
    /// </summary>
    IShapeCollectionViewModel ShapeCollectionViewModel { get; }

    /// <summary>
    /// The shape size data.
    /// </summary>
    IShapeSizeData ShapeSize { get; }

    /// <summary>
    /// Observable collection of single shapes the viewmodel is referenced with.
    /// </summary>
    ReadOnlyObservableCollection<ISingleShapeDataViewModel> SingleShapeCollection { get; }

    /// <summary>
    /// Background images that belong to this size.
    /// </summary>
    ITableBackgroundImageViewModel TableBackgroundImageViewModel { get; }

    /// <summary>
    /// Yarn consumption pre-calculation for this size; it is never null.
    /// </summary>
    [NotNull]
    IYarnConsumptionPreCalculationData YarnConsumption { get;  }

    #region events
    /// <summary>
    /// Raised with the ShapeSizeProperties member naming the changed field.
    /// </summary>
    event EventHandler<EventArgs<ShapeSizeProperties>>? ItemChanged;
    #endregion
}
#endregion
