using System.Runtime.InteropServices;

namespace Phx.Components.Business.IDrawingAttribute;

/// <summary>
/// Drawing attribute that leaves the control data unchanged where it is drawn (DrawingAttributeCdTransparent).
/// </summary>
[Guid("4C6431A5-201A-4AC5-A95F-D855E357A016")]
public interface IDrawingAttributeCdTransparent
{
}
