using System.Runtime.InteropServices;

namespace Phx.Components.Business.IDrawingAttribute;

/// <summary>
/// Drawing attribute that deletes: drawing with it removes what the tool covers (DrawingAttributeDelete).
/// </summary>
[Guid("F9379A04-39F5-4308-9AA0-55077CF9F70A")]
public interface IDrawingAttributeDelete
{
}
