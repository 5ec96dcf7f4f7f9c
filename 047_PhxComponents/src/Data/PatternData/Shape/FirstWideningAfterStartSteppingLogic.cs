/*
 * Two-way choice where Vertical is 1 and Horizontal 0, so
 * default(FirstWideningAfterStartSteppingLogic) is Horizontal.
 */
namespace Phx.Components.Data.PatternData.Shape
{
    public enum FirstWideningAfterStartSteppingLogic
    {
        Vertical = 1,

        Horizontal = 0
    }
}
