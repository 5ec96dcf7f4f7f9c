/*
 * Dialog contract whose only own member is a write-only SingleShape property, so its input is set
 * on a property rather than passed to Init.
 */
using System.Runtime.InteropServices;

using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Shape.NewShapeElement;

[Guid("03BEFE3E-E5FE-4E9D-82AA-FC06065B4817")]
public interface INewShapeElementDialog : IDialogBase, ICleanup, IHotKeyClient
{
  ISingleShapeData SingleShape { set; }
}
