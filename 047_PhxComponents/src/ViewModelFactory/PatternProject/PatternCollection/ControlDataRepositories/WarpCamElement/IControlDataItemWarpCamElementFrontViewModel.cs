/*
 * Declares the view-model contract for one front warp cam element control-data item, shown as an
 * indicator.
 */
namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.WarpCamElement
{
    using Data.PatternData.State;

    using Phx.Components.ViewModelFactory.Base;

    /// <summary>
    /// Its nullable Instruction uses the same WarpCamElementInstruction type as the rear item.
    /// </summary>
    public interface IControlDataItemWarpCamElementFrontViewModel : IControlDataRepositoryItem<IControlDataWarpCamElementFrontRw>, IIndicatorWithIconResourceAndValueAndDisplayTextViewModel
    {
        /// <see cref="ControlDataWarpCamElementFrontArgs.Instruction" />
        WarpCamElementInstruction? Instruction { get; set; }
    }
}
