using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;

namespace Phx.Components.UI.ApplicationService.Services;
/// <summary>
/// Imports shapes, previews single shapes and saves localized shapes, sizes or whole collections as
/// new files.
/// </summary>
public interface IShapeService
{
    /// <summary>
    /// Settable shared shaping reference; it may be null.
    /// </summary>
    IShapingBase? ShapingBase { get; set; }

    /// <summary>
    /// ImportShape and ImportShapeKw both fill the given target collection; each Save method below
    /// has a matching Kw variant for the same data.
    /// </summary>
    void ImportShape(IShapeCollectionViewModel targetShapeCollectionViewModel);
    void ImportShapeKw(IShapeCollectionViewModel targetShapeCollectionViewModel);

    /// <summary>
    /// Opens a modal dialog for the preview and editing of a single shape.
    /// </summary>
    /// <param name="singleShapeViwModel"></param>
    void OpenSingleShapeRasterFormPreview([NotNull] ISingleShapeDataViewModel singleShapeViwModel);

    /// <summary>
    /// Open a SaveAsDialog to save the given singleshape data.
    /// </summary>
    /// <param name="singleShapeDataViewModel"></param>
    /// <returns>true - saved / false - not saved </returns>
    bool SaveLocalizedSingleShapeAsNewFile(ISingleShapeDataViewModel singleShapeDataViewModel);

    /// <summary>
    /// Opens a SaveAsDialog to save the given singleshape data.
    /// </summary>
    /// <param name="singleShapeDataViewModel"></param>
    /// <returns>true - saved / false - not saved </returns>
    bool SaveLocalizedSingleShapeKwAsNewFile(ISingleShapeDataViewModel singleShapeDataViewModel);

    /// <summary>
    /// Opens a SaveAsDialog to save the given shapesize data.
    /// </summary>
    /// <returns>true - saved / false - not saved</returns>
    bool SaveLocalizedShapeSizeAsNewFile(IShapeSizeDataViewModel shapeSizeDataViewModel);

    /// <summary>
    /// Opens a SaveAsDialog to save the given shapesize data.
    /// </summary>
    /// <param name="shapeSizeDataViewModel"></param>
    /// <returns>true - saved / false - not saved</returns>
    bool SaveLocalizedShapeKwSizeAsNewFile(IShapeSizeDataViewModel shapeSizeDataViewModel);

    /// <summary>
    /// Opens a SaveAsDialog to save the given shapecollection data.
    /// </summary>
    /// <returns>true - saved / false - not saved</returns>
    bool SaveLocalizedAllShapesAsNewFile(IShapeCollectionViewModel shapeCollectionViewModel);

    /// <summary>
    /// Opens a SaveAsDialog to save the given shapecollection data.
    /// </summary>
    /// <param name="shapeCollectionViewModel"></param>
    /// <returns>true - saved / false - not saved</returns>
    bool SaveLocalizedAllKwShapesAsNewFile(IShapeCollectionViewModel shapeCollectionViewModel);
}
