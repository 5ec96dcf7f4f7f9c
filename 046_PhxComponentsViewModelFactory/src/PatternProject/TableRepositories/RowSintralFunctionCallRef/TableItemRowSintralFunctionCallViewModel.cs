/*
 * Wraps one row of the function-call table for the UI. Each property getter reads straight from
 * the underlying data item. Each setter returns early when the value is unchanged and otherwise
 * writes inside a transaction with its own id. Edits to the code-related fields (instruction,
 * additional instruction, execution definition, repeat) also clear IsOverwritable within the same
 * transaction call. Changes from the data item arrive through TableItemChanged and become
 * property-change notifications. They are then re-raised both on this item's weak ItemChanged
 * event and through the parent table's FireItemChangeEvent. Cleanup must run to detach from the
 * data item.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.StaticRepositories.SintralExecutionDefinitionType;
using Phx.Translation;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Media;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef
{
    [DebuggerDisplay("{" + nameof(DebuggerDisplay) + "}")]
    public class TableItemRowSintralFunctionCallViewModel :
        TableItemRefBaseViewModel<TableRowSintralFunctionCallViewModel, ITableItemRefRowSintralFunctionCall>,
        ITableItemRowSintralFunctionCallViewModel
    {
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        public TableItemRowSintralFunctionCallViewModel(TableRowSintralFunctionCallViewModel parentViewModel, ITableItemRefRowSintralFunctionCall tableDataItem)
            : base(parentViewModel, tableDataItem)
        {
            // The matching unsubscription is in Cleanup. Without it, the data item keeps this view
            // model reachable and keeps calling it.
            this.DataItem.TableItemChanged += OnTableItemChanged;
        }

        public bool IsFirmware
        {
            get
            {
                return this.DataItem.IsFirmware;
            }
        }

        /// <summary>
        /// Editing the additional instruction marks the row as no longer overwritable within the
        /// same transaction call.
        /// </summary>
        public string AdditionalInstruction
        {
            get
            {
                return this.DataItem.AdditionalInstruction;
            }
            set
            {
                if (this.AdditionalInstruction != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Table_RowSintralFunctionCall_AdditionalInstruction_Changed, () =>
                    {
                        this.IsOverwritable = false;
                        this.DataItem.AdditionalInstruction = value;
                    });
                }
            }
        }

        /// <summary>
        /// Used by the DebuggerDisplay attribute and by ToString, for example
        /// "TableItemRowSintralFunctionCallViewModel Key : 4 \t Description : …".
        /// </summary>
        public string DebuggerDisplay
        {
            get
            {
                return $"{nameof(TableItemRowSintralFunctionCallViewModel)} {nameof(Key)} : {this.Key.Key} \t {nameof(Description)} : {this.Description}";
            }
        }

        /// <summary>
        /// The other setters write to this property inside their own transactions, so it changes
        /// whenever instruction code, additional instruction, execution definition or repeat is
        /// edited.
        /// </summary>
        public bool IsOverwritable
        {
            get
            {
                return this.DataItem.IsOverwritable;
            }
            set
            {
                if (this.IsOverwritable != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Table_RowSintralFunctionCall_IsOverwritable_Changed, () => this.DataItem.IsOverwritable = value);
                }
            }
        }

        /// <summary>
        /// The data item holds a text id, and the getter returns its translation in the current
        /// language. The setter compares the translated text with the new value and stores the new
        /// value as given.
        /// </summary>
        public string Description
        {
            get
            {
                return TranslationManager.GetTextByGID(this.DataItem.Description);
            }
            set
            {
                if (this.Description != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Table_Base_Description_Changed, () => this.DataItem.Description = value);
                }
            }
        }

        public string MatchingName
        {
            get
            {
                return this.DataItem.MatchingName;
            }
            set
            {
                if (this.MatchingName != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.MatchingValueName, () => this.DataItem.MatchingName = value);
                }
            }
        }

        /// <summary>
        /// A new validator is built on every read from the current names of all rows in the parent
        /// table. Empty names are skipped. One occurrence of this row's own name is removed, so the
        /// row never rejects its own name. If another row uses the same name, that second
        /// occurrence stays denied.
        /// </summary>
        public Validator MatchingNameValidation
        {
            get
            {
                var itemNames = new List<string>();

                foreach (var item in ParentViewModel.Items)
                {
                    if (item.MatchingName != String.Empty)
                    {
                        itemNames.Add(item.MatchingName);
                    }
                }

                itemNames.Remove(this.MatchingName);

                var validation = new Validator();
                validation.AddRule(new DenyValuesRule() { DeniedValues = itemNames });
                return validation;
            }
        }

        public SintralExecutionDefinitionType ExecutionDefinition
        {
            get
            {
                return this.DataItem.ExecutionDefinition;
            }
            set
            {
                if (this.ExecutionDefinition != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Table_RowSintralFunctionCall_ExecutionDefinition_Changed, () =>
                    {
                        this.IsOverwritable = false;
                        this.DataItem.ExecutionDefinition = value;
                    });
                }
            }
        }

        /// <summary>
        /// Looks up the factory's list of execution definition entries for the one whose Value
        /// equals this row's definition. The result is null when no entry matches.
        /// </summary>
        public ISintralExecutionDefinitionTypeItemViewModel ExecutionDefinitionViewModel
        {
            get
            {
                return ViewModel.Factory.GetSintralExecutionDefinitionTypeViewModel().Items.FirstOrDefault(itm => itm.Value == this.ExecutionDefinition);
            }
        }

        public string IndicatorText
        {
            get
            {
                return this.SortIndex.ToString();
            }
        }

        /// <summary>
        /// The stored text keeps line breaks and tabs as the two-character sequences backslash-n
        /// and backslash-t, and the getter turns them into real newline and tab characters. The
        /// setter compares the new value against that converted text and writes the value to the
        /// data item as given, without escaping it again.
        /// </summary>
        public string InstructionCode
        {
            get
            {
                return this.DataItem.InstructionCode.Replace("\\n", "\n").Replace("\\t", "\t");
            }
            set
            {
                if (this.InstructionCode != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Table_RowSintralFunctionCall_InstructionCode_Changed, () =>
                    {
                        this.IsOverwritable = false;
                        this.DataItem.InstructionCode = value;
                    });
                }
            }
        }

        /// <summary>
        /// Converts to and from the DataColor in ItemColor. Setting it creates a new DataColor and
        /// goes through ItemColor's transaction, so both properties change together.
        /// </summary>
        public Color IndicatorColor
        {
            get
            {
                return this.ItemColor.Color;
            }
            set
            {
                if (this.IndicatorColor != value)
                {
                    this.ItemColor = new DataColor(value);
                }
            }
        }

        public DataColor ItemColor
        {
            get
            {
                return this.DataItem.ItemColor;
            }
            set
            {
                if (this.ItemColor != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Table_Base_Color_Changed, () => this.DataItem.ItemColor = value);
                }
            }
        }

        public bool IsFavorite
        {
            get
            {
                return this.DataItem.IsFavorite;
            }
            set
            {
                if (this.IsFavorite != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Table_Base_IsFavorite_Changed, () => this.DataItem.IsFavorite = value);
                }
            }
        }

        public string Name
        {
            get
            {
                return this.DataItem.Name;
            }
            set
            {
                if (this.Name != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Table_RowSintralFunctionCall_Name_Changed, () => this.DataItem.Name = value);
                }
            }
        }

        public string Repeat
        {
            get
            {
                return this.DataItem.Repeat;
            }
            set
            {
                if (this.Repeat != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Table_RowSintralFunctionCall_Repeat_Changed, () =>
                    {
                        this.IsOverwritable = false;
                        this.DataItem.Repeat = value;
                    });
                }
            }
        }

        public ISintralUsedTableKeysData SintralUsedTableKeysData
        {
            get
            {
                return this.DataItem.SintralUsedTableKeysData;
            }
        }

        public ushort SortIndex
        {
            get
            {
                return this.DataItem.SortIndex;
            }
            set
            {
                if (this.SortIndex != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Table_Base_SortIndex_Changed, () => this.DataItem.SortIndex = value);
                }
            }
        }

        /// <summary>
        /// Orders rows of this type by key difference: keys 3 and 5 give -2, so key 3 sorts first.
        /// Any other object is left to the base comparison.
        /// </summary>
        public override int CompareTo(object obj)
        {
            if (obj is TableItemRowSintralFunctionCallViewModel item)
            {
                return this.Key.Key - item.Key.Key;
            }

            return base.CompareTo(obj);
        }

        public event EventHandler<EventArgs<TableItemRefRowSintralFunctionCallProperties>> ItemChanged
        {
            add
            {
                this.itemChangedUiWeakEvent.Add(value);
            }
            remove
            {
                this.itemChangedUiWeakEvent.Remove(value);
            }
        }

        /// <summary>
        /// Description is looked up by language, so a language switch has to re-notify it before
        /// the base handling runs.
        /// </summary>
        public override void ChangeLanguage()
        {
            this.OnPropertyChanged(() => this.Description);
            base.ChangeLanguage();
        }

        /// <summary>
        /// Detaches from the data item and drops all weak subscribers. The item stays inert after
        /// this call.
        /// </summary>
        public override void Cleanup()
        {
            this.DataItem.TableItemChanged -= OnTableItemChanged;
            this.itemChangedUiWeakEvent.Clear();
        }

        public override string ToString()
        {
            return this.DebuggerDisplay;
        }

        /// <summary>
        /// ItemColor also notifies IndicatorColor because the latter is derived from it. After the
        /// switch, every argument, including unlisted ones, goes to this item's subscribers and
        /// then to the parent table.
        /// </summary>
        private void OnTableItemChanged(object sender, EventArgs<TableItemRefRowSintralFunctionCallProperties> eventArgs)
        {
            switch (eventArgs.Argument)
            {
                case TableItemRefRowSintralFunctionCallProperties.Key:
                    OnPropertyChanged(() => Key);
                    break;

                case TableItemRefRowSintralFunctionCallProperties.IsFirmware:
                    OnPropertyChanged(() => IsFirmware);
                    break;

                case TableItemRefRowSintralFunctionCallProperties.ItemColor:
                    OnPropertyChanged(() => ItemColor);
                    OnPropertyChanged(() => IndicatorColor);
                    break;

                case TableItemRefRowSintralFunctionCallProperties.Description:
                    OnPropertyChanged(() => Description);
                    break;

                case TableItemRefRowSintralFunctionCallProperties.Name:
                    OnPropertyChanged(() => Name);
                    break;

                case TableItemRefRowSintralFunctionCallProperties.MatchingName:
                    OnPropertyChanged(() => MatchingName);
                    break;

                case TableItemRefRowSintralFunctionCallProperties.InstructionCode:
                    OnPropertyChanged(() => InstructionCode);
                    break;

                case TableItemRefRowSintralFunctionCallProperties.AdditionalInstruction:
                    OnPropertyChanged(() => AdditionalInstruction);
                    break;

                case TableItemRefRowSintralFunctionCallProperties.Repeat:
                    OnPropertyChanged(() => Repeat);
                    break;

                case TableItemRefRowSintralFunctionCallProperties.ExecutionDefinition:
                    OnPropertyChanged(() => ExecutionDefinition);
                    break;

                case TableItemRefRowSintralFunctionCallProperties.SortIndex:
                    this.OnPropertyChanged(() => this.SortIndex);
                    break;

                case TableItemRefRowSintralFunctionCallProperties.IsFavorite:
                    this.OnPropertyChanged(() => this.IsFavorite);
                    break;

                case TableItemRefRowSintralFunctionCallProperties.IsOverwritable:
                    this.OnPropertyChanged(() => this.IsOverwritable);
                    break;
            }

            this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefRowSintralFunctionCallProperties>(eventArgs.Argument));
            ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefRowSintralFunctionCallProperties>(eventArgs.Argument));
        }
    }
}
