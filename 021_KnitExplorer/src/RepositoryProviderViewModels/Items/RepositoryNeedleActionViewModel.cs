/*
 * Wraps a needle-action repository item as a non-editable explorer entry. Its bitmap is the item's
 * own thumbnail, and its module type and subtype are fixed at Undefined.
 */
#region Using directives

using System.Windows.Media;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;


#endregion

namespace KnitExplorer.RepositoryProviderViewModels.Items {

  /// <summary>
  /// Represents a repository needle action wrapper.
  /// </summary>
  public class RepositoryNeedleActionViewModel : RepositoryItemBaseViewModel {

    private readonly IRepositoryNeedleAction repositoryNeedleAction;

    public RepositoryNeedleActionViewModel(IRepositoryNeedleAction repositoryNeedleAction, RepositoryProviderViewModel providerViewModel)
      : base(repositoryNeedleAction, providerViewModel) {
      this.repositoryNeedleAction = repositoryNeedleAction;
    }

    public override bool CanEditProperties {
      get {
        return false;
      }
    }

    public ModuleTypes ModuleType {
      get {
        return ModuleTypes.Undefined;
      }
    }

    public ModuleSubTypes ModuleSubType {
      get {
        return ModuleSubTypes.Undefined;
      }
    }

    public override ImageSource DisplayBitmap {
      get {
        // The thumbnail is read from the wrapped item on every access, with no caching here.
        return repositoryNeedleAction.Thumbnail;
      }
    }
  }
}
