/*
 * Wraps the color reference of a yarn texture and keeps a bindable list of point view models in
 * step with the data's reference points. The constructor subscribes to the data and then builds
 * one point view model per existing point; later additions and removals arrive through
 * ReferencePointsCollectionChanged and are mirrored in the list. Each list change and each
 * property change is reported to the yarn texture view model, and list changes also refresh its
 * bitmap. Cleanup unsubscribes this instance and calls Cleanup on every point it still holds.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Yarn.Common;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection.Common;

public class YarnTextureColorReferenceViewModel : BindingBase, IYarnTextureColorReferenceViewModel, IRepositoryBindingBase,
    INotifyPropertyChanged, ICleanup
{
    /// <summary>
    /// Fired on every property change of the data in OnColorReferenceDataChanged.
    /// </summary>
    private readonly UiWeakEvent changedUiWeakEvent = new UiWeakEvent();


    public YarnTextureColorReferenceViewModel(YarnTextureViewModel parentViewModel,
        IYarnTextureColorReferenceData yarnTextureColorReferenceData)
    {
        this.ParentViewModel = parentViewModel;
        this.YarnTextureColorReferenceData = yarnTextureColorReferenceData;
        // Subscribing before the list is filled means points added from here on also reach the
        // list through the event handler.
        this.YarnTextureColorReferenceData.Changed += this.OnColorReferenceDataChanged;
        this.YarnTextureColorReferenceData.ReferencePointsCollectionChanged +=
            this.OnReferencePointsCollectionChanged;

        // The internal list is the writable side; bindings see it only through the read-only
        // wrapper.
        this.ColorReferencePointItems = new AsyncObservableCollection<IYarnTextureColorReferencePointViewModel>();
        this.ColorReferencePointCollection =
            new ReadOnlyObservableCollection<IYarnTextureColorReferencePointViewModel>(this
                .ColorReferencePointItems);

        // One point view model for each point present at construction, in the data's order.
        foreach (var referencePointData in this.ReferencePoints)
        {
            this.ColorReferencePointItems.Add(new YarnTextureColorReferencePointViewModel(this, referencePointData));
        }
    }

    /// <summary>
    /// Removes every reference point inside one UpdateYarn call; an empty list does nothing.
    /// </summary>
    public void RemoveReferencePoints()
    {
        this.ParentViewModel.UpdateYarn(() =>
        {
            // Always takes index 0 while the count is above zero, because each removal shrinks the
            // list being read; a foreach over it would fail.
            while (this.YarnTextureColorReferenceData.ReferencePoints.Count > 0)
            {
                this.YarnTextureColorReferenceData.RemoveYarnTextureColorReferencePointData(
                    this.YarnTextureColorReferenceData.ReferencePoints[0]);
            }
        });
    }

    public ReadOnlyObservableCollection<IYarnTextureColorReferencePointViewModel>
        ColorReferencePointCollection { get; }

    public IReadOnlyList<IYarnTextureColorReferencePointData> ReferencePoints =>
        this.YarnTextureColorReferenceData.ReferencePoints;

    public IYarnTextureColorReferenceData YarnTextureColorReferenceData { get; }
    public YarnTextureViewModel ParentViewModel { get; }

    public DataColor ResultColor
    {
        get
        {
            return this.YarnTextureColorReferenceData.ResultColor;
        }

        set
        {
            if (this.ResultColor != value)
            {
                this.YarnTextureColorReferenceData.ResultColor = value;
            }
        }
    }

    public bool ShowPins
    {
        get
        {
            return this.YarnTextureColorReferenceData.ShowPins;
        }

        set
        {
            if (this.ShowPins != value)
            {
                this.YarnTextureColorReferenceData.ShowPins = value;
            }
        }
    }

    public bool IsAlphaColorReference
    {
        get { return this.YarnTextureColorReferenceData.IsAlphaColorReference; }
    }

    /// <summary>
    /// Holds the point view models; entries are added and removed only by the constructor and
    /// OnReferencePointsCollectionChanged.
    /// </summary>
    internal AsyncObservableCollection<IYarnTextureColorReferencePointViewModel> ColorReferencePointItems { get; }

    public void Cleanup()
    {
        this.YarnTextureColorReferenceData.Changed -= this.OnColorReferenceDataChanged;
        this.YarnTextureColorReferenceData.ReferencePointsCollectionChanged -=
            this.OnReferencePointsCollectionChanged;

        // The cast holds because every entry is created in this class as a
        // YarnTextureColorReferencePointViewModel.
        foreach (var colorReferencePointItem in this.ColorReferencePointItems)
        {
            ((YarnTextureColorReferencePointViewModel)colorReferencePointItem).Cleanup();
        }
    }

    private void OnReferencePointsCollectionChanged(
        object? sender,
        EventArgs<YarnTextureColorReferenceDataReferencePointsCollectionChangeType,
            IYarnTextureColorReferencePointData
        > e)
    {
        // Change types other than Added and Removed skip the list but still notify the parent and
        // refresh the bitmap.
        switch (e.FirstArgument)
        {
            case YarnTextureColorReferenceDataReferencePointsCollectionChangeType.Added:
                var newViewModel = new YarnTextureColorReferencePointViewModel(this, e.SecondArgument);
                this.ColorReferencePointItems.Add(newViewModel);
                break;

            case YarnTextureColorReferenceDataReferencePointsCollectionChangeType.Removed:
                // The point view model is found by reference to its data; when none matches, only
                // the notifications below run.
                var viewModel = this.ColorReferencePointItems.FirstOrDefault(itm =>
                    itm.YarnTextureColorReferencePointData == e.SecondArgument);
                if (viewModel != null)
                {
                    ((YarnTextureColorReferencePointViewModel)viewModel).Cleanup();
                    // Cleanup runs first so the removed point stops listening to its data.
                    this.ColorReferencePointItems.Remove(viewModel);
                }

                break;
        }

        this.ParentViewModel.FireChangeEvent(this, e.FirstArgument, e.SecondArgument);
        //this ensures the viewmodel's bitmap gets updated
        this.ParentViewModel.UpdateBitmap();
    }

    private void OnColorReferenceDataChanged(object? sender,
        EventArgs<YarnTextureColorReferenceDataProperties> e)
    {
        // Properties not listed raise no property change but are still forwarded below.
        switch (e.Argument)
        {
            case YarnTextureColorReferenceDataProperties.ResultColor:
                this.OnPropertyChanged(() => this.ResultColor);
                break;
            case YarnTextureColorReferenceDataProperties.ShowPins:
                this.OnPropertyChanged(() => this.ShowPins);
                break;
            case YarnTextureColorReferenceDataProperties.IsAlphaColorReference:
                this.OnPropertyChanged(() => this.IsAlphaColorReference);
                break;
        }

        this.changedUiWeakEvent.FireEvent(this, new EventArgs<YarnTextureColorReferenceDataProperties>(e.Argument));

        // The yarn texture view model is told of every property change, after the local listeners.
        this.ParentViewModel.FireChangeEvent(this, e.Argument);
    }
}
