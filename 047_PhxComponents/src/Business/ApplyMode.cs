/*
 * Two ways to apply edits: close and apply, or keep editing.
 */
namespace Phx.Components.Business
{
    public enum ApplyMode
    {
        CloseAndApply = 0,
        EditAndContinue = 1,
    }
}
