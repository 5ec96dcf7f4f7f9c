/*
 * Wraps one single pattern group as an entry in a group filter list, keeping a link to the owning
 * selection view model. It also holds an IsActive flag that raises change notification only on an
 * actual change.
 */
using System.Linq.Expressions;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SinglePatternGroupRef;

namespace Phx.Components.UI.VmControls.Pattern.GroupSelection;

public class GroupFilterItemViewModel : BindingBase
{
  private bool isActive;

  public GroupFilterItemViewModel(
    GroupFilterSelectionViewModel parentViewModel,
    ITableItemSinglePatternGroupViewModel tableItemSinglePatternGroupViewModel)
  {
    this.ParentViewModel = parentViewModel;
    this.TableItemSinglePatternGroupViewModel = tableItemSinglePatternGroupViewModel;
  }

  public GroupFilterSelectionViewModel ParentViewModel { get; }

  public ITableItemSinglePatternGroupViewModel TableItemSinglePatternGroupViewModel { get; }

  /// <summary>
  /// Setting this does not clear other entries. GroupFilterSelectionViewModel does that when a
  /// group is chosen.
  /// </summary>
  public bool IsActive
  {
    get => this.isActive;
    set
    {
      if (value == this.isActive)
        return;
      this.isActive = value;
      this.OnPropertyChanged<bool>((Expression<Func<bool>>) (() => this.IsActive));
    }
  }
}
