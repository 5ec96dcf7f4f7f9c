/*
 * Result codes for an ordering step; Ok is the default.
 */
namespace Phx.Components.Business {
    public enum OrderErrorCode {
        Ok,
        StartCanNotBeInserted,
    }
}
