// ReSharper disable InconsistentNaming

namespace Phx.Components.Native.Drawing;

/// <summary>
/// The values are implicit and run in declaration order, from SolidRectangle (0) to LinearDownwards
/// (7).
/// </summary>
public enum GradientModeKind
{
   SolidRectangle,
   SolidRadial,
   RadialOutwards,
   RadialInwards,
   LinearLeftwards,
   LinearRightwards,
   LinearUpwards,
   LinearDownwards
}
