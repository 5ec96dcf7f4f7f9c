using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YarnFeeding
{
  /// <summary>
  /// Screen row for one yarn-feeding entry. It edits the data item directly and resolves the chosen
  /// carrier from the parent's carrier list.
  /// </summary>
  public class TableItemYarnFeedingViewModel : TableItemRefBaseViewModel<TableYarnFeedingViewModel, ITableItemRefYarnFeeding>, ITableItemYarnFeedingViewModel
  {
    #region members
    /// <summary>
    /// Cached carrier object; the data item stores only its key.
    /// </summary>
    private ITableItemRefYc yarnCarrier;
    #endregion

    /// <summary>
    /// Weak subscriptions, so listeners that never unsubscribe do not keep this row alive.
    /// </summary>
    private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

    /// <summary>
    /// Class TableItemYarnFeedingViewModel.
    /// </summary>
    /// <param name="parentViewModel">Parent TableViewModel.</param>
    /// <param name="tableDataItem">Table data item.</param>
    public TableItemYarnFeedingViewModel(TableYarnFeedingViewModel parentViewModel, ITableItemRefYarnFeeding tableDataItem) : base(parentViewModel, tableDataItem)
    {
      // This subscription relays every change of the data item to the screen, including changes
      // not made through this row. Cleanup removes it.
      DataItem.TableItemChanged += OnTableItemChanged;
      // Key 0 means no carrier is set, so no lookup is done. A key not found in the list also
      // leaves the selection empty.
      if (tableDataItem.YarnCarrierKey.Key != 0)
      {
        var currentyarn = YarnCarrierCollection.FirstOrDefault(x => x.Key.Key == tableDataItem.YarnCarrierKey.Key);
        if (currentyarn != null)
          SelectedYarnCarrier = currentyarn;
      }
    }

    #region Properties

    /// <summary>
    /// Gets or sets the feed wheel first name.
    /// </summary>
    /// <value>The feed wheel first name.</value>
    public string FeedWheelFirstName
    {
      get => DataItem.FeedWheelFirstName;
      set
      {
        // Setters write only on a real change, so unchanged input raises no notification.
        if (FeedWheelFirstName != value)
        {
          DataItem.FeedWheelFirstName = value;
          OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// Gets or sets the direction.
    /// </summary>
    /// <value>The direction.</value>
    public YarnFeedingDirection Direction
    {
      get => DataItem.Direction;
      set
      {
        // Equals is used here, so the comparison does not depend on an == operator for the
        // direction type.
        if (!Direction.Equals(value))
        {
          DataItem.Direction = value;
          OnAutoPropertyChanged();
        }
      }
    }
    /// <summary>
    /// Gets or sets the by pass.
    /// </summary>
    /// <value>The by pass.</value>
    public string ByPass
    {
      get => DataItem.ByPass;
      set
      {
        if (ByPass != value)
        {
          DataItem.ByPass = value;
          OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// Gets or sets the fke number.
    /// </summary>
    /// <value>The fke number.</value>
    public string FKENumber
    {
      get => DataItem.FKENumber;
      set
      {
        if (FKENumber != value)
        {
          DataItem.FKENumber = value;
          OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// Gets or sets the fke brake.
    /// </summary>
    /// <value>The fke brake.</value>
    public string FKEBrake
    {
      get => DataItem.FKEBrake;
      set
      {
        if (FKEBrake != value)
        {
          DataItem.FKEBrake = value;
          OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// Gets or sets the fke back strength.
    /// </summary>
    /// <value>The fke back strength.</value>
    public short? FKEBackStrength
    {
      get => DataItem.FKEBackStrength;
      set
      {
        if (DataItem.FKEBackStrength != value)
        {
          DataItem.FKEBackStrength = value;
          OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// Gets or sets the feed wheel second name.
    /// </summary>
    /// <value>The feed wheel second name.</value>
    public string FeedWheelSecondName
    {
      get => DataItem.FeedWheelSecondName;
      set
      {
        if (FeedWheelSecondName != value)
        {
          DataItem.FeedWheelSecondName = value;
          OnAutoPropertyChanged();
        }
      }
    }
    /// <summary>
    /// Gets or sets the brake.
    /// </summary>
    /// <value>The brake.</value>
    public string BrakeValue
    {
      get => DataItem.BrakeValue;
      set
      {
        if (BrakeValue != value)
        {
          DataItem.BrakeValue = value;
          OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// Gets or sets the brake back way.
    /// </summary>
    /// <value>The brake back way.</value>
    public short? BrakeBackWay
    {
      get => DataItem.BrakeBackWay;
      set
      {
        if(DataItem.BrakeBackWay != value )
        {
          DataItem.BrakeBackWay = value;
          OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// Gets or sets the brake back strength.
    /// </summary>
    /// <value>The brake back strength.</value>
    public double? BrakeBackStrength
    {
      get => DataItem.BrakeBackStrength ;
      set
      {
        if (DataItem.BrakeBackStrength != value)
        {
          DataItem.BrakeBackStrength = value;
          OnAutoPropertyChanged();
        }
      }
    }
    
    /// <summary>
    /// Gets or sets the comment.
    /// </summary>
    /// <value>The comment.</value>
    public string Comment
    {
      get => DataItem.Comment;
      set
      {
        if (Comment != value)
        {
          DataItem.Comment = value;
          OnAutoPropertyChanged();
        }
      }
    }
    /// <summary>
    /// Gets or sets the yarn key.
    /// </summary>
    /// <value>The yarn key.</value>
    public Key16 YarnKey
    {
      get => DataItem.YarnKey;
      set
      {
        // Key16 values are compared by their Key field only, so an instance with the same key
        // counts as unchanged.
        if (YarnKey.Key != value.Key)
        {
          DataItem.YarnKey = value;
          OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// Gets or sets the yarn color key.
    /// </summary>
    /// <value>The yarn color key.</value>
    public Key16 YarnColorKey
    {
      get => DataItem.YarnColorKey;
      set
      {
        if (YarnColorKey.Key != value.Key)
        {
          DataItem.YarnColorKey = value;
          OnAutoPropertyChanged();
        }
      }
    }
    /// <summary>
    /// Gets or sets the yarn carrier key.
    /// </summary>
    /// <value>The yarn carrier key.</value>
    public Key16 YarnCarrierKey
    {
      get => DataItem.YarnCarrierKey;
      set
      {
        if (YarnCarrierKey.Key != value.Key)
        {
          DataItem.YarnCarrierKey = value;
          OnAutoPropertyChanged();
        }
      }
    }
    public ITableItemRefYc YarnCarrier
    {
      get => yarnCarrier;
      set
      {
        // Null is ignored, so the carrier can never be cleared through this setter; the previous
        // carrier stays.
        if (YarnCarrier != value && value != null)
        {
          yarnCarrier = value;
          // The key goes straight to the data item, skipping the YarnCarrierKey setter and its
          // change check.
          DataItem.YarnCarrierKey = value.Key;
          // Choosing a carrier also takes over its assigned yarn colour. Through the YarnColorKey
          // setter, this happens only if the key differs.
          YarnColorKey = value.AssignedYarnColor;
        }
      }
    }

    public ITableItemRefYc SelectedYarnCarrier
    {
      get
      {
        if (YarnCarrier != null)
        {
          // The getter re-resolves the cached carrier by key against the current list. This
          // replaces the cache with the list's own instance, so the selection matches an item the
          // list control holds.
          var yarnCarriers = YarnCarrierCollection.FirstOrDefault(itm => itm.Key.Key == YarnCarrier.Key.Key);
          if (yarnCarriers != null)
          {
            YarnCarrier = yarnCarriers;
            // This always finds the instance just assigned above, so First cannot throw here.
            return YarnCarrierCollection.First(itm => itm == YarnCarrier);
          }
        }
        // Null is returned when nothing is cached or the key is no longer in the list. The cache
        // itself is kept.
        return null;
      }
      set
      {
        // A null value is dropped by YarnCarrier, but the notification is still raised, so the
        // screen re-reads the old selection.
        YarnCarrier = value;
        OnAutoPropertyChanged();
      }
    }

    /// <summary>
    /// This is the parent's live list, read each time, so lookups see carriers added or removed
    /// later.
    /// </summary>
    public IEnumerable<ITableItemRefYc> YarnCarrierCollection => ParentViewModel.YarnCarrierCollection;
    #endregion Properties


    #region methods

    /// <summary>
    /// Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.
    /// </summary>
    /// <param name="obj">An object to compare with this instance.</param>
    /// <returns>A 32-bit signed integer that indicates the relative order of the objects being compared. The return value has these meanings: Value Meaning Less than zero This instance precedes <paramref name="obj" /> in the sort order. Zero This instance occurs in the same position in the sort order as <paramref name="obj" />. Greater than zero This instance follows <paramref name="obj" /> in the sort order.</returns>
    public override int CompareTo(object obj)
    {
      // Rows are ordered by their own key. Example: keys 3 and 7 give -4, so key 3 sorts first.
      // Other types fall back to the base ordering.
      if (obj is TableItemYarnFeedingViewModel castObj)
      {
        return Key.Key - castObj.Key.Key;
      }
      else
      {
        return base.CompareTo(obj);
      }
    }

    /// <summary>
    /// Updates the UI when ItemChanged is fired
    /// </summary>
    public event EventHandler<EventArgs<TableItemRefYcReportProperties>> ItemChanged
    {
      // Subscriptions are weak; Cleanup clears them all.
      add { itemChangedUiWeakEvent.Add(value); }
      remove { itemChangedUiWeakEvent.Remove(value); }
    }

    /// <summary>
    /// Detaches from events. This should be used when the element is removed.
    /// </summary>
    public override void Cleanup()
    {
      // Without this step the data item would keep the row alive and keep raising its
      // notifications after removal.
      DataItem.TableItemChanged -= OnTableItemChanged;
      itemChangedUiWeakEvent.Clear();
    }
    /// <summary>
    /// Called when [table item changed]. This will propagate all changes of the underlying DataItem to the GUI.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="eventArgs">The <see cref="EventArgs{TableItemRefYcReportProperties}" /> instance containing the event data.</param>
    private void OnTableItemChanged(object sender, EventArgs<TableItemRefYcReportProperties> eventArgs)
    {
      // Propagate changes of the underlying data model to GUI
      switch (eventArgs.Argument)
      {
        case TableItemRefYcReportProperties.Key:
          OnPropertyChanged(() => Key);
          break;
        case TableItemRefYcReportProperties.FeedWheelFirstName:
          OnPropertyChanged(() => FeedWheelFirstName);
          break;
        case TableItemRefYcReportProperties.ByPass:
          OnPropertyChanged(() => ByPass);
          break;
        case TableItemRefYcReportProperties.Direction:
          OnPropertyChanged(() => Direction);
          break;
        case TableItemRefYcReportProperties.YarnCarrierKey:
          OnPropertyChanged(() => YarnCarrierKey);
          // A key change from any source also re-syncs the selected carrier and its yarn colour.
          UpdateSelectedYarnCarrier();
          break;
        case TableItemRefYcReportProperties.YarnColorKey:
          OnPropertyChanged(() => YarnColorKey);
          break;
        case TableItemRefYcReportProperties.YarnKey:
          OnPropertyChanged(() => YarnKey);
          break;
        case TableItemRefYcReportProperties.FKENumber:
          OnPropertyChanged(() => FKENumber);
          break;
        case TableItemRefYcReportProperties.FKEBrake:
          OnPropertyChanged(() => FKEBrake);
          break;
        case TableItemRefYcReportProperties.FKEBackStrength:
          OnPropertyChanged(() => FKEBackStrength);
          break;
        case TableItemRefYcReportProperties.FeedWheelSecondName:
          OnPropertyChanged(() => FeedWheelSecondName);
          break;
        case TableItemRefYcReportProperties.BrakeValue:
          OnPropertyChanged(() => BrakeValue);
          break;
        case TableItemRefYcReportProperties.BrakeBackWay:
          OnPropertyChanged(() => BrakeBackWay);
          break;
        case TableItemRefYcReportProperties.BrakeBackStrength:
          OnPropertyChanged(() => BrakeBackStrength);
          break;
        case TableItemRefYcReportProperties.Comment:
          OnPropertyChanged(() => Comment);
          break;
        default:
          break;
      }
      // Fire UI related events
      itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefYcReportProperties>(eventArgs.Argument));
      // The row's own listeners are told first, then the parent table.
      ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefYcReportProperties>(eventArgs.Argument));
    }

    private void UpdateSelectedYarnCarrier()
    {
      // An empty key leaves the current selection and colour as they are.
      if (YarnCarrierKey.Key != Key16.Empty.Key)
      {
        var setYarnCarrier = YarnCarrierCollection.FirstOrDefault(x => x.Key.Key == YarnCarrierKey.Key);
        if (setYarnCarrier != null)
        {
          SelectedYarnCarrier = setYarnCarrier;
          // The colour is copied from the newly resolved carrier, so a key change made outside
          // this row also updates the colour.
          YarnColorKey = SelectedYarnCarrier.AssignedYarnColor;
        }
      }
    }
    #endregion methods
  }
}
