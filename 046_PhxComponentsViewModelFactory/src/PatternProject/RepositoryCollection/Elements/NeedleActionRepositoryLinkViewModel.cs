/*
 * Stands in a repository folder for a needle action held elsewhere and forwards the needle-action
 * members to the real action passed to the base constructor. It reads that action back through
 * RealNeedleAction, which casts the base's RealAction to the needle-action interface. The one
 * member fixed here is IsFileVersionIncompatible, which stays false.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

public class NeedleActionRepositoryLinkViewModel : KnittingActionRepositoryLinkViewModel, INeedleActionRepositoryViewModel
{
    public NeedleActionRepositoryLinkViewModel(KnittingActionRepositoryFolderViewModel parentFolder, IRepositoryLink repositoryLink, INeedleActionRepositoryViewModel realAction)
        : base(parentFolder, repositoryLink, realAction)
    {
    }

    public override IPatternProjectDataViewModel PatternProjectDataViewModel => RealNeedleAction.PatternProjectDataViewModel;

    /// <summary>
    /// The constructor accepts the real action only as an INeedleActionRepositoryViewModel, and
    /// this cast recovers that type from the base's RealAction.
    /// </summary>
    public INeedleActionRepositoryViewModel? RealNeedleAction => RealAction as INeedleActionRepositoryViewModel;

    public NeedleActionId FrontNeedleAction => RealNeedleAction.FrontNeedleAction;

    public NeedleActionId RearNeedleAction => RealNeedleAction.RearNeedleAction;

    public IRepositoryNeedleAction RepositoryNeedleAction => RealNeedleAction.RepositoryNeedleAction;
    /// <summary>
    /// This is fixed to false and does not ask the real action, unlike the pattern element link,
    /// which forwards the same flag.
    /// </summary>
    public override bool IsFileVersionIncompatible => false;
    public string IndicatorIconResource => RealNeedleAction.IndicatorIconResource;

    public override bool IsHidden => RealNeedleAction.IsHidden;
}
