using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements
{
    /// <summary>
    /// Interface for wrapping a repository entity encoded NeedleAction.
    /// </summary>
    public interface INeedleActionRepositoryViewModel : IKnittingActionRepositoryViewModelBase, IKnittingActionPropertyId
    {
        /// <summary>
        /// <see cref="NeedleActionId"/> for needle start up position Front.
        /// </summary>        
        NeedleActionId FrontNeedleAction { get; }
        /// <summary>
        /// <see cref="NeedleActionId"/> for needle start up position Rear.
        /// </summary>
        NeedleActionId RearNeedleAction { get; }
        /// <summary>
        /// Object containing encoded code array and information how the corresponding knitting action icon looks like.
        /// </summary>
        IRepositoryNeedleAction RepositoryNeedleAction { get; }
        /// <summary>
        /// Resource path for showing the knitting action indicator.
        /// </summary>
        string IndicatorIconResource { get; }
    }
}
