/*
 * Reports a numeric range as a minimum and a maximum through out parameters.
 */
namespace Phx.Components.UI.Views.GA_Processor
{
    public interface IGA_SurroundingIntervalAccessor
    {
        void GetInterval(out float min, out float max);
    }
}
