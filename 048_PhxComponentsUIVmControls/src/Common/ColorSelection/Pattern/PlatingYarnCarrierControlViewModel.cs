/*
 * Fills the color list with plating yarn carrier colors from a color table and nests sub-colors
 * under their main color. It can be built from the pattern project or straight from a table, and
 * Init adds nothing.
 */
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;

namespace Phx.Components.UI.VmControls.Common.ColorSelection.Pattern;

public class PlatingYarnCarrierControlViewModel : ColorBaseViewModel<ColorElementItem>
{
    #region Constructors

    public PlatingYarnCarrierControlViewModel(IPatternProjectDataViewModel patternProjectDataViewModel, bool isWithGlobalStatusSynchronized, DrawingAttributeKind drawingAttributeKindInGlobalStatus) : base(patternProjectDataViewModel, isWithGlobalStatusSynchronized, drawingAttributeKindInGlobalStatus)
    {
    }

    public PlatingYarnCarrierControlViewModel(ITableColorViewModel tableColor, bool isWithGlobalStatusSynchronized, DrawingAttributeKind drawingAttributeKindInGlobalStatus) : base(tableColor, isWithGlobalStatusSynchronized, drawingAttributeKindInGlobalStatus)
    {
    }

    #endregion Constructors

    #region Methods

    protected override void Init()
    {
    }

    /// <summary>
    /// Ignores other color types. A sub-item goes to the first item whose MainItem has the same
    /// MainIndex; if its main entry has not been added yet, the sub-item is dropped.
    /// </summary>
    protected override void OnItemAdded(ITableItemColorViewModel newItem)
    {
        if (newItem.Key.GetTableColorType() == TableColorTypes.PlatingYcColor)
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
