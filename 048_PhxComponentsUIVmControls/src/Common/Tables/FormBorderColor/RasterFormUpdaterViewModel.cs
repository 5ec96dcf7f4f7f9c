using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.VmControls.Common.Tables.FormBorderColor;

/// <summary>
/// Updates the raster form of the form border colour table's pattern (the table page's update
/// button): the border widths the table's colours stand for (fade-out width, front and rear border
/// stitch length width) are taken over from the raster shapes into the design, for the one selected
/// border colour or, with none or several selected, for all of them. One undo step.
/// </summary>
public class RasterFormUpdaterViewModel : ICleanup
{
    private readonly TableFormBorderColorControlViewModel table;

    public RasterFormUpdaterViewModel(TableFormBorderColorControlViewModel table)
    {
        this.table = table;
    }

    public void UpdateRasterForm()
    {
        var parameter = new RasterformUpdateParameter
        {
            RasterformUpdateTypeList = new List<RasterformUpdateTypes>
            {
                RasterformUpdateTypes.FadeOutWidth,
                RasterformUpdateTypes.BorderStitchLengthFrontAndRearWidth,
            },
        };
        var selected = table.InternalItems.Where(item => item.IsSelected).ToList();
        var filter = new RasterformUpdateFilter();
        if (selected.Count == 1)
        {
            filter.BorderColorKey = selected[0].ItemViewModel.Key;
        }

        var updater = DependencyInjectionFactory.GetInstance<IUpdateRasterformBorderData>();
        using var transactionUnit = new TransactionUnit(TransactionId.StateData_UpdateRasterFormData);
        if (table.SelectedSinglePatternDataViewModel != null)
        {
            updater.UpdateRasterform(table.SelectedSinglePatternDataViewModel, parameter, false, filter);
        }
        else if (table.SelectedPatternElementLocalViewModel != null)
        {
            updater.UpdateRasterform(table.SelectedPatternElementLocalViewModel, parameter, false, filter);
        }
    }

    /// <summary>
    /// Nothing to release: the updater subscribes to nothing.
    /// </summary>
    public void Cleanup()
    {
    }
}
