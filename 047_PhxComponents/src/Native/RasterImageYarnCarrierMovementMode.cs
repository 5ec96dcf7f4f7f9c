/*
 * Two values; 0, the default, is NoYarnCarrierMovements.
 */
namespace Phx.Components.Native;

public enum RasterImageYarnCarrierMovementMode
{
   NoYarnCarrierMovements                       = 0,
   YarnCarrierMovemenents                       = 1
}
