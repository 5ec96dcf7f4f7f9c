namespace Phx.Components.Native.Drawing;

/// <summary>
/// Control data area tool that marks its range by two clicks.
/// </summary>
public interface IDrawing2CdAreaClickClick : IDrawing2CdAreaBase
{
}
