/*
 * Fills the color list with technical colors from a color table and nests sub-colors under their
 * main color. It can be built from the pattern project or directly from a table, and Init adds
 * nothing.
 */
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;

namespace Phx.Components.UI.VmControls.Common.ColorSelection.Pattern;

public class TechnicalColorControlViewModel : ColorBaseViewModel<ColorElementItem>
{
    #region Constructors

    public TechnicalColorControlViewModel(IPatternProjectDataViewModel patternProjectDataViewModel, bool isWithGlobalStatusSynchronized, DrawingAttributeKind drawingAttributeKindInGlobalStatus) : base(patternProjectDataViewModel, isWithGlobalStatusSynchronized, drawingAttributeKindInGlobalStatus)
    {
    }

    public TechnicalColorControlViewModel(ITableColorViewModel tableColor, bool isWithGlobalStatusSynchronized, DrawingAttributeKind drawingAttributeKindInGlobalStatus) : base(tableColor, isWithGlobalStatusSynchronized, drawingAttributeKindInGlobalStatus)
    {
    }

    #endregion Constructors

    #region Methods

    protected override void Init()
    {
    }

    /// <summary>
    /// Ignores other color types. A sub-item joins the first item whose MainItem has a matching
    /// MainIndex; without such an item already in the list, the sub-item is lost.
    /// </summary>
    protected override void OnItemAdded(ITableItemColorViewModel newItem)
    {
        if (newItem.Key.GetTableColorType() == TableColorTypes.TechnicColor)
        {
            if (newItem.IsSubItem)
            {
                Items.FirstOrDefault(itm => itm.MainItem.MainIndex == newItem.MainIndex)?.AddSubItem(newItem);
            }
            else
            {
                Items.Add(new ColorElementItem(this, newItem));
            }
        }
    }

    #endregion Methods
}
