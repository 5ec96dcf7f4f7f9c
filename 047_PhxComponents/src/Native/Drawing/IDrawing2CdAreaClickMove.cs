using System.Runtime.InteropServices;

namespace Phx.Components.Native.Drawing;

/// <summary>
/// Control data area tool that marks its range by click and drag. The id is chosen here (no file
/// gives one); DIFactoryConfig.xml binds it to Drawing2CdAreaClickMove.
/// </summary>
[Guid("DA3841EA-271B-41BE-954B-DF1FEDEF159F")]
public interface IDrawing2CdAreaClickMove : IDrawing2CdAreaBase
{
}
