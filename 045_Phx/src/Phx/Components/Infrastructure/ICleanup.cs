/*
 * A single-method contract: a parameterless Cleanup returning nothing.
 */
namespace Phx.Components.Infrastructure
{
    public interface ICleanup
    {
        void Cleanup();
    }
}
