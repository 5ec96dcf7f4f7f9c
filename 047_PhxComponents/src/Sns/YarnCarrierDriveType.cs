/*
 * Yarn carrier drive kinds, with NoType as zero and default.
 */
namespace Sns
{
    public enum YarnCarrierDriveType
    {
        NoType = 0,
        Type1 = 1,
        Type2 = 2
    }
}
