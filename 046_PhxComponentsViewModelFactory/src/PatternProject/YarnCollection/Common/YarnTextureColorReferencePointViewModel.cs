/*
 * Wraps one color reference point of a yarn texture for binding. Writes to the original bitmap
 * coordinates go through the yarn view model's UpdateYarn; modified coordinates and point color
 * are written to the data directly. The view model learns of every change through the data's
 * Changed event, which raises property change, refreshes the yarn bitmap for original coordinate
 * changes and forwards the change to the yarn view model. Cleanup must be called to unsubscribe
 * from the data.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Yarn.Common;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection.Common;

public class YarnTextureColorReferencePointViewModel : BindingBase, IYarnTextureColorReferencePointViewModel, IRepositoryBindingBase, INotifyPropertyChanged, ICleanup
{
    /// <summary>
    /// Fired on every data change in OnYarnTextureColorReferencePointDataChanged.
    /// </summary>
    private readonly UiWeakEvent changedUiWeakEvent = new UiWeakEvent();

    public YarnTextureColorReferencePointViewModel(YarnTextureColorReferenceViewModel parentViewModel,
        IYarnTextureColorReferencePointData yarnTextureColorReferencePointData)
    {
        this.ParentViewModel = parentViewModel;
        this.YarnTextureColorReferencePointData = yarnTextureColorReferencePointData;
        // The subscription is undone only in Cleanup.
        this.YarnTextureColorReferencePointData.Changed += this.OnYarnTextureColorReferencePointDataChanged;
    }

    public IYarnTextureColorReferencePointData YarnTextureColorReferencePointData { get; }
    /// <summary>
    /// The parent's ParentViewModel is the yarn texture view model used for UpdateYarn,
    /// UpdateBitmap and FireChangeEvent.
    /// </summary>
    public YarnTextureColorReferenceViewModel ParentViewModel { get; }

    public uint OriginalBitmapX
    {
        get
        {
            return this.YarnTextureColorReferencePointData.OriginalBitmapX;
        }

        set
        {
            // An unchanged value returns early, so no yarn update is started.
            if (this.OriginalBitmapX == value)
            {
                return;
            }

            // The write runs inside UpdateYarn, unlike the modified coordinates below, which set
            // the data directly.
            this.ParentViewModel.ParentViewModel.UpdateYarn(() =>
            {
                this.YarnTextureColorReferencePointData.OriginalBitmapX = value;
            });
        }
    }

    public uint OriginalBitmapY
    {
        get
        {
            return this.YarnTextureColorReferencePointData.OriginalBitmapY;
        }

        set
        {
            if (this.OriginalBitmapY == value)
            {
                return;
            }

            this.ParentViewModel.ParentViewModel.UpdateYarn(() =>
            {
                this.YarnTextureColorReferencePointData.OriginalBitmapY = value;
            });
        }
    }

    public uint ModifiedBitmapX
    {
        get
        {
            return this.YarnTextureColorReferencePointData.ModifiedBitmapX;
        }

        set
        {
            // Written straight to the data; no yarn update and no bitmap refresh follow this
            // change.
            if (this.ModifiedBitmapX != value)
            {
                this.YarnTextureColorReferencePointData.ModifiedBitmapX = value;
            }
        }
    }

    public uint ModifiedBitmapY
    {
        get
        {
            return this.YarnTextureColorReferencePointData.ModifiedBitmapY;
        }

        set
        {
            if (this.ModifiedBitmapY != value)
            {
                this.YarnTextureColorReferencePointData.ModifiedBitmapY = value;
            }
        }
    }

    public DataColor PointColor
    {
        get
        {
            return this.YarnTextureColorReferencePointData.PointColor;
        }

        set
        {
            if (this.PointColor != value)
            {
                this.YarnTextureColorReferencePointData.PointColor = value;
            }
        }
    }

    /// <summary>
    /// Both coordinates are written in one transaction and one UpdateYarn call, so they form a
    /// single change instead of two; no check is made against the current values.
    /// </summary>
    public void SetOriginalBitmapXY(uint x, uint y)
    {
        TransactionManagerHelper.UseTransaction(
            TransactionId.YarnCollection_YarnViewModel_YarnTextureColorReferenceViewModel_YarnTextureColorReferencePointViewModel_SetOriginalBitmapXY,
            () =>
            {
                this.ParentViewModel.ParentViewModel.UpdateYarn(() =>
                {
                    this.YarnTextureColorReferencePointData.OriginalBitmapX = x;
                    this.YarnTextureColorReferencePointData.OriginalBitmapY = y;
                });
            });
    }

    /// <summary>
    /// Only the data subscription is removed.
    /// </summary>
    public void Cleanup()
    {
        this.YarnTextureColorReferencePointData.Changed -= this.OnYarnTextureColorReferencePointDataChanged;
    }

    private void OnYarnTextureColorReferencePointDataChanged(object? sender,
        EventArgs<YarnTextureColorReferencePointDataProperties> e)
    {
        // Only the original coordinates refresh the bitmap; modified coordinates and color just
        // raise their property change.
        switch (e.Argument)
        {
            case YarnTextureColorReferencePointDataProperties.OriginalBitmapX:
                this.OnPropertyChanged(() => this.OriginalBitmapX);
                this.ParentViewModel.ParentViewModel.UpdateBitmap();
                break;
            case YarnTextureColorReferencePointDataProperties.OriginalBitmapY:
                this.OnPropertyChanged(() => this.OriginalBitmapY);
                this.ParentViewModel.ParentViewModel.UpdateBitmap();
                break;
            case YarnTextureColorReferencePointDataProperties.ModifiedBitmapX:
                this.OnPropertyChanged(() => this.ModifiedBitmapX);
                break;
            case YarnTextureColorReferencePointDataProperties.ModifiedBitmapY:
                this.OnPropertyChanged(() => this.ModifiedBitmapY);
                break;
            case YarnTextureColorReferencePointDataProperties.PointColor:
                this.OnPropertyChanged(() => this.PointColor);
                break;
        }

        // Weak listeners and the yarn view model both receive every property argument, including
        // ones the switch does not handle.
        this.changedUiWeakEvent.FireEvent(this,
            new EventArgs<YarnTextureColorReferencePointDataProperties>(e.Argument));

        this.ParentViewModel.ParentViewModel.FireChangeEvent(this, e.Argument);
    }
}
