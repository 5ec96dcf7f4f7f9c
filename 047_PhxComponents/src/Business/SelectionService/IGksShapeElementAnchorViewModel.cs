/*
 * Wraps one shape element anchor view model so callers can reach it through this interface.
 */
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement.ShapeElementAnchor;

namespace Phx.Components.Business.SelectionService;

public interface IGksShapeElementAnchorViewModel
{
	IShapeElementAnchorViewModel ShapeElementAnchorViewModel { get; }
}
