/*
 * Keeps one fournisseur group's view state in step with the shared yarn carrier table of the
 * parent's recolor state. YarnCarrierItems starts as the carriers whose FournisseurGroup key
 * equals this group's key. After that it is kept current by the table's ItemChanged event, not by
 * the commands: adding or removing a carrier writes its FournisseurGroup in the table, and the
 * handler adds or drops it here. After each change the parent is told to refresh its selectable
 * carriers. The constructor subscribes to ItemChanged, so Cleanup must be called when the group is
 * discarded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ActiproSoftware.Windows.Extensions;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurGroupRef;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.FournisseurGrouping
{
    public class FournisseurGroupViewModel : BindingBase
    {
        private FournisseurModel selectedFournisseurModel;
        private bool isInitializing;

        public ObservableCollection<FournisseurYarnCarrierViewModel> GroupElements { get; } = new ObservableCollection<FournisseurYarnCarrierViewModel>();

        public ObservableCollection<FournisseurModel> FournisseurModels { get; } = new ObservableCollection<FournisseurModel>();

        /// <summary>
        /// Holds the carriers whose FournisseurGroup key equals this group's Key.Key. The handler
        /// below also prevents two entries with the same carrier key.
        /// </summary>
        public ObservableCollection<ITableItemYcViewModel> YarnCarrierItems { get; } = new ObservableCollection<ITableItemYcViewModel>();

        /// <summary>
        /// The parent chain down to TableYcViewModel must be non-null here, because the item list
        /// is read and the event subscribed at once.
        /// </summary>
        public FournisseurGroupViewModel(FournisseurGroupingControlViewModel parentViewModel, ITableItemFournisseurGroupViewModel tableItemFournisseurGroupViewModel,  bool isInitializing)
        {
            this.isInitializing = isInitializing;
            ParentViewModel = parentViewModel;
            TableItemFournisseurGroupViewModel = tableItemFournisseurGroupViewModel;
            AddYarnCarrierItemCommand = new ActionRibbonCommand<ITableItemYcViewModel>(AddYarnCarrierItemCommandExecute);
            RemoveGroupItemCommand = new ActionRibbonCommand(RemoveGroupItemCommandExecute);
            RemoveYarnCarrierItemCommand = new ActionRibbonCommand<ITableItemYcViewModel>(RemoveYarnCarrierItemCommandExecute);
            InitYarnCarrierItems();
            InitFournisseurModelList();
            
            // The table keeps this view model reachable through the handler until Cleanup removes
            // it.
            ParentViewModel.OrderDataViewModel.RecolorSlimStateViewModel.TableYcViewModel.ItemChanged += TableYcViewModelOnItemChanged;
        }

        public FournisseurGroupingControlViewModel ParentViewModel { get; }

        public ITableItemFournisseurGroupViewModel TableItemFournisseurGroupViewModel { get; set; }

        public ActionRibbonCommand<ITableItemYcViewModel> AddYarnCarrierItemCommand { get; set; }

        public ActionRibbonCommand RemoveGroupItemCommand { get; set; }

        public ActionRibbonCommand<ITableItemYcViewModel> RemoveYarnCarrierItemCommand { get; set; }

        /// <summary>
        /// Computed again on every read, with no caching. It offers carriers valid for the current
        /// machine that belong to no group yet, so a carrier in any group, this one included, is
        /// left out.
        /// </summary>
        public IEnumerable<ITableItemYcViewModel> SelectableYcItems 
            => ParentViewModel.OrderDataViewModel.RecolorSlimStateViewModel.TableYcViewModel.Items.Where(x => x.IsValidForCurrentMachine
                                                                                                                  && x.FournisseurGroup == null 
                                                                                                                  && true /* other version: x.BasePosition != BasePosition.Default */);
        /// <summary>
        /// True when at least one carrier qualifies; it enumerates the table again on each read.
        /// </summary>
        public bool IsAddPossible => SelectableYcItems.Any();

        public FournisseurModel SelectedFournisseurModel
        {
            get => selectedFournisseurModel;
            // The new model is written through to the table item only when it differs from the
            // current one, so setting the same model again raises no change.
            set
            {
                if (SelectedFournisseurModel != value)
                {
                    selectedFournisseurModel = value;
                    TableItemFournisseurGroupViewModel.Model = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public void Cleanup()
        {
            ParentViewModel.OrderDataViewModel.RecolorSlimStateViewModel.TableYcViewModel.ItemChanged -= TableYcViewModelOnItemChanged;
        }

        /// <summary>
        /// The parent calls this so bound lists read the filtered carriers again after another
        /// group changed membership.
        /// </summary>
        public void UpdateSelectableItems()
        {
            OnPropertyChanged(() => SelectableYcItems);
        }

        private void InitYarnCarrierItems()
        {
            foreach (var itemYc in ParentViewModel.OrderDataViewModel.RecolorSlimStateViewModel.TableYcViewModel.Items)
            {
                // A carrier is taken when its group's key matches, for example a carrier with
                // group key 3 goes into the view of the group whose Key.Key is 3. Carriers with no
                // group are skipped.
                if (itemYc.FournisseurGroup != null && (itemYc.FournisseurGroup.Value.Key == TableItemFournisseurGroupViewModel.Key.Key && true /* other version: itemYc.BasePosition != BasePosition.Default */))
                {
                    YarnCarrierItems.Add(itemYc);
                }
            }
        }

        private void TableYcViewModelOnItemChanged(object sender, EventArgs<ITableItemYcViewModel, TableItemRefYcProperties> e)
        {
            if (e.SecondArgument == TableItemRefYcProperties.FournisseurGroup) // AutomaticFournisseurMode: the carrier's group, which the branch reads
            {
                // Adds the carrier when it now points at this group and this exact instance is not
                // listed yet.
                if (e.FirstArgument.FournisseurGroup != null && e.FirstArgument.FournisseurGroup.Value.Key == TableItemFournisseurGroupViewModel.Key.Key && !YarnCarrierItems.Contains(e.FirstArgument))
                {
                    // A second check by key catches a different instance for the same carrier,
                    // which must not be listed twice.
                    if (YarnCarrierItems.FirstOrDefault(x => x.Key.Key == e.FirstArgument.Key.Key) == null)
                    {
                        // The return skips the removal checks below, which could not apply once
                        // the carrier points at this group.
                        YarnCarrierItems.Add(e.FirstArgument);
                        OnPropertyChanged(() => SelectableYcItems);
                        ParentViewModel.UpdateSelectableItems();
                        return;
                    }
                }

                // Only carriers already listed here can need removal. A carrier that still points
                // at this group and is already listed reaches this point and is left unchanged.
                if (YarnCarrierItems.FirstOrDefault(x => x.Key.Key == e.FirstArgument.Key.Key) != null)
                {
                    // The carrier moved to another group. For example, moving carrier 7 from group
                    // 2 to group 3 adds it in group 3's view and drops it here in group 2's view.
                    if (e.FirstArgument.FournisseurGroup != null && TableItemFournisseurGroupViewModel.Key.Key != e.FirstArgument.FournisseurGroup.Value.Key)
                    {
                        YarnCarrierItems.RemoveAll(x => x.Key.Key == e.FirstArgument.Key.Key);
                        OnPropertyChanged(() => SelectableYcItems);
                        ParentViewModel.UpdateSelectableItems();
                    }

                    // The carrier left every group. After RemoveYarnCarrierItem this finds nothing
                    // to remove, because that method already dropped it from the list.
                    if (e.FirstArgument.FournisseurGroup == null)
                    {
                        YarnCarrierItems.RemoveAll(x => x.Key.Key == e.FirstArgument.Key.Key);
                        OnPropertyChanged(() => SelectableYcItems);
                        ParentViewModel.UpdateSelectableItems();
                    }
                }
            }
        }

        private void InitFournisseurModelList()
        {
            // When the machine reports no feed wheel types, the block is skipped and the model
            // list stays as it is.
            var feedWheelTypes = ParentViewModel.OrderDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData
                                                .Attrib.FeedWheel.PossibleFeedWheelTypes();
            if (feedWheelTypes.Any())
            {
                var type = feedWheelTypes.First();
                // Other version: the Dalranix, Standard and Stoan feed wheel types and their fournisseur
                // models are not here (the tests always read false), so no model is offered.
                // if (type == FeedWheelType.NonWaitDalranix || type == FeedWheelType.WaitDalranix)
                // {
                //     FournisseurModels.Add(FournisseurModel.FournisseurModel1);
                //     FournisseurModels.Add(FournisseurModel.FournisseurModel0);
                //     if (type == FeedWheelType.NonWaitDalranix)
                //     {
                //         FournisseurModels.Add(FournisseurModel.FournisseurModel3);
                //     }

                //     // The first entry is the default for a new group. For both Dalranix types that
                //     // is FournisseurModel1.
                //     if (!isInitializing)
                //     {
                //         SelectedFournisseurModel = FournisseurModels.First();
                //     }
                //     else
                //     {
                //         // Here the field is set directly, bypassing the setter, so the stored
                //         // model is not written back during load. First throws if the stored model
                //         // is not in the list built for this machine type.
                //         selectedFournisseurModel = FournisseurModels.First(x => x == TableItemFournisseurGroupViewModel.Model);
                //         OnPropertyChanged(() => SelectedFournisseurModel);
                //     }
                //     return;
                // }

                // if (type == FeedWheelType.Standard)
                // {
                //     FournisseurModels.Add(FournisseurModel.FournisseurModel2);
                //     if (!isInitializing)
                //     {
                //         SelectedFournisseurModel = FournisseurModels.First();
                //     }
                //     else
                //     {
                //         selectedFournisseurModel = FournisseurModels.First(x => x == TableItemFournisseurGroupViewModel.Model);
                //         OnPropertyChanged(() => SelectedFournisseurModel);
                //     }
                //     return;
                // }

                // if (type == FeedWheelType.Stoan)
                // {
                //     FournisseurModels.Add(FournisseurModel.FournisseurModel5);
                //     if (!isInitializing)
                //     {
                //         SelectedFournisseurModel = FournisseurModels.First();
                //     }
                //     else
                //     {
                //         selectedFournisseurModel = FournisseurModels.First(x => x == TableItemFournisseurGroupViewModel.Model);
                //         OnPropertyChanged(() => SelectedFournisseurModel);
                //     }
                // }
            }
        }

        private void AddYarnCarrierItemCommandExecute(ITableItemYcViewModel tableItemYcViewModel)
        {
            // Nothing is added to YarnCarrierItems here. The list changes only in
            // TableYcViewModelOnItemChanged, when the table reports the FournisseurGroup change.
            if (tableItemYcViewModel != null && ParentViewModel.OrderDataViewModel.RecolorSlimStateViewModel != null)
            {
                // The table's own entry is looked up by key, so the group is set on the shared
                // table instance even if the command passed another object with the same key.
                var value = ParentViewModel.OrderDataViewModel.RecolorSlimStateViewModel.TableYcViewModel.Items
                                                .FirstOrDefault(x => x.Key.Key == tableItemYcViewModel.Key.Key);
                if (value != null)
                {
                    value.FournisseurGroup = TableItemFournisseurGroupViewModel.Key;
                }
            }

        }

        private void RemoveYarnCarrierItemCommandExecute(ITableItemYcViewModel obj)
        {
            RemoveYarnCarrierItem(obj);
        }

        /// <summary>
        /// The carrier is dropped from the list before its group is cleared, so the handler later
        /// finds nothing left to remove. The group is cleared both on the given object and on the
        /// table entry with the same key, which may be the same object. A null argument throws.
        /// </summary>
        public void RemoveYarnCarrierItem(ITableItemYcViewModel tableItemYcViewModel)
        {
            YarnCarrierItems.RemoveAll(x => x.Key.Key == tableItemYcViewModel.Key.Key);
            tableItemYcViewModel.FournisseurGroup = null;

            var value = ParentViewModel.OrderDataViewModel.RecolorSlimStateViewModel.TableYcViewModel.Items
                                       .FirstOrDefault(x => x.Key.Key == tableItemYcViewModel.Key.Key);
            if (value != null)
            {
                value.FournisseurGroup = null;
            }
            
            ParentViewModel.UpdateSelectableItems();
        }

        private void RemoveGroupItemCommandExecute()
        {
            // A copy is iterated because clearing a carrier's group can reach the handler, which
            // removes it from YarnCarrierItems. Changing the collection under a running foreach
            // would throw InvalidOperationException.
            foreach (var itemYcViewModel in YarnCarrierItems.ToList())
            {
                itemYcViewModel.FournisseurGroup = null;
            }
            // The carriers are released first, so they are free to select again by the time the
            // parent drops this group.
            ParentViewModel.RemoveGroupItem(this);
        }
    }
}
