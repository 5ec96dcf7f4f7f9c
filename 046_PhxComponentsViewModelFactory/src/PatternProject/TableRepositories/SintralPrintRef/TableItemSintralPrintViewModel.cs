/*
 * Wraps one row of the Sintral print table as a bindable view model over an
 * ITableItemRefSintralPrint data item. Getters read straight from the data item. Each setter skips
 * values that are already equal and otherwise writes through
 * TransactionManagerHelper.UseTransaction with a TransactionId of its own. Changes flow back the
 * other way: the constructor subscribes to the data item's TableItemChanged, and the handler
 * raises PropertyChanged for the affected property. The handler then forwards the change to this
 * item's weak ItemChanged listeners and to the parent table, which republishes it with the item
 * attached. Cleanup detaches that subscription and drops the listeners.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.StaticRepositories.SintralExecutionDefinitionType;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SintralPrintRef
{
    [System.Diagnostics.DebuggerDisplay("{DebuggerDisplay}")]
    public class TableItemSintralPrintViewModel : TableItemRefBaseViewModel<TableSintralPrintViewModel, ITableItemRefSintralPrint>, ITableItemSintralPrintViewModel
    {
        /// <summary>
        /// Backs the item-level ItemChanged event declared below; weak, so a view that subscribes
        /// is not kept alive by this item, and it is cleared in Cleanup.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        public TableItemSintralPrintViewModel(TableSintralPrintViewModel parentViewModel, ITableItemRefSintralPrint tableDataItem)
            : base(parentViewModel, tableDataItem)
        {
            // subscribe the event so that the manager will listen as well and you will be able to fire your own ItemChangedEvent to the outside repository level
            DataItem.TableItemChanged += OnTableItemChanged;
        }

        public Color IndicatorColor
        {
            get => ItemColor.Color;
            set
            {
                // Goes through the ItemColor setter rather than the data item, so a colour set
                // here is wrapped in a new DataColor and stored under the same equality check and
                // TableSintralPrintColor transaction as ItemColor.
                if (IndicatorColor != value) ItemColor = new DataColor(value);
            }
        }

        public string Command
        {
            get => DataItem.Command;
            set
            {
                // Inside the same transaction the item is also marked not overwritable; that
                // assignment goes through the IsOverwritable setter, so its own UseTransaction
                // call runs nested inside this one. Instruction and ExecutionDefinition follow the
                // same pattern.
                if (Command != value) TransactionManagerHelper.UseTransaction(TransactionId.UiInput_SintralProgram_Command, () => { IsOverwritable = false; DataItem.Command = value; });
            }
        }

        /// <summary>
        /// Shown by the DebuggerDisplay attribute on the class and returned by ToString, so
        /// debugger views and string conversion give the same text.
        /// </summary>
        public string DebuggerDisplay => $"{nameof(TableItemSintralPrintViewModel)} Key : {Key.Key} \t {nameof(Description)} : {Description}";

        public string Description
        {
            // The stored value is passed to GetTextByGID, so the text shown depends on the current
            // language; this is why ChangeLanguage re-raises Description.
            get => TranslationManager.GetTextByGID(DataItem.Description);
            set
            {
                // The equality check compares against the translated text returned by the getter,
                // not against the raw stored value.
                if (Description != value) TransactionManagerHelper.UseTransaction(TransactionId.UiInput_SintralProgram_Comment, () => DataItem.Description = value);
            }
        }

        public string MatchingName
        {
            get => DataItem.MatchingName;
            set
            {
                if (MatchingName != value) TransactionManagerHelper.UseTransaction(TransactionId.UiInput_SintralPrint_MatchingName, () => DataItem.MatchingName = value);
            }
        }

        public Validator MatchingNameValidation
        {
            get
            {
                // Rebuilt on every read, so it always reflects the current names of all items in
                // the parent table; items with an empty name are left out and never cause a
                // conflict.
                var currentMatchingNames = new System.Collections.Generic.List<string>();
                foreach (var nextItem in ParentViewModel.Items)
                {
                    if (nextItem.MatchingName != string.Empty) currentMatchingNames.Add(nextItem.MatchingName);
                }
                // List.Remove drops only the first occurrence of this item's own name. If siblings
                // hold "A", "B", "A" and this item is "A", the list becomes "B", "A", so "A" is
                // still denied and the duplicate is reported.
                currentMatchingNames.Remove(MatchingName);
                var validatorAccess = new Validator();
                // The returned validator rejects any value found in the remaining list, that is,
                // any name already used by another item.
                var denyValuesRule = new DenyValuesRule
                {
                    DeniedValues = currentMatchingNames
                };
                validatorAccess.AddRule(denyValuesRule);
                return validatorAccess;
            }
        }

        public SintralExecutionDefinitionType ExecutionDefinition
        {
            get => DataItem.ExecutionDefinition;
            set
            {
                if (ExecutionDefinition != value) TransactionManagerHelper.UseTransaction(TransactionId.UiInput_SintralProgram_ExecutionDefinition, () => { IsOverwritable = false; DataItem.ExecutionDefinition = value; });
            }
        }

        /// <summary>
        /// Looks up the matching entry in the factory's list of execution definition types; the
        /// result is null when no entry has this Value.
        /// </summary>
        public ISintralExecutionDefinitionTypeItemViewModel ExecutionDefinitionViewModel => Phx.Components.ViewModelFactory.ViewModel.Factory.GetSintralExecutionDefinitionTypeViewModel().Items.FirstOrDefault(itm => itm.Value == ExecutionDefinition);

        /// <summary>
        /// This item type has no indicator text, so bindings always get an empty string.
        /// </summary>
        public string IndicatorText => string.Empty;

        public string Instruction
        {
            get => DataItem.Instruction;
            set
            {
                if (Instruction != value) TransactionManagerHelper.UseTransaction(TransactionId.UiInput_SintralProgram_Instruction, () => { IsOverwritable = false; DataItem.Instruction = value; });
            }
        }

        public bool IsFavorite
        {
            get => DataItem.IsFavorite;
            set
            {
                if (IsFavorite != value) TransactionManagerHelper.UseTransaction(TransactionId.TableSintralPrintFavorite, () => DataItem.IsFavorite = value);
            }
        }

        public bool IsFirmware => DataItem.IsFirmware;

        public bool IsOverwritable
        {
            get => DataItem.IsOverwritable;
            set
            {
                if (IsOverwritable != value) TransactionManagerHelper.UseTransaction(TransactionId.TableSintralPrintIsOverwritable, () => DataItem.IsOverwritable = value);
            }
        }

        public DataColor ItemColor
        {
            get => DataItem.ItemColor;
            set
            {
                if (ItemColor != value) TransactionManagerHelper.UseTransaction(TransactionId.TableSintralPrintColor, () => DataItem.ItemColor = value);
            }
        }

        public ushort SortIndex
        {
            get => DataItem.SortIndex;
            set
            {
                if (SortIndex != value) TransactionManagerHelper.UseTransaction(TransactionId.TableSintralPrintJMBSortIndex, () => DataItem.SortIndex = value);
            }
        }

        /// <summary>
        /// Only another TableItemSintralPrintViewModel is ordered here; any other object falls back
        /// to the base comparison.
        /// </summary>
        public override int CompareTo(object obj)
        {
            var other = obj as TableItemSintralPrintViewModel;
            if (other != null)
            {
                // Orders by key difference, so keys 3 and 7 give -4 and the item with key 3 sorts
                // first.
                return Key.Key - other.Key.Key;
            }
            return base.CompareTo(obj);
        }

        /// <summary>
        /// Hides the base ItemChanged with a typed event whose argument names the data property
        /// that changed; subscribers go to the weak event rather than a normal delegate field.
        /// </summary>
        public new event EventHandler<EventArgs<TableItemRefSintralPrintProperties>> ItemChanged
        {
            add { itemChangedUiWeakEvent.Add(value); }
            remove { itemChangedUiWeakEvent.Remove(value); }
        }

        public override void ChangeLanguage()
        {
            // Description is the only property translated at read time, so a language switch has
            // to raise it explicitly.
            OnPropertyChanged(() => Description);
            base.ChangeLanguage();
        }

        /// <summary>
        /// Removing the handler matters because the data item's event holds a reference to this
        /// view model; the weak listener list is then emptied so no further item-level
        /// notifications go out.
        /// </summary>
        public override void Cleanup()
        {
            // unsubscribe the event
            DataItem.TableItemChanged -= OnTableItemChanged;
            itemChangedUiWeakEvent.Clear();
        }

        // Override for Debugger
        public override string ToString()
        {
            return DebuggerDisplay;
        }

        private void OnTableItemChanged(object sender, EventArgs<TableItemRefSintralPrintProperties> eventArgs)
        {
            // Maps each data property to the view model property that exposes it; ItemColor also
            // raises IndicatorColor, which is derived from it. A property not listed raises
            // nothing here but is still forwarded below, first to this item's own listeners and
            // then to the parent table.
            switch (eventArgs.Argument)
            {
                case TableItemRefSintralPrintProperties.Key:
                    OnPropertyChanged(() => Key);
                    break;
                case TableItemRefSintralPrintProperties.IsFirmware:
                    OnPropertyChanged(() => IsFirmware);
                    break;
                case TableItemRefSintralPrintProperties.ItemColor:
                    OnPropertyChanged(() => ItemColor);
                    OnPropertyChanged(() => IndicatorColor);
                    break;
                case TableItemRefSintralPrintProperties.SortIndex:
                    OnPropertyChanged(() => SortIndex);
                    break;
                case TableItemRefSintralPrintProperties.Description:
                    OnPropertyChanged(() => Description);
                    break;
                case TableItemRefSintralPrintProperties.MatchingName:
                    OnPropertyChanged(() => MatchingName);
                    break;
                case TableItemRefSintralPrintProperties.Instruction:
                    OnPropertyChanged(() => Instruction);
                    break;
                case TableItemRefSintralPrintProperties.Command:
                    OnPropertyChanged(() => Command);
                    break;
                case TableItemRefSintralPrintProperties.ExecutionDefinition:
                    OnPropertyChanged(() => ExecutionDefinition);
                    break;
                case TableItemRefSintralPrintProperties.IsFavorite:
                    OnPropertyChanged(() => IsFavorite);
                    break;
                case TableItemRefSintralPrintProperties.IsOverwritable:
                    OnPropertyChanged(() => IsOverwritable);
                    break;
            }

            // So that in views that search for ITableItemSintralPrintViewModel you can be notified without registering to all items
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefSintralPrintProperties>(eventArgs.Argument));

            // fire ItemChangedEvent to the outside (Windows Repository Level)
            ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefSintralPrintProperties>(eventArgs.Argument));
        }
    }
}
