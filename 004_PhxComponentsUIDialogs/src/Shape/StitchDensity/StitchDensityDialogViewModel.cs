/*
 * Holds the stitch density width and height plus a unit choice. IsInch and IsCm are two views of
 * one flag, and changing either raises change notifications for both so that bindings to each stay
 * in step.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.Dialogs.Shape.StitchDensity;

[HelpTopic(HelpTopicId.StitchDensity)]
public class StitchDensityDialogViewModel : DialogViewModelBase
{
    private double height;
    private double width;
    /// <summary>
    /// The unit starts as inches until a caller sets IsInch or IsCm.
    /// </summary>
    private bool isInch = true;

    public double Height 
    { 
        get 
        {
            return this.height;
        }
        set
        {
            // double.Equals treats NaN as equal to NaN, so assigning NaN twice raises only one
            // notification.
            if (!this.height.Equals(value)) 
            {
                this.height = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsCm 
    { 
        get
        {
            return !this.isInch;
        }
        set
        {
            // Setting IsCm to true while isInch is true flips isInch to false, while setting IsCm
            // to its current value does nothing.
            if (this.isInch == value)
            {
                this.isInch = !value;
                OnAutoPropertyChanged();
                OnPropertyChanged(() => IsInch);
            }        
        } 
    }

    public bool IsInch 
    { 
        get
        {
            return this.isInch;
        }
        set
        {
            if (this.isInch != value)
            {
                this.isInch = value;
                OnAutoPropertyChanged();
                OnPropertyChanged(() => IsCm);
            }       
        } 
    }

    public double Width 
    { 
        get 
        {
            return this.width;
        } 
        set
        {
            if (!this.width.Equals(value)) 
            {
                this.width = value;
                OnAutoPropertyChanged();
            }
        }
    }

    #region DialogViewModelBase

    protected override bool OnOk()
    {
        return true;
    }

    #endregion
}
