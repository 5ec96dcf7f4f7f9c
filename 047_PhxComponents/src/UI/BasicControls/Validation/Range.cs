/*
 * Holds an inclusive decimal interval for MultiRangeRule; the bounds are stored as given and
 * nothing orders them.
 */
namespace Phx.Components.UI.BasicControls.Validation;


public struct Range
{
    public decimal Maximum { get; set; }
    public decimal Minimum { get; set; }
    public Range(decimal min, decimal max)
    {
        this = new Range();
        this.Minimum = min;
        this.Maximum = max;
    }
}
