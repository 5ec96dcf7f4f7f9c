/*
 * Connects one plie view model to the yarn type properties dialog. It mirrors the plie's
 * PlieStartCollection into the dialog's PlieStartPositionWrapperViewModels and asks the dialog to
 * recolor the plies after each change. It also exposes the plie count and the S/Z plying direction
 * of the standard and rope models, both read from and written to the plie view model. Changed
 * events from the two models are relayed as property changes so bindings stay current. Cleanup
 * undoes the subscriptions and removes every start-position wrapper this instance created.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Yarn.Elements.PlieModels;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection.Common;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection.PlieParameter;
using System;
using System.Collections.Specialized;
using System.Linq;

namespace Phx.Components.UI.Dialogs.YarnElement.YarnTypeProperties;

public class YarnPlieWrapperViewModel : BindingBase, ICleanup
{
    public YarnPlieWrapperViewModel(YarnTypePropertiesDialogViewModel parentViewModel, IYarnPlieViewModel yarnPlieViewModel)
    {
        ParentViewModel = parentViewModel;
        YarnPlieViewModel = yarnPlieViewModel;

        // Subscribes before replaying the existing starts, so later additions and removals keep
        // the dialog's wrapper list in step.
        YarnPlieViewModel.PlieStartCollection.AddCollectionChanged(OnPlieStartCollectionChanged);

        // Sends the current start collection through the Add branch, so wrappers are created for
        // starts that already exist.
        OnPlieStartCollectionChanged(YarnPlieViewModel, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, YarnPlieViewModel.PlieStartCollection));

        YarnPlieViewModel.YarnPlieModelRopeViewModel.Changed += OnYarnPlieModelRopeChanged;
        YarnPlieViewModel.YarnPlieModelStandardViewModel.Changed += OnYarnPlieModelStandardChanged;

        ParentViewModel.SetPlieColors();
    }


    /// <summary>
    /// Gets or sets the value of the PlieCount property.
    /// </summary>
    public int PlieCount
    {
        // The count is always read from the start collection, so after the setter runs it reflects
        // whatever AddOrRemovePlie produced.
        get { return YarnPlieViewModel.PlieStartCollection.Count; }
        set
        {
            if (PlieCount != value)
            {
                // Passes the current count and the requested count to the plie view model, for
                // example 2 and 4, which adds or removes plies to match.
                this.AddOrRemovePlie(YarnPlieViewModel.PlieStartCollection.Count, value);
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets the value of the SelectedYarnPlyingModel property.
    /// </summary>
    public YarnPlyingModel SelectedStandardYarnPlyingModel
    {
        get
        {

            // The standard model's InvertRotationDirection flag decides the direction: true maps
            // to Z and false maps to S.
            if (YarnPlieViewModel.YarnPlieModelStandardViewModel.InvertRotationDirection)
            {
                return YarnPlyingModel.Z;
            }
            return YarnPlyingModel.S;
        }
        set
        {
            // The flag is written only on a real change; setting S writes false and setting Z
            // writes true.
            if (SelectedStandardYarnPlyingModel != value)
            {
                switch (value)
                {
                    case YarnPlyingModel.S:
                        YarnPlieViewModel.YarnPlieModelStandardViewModel.InvertRotationDirection = false;
                        break;
                    case YarnPlyingModel.Z:
                        YarnPlieViewModel.YarnPlieModelStandardViewModel.InvertRotationDirection = true;
                        break;
                }
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets the value of the SelectedYarnPlyingModel property.
    /// </summary>
    public YarnPlyingModel SelectedRopeYarnPlyingModel
    {
        get
        {

            // Same mapping as the standard model, but it reads the rope model's flag.
            if (YarnPlieViewModel.YarnPlieModelRopeViewModel.InvertRotationDirection)
            {
                return YarnPlyingModel.Z;
            }
            return YarnPlyingModel.S;
        }
        set
        {
            if (SelectedRopeYarnPlyingModel != value)
            {
                switch (value)
                {
                    case YarnPlyingModel.S:
                        YarnPlieViewModel.YarnPlieModelRopeViewModel.InvertRotationDirection = false;
                        break;
                    case YarnPlyingModel.Z:
                        YarnPlieViewModel.YarnPlieModelRopeViewModel.InvertRotationDirection = true;
                        break;
                }
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets the value of the YarnPlieViewModel property.
    /// </summary>
    public IYarnPlieViewModel YarnPlieViewModel { get; }

    /// <summary>
    /// Gets the value of the ParentViewModel property.
    /// </summary>
    public YarnTypePropertiesDialogViewModel ParentViewModel { get; }

    /// <summary>
    /// Adds or removes the plie.
    /// </summary>
    /// <param name="oldValue">The oldValue.[ int ] the oldvalue to compare with</param>
    /// <param name="newValue">The newValue.[ int ] the newvalue to use for update</param>
    private void AddOrRemovePlie(int oldValue, int newValue)
    {
        this.YarnPlieViewModel.AddOrRemovePlie(oldValue, newValue);
    }

    /// <summary>
    /// if the plie startcollection is changed , actualize the yarnparameterviewmodels and the colors of the plies 
    /// </summary>
    /// <param name="sender">The sender</param>
    /// <param name="e">The PropertychangedEvent arguments</param>
    private void OnPlieStartCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                {
                    if (e.NewItems != null)
                    {
                        foreach (IPlieStartParameterViewModel itm in e.NewItems.OfType<IPlieStartParameterViewModel>())
                        {
                            // Each new start gets a wrapper that knows this instance and the
                            // dialog's current CanvasSize.
                            ParentViewModel.PlieStartPositionWrapperViewModels.Add(new PlieStartPositionWrapperViewModel(this, itm, ParentViewModel.CanvasSize));
                        }
                    }
                    break;
                }
            case NotifyCollectionChangedAction.Remove:
                {
                    if (e.OldItems != null)
                    {

                        foreach (IPlieStartParameterViewModel oldItem in e.OldItems.OfType<IPlieStartParameterViewModel>())
                        {
                            // The wrapper is matched by reference to its start parameter view
                            // model and cleaned up before it is removed from the dialog's list.
                            var plieStartPositionWrapperViewModel = ParentViewModel.PlieStartPositionWrapperViewModels.OfType<PlieStartPositionWrapperViewModel>().FirstOrDefault(itm => itm.PlieStartParameterViewModel == oldItem);
                            if (plieStartPositionWrapperViewModel != null)
                            {
                                plieStartPositionWrapperViewModel.Cleanup();
                            }
                            ParentViewModel.PlieStartPositionWrapperViewModels.Remove(plieStartPositionWrapperViewModel);
                        }
                    }
                    break;
                }
        }

        // Runs after either action, so the plie colors follow every change to the start
        // collection.
        ParentViewModel.SetPlieColors();
    }

    private void OnYarnPlieModelStandardChanged(object sender, EventArgs<YarnPlieModelStandardDataProperties> e)
    {
        // Only InvertRotationDirection changes are relayed, because only that flag affects
        // SelectedStandardYarnPlyingModel.
        if (e.Argument == YarnPlieModelStandardDataProperties.InvertRotationDirection)
        {
            OnPropertyChanged(() => SelectedStandardYarnPlyingModel);
        }
    }

    private void OnYarnPlieModelRopeChanged(object sender, EventArgs<YarnPlieModelRopeDataProperties> e)
    {
        // Only InvertRotationDirection changes are relayed, because only that flag affects
        // SelectedRopeYarnPlyingModel.
        if (e.Argument == YarnPlieModelRopeDataProperties.InvertRotationDirection)
        {
            OnPropertyChanged(() => SelectedRopeYarnPlyingModel);
        }
    }

    public void Cleanup()
    {
        // The collection handler is detached first, and then the current starts are run through
        // the Remove branch, which cleans up and removes their wrappers and recolors the plies.
        YarnPlieViewModel.PlieStartCollection.RemoveCollectionChanged(OnPlieStartCollectionChanged);
        OnPlieStartCollectionChanged(YarnPlieViewModel, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, YarnPlieViewModel.PlieStartCollection));

        // Detaches from both model events so they no longer call back into this instance.
        YarnPlieViewModel.YarnPlieModelRopeViewModel.Changed -= OnYarnPlieModelRopeChanged;
        YarnPlieViewModel.YarnPlieModelStandardViewModel.Changed -= OnYarnPlieModelStandardChanged;
    }
}
