/*
 * Wraps one global Sintral function call item view model as a table row, mapping group rows and
 * sub-item rows onto the same Name and Description columns. Group rows (items that are not
 * sub-items) show their description under Name and leave Description empty. The wrapper subscribes
 * to the item's ItemChanged in InitItemViewModel, removes the handler in Cleanup, and re-raises
 * Name and Description on those changes. Sort limits and sibling rows come from the parent table
 * view model, which the two-argument constructor or SetParent must supply first.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Coils.AreaCoils;
using Phx.Components.ViewModelFactory.Coils.Checker.AreaCoils;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.GlobalSintralFunctionCallRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.MarkerNoRef;
using Phx.Components.ViewModelFactory.StaticRepositories.SintralInstructionPosition;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.UI.VmControls.Common.Tables.GlobalSintralFunctionCall
{
    public class TableItemGlobalSintralFunctionCallWrapperViewModel : TableItemBaseWrapperViewModel<ITableItemRefGlobalSintralFunctionCall, ITableItemGlobalSintralFunctionCallViewModel>
    {
        public TableItemGlobalSintralFunctionCallWrapperViewModel(TableGlobalSintralFunctionCallControlViewModel parentViewModel, ITableItemGlobalSintralFunctionCallViewModel itemViewModel) : base(itemViewModel, true)
        {
            ParentViewModel = parentViewModel;
        }

        /// <summary>
        /// Leaves ParentViewModel null until SetParent is called; GetMaxSortIndex and
        /// GetInternalItems would throw NullReferenceException before that.
        /// </summary>
        public TableItemGlobalSintralFunctionCallWrapperViewModel() : base()
        {
        }

        /// <summary>
        /// Always false, so position editing is off for every row.
        /// </summary>
        public bool CanEditPosition => false /* other version: ItemViewModel.GroupIndex == GlobalSintralGroupMainIndex.WithCallPosition */;
        public string Description
        {
            get
            {
                // Group rows blank this column because their description is already shown under
                // Name.
                if (IsGroupItem)
                {
                    return string.Empty;
                }
                return ItemViewModel.Description;
            }
            // Writes through even for group rows, which changes the text their Name column shows.
            set
            {
                ItemViewModel.Description = value;
            }
        }

        /// <summary>
        /// Raises both text properties so bindings re-read them, then lets the base class refresh
        /// its own.
        /// </summary>
        public override void ChangeLanguage()
        {
            OnPropertyChanged(() => Description);
            OnPropertyChanged(() => Name);
            base.ChangeLanguage();
        }

        /// <summary>
        /// Example: an item with IsSubItem false is a group row; Name returns its Description and
        /// Description returns an empty string.
        /// </summary>
        public bool IsGroupItem => !ItemViewModel.IsSubItem;

        /// <summary>
        /// Uses the parent table's maximum rather than computing one for this row alone.
        /// </summary>
        protected override int GetMaxSortIndex()
        {
            return ParentViewModel.GetMaxSortIndex();
        }

        public override DataColor ItemColor
        {
            get; set;
        }

        public string Name
        {
            get
            {
                if (IsGroupItem)
                {
                    return ItemViewModel.Description;                    
                }
                return ItemViewModel.Name;                
            }
            set
            {
                // Writes go to the same field the getter reads: Description for group rows, Name
                // for sub-items.
                if (IsGroupItem)
                {
                    ItemViewModel.Description = value;
                }
                else
                {
                    ItemViewModel.Name = value;
                }                
            }
        }

        public TableGlobalSintralFunctionCallControlViewModel ParentViewModel { get; private set; } = null;

        /// <summary>
        /// Static, so every row binds to the same property; it queries the factory on each get, and
        /// the predicate keeps all items.
        /// </summary>
        public static IEnumerable<ISintralInstructionPositionItemViewModel> SintralInstructionPositionItems
        {
            get { return ViewModel.Factory.GetSintralInstructionPositionViewModel().Items.Where(itm => true /* other version: itm.Value != SintralInstructionPosition.PathCorrectionOffset */); }
        }

        public override UInt16 SortIndex { get; set; }

        public void SetParent(TableGlobalSintralFunctionCallControlViewModel tableGlobalSintralFunctionCallControlViewModel)
        {
            ParentViewModel = tableGlobalSintralFunctionCallControlViewModel;
        }

        internal override void InitItemViewModel()
        {
            // Calling this twice without Cleanup would attach the handler twice and raise each
            // change twice.
            base.InitItemViewModel();

            ItemViewModel.ItemChanged += OnItemChanged;
        }

        public override void Cleanup()
        {
            base.Cleanup();
            // Detaches the handler added in InitItemViewModel so the item no longer references
            // this wrapper.
            ItemViewModel.ItemChanged -= OnItemChanged;
        }

        protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefGlobalSintralFunctionCall, ITableItemGlobalSintralFunctionCallViewModel>> GetInternalItems()
        {
            // Sibling rows are the parent's InternalItems.
            return ParentViewModel.InternalItems;
        }

        private void OnItemChanged(object sender, EventArgs<TableItemRefGlobalSintralFunctionCallProperties> e)
        {
            TableItemRefGlobalSintralFunctionCallProperties propertyEvent = e.Argument;

            // Name and Description changes both raise both properties, because a group row's Name
            // shows its Description; other property changes are ignored.
            switch (propertyEvent)
            {
                case TableItemRefGlobalSintralFunctionCallProperties.Description:
                case TableItemRefGlobalSintralFunctionCallProperties.Name:
                    OnPropertyChanged(() => Description);
                    OnPropertyChanged(() => Name);
                    break;
                // other version: TableItemRefGlobalSintralFunctionCallProperties.GroupIndex (no such property here)
                // case TableItemRefGlobalSintralFunctionCallProperties.GroupIndex:
                //     OnPropertyChanged(() => CanEditPosition);
                //     break;
            }
        }
    }
}
