namespace Phx.Components.UI.ApplicationService.Services;

using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;

/// <summary>
/// Table pane that edits shape data and follows where a single shape comes from.
/// </summary>
public interface IToolWindowShapeEditorTableViewModel : IToolWindowViewModel
{
   /// <summary>
   /// Needed to set back the multi-shape data context, when the single shape data is originally saved in a multi shape.
   /// </summary>
   /// <param name="singleShapeData">Currently removed single shape data, used to compare the original saved source of the shape data.</param>
   void SingleShapeWasRemoved(ISingleShapeData singleShapeData);

  /// <summary>
  /// Points the table at another single shape source.
  /// </summary>
  void UpdateSingleShapeSource(ISingleShapeDataViewModel singleShapeDataViewModel);
}
