/*
 * Keeps a pair of fournisseur settings for a context menu entry, a type kind and a group value,
 * and writes them to the repository item it wraps. The group values offered depend on the feed
 * wheel type: the constructor calls Init, which fills the list through UpdateValues and then
 * selects the first type kind and the first offered group value. Each selection setter returns
 * early on an unchanged value. Otherwise it stores the new value and calls SetCal on the
 * repository with both current selections, so the repository always receives a complete pair.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.FournisseurAdditional;

// ReSharper disable once CheckNamespace
namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base 
{
  internal class ContextMenuFournisseurAdditionalCALViewModel : ContextMenuRepositoryItemViewModel
  {
    #region Constructors

    public ContextMenuFournisseurAdditionalCALViewModel(ControlDataKind controlDataKind, IRepositoryBindingBase repositoryItem,
      FeedWheelType feedWheelType) : base(controlDataKind, repositoryItem)
    {
      this.Init(feedWheelType);
    }

    #endregion // Constructors

    #region Properties

    /// <summary>
    /// Hard cast: the repository passed to the constructor must implement this interface, or every
    /// access throws an InvalidCastException.
    /// </summary>
    public IControlDataItemFournisseurAdditionalViewModel ControlDataItemFournisseurAdditionalViewModel
    {
      get { return (IControlDataItemFournisseurAdditionalViewModel) this.Repository; }
    }

    private IEnumerable<byte> currentPossibleFournisseurGroupValues;
    public IEnumerable<byte> CurrentPossibleFournisseurGroupValues
    {
      get { return this.currentPossibleFournisseurGroupValues; }
      // Unlike the other setters there is no equality check, so every assignment raises a change
      // notification, even with the same sequence.
      set     
      {
        this.currentPossibleFournisseurGroupValues = value;
        this.OnAutoPropertyChanged("CurrentPossibleFournisseurGroupValues");
      }
    }

    private byte selectedFournisseurGroupValue;
    public byte SelectedFournisseurGroupValue
    {
      get { return this.selectedFournisseurGroupValue; }
      set
      {
        if (this.selectedFournisseurGroupValue == value)
        {
          return;
        }
        this.selectedFournisseurGroupValue = value;
        // The type kind is read from the property, so SetCal gets the new group value paired with
        // the current kind.
        this.ControlDataItemFournisseurAdditionalViewModel.SetCal(this.SelectedFournisseurTypeKind, value);
        this.OnAutoPropertyChanged("SelectedFournisseurGroupValue");
      }
    }

    private FournisseurTypeKind selectedFournisseurTypeKind;
    public FournisseurTypeKind SelectedFournisseurTypeKind
    {
      get { return this.selectedFournisseurTypeKind; }
      set
      {
        if (this.selectedFournisseurTypeKind == value)
        {
          return;
        }
        this.selectedFournisseurTypeKind = value;
        this.ControlDataItemFournisseurAdditionalViewModel.SetCal(value, this.SelectedFournisseurGroupValue);
        this.OnAutoPropertyChanged("SelectedFournisseurTypeKind");
      }
    }
    #endregion // Properties

    #region Methods

    /// <summary>
    /// Picks the offered group values from the feed wheel type: serial EFS gives the serial set;
    /// the four CAN types give the CAN set; None and any unlisted type give an empty sequence. Only
    /// the offered list changes here; the selected group value and the repository are left as they
    /// are.
    /// </summary>
    public void UpdateValues(FeedWheelType feedWheelType)
    {
      switch (feedWheelType)
      {
        case FeedWheelType.None:

          this.CurrentPossibleFournisseurGroupValues = Enumerable.Empty<byte>();
          break;

        case FeedWheelType.Memminger_EFS_Serial:

          this.CurrentPossibleFournisseurGroupValues = this.ControlDataItemFournisseurAdditionalViewModel.PossibleFournisseurGroupSerialValues;
          break;

        case FeedWheelType.Memminger_EFS_CAN:
        case FeedWheelType.Memminger_ATC_CAN:
        case FeedWheelType.BTSR_CAN:
        case FeedWheelType.LGL_CAN:

          this.CurrentPossibleFournisseurGroupValues = this.ControlDataItemFournisseurAdditionalViewModel.PossibleFournisseurGroupCANValues;
          break;

        default:

          this.CurrentPossibleFournisseurGroupValues = Enumerable.Empty<byte>();
          break;
      }
    }

    /// <summary>
    /// Order matters: the list must be filled before the first group value is taken from it. If a
    /// first value equals the field's default (for example 0 from an empty list), the setter
    /// returns early and SetCal is not called for it.
    /// </summary>
    private void Init(FeedWheelType feedWheelType)
    {
      this.UpdateValues(feedWheelType);
      this.SelectedFournisseurTypeKind = this.ControlDataItemFournisseurAdditionalViewModel.PossibleFournisseurTypeKinds.FirstOrDefault();
      this.SelectedFournisseurGroupValue = this.CurrentPossibleFournisseurGroupValues.FirstOrDefault();
    }
    #endregion // Methods
  }
}
