using System.Runtime.InteropServices;

namespace Phx.Components.Business.IDrawingAttribute;

/// <summary>
/// Drawing attribute that sets back to the default value (DrawingAttributeDefault).
/// </summary>
[Guid("4F9D4418-287F-4334-B628-F8425B38A40B")]
public interface IDrawingAttributeDefault
{
}
