/*
 * A ColorElementItem that also carries the matching entry from the multi-system color table.
 */
using System.Diagnostics.CodeAnalysis;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.VmControls.Common.ColorSelection.Expander;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.MultiSystemColorRef;

namespace Phx.Components.UI.VmControls.Common.ColorSelection.MultiSystem
{
  public class MultiSystemColorElementItem : ColorElementItem
  {
    #region Constructors

    /// <summary>
    /// The property is assigned only after the base constructor finishes, so any override run
    /// during base construction sees it as null.
    /// </summary>
    [SuppressMessage("ReSharper", "VirtualMemberCallInConstructor")]
    public MultiSystemColorElementItem(ColorBaseViewModel colorBaseViewModel, ITableItemColorViewModel item,
      ITableItemMultiSystemColorViewModel tableItemMultiSystemColorViewModel)
      : base(colorBaseViewModel, item)
    {
      TableItemMultiSystemColorViewModel = tableItemMultiSystemColorViewModel;
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Set once in the constructor and never changed afterwards.
    /// </summary>
    public ITableItemMultiSystemColorViewModel TableItemMultiSystemColorViewModel { get; }

    #endregion
  }
}
