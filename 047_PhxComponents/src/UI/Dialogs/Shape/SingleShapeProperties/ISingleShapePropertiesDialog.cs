/*
 * Defines the contract for a single-shape properties dialog: it has the IDialogBase, ICleanup and
 * IHotKeyClient contracts shared by the other dialogs, plus one Init call that receives the
 * ISingleShapeDataViewModel it works on.
 */
using System.Runtime.InteropServices;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;

namespace Phx.Components.UI.Dialogs.Shape.SingleShapeProperties;

[Guid("7206074E-6F57-4DA3-AB53-D55EDE0C8907")]
public interface ISingleShapePropertiesDialog : IDialogBase, ICleanup, IHotKeyClient
{
    void Init (ISingleShapeDataViewModel singleShapeDataViewModel);
}
