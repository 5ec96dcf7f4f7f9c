/*
 * Wraps one track value of a table node so its left and right positions can be shown and edited as
 * decimals, while the data stores them as ushort values ten times larger. Getters divide by 10;
 * setters multiply by 10, round, and write inside a transaction that also marks the grandparent
 * item as not overwritable. Changes in the data value come back through OnYdiTrackValueChanged as
 * property notifications and are re-raised on ValueChanged. Cleanup detaches the subscription made
 * in the constructor and must be called before the view model is dropped.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;

public class TableItemNodeYdiTrackValueViewModel : BindingBase, ITableItemNodeYdiTrackValueViewModel
{
    private readonly Infrastructure.UiWeakEvent itemChangedUiWeakEvent = new Infrastructure.UiWeakEvent();

    public TableItemNodeYdiTrackValueViewModel(TableItemNodeYdiViewModel parentViewModel, IYdiTrackValue ydiTrackValue)
    {
        ParentViewModel = parentViewModel;
        YdiTrackValue = ydiTrackValue;
        // This subscription lets the data object hold a reference to this view model until Cleanup
        // removes it.
        YdiTrackValue.Changed += OnYdiTrackValueChanged;
    }

    public TableItemNodeYdiViewModel ParentViewModel { get; }


    public ITableItemNodeYdiViewModel TableItemNodeYdiViewModel => ParentViewModel;

    public double? PositionLeft
    {
        get
        {
            var val = YdiTrackValue.PositionLeft;
            return val == null ? null : (double)val / 10;
        }
        set
        {
            // Comparing against the getter skips the transaction when nothing changes, including
            // null to null.
            if (PositionLeft != value)
            {   
                ushort? newValue = null;
                if (value != null)
                {
                    // Example: 12.34 becomes 123.4, rounds to 123 and reads back as 12.3, so the
                    // shown value can differ from what was typed.
                    newValue = (ushort)Math.Round((double) value * 10);
                }

                TransactionManagerHelper.UseTransaction(TransactionId.MasterTableEditYdi, () =>
                {
                    // Clearing IsOverwritable in the same transaction as the edit keeps both
                    // changes in one transaction.
                    ParentViewModel.ParentViewModel.IsOverwritable = false;
                    YdiTrackValue.PositionLeft = newValue;
                });
            }
        }
    }

    public Validator PositionValidation => Base.ValidationHelper.GetYdiPositionValueValidation(ParentViewModel.ParentViewModel, this);

    public double? PositionRight
    {
        get
        {
            var val = YdiTrackValue.PositionRight;
            return val == null ? null : (double)val / 10;
        }
        set
        {
            if (PositionRight != value)
            {
                ushort? newValue = null;
                if (value != null)
                {
                    newValue = (ushort)Math.Round((double)value * 10);
                }

                // Uses its own transaction id, separate from the left position.
                TransactionManagerHelper.UseTransaction(TransactionId.MasterTableEditYdiRight, () =>
                {
                    ParentViewModel.ParentViewModel.IsOverwritable = false;
                    YdiTrackValue.PositionRight = newValue;
                });
            }
        }
    }

    public byte Track => YdiTrackValue.Track;

    public IYdiTrackValue YdiTrackValue { get; }

    public void Cleanup()
    {
        YdiTrackValue.Changed -= OnYdiTrackValueChanged;
        // Drops every handler registered through ValueChanged so subscribers are released together
        // with this view model.
        itemChangedUiWeakEvent.Clear();
    }

    public event EventHandler<EventArgs<YdiTrackValueProperties>> ValueChanged
    {
        add
        {
            itemChangedUiWeakEvent.Add(value);
        }
        remove
        {
            itemChangedUiWeakEvent.Remove(value);
        }
    }

    /// <summary>
    /// Only the two position values raise PropertyChanged here, but every argument, including any
    /// other value, is still forwarded to ValueChanged below.
    /// </summary>
    private void OnYdiTrackValueChanged(object? sender, EventArgs<YdiTrackValueProperties> e)
    {
        switch (e.Argument)
        {
            case YdiTrackValueProperties.PositionLeft:
                OnPropertyChanged(() => PositionLeft);
                break;
            case YdiTrackValueProperties.PositionRight:
                OnPropertyChanged(() => PositionRight);
                break;
        }

        itemChangedUiWeakEvent.FireEvent(this, new EventArgs<YdiTrackValueProperties>(e.Argument));
    }
}
