/*
 * Tells whether a drawing attribute kind belongs to the rear side, using a fixed list of enum
 * members.
 */
namespace Phx.Components.Business.IDrawingAttribute
{
    public static class DrawingAttributeHelper
    {

        #region Static Methods

        public static bool IsRear(DrawingAttributeKind kind)
        {
            // Only the seven kinds listed here count as rear; every other kind falls to the
            // default branch and yields false.
            switch (kind)
            {
                case DrawingAttributeKind.HoldDownRear:
                case DrawingAttributeKind.RackingAdditionalRearValue:
                case DrawingAttributeKind.RackingRearType:
                case DrawingAttributeKind.RackingRearValue:
                case DrawingAttributeKind.ReclaimingRear:
                case DrawingAttributeKind.StitchLengthRear:
                case DrawingAttributeKind.StitchLengthSecondRear:
                    return true;
                default:
                    return false;
            }
        }

        #endregion

    }
}
