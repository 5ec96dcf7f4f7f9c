/*
 * Keeps the row range of a tooltip drawing. StartRow and EndRow hold the ends as set, while
 * BottomRowNumber and TopRowNumber hold them in low-to-high order and are the only properties that
 * raise notifications. All four start at -1, and setting StartRow clears EndRow, so StartRow must
 * be set before EndRow.
 */
using System;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.RasterViews.ViewModels.ToolTips;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.UI.RasterViews.ViewModels.CdArea.ToolTip;

internal class ControlDataTooltipDrawingViewModel : BindingBase, IRepositoryItem
{
    private int bottomRowNumber = -1;

    private int endRow = -1;

    private int startRow = -1;

    private int topRowNumber = -1;

    public ControlDataTooltipDrawingViewModel(CdAreaTooltipViewModel cdAreaTooltipViewModel)
    {
        CdAreaTooltipViewmodel = cdAreaTooltipViewModel;
    }

    public CdAreaTooltipViewModel CdAreaTooltipViewmodel { get; }

    public int BottomRowNumber
    {
        get => bottomRowNumber;
        set
        {
            if (bottomRowNumber != value)
            {
                bottomRowNumber = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public int EndRow
    {
        get => endRow;
        set
        {
            if (endRow != value)
            {
                endRow = value;
                // Setting StartRow 8 and then EndRow 3 gives bottom 3 and top 8, whichever end was
                // picked first.
                BottomRowNumber = Math.Min(EndRow, StartRow);
                TopRowNumber = Math.Max(EndRow, StartRow);
            }
        }
    }

    public int StartRow
    {
        get => startRow;
        set
        {
            if (startRow != value)
            {
                startRow = value;
                // Resetting EndRow to -1 makes bottom -1 and top the new start, unless EndRow was
                // already -1, in which case both keep their old values.
                EndRow = -1;
            }
        }
    }

    public int TopRowNumber
    {
        get => topRowNumber;
        set
        {
            if (topRowNumber != value)
            {
                topRowNumber = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public void ChangeLanguage()
    {
    }

    public void Cleanup()
    {
    }
}
