/*
 * Wraps a table color view model as a ColorElementItem that also carries a fixed alignment side
 * and two commands, which callers assign after construction.
 */
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.VmControls.Common.ColorSelection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;

namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon.SubControls;

public class AlignmentColorElementItem : ColorElementItem
{
    #region Constructors

    public AlignmentColorElementItem(ITableItemColorViewModel item, bool isAlignToLeft)
        : base(null, item)
    {
        this.IsAlignToLeft = isAlignToLeft;
    }

    #endregion

    #region Properties

    public bool IsAlignToLeft { get; private set; }

    /// <summary>
    /// True when the base key's inner Key equals Key16.Empty.Key; only that inner Key is compared,
    /// not the whole key object.
    /// </summary>
    public bool IsPlaceHolder
    {
        get { return base.Key.Key == Key16.Empty.Key; }
    }

    public ActionRibbonCommand RemoveColorCommand { get; set; }

    public ActionRibbonCommand SetColorCommand { get; set; }

    #endregion
}
