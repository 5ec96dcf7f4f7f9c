using System.Runtime.InteropServices;

namespace Phx.Components.Business.IDrawingAttribute;

/// <summary>
/// Knitting element drawing attribute that repeats its design module (DrawingAttributeKnittingElementRepetition).
/// </summary>
[Guid("B294D57E-1119-4E1D-AC3A-87A313D99821")]
public interface IDrawingAttributeKnittingElementRepetition : IDrawingAttributeKnittingElement, IDrawingAttributeRepetitionElement
{
}
