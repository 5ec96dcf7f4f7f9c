using System.ComponentModel;

using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Base;

using JetBrains.Annotations;

namespace Phx.Components.ViewModelFactory.Drawing;

/// <summary>
/// Provides the basic functionality for the drawing repository.
/// Drawing repository contains all the available drawing in a map with a key-value pairs of Key and drawing component.
/// </summary>
public interface IDrawingBusinessRepositoryViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    /// <summary>
    /// The interface types here are kept as interfaces because the raster image view observes them
    /// by type. Changing a property to a concrete class type would break that observation for the
    /// matching tool.
    /// </summary>
    IDrawingCdAreaClickClickViewModel DrawingCdAreaClickClickViewModel { get; }

    /// <summary>
    /// Click-move counterpart of the cam-design-area click-click tool. Both share the
    /// cam-design-area base, so the grasper setters apply to either.
    /// </summary>
    IDrawingCdAreaClickMoveViewModel DrawingCdAreaClickMoveViewModel { get; }

    /// <summary>
    /// Typed as the circle interface, which also brings in the thickness, offset, start-on and Y
    /// scale factor options. Callers can set those without casting.
    /// </summary>
    IDrawingNdAreaCircleViewModel DrawingNdAreaCircleViewModel { get; }

    IDrawingNdAreaDeleteNeedlesViewModel DrawingNdAreaDeleteNeedlesViewModel { get; }

    IDrawingNdAreaDeleteRowsViewModel DrawingNdAreaDeleteRowsViewModel { get; }

    /// <summary>
    /// Filling line and filling share the common search options. Filling line also adds a search
    /// direction.
    /// </summary>
    IDrawingNdAreaFillingLineViewModel DrawingNdAreaFillingLineViewModel { get; }

    IDrawingNdAreaFillingManualViewModel DrawingNdAreaFillingManualViewModel { get; }

    IDrawingNdAreaFillingSelectionViewModel DrawingNdAreaFillingSelectionViewModel { get; }

    IDrawingNdAreaFillingViewModel DrawingNdAreaFillingViewModel { get; }

    IDrawingNdAreaInsertModuleInMaViewModel DrawingNdAreaInsertModuleInMaViewModel { get; }

    IDrawingNdAreaInsertNeedlesViewModel DrawingNdAreaInsertNeedlesViewModel { get; }

    IDrawingNdAreaInsertRowsViewModel DrawingNdAreaInsertRowsViewModel { get; }

    /// <summary>
    /// Line and polygon share the thickness, thickness adjustment, dot space and line type options.
    /// Both also expose a screen information text.
    /// </summary>
    IDrawingNdAreaLineViewModel DrawingNdAreaLineViewModel { get; }

    IDrawingNdAreaMoveShapeViewModel DrawingNdAreaMoveShapeViewModel { get; }

    /// <summary>
    /// Moving takes its source and destination from its own position properties. Moving the whole
    /// drawing by an offset goes through the base grasper API instead.
    /// </summary>
    IDrawingNdAreaMoveViewModel DrawingNdAreaMoveViewModel { get; }

    IDrawingNdAreaMultiCopyViewModel DrawingNdAreaMultiCopyViewModel { get; }

    IDrawingNdAreaPencilViewModel DrawingNdAreaPencilViewModel { get; }

    IDrawingNdAreaPolygonViewModel DrawingNdAreaPolygonViewModel { get; }

    IDrawingNdAreaRectangleViewModel DrawingNdAreaRectangleViewModel { get; }

    /// <summary>
    /// Rotate selection and rotate both keep an optional external start position as a re-selection
    /// reference. Only rotate selection also holds a selection area.
    /// </summary>
    IDrawingNdAreaRotateSelectionViewModel DrawingNdAreaRotateSelectionViewModel { get; }

    IDrawingNdAreaRotateViewModel DrawingNdAreaRotateViewModel { get; }

    IDrawingNdAreaScaleSelectionViewModel DrawingNdAreaScaleSelectionViewModel { get; }

    IDrawingNdAreaScaleViewModel DrawingNdAreaScaleViewModel { get; }

    IDrawingNdAreaSplineViewModel DrawingNdAreaSplineViewModel { get; }

    IDrawingNdAreaSprayCanViewModel DrawingNdAreaSprayCanViewModel { get; }

    IDrawingNdAreaTextViewModel DrawingNdAreaTextViewModel { get; }

    /// <summary>
    /// Suspend insert is exposed here like the other tools, alongside the insert needles and insert
    /// rows tools.
    /// </summary>
    IDrawingNdAreaSuspendInsertViewModel DrawingNdAreaSuspendInsertViewModel { get; }

    /// <summary>
    /// Needle-bar counterparts of the cam-design-area click tools are listed separately and are not
    /// interchangeable with them.
    /// </summary>
    IDrawingNdBarAreaClickClickViewModel DrawingNdBarAreaClickClickViewModel { get; }

    IDrawingNdBarAreaClickMoveViewModel DrawingNdBarAreaClickMoveViewModel { get; }

    /// <summary>
    /// Gets the <see cref="IDrawingNdAreaBaseViewModel{T}"/> that represents the required D2D-drawing method.
    /// </summary>
    /// <typeparam name="T">The type of the required D2D-drawing method.</typeparam>
    /// <returns>The <see cref="IDrawingNdAreaBaseViewModel{T}"/> if found. Otherwise, an exception will be thrown.</returns>
    /// <exception cref="ArgumentException">Thrown if no matching instance could be referenced.</exception>
    [Obsolete("Please use GetDrawingViewModel(DrawingToolKind) instead!")]
    IDrawingNdAreaBaseViewModel<T> GetDrawingViewModel<T>()
        where T : IDrawing2;

    /// <summary>
    /// Gets the <see cref="IDrawingBaseViewModel"/> that matches the provided <paramref name="drawingToolKind"/>.
    /// </summary>
    /// <param name="drawingToolKind">The <see cref="DrawingToolKind"/> to be matched.</param>
    /// <returns>The <see cref="IDrawingBaseViewModel"/> that matches the provided <paramref name="drawingToolKind"/>.</returns>
    /// <exception cref="ArgumentException">Thrown if no matching instance could be referenced.</exception>
    IDrawingBaseViewModel GetDrawingViewModel(DrawingToolKind drawingToolKind);

    /// <summary>
    /// Gets the <see cref="IDrawingNdAreaBaseViewModel"/> that represents the required D2D-drawing method
    /// with its graspers.
    /// </summary>
    /// <param name="drawing">
    ///   The <see cref="IDrawing2"/> instance the source to be declares the type of the required D2D-drawing method.
    /// </param>
    /// <returns>The <see cref="IDrawingNdAreaBaseViewModel"/> if found. Otherwise, an exception will be thrown.</returns>
    /// <exception cref="ArgumentException">Thrown if no matching instance could be referenced.</exception>
    /// <exception cref="ArgumentNullException"><paramref name="drawing"/> is<c>null</c>.</exception>
    [Obsolete("Please use GetDrawingViewModel(DrawingToolKind) instead!")]
    [NotNull]
    IDrawingNdAreaBaseViewModel GetDrawingViewModelOfNdAreaIDrawingType([NotNull] IDrawing2 drawing);

    /// <summary>
    /// Calls all drawing viewmodels from Drawing Business Repository that they can outdate their drawings to
    /// support the recently defined scale factor of the needle-bar area dimension along the first filtered
    /// recently stitch density information.
    /// </summary>
    /// <param name="drawingScaleFactorY">
    ///   The needle-bar area dimension related scale factor.
    /// </param>
    /// <param name="stitchDensityItem">
    ///   Item containing actual stitch density information within define pattern default.
    /// </param>
    void SetStitchDensityOfAllSupportingDrawingViewModels(
        double drawingScaleFactorY, ITableItemRefStitchDensity stitchDensityItem);

    /// <summary>
    /// Call all drawing viewmodels from Drawing Business Repository that they can put their drawing elements to their options ("history").
    /// </summary>
    void SaveAllOptions();
}
