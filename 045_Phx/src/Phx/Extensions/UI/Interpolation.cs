/*
 * Two sampling modes: nearest neighbour is 0, bilinear is 1.
 */
namespace Phx.Extensions.UI
{
    public enum Interpolation
    {
        NearestNeighbor,

        Bilinear,
    }
}
