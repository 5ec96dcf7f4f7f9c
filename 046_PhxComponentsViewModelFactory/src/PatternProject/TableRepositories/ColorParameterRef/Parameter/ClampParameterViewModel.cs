/*
 * Wraps a clamp parameter reference from the table data so the UI can read and edit it. Each
 * nullable property reads straight from ParameterData. A setter ignores a value equal to the
 * current one; otherwise it writes the data inside a Data.TransactionUnit tagged
 * ColorParameter_Changed and grouped under the owning table color parameter's UndoGroupId. The
 * data object's Changed event, subscribed in the constructor, drives OnParameterChanged. That
 * handler raises property change for the matching property, fires the weak ParameterChanged event,
 * and forwards the change up through FireParameterEvent. Cleanup undoes the subscription and
 * clears the handlers; until then the data object holds a reference to this view model through its
 * handler.
 */
namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.Parameter
{
    using Phx.Components.Data.PatternData;
    using Phx.Components.Infrastructure;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// ViewModel representing a table color parameter reference for a clamp.
    /// </summary>
    public class
        ClampParameterViewModel
        : BaseParameterViewModel, IClampParameterViewModel
    {
        #region Constructor

        /// <summary>
        /// This constructor is for internal use only!!
        /// Creates a new ClampParameterViewModel object.
        /// </summary>
        /// <param name="internParentViewModel">The parent ViewModel.</param>
        /// <param name="parameterData">The parameter the ViewModel is the wrapper of.</param>
        public ClampParameterViewModel(
            TableItemColorParameterViewModel internParentViewModel,
            Data.PatternData.Tables.IClampParameterRef parameterData)
            : base(internParentViewModel)
        {
            // ParameterData has to be assigned before the subscription below, because the
            // subscription goes through this property.
            this.ParameterData = parameterData;
            // From here on every change to the data, made through this view model or elsewhere,
            // reaches OnParameterChanged until Cleanup removes the handler.
            this.ParameterData.Changed += this.OnParameterChanged;
        }

        #endregion Constructor

        #region Properties

        /// <inheritdoc/>
        public Data.PatternData.Tables.ClampKind? Kind
        {
            get => this.ParameterData.Kind;
            set
            {
                // The comparison reads through the getter, so writing the current value again,
                // null included, opens no transaction and raises no change.
                if (this.Kind != value)
                {
                    // This is a using declaration, so the transaction stays open until the end of
                    // the if block and the data write below happens inside it.
                    using var transactionUnit = new Data.TransactionUnit(
                        Data.TransactionId.ColorParameter_Changed,
                        /* transactionIsAffectingResources: true - other version: no resource flag here */
                        groupId: this.InternParentViewModel.TableColorParameterViewModel.UndoGroupId);

                    // The setter raises no property change itself; the UI is told only when the
                    // data's Changed event comes back through OnParameterChanged.
                    this.ParameterData.Kind = value;
                }
            }
        }

        /// <inheritdoc/>
        public Data.PatternData.Tables.ClampOpen? Open
        {
            get => this.ParameterData.Open;
            set
            {
                // Lifted comparison on nullable enums: null against any member counts as
                // different, so clearing or setting from null still opens a transaction.
                if (this.Open != value)
                {
                    using var transactionUnit = new Data.TransactionUnit(
                        Data.TransactionId.ColorParameter_Changed,
                        /* transactionIsAffectingResources: true - other version: no resource flag here */
                        groupId: this.InternParentViewModel.TableColorParameterViewModel.UndoGroupId);

                    // Same transaction pattern as Kind, with the same transaction id and undo
                    // group.
                    this.ParameterData.Open = value;
                }
            }
        }

        /// <inheritdoc/>
        public ushort? OpenRowOffset
        {
            get => this.ParameterData.OpenRowOffset;
            set
            {
                // Nullable comparison: with the current value null and the new value 0, the two
                // differ and a transaction is opened; 0 against 0 does nothing.
                if ((ushort?)this.OpenRowOffset != value)
                {
                    using var transactionUnit = new Data.TransactionUnit(
                        Data.TransactionId.ColorParameter_Changed,
                        /* transactionIsAffectingResources: true - other version: no resource flag here */
                        groupId: this.InternParentViewModel.TableColorParameterViewModel.UndoGroupId);

                    // Writes inside the open transaction; no range check against the ValueRange
                    // properties happens here.
                    this.ParameterData.OpenRowOffset = value;
                }
            }
        }

        /// <inheritdoc/>
        public Data.PatternData.Tables.IClampParameterRef ParameterData { get; }

        /// <inheritdoc/>
        public Data.PatternData.Tables.ClampRowKind? RowKind
        {
            get => this.ParameterData.RowKind;
            set
            {
                // Equal values, null included, skip the transaction entirely.
                if (this.RowKind != value)
                {
                    using var transactionUnit = new Data.TransactionUnit(
                        Data.TransactionId.ColorParameter_Changed,
                        /* transactionIsAffectingResources: true - other version: no resource flag here */
                        groupId: this.InternParentViewModel.TableColorParameterViewModel.UndoGroupId);

                    this.ParameterData.RowKind = value;
                }
            }
        }

        /// <inheritdoc/>
        public ushort? RowOffset
        {
            get => this.ParameterData.RowOffset;
            set
            {
                // Same nullable check as OpenRowOffset; null versus a number counts as a change.
                if ((ushort?)this.RowOffset != value)
                {
                    using var transactionUnit = new Data.TransactionUnit(
                        Data.TransactionId.ColorParameter_Changed,
                        /* transactionIsAffectingResources: true - other version: no resource flag here */
                        groupId: this.InternParentViewModel.TableColorParameterViewModel.UndoGroupId);

                    this.ParameterData.RowOffset = value;
                }
            }
        }

        /// <inheritdoc/>
        public short ValueRangeMinimumOpenRowOffset
            => ValueRanges.Table_ColorParameter_ClampOpenInXRows_MinValue;

        /// <inheritdoc/>
        public short ValueRangeMaximumOpenRowOffset
            => ValueRanges.Table_ColorParameter_ClampOpenInXRows_MaxValue;

        /// <inheritdoc/>
        public ushort ValueRangeMinimumRowOffset
               => ValueRanges.Table_ColorParameter_Clamp_RowOffset_MinValue;

        /// <inheritdoc/>
        public ushort ValueRangeMaximumRowOffset
            => ValueRanges.Table_ColorParameter_Clamp_RowOffset_MaxValue;

        #endregion Properties

        #region Events

        /// <inheritdoc />
        public event EventHandler<EventArgs<Data.PatternData.Tables.ClampParameterRefProperties>>
            ParameterChanged
        {
            // Handlers are stored in the UiWeakEvent field, not in a compiler-generated delegate
            // field.
            add =>
                this.parameterChangedUiWeakEvent.Add(value);
            remove =>
                this.parameterChangedUiWeakEvent.Remove(value);
        }

        /// <summary>
        /// Backing store for ParameterChanged; it is fired from OnParameterChanged and emptied by
        /// Cleanup.
        /// </summary>
        private readonly UiWeakEvent
            parameterChangedUiWeakEvent = new();

        #endregion Events

        #region Methods

        /// <inheritdoc />
        public override void Cleanup()
        {
            // Removes the handler added in the constructor, which is the data object's only link
            // back to this view model.
            this.ParameterData.Changed -= this.OnParameterChanged;
            // Drops every subscriber to ParameterChanged, so no further events reach the UI.
            this.parameterChangedUiWeakEvent.Clear();
        }

        private void
            OnParameterChanged(
            object? sender,
            EventArgs<Data.PatternData.Tables.ClampParameterRefProperties> e)
        {
            // Maps the changed data property to the view model property of the same meaning; an
            // argument with no case here raises no property change but still fires both events
            // below.
            switch (e.Argument)
            {
                case Data.PatternData.Tables.ClampParameterRefProperties.Kind:
                    this.OnPropertyChanged(()
                        => this.Kind);
                    break;

                case Data.PatternData.Tables.ClampParameterRefProperties.RowKind:
                    this.OnPropertyChanged(()
                        => this.RowKind);
                    break;

                case Data.PatternData.Tables.ClampParameterRefProperties.RowOffset:
                    this.OnPropertyChanged(()
                        => this.RowOffset);
                    break;

                case Data.PatternData.Tables.ClampParameterRefProperties.Open:
                    this.OnPropertyChanged(()
                        => this.Open);
                    break;

                case Data.PatternData.Tables.ClampParameterRefProperties.OpenRowOffset:
                    this.OnPropertyChanged(()
                        => this.OpenRowOffset);
                    break;
            }

            // Re-raises the change with this view model as sender, passing the same enum value in
            // a new EventArgs instance.
            this.parameterChangedUiWeakEvent.FireEvent(this, new EventArgs<Data.PatternData.Tables.ClampParameterRefProperties>(e.Argument));
            // Lets the grandparent view model hear the change as well, with the same property
            // argument.
            this.InternParentViewModel.ParentViewModel.FireParameterEvent(this, e.Argument);
        }

        #endregion Methods
    }
}
