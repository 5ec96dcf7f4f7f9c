/*
 * Presents one fournisseur group row, with its numeric key, its FournisseurModel and an edit mode
 * for renaming. The constructor subscribes to the row's TableItemChanged event and creates the
 * rename ribbon command, which only switches on edit mode. When a new key is entered, the
 * FournisseurKey setter passes it to the parent table's RenameFournisseurGroup, which replaces
 * this row with a new one, and GroupValidation supplies the rules that such input is checked
 * against. Changes on the underlying row become property notifications, an item-level ItemChanged
 * event and a forwarded table-level event, and Cleanup removes the subscription.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurGroupRef
{
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class TableItemFournisseurGroupViewModel : TableItemRefBaseViewModel<TableFournisseurGroupViewModel, ITableItemRefFournisseurGroup>, ITableItemFournisseurGroupViewModel
    {
        

        /// <summary>
        /// Initializes a new instance of the <see cref="TableItemFournisseurGroupViewModel" /> class.
        /// </summary>
        /// <param name="parentViewModel">The parent view model.</param>
        /// <param name="tableDataItem">The table data item.</param>
        public TableItemFournisseurGroupViewModel(TableFournisseurGroupViewModel parentViewModel, ITableItemRefFournisseurGroup tableDataItem)
            : base(parentViewModel, tableDataItem)
        {
            // While this subscription exists, the data item holds a reference to this view model;
            // Cleanup removes it.
            DataItem.TableItemChanged += OnTableItemChanged;
            // The command renames nothing itself; it only turns on IsEditMode so that the key can
            // be edited.
            this.RenameFournisseurGroupCommand = new ActionRibbonCommand(this.OnRenameFournisseurGroupCommandExecute) { LabelTranslationKey = "FournisseurGroup_Rename" };
        }

        /// <summary>
        /// Gets the fournisseur group command.
        /// </summary>
        /// <value>
        /// The get fournisseur group command.
        /// </value>
        public ActionRibbonCommand RenameFournisseurGroupCommand { get; }

        /// <summary>
        /// Gets the debugger display.
        /// </summary>
        /// <value>The debugger display.</value>
        public string DebuggerDisplay
        {
            get
            {
                // Shows the class name and the numeric key, for example
                // "TableItemFournisseurGroupViewModel Key : 4"; ToString returns the same text.
                return $"{nameof(TableItemFournisseurGroupViewModel)} {nameof(Key)} : {Key.Key}";
            }
        }

        /// <summary>
        /// Gets the text for the indicator.
        /// </summary>
        /// <value>
        /// The indicator text.
        /// </value>
        public string IndicatorText
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.
        /// </summary>
        /// <param name="obj">An object to compare with this instance.</param>
        /// <returns>
        /// The value of the compare method.
        /// </returns>
        public override int CompareTo(object obj)
        {
            // Only another fournisseur group row is compared by key; any other object falls back
            // to the base comparison.
            var tableItemFournisseurGroupViewModel = obj as TableItemFournisseurGroupViewModel;
            if (tableItemFournisseurGroupViewModel != null)
            {
                // Both keys are ushort, so the subtraction is done in int and cannot overflow. Key
                // 3 against key 7 gives -4 and puts 3 first, so rows sort by ascending key.
                return this.Key.Key - tableItemFournisseurGroupViewModel.Key.Key;
            }
            return base.CompareTo(obj);
        }



        /// <summary>
        /// Occurs when the item changed.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefFournisseurGroupProperties>> ItemChanged
        {
            // Item-level subscribers are kept in a weak event and cleared in Cleanup.
            add { this.itemChangedUiWeakEvent.Add(value); }
            remove { this.itemChangedUiWeakEvent.Remove(value); }
        }

        /// <summary>
        /// The item changed UI weak event.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        /// <summary>
        /// Gets the Fournisseur.
        /// </summary>
        public FournisseurModel Model
        {
            get { return this.DataItem.Model; }
            set
            {
                // Setting the same model again does nothing and opens no transaction; a real
                // change is written inside a default change-value transaction.
                if (this.Model != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                        () => this.DataItem.Model = value);



                }

            }
        }

        /// <summary>
        /// Gets the name of the Fournisseur für das UI
        /// </summary>
        /// <value>
        /// The name of the Fournisseur.
        /// </value>
        public string FournisseurName
        {
            get
            {
                if (false /* other version: this.DataItem.Model == FournisseurModel.AtcKarma (FournisseurModel holds no AtcKarma) */)
                {
                    return "MSF 3 ATC";
                }
                // The display name is the model's ToString text.
                return this.DataItem.Model.ToString();


            }
           

        }

        /// <summary>
        /// Gets the fournisseur key as string
        /// </summary>
        /// <value>
        /// The get fournisseur key.
        /// </value>
        public string FournisseurKey
        {
            get
            {
                return this.DataItem.Key.ToString();
                
            }
            set
            {
                // An empty entry is ignored and leaves the key unchanged. Any other text goes
                // through Convert.ToUInt16, which throws for text that is not a whole number or
                // lies outside 0 to 65535.
                if(value != "")
                {
                    // Entering the current key again does nothing. A different key, such as "5" on
                    // group 3, makes the parent delete this row and create group 5 with the same
                    // model.
                    if (Key.Key != Convert.ToUInt16(value))
                    {

                        this.ParentViewModel.RenameFournisseurGroup(this.Key.Key, Convert.ToUInt16(value));
                    }


                    
                    
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is edit mode.
        /// </summary>
        /// <value><c>true</c> if this instance is edit mode; otherwise, <c>false</c>.</value>
        public bool IsEditMode
        {
            get
            {
                return this.isEditMode;
            }
            set
            {
                // The change notification is raised only when the value actually changes.
                if (this.IsEditMode != value)
                {
                    this.isEditMode = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        private bool isEditMode;

        /// <summary>
        /// Gets the group validation.
        /// </summary>
        /// <value>The group validation.</value>
        public Validator GroupValidation
        {
            get
            {
                // A new Validator is built on every read, so the list of denied keys always
                // matches the table's current rows.
                Validator result = new Validator();
                //Pflichtfeld
                result.AddRule(new DenyEmptyValueRule());

                var activeFeedWheel =
                    this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType();

                //Ganze Zahlen
                IsIntegerRule ncalcRule = new IsIntegerRule();
                // Input must be a whole number.
                result.AddRule(ncalcRule);

                if (false /* other version: activeFeedWheel == FeedWheelType.FingerFeedWheel (FeedWheelType holds no finger feed wheel) */)
                {
                    //Range 1 bis 6 für Unsere DV RKs
                    RangeRule range4rule = new RangeRule() { Minimum = 1, Maximum = 6 };
                    result.AddRule(range4rule);
                }
                else
                {
                    //Range für Synchro
                    RangeRule synchroRangeRule = new RangeRule() { Minimum = 0, Maximum = 100 };
                    // This branch limits keys to the range 0 through 100.
                    result.AddRule(synchroRangeRule);
                }


                //doppelte Eingaben verhindern
                DenyValuesRule duplicateValues = new DenyValuesRule();
                // All current keys, as text, form the denied list, minus this row's own key, so
                // keeping the current value passes. For example, with keys 1, 2 and 5, row 2
                // denies 1 and 5.
                var toleratedValues = this.ParentViewModel.Items.Select(itm => itm.Key.Key.ToString()).ToList();
                var selfKey = this.Key;
                toleratedValues.Remove(selfKey.Key.ToString());

                duplicateValues.DeniedValues = toleratedValues;
                result.AddRule(duplicateValues);




                return result;
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public override void Cleanup()
        {
            // Unsubscribes from the data item and drops item-level subscribers, so row changes no
            // longer reach this view model.
            DataItem.TableItemChanged -= this.OnTableItemChanged;
            this.itemChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// Returns a <see cref="string" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="string" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return DebuggerDisplay;
        }

        /// <summary>
        /// Called when Edit Fournisseur Group.
        /// </summary>
        private void OnRenameFournisseurGroupCommandExecute()
        {
            // Only turns on edit mode; the key changes later, through the FournisseurKey setter.
            this.IsEditMode = true;
        }
        

        /// <summary>
        /// Called when [table item changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="System.EventArgs{TableItemRefFournisseurGroupProperties}"/> instance containing the event data.</param>
        private void OnTableItemChanged(object sender, EventArgs<TableItemRefFournisseurGroupProperties> eventArgs)
        {
            // A key change notifies both Key and FournisseurKey, because the string property is
            // read from the data item's key; a model change notifies Model. Changes to any other
            // property raise no property notification here but still reach the events below.
            switch (eventArgs.Argument)
            {
                case TableItemRefFournisseurGroupProperties.Key:
                    this.OnPropertyChanged(() => this.Key);
                    this.OnPropertyChanged(() => this.FournisseurKey);
                    break;
                case TableItemRefFournisseurGroupProperties.Model:
                    this.OnPropertyChanged(() => this.Model);
                    break;
            }
            // The item-level event fires first; the parent then raises the change again on the
            // table's ItemChanged with this row attached.
            this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefFournisseurGroupProperties>(eventArgs.Argument));
            ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefFournisseurGroupProperties>(eventArgs.Argument));
        }

        

    }
}
