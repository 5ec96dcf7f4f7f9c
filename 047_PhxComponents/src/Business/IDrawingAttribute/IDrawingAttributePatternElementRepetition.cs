using System.Runtime.InteropServices;

namespace Phx.Components.Business.IDrawingAttribute;

/// <summary>
/// Pattern element drawing attribute that repeats its pattern element (DrawingAttributePatternElementRepetition).
/// </summary>
[Guid("8EF7A910-C38E-401E-8190-D72051669EF4")]
public interface IDrawingAttributePatternElementRepetition : IDrawingAttributePatternElement, IDrawingAttributeRepetitionElement
{
}
