/*
 * Holds a single static, publicly settable flag that any code in the process can read or change.
 */
namespace Phx.Components.Technic.AutoTest
{
    public static class AutoTestConfiguration
    {
        public static bool IsAutoTest { get; set; }
    }
}
