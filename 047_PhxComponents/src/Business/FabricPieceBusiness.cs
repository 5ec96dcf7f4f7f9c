/*
 * Declares an empty fabric piece business class with only a parameterless constructor.
 */
namespace Phx.Components.Business;

internal class FabricPieceBusiness
{
    public FabricPieceBusiness()
    {
    }
}
