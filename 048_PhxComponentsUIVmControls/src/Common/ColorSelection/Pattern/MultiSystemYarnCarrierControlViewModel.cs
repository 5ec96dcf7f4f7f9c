/*
 * Fills the color list with multi-system yarn carrier colors from the pattern project's color
 * table and groups sub-colors under their main color; Init adds nothing.
 */
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;

namespace Phx.Components.UI.VmControls.Common.ColorSelection.Pattern;

public class MultiSystemYarnCarrierControlViewModel(IPatternProjectDataViewModel patternProjectDataViewModel, bool isWithGlobalStatusSynchronized, DrawingAttributeKind drawingAttributeKindInGlobalStatus) : ColorBaseViewModel<ColorElementItem>(patternProjectDataViewModel, isWithGlobalStatusSynchronized, drawingAttributeKindInGlobalStatus)
{
    #region Methods

    protected override void Init()
    {
    }

    protected override void OnItemAdded(ITableItemColorViewModel newItem)
    {
        if (newItem.Key.GetTableColorType() == TableColorTypes.MultiSystemYcColor)
        {
            if (newItem.IsSubItem)
            {
                // Items without a MainItem are skipped in the search. A sub-item is kept only if
                // its main entry with the same MainIndex was added first; otherwise it is dropped.
                Items.FirstOrDefault(itm => itm.MainItem is not null && itm.MainItem.MainIndex == newItem.MainIndex)?.AddSubItem(newItem);
            }
            else
            {
                Items.Add(new ColorElementItem(this, newItem));
            }
        }
    }

    #endregion Methods
}
