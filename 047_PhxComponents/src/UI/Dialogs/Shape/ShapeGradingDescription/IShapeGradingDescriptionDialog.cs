/*
 * Grading description dialog contract for shapes, initialised with the shape collection view
 * model.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;

namespace Phx.Components.UI.Dialogs.Shape.ShapeGradingDescription;

[Guid("C23A505E-EAB7-475A-86AA-6D8E8C77A4B4")]
public interface IShapeGradingDescriptionDialog : IDialogBase, ICleanup, IHotKeyClient
{
  void Init(IShapeCollectionViewModel shapeCollectionViewModel);
}
