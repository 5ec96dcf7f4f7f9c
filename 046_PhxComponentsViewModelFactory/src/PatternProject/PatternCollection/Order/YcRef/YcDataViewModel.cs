using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using System;
using System.Linq.Expressions;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef
{
  /// <summary>
  /// This class is used as single item viewmodel within the yarn carrier <see cref="TableYcDatasViewModel"/>.
  /// </summary>
  public class YcDataViewModel : RepositoryBindingBase, IYcDataViewModel
  {
    /// <summary>
    /// Weak subscriptions, so screen listeners that never unsubscribe do not keep this item alive.
    /// </summary>
    private readonly UiWeakEvent dataChangedUiWeakEvent = new UiWeakEvent();

    /// <summary>
    /// Class YcDataViewModel.
    /// </summary>
    /// <param name="parentViewModel">The parent view model.</param>
    /// <param name="ycData">The yc data.</param>
    public YcDataViewModel(TableItemYcViewModel parentViewModel, IYcData ycData)
    {
      // Property changes of YcData reach the screen only through this subscription, and Cleanup
      // removes it again.
      ParentViewModel = parentViewModel;
      YcData = ycData;
      YcData.Changed += OnDataChanged;
    }
    #region Properties

    /// <summary>
    /// Gets the table item yc view model.
    /// </summary>
    /// <value>The table item yc view model.</value>
    public ITableItemYcViewModel TableItemYcViewModel { get { return ParentViewModel; } }

    /// <summary>
    /// Gets the parent view model.
    /// </summary>
    /// <value>The parent view model.</value>
    public TableItemYcViewModel ParentViewModel { get; }

    /// <summary>
    /// Updates the UI when ItemChanged is fired
    /// </summary>
    public event EventHandler<EventArgs<YcProperties>> ItemChanged
    {
      add { dataChangedUiWeakEvent.Add(value); }
      remove { dataChangedUiWeakEvent.Remove(value); }
    }

    /// <summary>
    /// Gets the yc data.
    /// </summary>
    /// <value>The yc data.</value>
    public IYcData YcData { get; }

    public bool IsUsed => YcData.IsUsed;

    public bool IsFromSintralFunction
    {
      get => YcData.IsFromSintralFunction;
      set
      {
        // Writing only on a real change keeps an unchanged value from opening a transaction and
        // adding an empty undo step.
        if (IsFromSintralFunction != value)
        {
          // The write runs inside a transaction under the shared yc-data id, so it can be undone.
          // The screen is notified later through YcData.Changed, not here.
          TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => YcData.IsFromSintralFunction = value);
        }
      }
    }

    public FixedType YcColorStateFixed
    {
      get => YcData.YcColorStateFixed;
      set
      {
        if (YcColorStateFixed != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => YcData.YcColorStateFixed = value);
        }
      }
    }

    public bool IsUsedByDesignColor
    {
      get => YcData.IsUsedByDesignColor;
      set
      {
        if (IsUsedByDesignColor != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => YcData.IsUsedByDesignColor = value);
        }
      }
    }
    #endregion Properties

    #region methods
    /// <summary>
    /// Called when [data changed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs{YcProperties}" /> instance containing the event data.</param>
    private void OnDataChanged(object sender, EventArgs<YcProperties> e)
    {
      // Values not listed here still reach the item and parent events below; they only raise no
      // PropertyChanged.
      switch (e.Argument)
      {
        // case YcProperties.IsUsed: (other version)
        //   // A change to IsUsed also refreshes IsFromSintralFunction, so both bindings are re-read
        //   // together.
        //   OnPropertyChanged(() => IsFromSintralFunction);
        //   OnPropertyChanged(() => IsUsed);
        //   break;
        case YcProperties.YcColorStateFixed:
          OnPropertyChanged(() => YcColorStateFixed);
          break;
        case YcProperties.IsUsedByDesignColor:
          OnPropertyChanged(() => IsUsedByDesignColor);
          // IsUsed is refreshed too, because a change of design-colour use can change the IsUsed
          // value read from YcData.
          OnPropertyChanged(() => IsUsed);
          break;
        default:
          break;
      }
      // Fire UI related events
      dataChangedUiWeakEvent.FireEvent(this, new EventArgs<YcProperties>(e.Argument));
      // The item's own listeners are told first, then the parent table item, which passes the
      // change on to the table.
      ParentViewModel.FireItemChangeEvent(this, new EventArgs<YcProperties>(e.Argument));
    }

    /// <summary>
    /// Detaches from events. This should be used when the element is removed.
    /// </summary>
    public override void Cleanup()
    {
      // Both steps are needed: without the unsubscribe, YcData keeps this item alive and would
      // still raise its notifications.
      YcData.Changed -= OnDataChanged;
      dataChangedUiWeakEvent.Clear();
    }

    public override void ChangeLanguage()
    {
      // Only Translation depends on the language, so it is the only binding refreshed here.
      OnPropertyChanged(() => Translation);
    }

    #endregion methods
  }
}
