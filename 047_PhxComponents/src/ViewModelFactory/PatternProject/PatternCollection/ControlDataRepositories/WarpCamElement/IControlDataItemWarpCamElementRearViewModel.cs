/*
 * Declares the view-model contract for one rear warp cam element control-data item, shown as an
 * indicator.
 */
namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.WarpCamElement
{
    using Data.PatternData.State;

    using Phx.Components.ViewModelFactory.Base;

    /// <summary>
    /// Matches the front item member for member and differs only in wrapping
    /// IControlDataWarpCamElementRearRw.
    /// </summary>
    public interface IControlDataItemWarpCamElementRearViewModel : IControlDataRepositoryItem<IControlDataWarpCamElementRearRw>, IIndicatorWithIconResourceAndValueAndDisplayTextViewModel
    {
        /// <see cref="ControlDataWarpCamElementRearArgs.Instruction" />
        WarpCamElementInstruction? Instruction { get; set; }
    }
}
