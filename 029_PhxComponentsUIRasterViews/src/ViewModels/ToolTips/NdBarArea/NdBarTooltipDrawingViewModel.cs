/*
 * Holds a column range for tooltip drawing over the ND bar area. A start and an end column are
 * stored and turned into an ordered left and right column number. Only the left and right numbers
 * raise change notifications.
 */
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.RasterViews.ViewModels.ToolTips.NdBarArea;

internal class NdBarTooltipDrawingViewModel(NdBarAreaTooltipViewModel ndBarAreaTooltipViewModel) :
    BindingBase, IRepositoryItem
{
    public NdBarAreaTooltipViewModel NdBarAreaTooltipViewModel { get; } = ndBarAreaTooltipViewModel;

    private int leftColumnNumber = -1;
    public int LeftColumnNumber
    {
        get => leftColumnNumber;
        set
        {
            if (leftColumnNumber != value)
            {
                leftColumnNumber = value;
                OnAutoPropertyChanged();
            }
        }
    }

    private int endColumn = -1;
    public int EndColumn
    {
        get => endColumn;
        set
        {
            if (endColumn != value)
            {
                endColumn = value;
                // Orders the two ends: for example, StartColumn 5 and EndColumn 2 give
                // LeftColumnNumber 2 and RightColumnNumber 5.
                LeftColumnNumber = System.Math.Min(EndColumn, StartColumn);
                RightColumnNumber = System.Math.Max(EndColumn, StartColumn);
            }
        }
    }


    private int startColumn = -1;
    public int StartColumn
    {
        get => startColumn;
        set
        {
            if (startColumn != value)
            {
                startColumn = value;
                // Resetting the end reruns the EndColumn setter, so a new start of 7 gives left -1
                // and right 7. If the end was already -1, the bounds keep their old values.
                EndColumn = -1;
            }
        }
    }

    private int rightColumnNumber = -1;
    public int RightColumnNumber
    {
        get => rightColumnNumber;
        set
        {
            if (rightColumnNumber != value)
            {
                rightColumnNumber = value;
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
