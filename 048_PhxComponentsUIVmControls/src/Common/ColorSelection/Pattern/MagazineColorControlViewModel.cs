/*
 * Fills the color list with magazine colors from a color table and groups sub-colors under their
 * main color. It can be built from the pattern project or directly from a color table, and Init
 * adds nothing.
 */
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;

namespace Phx.Components.UI.VmControls.Common.ColorSelection.Pattern;

public class MagazineColorControlViewModel : ColorBaseViewModel<ColorElementItem>
{
    #region Constructors

    public MagazineColorControlViewModel(IPatternProjectDataViewModel patternProjectDataViewModel, bool isWithGlobalStatusSynchronized, DrawingAttributeKind drawingAttributeKindInGlobalStatus) : base(patternProjectDataViewModel, isWithGlobalStatusSynchronized, drawingAttributeKindInGlobalStatus)
    {
    }

    public MagazineColorControlViewModel(ITableColorViewModel tableColor, bool isWithGlobalStatusSynchronized, DrawingAttributeKind drawingAttributeKindInGlobalStatus) : base(tableColor, isWithGlobalStatusSynchronized, drawingAttributeKindInGlobalStatus)
    {
    }

    #endregion Constructors

    #region Methods

    protected override void Init()
    {
    }

    /// <summary>
    /// Ignores keys of other color types. A sub-item is attached to the first item whose MainItem
    /// has the same MainIndex; if that main item is not in Items yet, the sub-item is dropped.
    /// </summary>
    protected override void OnItemAdded(ITableItemColorViewModel newItem)
    {
        if (newItem.Key.GetTableColorType() == TableColorTypes.MagazinColor)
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
