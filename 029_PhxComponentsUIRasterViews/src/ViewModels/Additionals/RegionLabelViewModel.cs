/*
 * Holds one region label: the rows where the region starts and ends, the pixel Y position of each,
 * and a label key that is translated through TranslationManager on every read of LabelName.
 * Positions are set from outside, and each setter raises a change notification only when the value
 * really changes.
 */
using System;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Translation;

namespace Phx.Components.UI.RasterViews.ViewModels.Additionals;

public class RegionLabelViewModel : ViewModelBase
{
    private double endRowNumberYPos;
    private string labelName;

    private double startRowNumberYPos;

    public RegionLabelViewModel(int startRowNumber, string labelName)
    {
        StartRowNumber = startRowNumber;
        LabelName = labelName;
    }

    public int EndRowNumber { get; set; }

    public double EndRowNumberYPos
    {
        get => endRowNumberYPos;
        set
        {
            // Differences under 0.01 count as no change, so storing 120.004 where 120.0 is held
            // raises no notification.
            if (Math.Abs(endRowNumberYPos - value) < 0.01)
            {
                return;
            }

            endRowNumberYPos = value;
            OnAutoPropertyChanged();
        }
    }

    public string LabelName
    {
        // The field keeps the untranslated key, so the setter compares keys, not the translated
        // text this getter returns.
        get => TranslationManager.GetTextByGID.Invoke(labelName);
        set
        {
            if (labelName == value)
            {
                return;
            }

            labelName = value;
            OnAutoPropertyChanged();
        }
    }

    public int StartRowNumber { get; set; }

    public double StartRowNumberYPos
    {
        get => startRowNumberYPos;
        set
        {
            if (Math.Abs(startRowNumberYPos - value) < 0.01)
            {
                return;
            }

            startRowNumberYPos = value;
            OnAutoPropertyChanged();
        }
    }
}
