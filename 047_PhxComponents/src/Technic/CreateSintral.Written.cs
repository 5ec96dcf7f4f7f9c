using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    /// <summary>
    /// The needle tests the knit program writer calls and no piece of it holds (written).
    /// </summary>
    internal partial class CreateSintral
    {
        /// <summary>A needle that knits on the front bed in the row (the knitting block from Stitch up).</summary>
        private bool IsKnitActionFront(NeedleActionId action) => action.IsKnitting();

        /// <summary>A needle that knits on the rear bed in the row (the knitting block from Stitch up).</summary>
        private bool IsKnitActionRear(NeedleActionId action) => action.IsKnitting();
    }
}
