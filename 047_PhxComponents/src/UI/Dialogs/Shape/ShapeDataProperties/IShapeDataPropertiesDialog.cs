/*
 * Shape data properties dialog contract, initialised with the shape collection view model.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;

namespace Phx.Components.UI.Dialogs.Shape.ShapeDataProperties;

[Guid("7206074E-6F57-4DA3-AB53-D55EDE0C8906")]
public interface IShapeDataPropertiesDialog : IDialogBase, ICleanup, IHotKeyClient
{
  void Init(IShapeCollectionViewModel shapeCollectionViewModel);
}
