/*
 * One message kind for tuck-to-float jacquard processing, TFJ_TuckDistanceError, valued 100.
 */
namespace Phx.Components.Technic.Messages;


#region Project Unit Tuck To Float Jacquard Message Kind
public enum ProcessUnitTuckToFloatJacquardMessageKind
{
    TFJ_TuckDistanceError = 100
}
#endregion
