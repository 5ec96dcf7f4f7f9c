using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    /// <summary>
    /// The needle action groups the colour arrangement check calls and no piece of it holds
    /// (written: the same groups its row pass marks with NeedleActionIdExtensionInData).
    /// </summary>
    internal partial class CACheck
    {
        /// <summary>A knitting action (the knitting block from Stitch up, tuck and float included).</summary>
        private static bool IsKnitAction(NeedleActionId action) => action.IsKnitting();

        /// <summary>A tuck.</summary>
        private static bool IsTuckAction(NeedleActionId action) => action.IsTuck();

        /// <summary>A transfer action (the deliver/receive block).</summary>
        private static bool IsTransferAction(NeedleActionId action) => action.IsTransfer();
    }
}
