/*
 * Wraps one yarn carrier value of a ycli node for editing. Its nine editable properties convert
 * between the stored integer fields and the decimal numbers the user sees: they divide by 10 (by
 * 100 for AutarcicSpeed) on read, and multiply and round on write. Each write runs in a
 * transaction that also sets IsOverwritable to false on the grandparent view model. Changes flow
 * back the other way: the wrapped value's Changed event raises PropertyChanged for the matching
 * property, and the change is then passed on to ValueChanged subscribers. Cleanup detaches this
 * object from the wrapped value and drops those subscribers.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Validation;
using ValidationHelper = Phx.Components.ViewModelFactory.Base.ValidationHelper;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcliRef;

/// <summary>View model for one node of the ycli repository.</summary>
public class TableItemNodeYcliYarnCarrierValueViewModel : BindingBase, ITableItemNodeYcliYarnCarrierValueViewModel
{
    /// <summary>
    /// Holds the handlers added through the custom add and remove accessors of ValueChanged;
    /// OnYcliTrackValueChanged fires it and Cleanup empties it.
    /// </summary>
    private readonly UiWeakEvent itemChangedUiWeakEvent = new();

    /// <inheritdoc />
    public TableItemNodeYcliYarnCarrierValueViewModel(TableItemNodeYcliViewModel parentViewModel, IYcliYarnCarrierValue ycliYarnCarrierValue)
    {
        ParentViewModel = parentViewModel;
        YcliYarnCarrierValue = ycliYarnCarrierValue;
        // This subscription lasts until Cleanup removes it. The setters below raise no
        // PropertyChanged themselves, so bound views are refreshed only when the wrapped value
        // raises Changed and this handler runs.
        YcliYarnCarrierValue.Changed += OnYcliTrackValueChanged;
    }

    /// <summary>
    /// Returns the same object as ParentViewModel, typed as its interface.
    /// </summary>
    public ITableItemNodeYcliViewModel TableItemNodeYcliViewModel => ParentViewModel;

    /// <inheritdoc />
    public string Name => YcliYarnCarrierValue.Name;

    /// <inheritdoc />
    public double? CorrectionValueHorizontalLeft
    {
        // The stored field is in tenths, so 25 reads as 2.5. A null field stays null, because
        // lifted division of a null short? yields null.
        get => (double?)(YcliYarnCarrierValue.CorrectionValueHorizontalLeft / 10.0);
        set
        {
            // Scales to tenths and rounds with Math.Round's default round-half-to-even rule: 2.54
            // gives 25.4 and then 25, while 2.25 gives 22.5 and then 22. Null input leaves
            // newValue null, which clears the stored field.
            short? newValue = null;
            if (value != null)
            {
                newValue = (short?)Math.Round((double)(value * 10.0));
            }

            // Compares the unrounded input with the current scaled value. Setting null when the
            // field is already null therefore does nothing. Setting 2.54 when 2.5 is stored still
            // opens a transaction, even though 25 is written back.
            if (!CorrectionValueHorizontalLeft.Equals(value))
            {
                // The flag reset and the field write run in one transaction keyed by this
                // property's own TransactionId. Every other setter in this class follows the same
                // pattern with its own id.
                TransactionManagerHelper.UseTransaction(TransactionId.YcliSetCorrectionValueHorizontalLeft, () =>
                {
                    ParentViewModel.ParentViewModel.IsOverwritable = false;
                    YcliYarnCarrierValue.CorrectionValueHorizontalLeft = newValue;
                });
            }
        }
    }

    /// <inheritdoc />
    public double? CorrectionValueHorizontalRight
    {
        get => (double?)(YcliYarnCarrierValue.CorrectionValueHorizontalRight / 10.0);
        set
        {
            short? newValue = null;
            if (value != null)
            {
                newValue = (short?)Math.Round((double)(value * 10.0));
            }

            if (!CorrectionValueHorizontalRight.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.YcliSetCorrectionValueHorizontalRight, () =>
                {
                    ParentViewModel.ParentViewModel.IsOverwritable = false;
                    YcliYarnCarrierValue.CorrectionValueHorizontalRight = newValue;
                });
            }
        }
    }

    /// <inheritdoc />
    public double? CorrectionValueVertical
    {
        // Uses the same tenths conversion, equality check and transaction steps as
        // CorrectionValueHorizontalLeft, here for the vertical correction field.
        get => (double?)(YcliYarnCarrierValue.CorrectionValueVertical / 10.0);
        set
        {
            short? newValue = null;
            if (value != null)
            {
                newValue = (short?)Math.Round((double)(value * 10.0));
            }

            if (!CorrectionValueVertical.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.YcliSetCorrectionValueVertical, () =>
                {
                    ParentViewModel.ParentViewModel.IsOverwritable = false;
                    YcliYarnCarrierValue.CorrectionValueVertical = newValue;
                });
            }
        }
    }

    /// <inheritdoc />
    public double? CorrectionValueVerticalLayingStart
    {
        get => (double?)(YcliYarnCarrierValue.CorrectionValueVerticalLayingStart / 10.0);
        set
        {
            short? newValue = null;
            if (value != null)
            {
                newValue = (short?)Math.Round((double)(value * 10.0));
            }

            if (!CorrectionValueVerticalLayingStart.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.YcliSetCorrectionValueVerticalLayingStart, () =>
                {
                    ParentViewModel.ParentViewModel.IsOverwritable = false;
                    YcliYarnCarrierValue.CorrectionValueVerticalLayingStart = newValue;
                });
            }
        }
    }

    /// <inheritdoc />
    public double? CorrectionValueVerticalLayingEnd
    {
        get => (double?)(YcliYarnCarrierValue.CorrectionValueVerticalLayingEnd / 10.0);
        set
        {
            short? newValue = null;
            if (value != null)
            {
                newValue = (short?)Math.Round((double)(value * 10.0));
            }

            if (!CorrectionValueVerticalLayingEnd.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.YcliSetCorrectionValueVerticalLayingEnd, () =>
                {
                    ParentViewModel.ParentViewModel.IsOverwritable = false;
                    YcliYarnCarrierValue.CorrectionValueVerticalLayingEnd = newValue;
                });
            }
        }
    }

    /// <inheritdoc />
    public double? CorrectionSwing
    {
        // Uses the same tenths conversion and transaction pattern as the correction values above,
        // applied to the swing correction field.
        get => (double?)(YcliYarnCarrierValue.CorrectionSwing / 10.0);
        set
        {
            short? newValue = null;
            if (value != null)
            {
                newValue = (short?)Math.Round((double)(value * 10.0));
            }

            if (!CorrectionSwing.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.YcliSetCorrectionSwing, () =>
                {
                    ParentViewModel.ParentViewModel.IsOverwritable = false;
                    YcliYarnCarrierValue.CorrectionSwing = newValue;
                });
            }
        }
    }

    /// <inheritdoc />
    public double? CorrectionSwingLayingStart
    {
        get => (double?)(YcliYarnCarrierValue.CorrectionSwingLayingStart / 10.0);
        set
        {
            short? newValue = null;
            if (value != null)
            {
                newValue = (short?)Math.Round((double)(value * 10.0));
            }

            if (!CorrectionSwingLayingStart.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.YcliSetCorrectionSwingLayingStart, () =>
                {
                    ParentViewModel.ParentViewModel.IsOverwritable = false;
                    YcliYarnCarrierValue.CorrectionSwingLayingStart = newValue;
                });
            }
        }
    }

    /// <inheritdoc />
    public double? CorrectionSwingLayingEnd
    {
        get => (double?)(YcliYarnCarrierValue.CorrectionSwingLayingEnd / 10.0);
        set
        {
            short? newValue = null;
            if (value != null)
            {
                newValue = (short?)Math.Round((double)(value * 10.0));
            }

            if (!CorrectionSwingLayingEnd.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.YcliSetCorrectionSwingLayingEnd, () =>
                {
                    ParentViewModel.ParentViewModel.IsOverwritable = false;
                    YcliYarnCarrierValue.CorrectionSwingLayingEnd = newValue;
                });
            }
        }
    }

    /// <inheritdoc />
    public double? AutarcicSpeed
    {
        // Speed is stored in hundredths as an unsigned value, so 1234 reads as 12.34; null stays
        // null.
        get => (double?)(YcliYarnCarrierValue.AutarcicSpeed / 100.0);
        set
        {
            ushort? newValue = null;
            if (value != null)
            {
                // Scales by 100 instead of 10 and casts to ushort, so 12.34 is stored as 1234. The
                // equality check and the transaction follow the correction setters.
                newValue = (ushort?)Math.Round((double)(value * 100.0));
            }

            if (!AutarcicSpeed.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.YcliSetAutarcicSpeed, () =>
                {
                    ParentViewModel.ParentViewModel.IsOverwritable = false;
                    YcliYarnCarrierValue.AutarcicSpeed = newValue;
                });
            }
        }
    }

    /// <inheritdoc />
    public TableItemNodeYcliViewModel ParentViewModel { get; }

    /// <inheritdoc />
    public byte YarnCarrierNumber => YcliYarnCarrierValue.YarnCarrierNumber;

    /// <inheritdoc />
    public IYcliYarnCarrierValue YcliYarnCarrierValue { get; }


    /// <inheritdoc />
    public void Cleanup()
    {
        // Detaches from the wrapped value first and then removes every ValueChanged handler. After
        // this, changes to the wrapped value neither update this object nor reach former
        // subscribers.
        YcliYarnCarrierValue.Changed -= OnYcliTrackValueChanged;
        itemChangedUiWeakEvent.Clear();
    }

    /// <inheritdoc />
    public event EventHandler<EventArgs<YcliYarnCarrierValueProperties>> ValueChanged
    {
        // Per-carrier row view models register here; a handler leaves either through its own
        // remove call or, together with all others, through Cleanup.
        add => itemChangedUiWeakEvent.Add(value);
        remove => itemChangedUiWeakEvent.Remove(value);
    }

    /// <summary>
    /// Builds a Validator from a decimal min/max number rule and adds a step-size rule to it. A
    /// decimal-places rule is added only when decimalPlaces is above zero, so 0 or a negative count
    /// adds none.
    /// </summary>
    private Validator CreateValidation(double min, double max, int decimalPlaces, double stepSize)
    {
        // Create Number Rule
        var validation = ValidationHelper.CreateNumberValidation((decimal)min, (decimal)max);
        var stepRule = new StepSizeRule { StepSize = (decimal)stepSize };
        validation.AddRule(stepRule);
        if (decimalPlaces > 0)
        {
            // Add Decimal Rule
            var decimalRule = new DecimalPlacesRule { DecimalPlaces = decimalPlaces };
            validation.AddRule(decimalRule);
        }

        if (false /* ParentViewModel.ParentViewModel.ItemType == TableItemYcliType.AdditionalInsertPattern: other version */)
        {
            // Add not Null Rule
            validation.AddRule(new DenyEmptyValueRule());
        }

        return validation;
    }

    /// <summary>
    /// Turns a change reported by the wrapped value into a PropertyChanged for the matching
    /// property, so bound views read the scaled value again.
    /// </summary>
    private void OnYcliTrackValueChanged(object sender, EventArgs<YcliYarnCarrierValueProperties> e)
    {
        switch (e.Argument)
        {
            case YcliYarnCarrierValueProperties.CorrectionValueHorizontalLeft:
                OnPropertyChanged(() => CorrectionValueHorizontalLeft);
                break;
            case YcliYarnCarrierValueProperties.CorrectionValueHorizontalRight:
                OnPropertyChanged(() => CorrectionValueHorizontalRight);
                break;
            case YcliYarnCarrierValueProperties.CorrectionValueVertical:
                OnPropertyChanged(() => CorrectionValueVertical);
                break;
            case YcliYarnCarrierValueProperties.CorrectionValueVerticalLayingStart:
                OnPropertyChanged(() => CorrectionValueVerticalLayingStart);
                break;
            case YcliYarnCarrierValueProperties.CorrectionValueVerticalLayingEnd:
                OnPropertyChanged(() => CorrectionValueVerticalLayingEnd);
                break;
            case YcliYarnCarrierValueProperties.CorrectionSwing:
                OnPropertyChanged(() => CorrectionSwing);
                break;
            case YcliYarnCarrierValueProperties.CorrectionSwingLayingStart:
                OnPropertyChanged(() => CorrectionSwingLayingStart);
                break;
            case YcliYarnCarrierValueProperties.CorrectionSwingLayingEnd:
                OnPropertyChanged(() => CorrectionSwingLayingEnd);
                break;
            case YcliYarnCarrierValueProperties.AutarcicSpeed:
                OnPropertyChanged(() => AutarcicSpeed);
                break;
            // Property ids not listed here raise no PropertyChanged but still reach the forwarding
            // step below.
            default:
                break;
        }

        // Forwards every change, listed or not, to ValueChanged subscribers, with this view model
        // as sender and a new args object carrying the same property id.
        itemChangedUiWeakEvent.FireEvent(this, new EventArgs<YcliYarnCarrierValueProperties>(e.Argument));
    }
}
