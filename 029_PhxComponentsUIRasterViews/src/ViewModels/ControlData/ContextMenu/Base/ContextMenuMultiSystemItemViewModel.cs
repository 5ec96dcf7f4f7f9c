/*
 * Lets a context menu entry edit the left and right free defined order values of a transfer
 * multi-system repository item. Two validity flags, set from outside this class, act as gates. A
 * new order value is written to the repository only while the matching flag is true.
 * ControlDataMultiSystem exposes the item's raw control data when the repository offers it.
 */
using System.Dynamic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Feeders;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.OpenBeltFeeder;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Ribbing;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferMultiSystem;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

// ReSharper disable once CheckNamespace
namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base
{
  public class ContextMenuMultiSystemItemViewModel : ContextMenuRepositoryItemViewModel
  {
    #region Constructors

    public ContextMenuMultiSystemItemViewModel(ControlDataKind controlDataKind, IRepositoryItem repositoryItem) :
      base(controlDataKind, (IRepositoryBindingBase)repositoryItem)
    {}

    #endregion // Constructors


    #region Properties

    /// <summary>
    /// Soft cast: returns null when the repository does not implement this interface. The order
    /// value properties dereference it with no null check, so they need a repository of this type.
    /// </summary>
    public IControlDataItemTransferMultiSystemViewModel ControlDataItemTransferMultiSystemViewModel
    {
      get { return this.Repository as IControlDataItemTransferMultiSystemViewModel; }
    }

    public IControlDataBaseRw ControlDataMultiSystem
    {
      get
      {
        var repository = this.Repository as IControlDataRepositoryItem<IControlDataBaseRw>;

        // Returns null when the repository is not a control data repository item over
        // IControlDataBaseRw.
        return repository != null ? repository.ControlData : null;
      }
    }

    public string FreeDefinedOrderValueLeft
    {
      get
      {
        return this.ControlDataItemTransferMultiSystemViewModel.FreeDefinedOrderValueLeft;
      }
      // The value is written only when it differs from the stored one and
      // IsInputValueOrderLeftValid is already true. The flag has to be set before the value
      // arrives. While the flag is false (its default), the input is dropped with no error and no
      // change notification.
      set
      {
        if(this.ControlDataItemTransferMultiSystemViewModel.FreeDefinedOrderValueLeft != value &&
            this.IsInputValueOrderLeftValid)
        {
          this.ControlDataItemTransferMultiSystemViewModel.FreeDefinedOrderValueLeft = value;
          this.OnAutoPropertyChanged("FreeDefinedOrderValueLeft");
        }
      }
    }

    public string FreeDefinedOrderValueRight
    {
      get
      {
        return this.ControlDataItemTransferMultiSystemViewModel.FreeDefinedOrderValueRight;
      }
      // Same gate as the left value, using IsInputValueOrderRightValid.
      set
      {
        if(this.ControlDataItemTransferMultiSystemViewModel.FreeDefinedOrderValueRight != value &&
            this.IsInputValueOrderRightValid)
        {
          this.ControlDataItemTransferMultiSystemViewModel.FreeDefinedOrderValueRight = value;
          this.OnAutoPropertyChanged("FreeDefinedOrderValueRight");
        }
      }
    }

    /// <summary>
    /// Starts as false, so neither order value can be written until the flags are set.
    /// </summary>
    private bool isInputValueOrderLeftValid;
    public bool IsInputValueOrderLeftValid
    {
      get
      {
        return this.isInputValueOrderLeftValid;
      }

      set
      {
        if (this.isInputValueOrderLeftValid != value)
        {
          this.isInputValueOrderLeftValid = value;
          this.OnAutoPropertyChanged("IsInputValueOrderLeftValid");
        }
      }
    }

    private bool isInputValueOrderRightValid;
    public bool IsInputValueOrderRightValid
    {
      get
      {
        return this.isInputValueOrderRightValid;
      }
      set
      {
        if (this.isInputValueOrderRightValid != value)
        {
          this.isInputValueOrderRightValid = value;
          this.OnAutoPropertyChanged("IsInputValueOrderRightValid");
        }
      }
    }

    #endregion // Properties
  }
}
