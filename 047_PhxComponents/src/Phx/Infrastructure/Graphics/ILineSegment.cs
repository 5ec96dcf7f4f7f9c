/*
 * Describes a segment by its two endpoints of any point type.
 */
namespace Phx.Infrastructure.Graphics;

public interface ILineSegment<T>
{
    T Start { get; }
    T End   { get; }
}
