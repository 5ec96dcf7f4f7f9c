/*
 * Edits a yarn element that is either a plating or a carrier. The constructor tests the element's
 * type, stores it in the matching property and sets IsYarnPlating and DefinePlating to match.
 * YarnName and YarnCarrierCount then read and write through whichever view model was stored, with
 * plating taking precedence. Admin rights override IsReadOnly, and YarnSelectionChanged tells
 * bindings to re-read the two selection lists.
 */
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

namespace Phx.Components.UI.Dialogs.YarnElement.YarnElementProperties;

public class YarnCompositionPropertiesDialogViewModel : DialogViewModelBase
{
    private bool isReadOnly;
    private bool definePlating;
    private bool isYarnPlating;
    private readonly bool isInitializing;

    public YarnCompositionPropertiesDialogViewModel(IYarnElementViewModel yarnElementViewModel)
    {
        YarnElementViewModel = yarnElementViewModel;

        this.isInitializing = true;

        // The plating test comes first, so an element implementing both interfaces is handled as
        // plating. One implementing neither leaves both view models null and both flags false.
        if (YarnElementViewModel is IYarnPlatingViewModel yarnPlatingViewModel)
        {
            this.IsYarnPlating = true;
            // Setting through the property rather than the field raises a change notification and
            // calls CheckIfYarnPlatingNeedsToBeCreated with the previous value, false.
            this.DefinePlating = true;
            this.YarnPlatingViewModel = yarnPlatingViewModel;
        }
        else if (YarnElementViewModel is IYarnCarrierViewModel yarnCarrierViewModel)
        {
            this.IsYarnPlating = false;
            this.DefinePlating = false;
            this.YarnCarrierViewModel = yarnCarrierViewModel;
        }

        this.isInitializing = false;

    }

    #region Properties

    public bool IsReadOnly
    {
        get
        {
            // Admin rights always make the view editable, whatever was stored, and without them
            // the stored field decides.
            if (AccessSecurity.IsRightGranted(SecurityRights.AdminRights))
            {
                return false;
            }

            return this.isReadOnly;
        }

        set
        {
            if (this.isReadOnly != value)
            {
                this.isReadOnly = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsYarnPlating
    {
        get => this.isYarnPlating;
        set
        {
            if (this.IsYarnPlating != value)
            {
                this.isYarnPlating = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public string YarnName
    {
        get
        {
            if (YarnPlatingViewModel != null)
            {
                return YarnPlatingViewModel.YarnElementMetaDataViewModel.Name;
            }

            return YarnCarrierViewModel.YarnElementMetaDataViewModel.Name;
        }

        set
        {
            if (YarnPlatingViewModel != null)
            {
                // The change notification is raised only when the name actually differs from the
                // stored metadata name.
                if (YarnPlatingViewModel.YarnElementMetaDataViewModel.Name != value)
                {
                    YarnPlatingViewModel.YarnElementMetaDataViewModel.Name = value;
                    OnAutoPropertyChanged();
                }

                // Returning here skips the carrier write for plating elements.
                return;
            }

            if (YarnCarrierViewModel.YarnElementMetaDataViewModel.Name != value)
            {
                YarnCarrierViewModel.YarnElementMetaDataViewModel.Name = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public int YarnCarrierCount
    {
        get 
        {
            // Carrier elements report zero, and for plating elements the count comes from the
            // YarnCarrierGuids list.
            if (YarnPlatingViewModel != null)
            {
                return YarnPlatingViewModel.YarnCarrierGuids.Count;
            }

            return 0;
        }

        set
        {
            if (this.YarnCarrierCount != value)
            {
                // Both the old and new counts are passed, so going from 2 to 3 calls
                // AddOrRemoveYarnCarrier(2, 3). The getter reads the guid list, so the reported
                // count follows whatever that call does to it.
                AddOrRemoveYarnCarrier(this.YarnCarrierCount, value);
                OnAutoPropertyChanged();
            }
        }
    }

    public bool DefinePlating
    {
        get => this.definePlating;
        set
        {
            if (this.DefinePlating != value)
            {
                // The field is read before it is assigned, so the call receives the old value:
                // switching from false to true passes false.
                CheckIfYarnPlatingNeedsToBeCreated(this.definePlating);

                this.definePlating = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public IYarnPlatingViewModel YarnPlatingViewModel { get; private set; }

    public IYarnCarrierViewModel YarnCarrierViewModel { get; private set; }

    public IYarnElementViewModel YarnElementViewModel { get; }

    #endregion

    #region Public Methods

    public IEnumerable<YarnCarrierSelectionViewModel> YarnCarrierList
    {
        get
        {
            // Each read builds a new list, so a binding gets a fresh instance whenever
            // YarnSelectionChanged raises its notification.
            var result = new List<YarnCarrierSelectionViewModel>();
            
            return result;
        }
    }

    public IEnumerable<YarnWithColorSelectionViewModel> YarnCarrierColorList
    {
        get
        {
            var result = new List<YarnWithColorSelectionViewModel>();

            return result;
        }
    }

    public void YarnSelectionChanged()
    {
        OnPropertyChanged(() => YarnCarrierList);
        OnPropertyChanged(() => YarnCarrierColorList);
    }
    #endregion

    #region DialogViewModelBase Interface

    protected override bool OnOk()
    {
        return true;
    }

    #endregion

    #region Private Methods
    
    private void AddOrRemoveYarnCarrier(int oldValue, int newValue)
    {
    }

    private void CheckIfYarnPlatingNeedsToBeCreated(bool oldValue)
    {
    }

    private string GetName(string name)
    {
        return name;
    }


    #endregion
}
