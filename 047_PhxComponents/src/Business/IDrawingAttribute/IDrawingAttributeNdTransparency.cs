using System.Runtime.InteropServices;

namespace Phx.Components.Business.IDrawingAttribute;

/// <summary>
/// Drawing attribute that draws needle data transparency (DrawingAttributeNdTransparency).
/// </summary>
[Guid("E120CA64-F777-4ABD-8DA4-76E80F8F5FD2")]
public interface IDrawingAttributeNdTransparency
{
}
