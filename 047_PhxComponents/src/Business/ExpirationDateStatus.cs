/*
 * Expiry state levels from Valid to Expired; Undefined is the default.
 */
namespace Phx.Components.Business
{
    public enum ExpirationDateStatus
    {
        Undefined,
        Valid,
        Lower,
        Critical,
        Expired
    }
}
