/*
 * Five message kinds for optimizing YD, prefixed OYD_ and numbered 100 to 104, including YD too
 * small and too large.
 */
namespace Phx.Components.Technic.Messages;

#region Project Unit Stroke Generation Message Kind
public enum ProcessUnitoptimizeYdMessageKind
{
    OYD_NotClampedYcOverClampBed = 100, 
    OYD_TooManyYcAtSamePosition = 101, 
    OYD_CollisionWithUnusedYc = 102, 
    OYD_YDTooSmall = 103, 
    OYD_YDTooLarge = 104, 
}
#endregion
