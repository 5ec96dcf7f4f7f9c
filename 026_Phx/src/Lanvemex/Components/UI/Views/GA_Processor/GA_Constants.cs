/*
 * Holds a shared float constant that scales the loop radius.
 */
namespace Phx.Components.UI.Views.GA_Processor
{
    public class GA_Constants
    {
        public const float MLFactor = 3; // ml = MLFaktor*Loopradius

    }
}
