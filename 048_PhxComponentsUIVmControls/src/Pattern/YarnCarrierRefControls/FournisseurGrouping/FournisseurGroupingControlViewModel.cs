/*
 * Keeps GroupElements, a list of FournisseurGroupViewModel wrappers, in step with the items of the
 * order's fournisseur group table. The constructor subscribes to the table's collection changes
 * and then wraps the items already present. The ribbon commands and RemoveGroupItem change only
 * the table, and TableFournisseurChanged then adds or removes the matching wrappers, so the table
 * stays the single source of the list. Cleanup must be called when the view model is discarded to
 * detach that handler.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using ActiproSoftware.Windows.Extensions;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.Dialogs.Pattern.ChangeNameBeforeCreation;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurGroupRef;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.FournisseurGrouping
{
    public class FournisseurGroupingControlViewModel : BindingBase
    {
        /// <summary>
        /// Filled by InitGroupList at construction and afterwards only by TableFournisseurChanged,
        /// never by the commands directly.
        /// </summary>
        public ObservableCollection<FournisseurGroupViewModel> GroupElements { get; } = new ObservableCollection<FournisseurGroupViewModel>();

        public FournisseurGroupingControlViewModel(IPatternCollectionViewModel patternCollectionViewModel, IOrderDataViewModel orderDataViewModel)
        {
            this.PatternCollectionViewModel = patternCollectionViewModel;
            this.OrderDataViewModel = orderDataViewModel;
            this.TableFournisseurGroupViewModel = this.OrderDataViewModel.TableFournisseurGroupViewModel;

            // Subscribed before InitGroupList so that every item added to the table after
            // construction gets a wrapper through the handler.
            this.TableFournisseurGroupViewModel.Items.AddCollectionChanged(this.TableFournisseurChanged);

            // Existing items are wrapped with the third constructor argument set to true, while
            // items added later through the handler get false.
            this.InitGroupList();

            this.AddGroupItemCommand = new ActionRibbonCommand(this.AddGroupItemCommandExecute, this.AddGroupItemCommandCanExecute, true);
            this.AddGroupZeroItemCommand = new ActionRibbonCommand(this.AddGroupZeroItemCommandExecute, this.AddGroupZeroItemCommandCanExecute, true);
            // Shares the can-execute check with AddGroupItemCommand, so both add commands are
            // disabled by the same group count limit.
            this.AddNewGroupItemCommand = new ActionRibbonCommand(this.AddNewGroupItemCommandExecute, this.AddGroupItemCommandCanExecute, true);

        }

        public IPatternCollectionViewModel PatternCollectionViewModel { get; }

        public IOrderDataViewModel OrderDataViewModel { get; }

        public ITableFournisseurGroupViewModel TableFournisseurGroupViewModel { get; }

        public bool IsFournisseurAvailable
        {
            get
            {
                // True when the machine's feed wheel reports at least one possible feed wheel
                // type.
                return PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.FeedWheel.PossibleFeedWheelTypes().Any();
            }
        }

        public ActionRibbonCommand AddGroupItemCommand { get; set; }

        public ActionRibbonCommand AddGroupZeroItemCommand { get; set; }

        public ActionRibbonCommand AddNewGroupItemCommand { get; set; }

        public void Cleanup()
        {
            // Detaches the handler added in the constructor; without this, later table changes
            // keep reaching this instance and its GroupElements.
            this.TableFournisseurGroupViewModel.Items.RemoveCollectionChanged(this.TableFournisseurChanged);
        }

        public void RemoveGroupItem(FournisseurGroupViewModel groupViewModel)
        {
            // Matches by key value rather than by wrapper reference, e.g. a group whose table item
            // has key 5 removes the first table item with Key.Key == 5; the wrapper itself
            // disappears only when the table raises its Remove notification.
            var item = this.TableFournisseurGroupViewModel.Items.FirstOrDefault(x => x.Key.Key == groupViewModel.TableItemFournisseurGroupViewModel.Key.Key);
            TableFournisseurGroupViewModel.RemoveItem(item);
        }

        public void UpdateSelectableItems()
        {
            foreach (var group in this.GroupElements)
            {
                // Only forwards the request; each group recomputes its own selectable items.
                group.UpdateSelectableItems();
            }
        }

        private void TableFournisseurChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove notifications are mirrored; any other action leaves
            // GroupElements unchanged.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                if (e.NewItems != null)
                {
                    foreach (var item in e.NewItems)
                    {

                        if (item is ITableItemFournisseurGroupViewModel newFournisseur)
                        {
                            var newGroup = new FournisseurGroupViewModel(this, newFournisseur, false);
                            GroupElements.Add(newGroup);
                        }
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (e.OldItems != null)
                {
                    foreach (var item in e.OldItems)
                    {

                        if (item is ITableItemFournisseurGroupViewModel fournisseur)
                        {
                            // Compares by reference, so only wrappers built around this exact
                            // table item are removed.
                            this.GroupElements.RemoveAll(x => x.TableItemFournisseurGroupViewModel == fournisseur);
                        }
                    }
                }
            }
        }

        private void AddGroupItemCommandExecute()
        {
            // The key of the new item is whatever CreateItem assigns; no dialog is shown.
            var item = TableFournisseurGroupViewModel.CreateItem();
            TableFournisseurGroupViewModel.AddItem(item);
        }

        private void AddNewGroupItemCommandExecute()
        {
            // The next free key is offered as the default name, e.g. if keys 0 to 3 are taken the
            // dialog may propose the next unused value.
            Key16 nextKey = TableFournisseurGroupViewModel.DataTable.GetNextFreeKey();
            var dialog = DependencyInjectionFactory.GetInstance<IChangeNameBeforeCreationDialog>();
            dialog.DialogHeader = Translation["FournisseurGroup_CreateNewGroup_Label"].ToString();
            dialog.NameForCreation = nextKey.ToString();
            // Existing keys are passed as text so the dialog can reject a name that is already in
            // use.
            var allNames = TableFournisseurGroupViewModel.Items.Select(itm => itm.Key.ToString()).ToList();
            dialog.AlreadyUsedNames = allNames;
            dialog.UseNumberValidation = true;
            if (false) // other version: PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType() == FeedWheelType.FT02 (no such feed wheel type here)
            {
                dialog.RangeMax = 6;
                dialog.RangeMin = 1;
            }
            else
            {
                // With number validation on, the accepted name is a whole number from 0 to 100.
                dialog.RangeMax = 100;
                dialog.RangeMin = 0;
            }

            dialog.Topmost = true;
            dialog.DoModal(null, true);
            // On any exit other than Ok nothing is added to the table.
            if (dialog.ExitState == DialogExitState.Ok)
            {
                var item = TableFournisseurGroupViewModel.CreateItem();
                // The name is parsed as a ushort, which holds because the dialog validated it as a
                // number in the 0 to 100 range.
                item.Key = new Key16(ushort.Parse(dialog.NameForCreation));
                TableFournisseurGroupViewModel.AddItem(item);
            }
        }


        private void AddGroupZeroItemCommandExecute()
        {
            var item = TableFournisseurGroupViewModel.CreateItem();
            // Key 0 is set explicitly; the can-execute check below keeps a second key 0 item from
            // being added this way.
            item.Key = new Key16(0);
            TableFournisseurGroupViewModel.AddItem(item);
        }

        private bool AddGroupItemCommandCanExecute(object obj)
        {
            if (false) // other version: PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType() == FeedWheelType.FT02 (no such feed wheel type here)
            {
                if (this.GroupElements.Count < 6)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Adding stays possible while there are fewer than 100 groups, so the 100th group
                // is the last one that can be added.
                if (this.GroupElements.Count < 100)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

        }

        private bool AddGroupZeroItemCommandCanExecute(object obj)
        {
            // Enabled only while no table item has key 0.
            return OrderDataViewModel.TableFournisseurGroupViewModel.Items.FirstOrDefault(x => x.Key.Key == 0) == null;
        }

        private void InitGroupList()
        {
            foreach (var item in TableFournisseurGroupViewModel.Items)
            {
                // Wraps each table item in table order, so GroupElements starts in the same order
                // as the table.
                var group = new FournisseurGroupViewModel(this, item, true);
                GroupElements.Add(group);
            }
        }
    }
}
