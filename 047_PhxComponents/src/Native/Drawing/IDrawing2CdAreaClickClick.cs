using System.Runtime.InteropServices;

namespace Phx.Components.Native.Drawing;

/// <summary>
/// Control data area tool that marks its range by two clicks. The id is chosen here (no file gives
/// one); DIFactoryConfig.xml binds it to Drawing2CdAreaClickClick.
/// </summary>
[Guid("CA8DF901-0B09-4600-B2FA-02CD827F1DB1")]
public interface IDrawing2CdAreaClickClick : IDrawing2CdAreaBase
{
}
