/*
 * Builds a racking context menu for one control data kind from repository items and stores the
 * finished list in controlDataKindContextMenuItemsCache under that kind. The menu holds, in this
 * order: an "L" selector, the racking items whose value lies between -6 and 6, an "R" selector, a
 * separator, two entries that step the default control data right or left, another separator, an
 * optional transparent item and the default item. The selector and shift commands either start
 * drawing through SetGlobalStatusAndStartDrawing or set the default through SetDefaultControlData.
 * The rear-type method passes the editable items of the rear-type repository to
 * CreateContextMenuOfControlDataRepositoryItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingRearType;
using Phx.Translation;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu
{
    public partial class CdAreaContextMenuManager : ICleanup
    {
        /// <summary>
        /// T is the concrete repository item type that the selector commands cast the selected
        /// repository to when reading ControlData. getValue yields the signed racking value used
        /// for all filtering: negative counts as left and positive as right.
        /// </summary>
        private void CreateContextMenuRackingAdditionalValuesOfControlDataRepositoryItems<T>(
            ControlDataKind kind, 
            IEnumerable<IControlDataRepositoryItem<IControlDataBaseRw>> repositoryItems, 
            Func<IRepositoryBindingBase, int> getValue)
            where T : IControlDataRepositoryItem<IControlDataBaseRw>
        {
            // This is a deferred query, so each call re-runs the filter and builds new view models
            // at the time it is asked. Zero falls in both the L set and the R set.
            Func<IEnumerable<ContextMenuRackingItemViewModel>> getLValues = () =>
                repositoryItems.Where(d => getValue(d) <= 0).Select(d => new ContextMenuRackingItemViewModel(kind, d));
            Func<IEnumerable<ContextMenuRackingItemViewModel>> getRValues = () =>
                repositoryItems.Where(d => getValue(d) >= 0).Select(d => new ContextMenuRackingItemViewModel(kind, d));
            
            // The inline menu entries are made through CreateContextMenuRackingItemViewModel, and
            // both selectors pick their initial item from this list.
            var rackingItemViewModels = new List<ContextMenuRackingItemViewModel>();
            foreach (var repositoryItem in repositoryItems)
            {
                rackingItemViewModels.Add(CreateContextMenuRackingItemViewModel(kind, repositoryItem));
            }
            
            var contextMenuItems = new List<ContextMenuItemBaseViewModel>();

            // The initial selection is the first item whose value is 0, or null when no such item
            // exists. The R selector starts from the same item.
            var rackingL0Item = new ContextMenuRackingItemSelectionViewModel(kind, rackingItemViewModels.FirstOrDefault(d => getValue(d.Repository) == 0))
            {
                Text = "L",
                GetRackingValues = getLValues
            };
            rackingL0Item.ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
            {
                // The selected item's repository is cast to T when the command runs, so the
                // current selection, not the initial one, decides which control data drawing
                // starts with.
                SetGlobalStatusAndStartDrawing(kind, ((T) rackingL0Item.SelectedRackingItem.Repository).ControlData!);
            });
            rackingL0Item.ContextMenuCdDefaultAreaActiveItemCommand = new ActionCommand(() =>
            {
                SetDefaultControlData(((T) rackingL0Item.SelectedRackingItem.Repository).ControlData!);
            });
            contextMenuItems.Add(rackingL0Item);
            
            // Only values from -6 to 6 inclusive appear inline, in repository order. For example,
            // values -8 through 8 give 13 entries, and ±7 and ±8 stay reachable only through the L
            // and R selectors.
            foreach (var contextMenuRackingItemViewModel in rackingItemViewModels.Where(contextMenuRackingItemViewModel => getValue(contextMenuRackingItemViewModel.Repository) <= 6 && getValue(contextMenuRackingItemViewModel.Repository) >= -6))
            {
                contextMenuItems.Add(contextMenuRackingItemViewModel);
            }

            var rackingR0Item = new ContextMenuRackingItemSelectionViewModel(kind, rackingItemViewModels.FirstOrDefault(d => getValue(d.Repository) == 0))
            {
                Text = "R",
                GetRackingValues = getRValues
            };
            rackingR0Item.ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
            {
                SetGlobalStatusAndStartDrawing(kind, ((T) rackingR0Item.SelectedRackingItem.Repository).ControlData!);
            });
            rackingR0Item.ContextMenuCdDefaultAreaActiveItemCommand = new ActionCommand(() =>
            {
                SetDefaultControlData(((T) rackingR0Item.SelectedRackingItem.Repository).ControlData!);
            });
            contextMenuItems.Add(rackingR0Item);
            
            contextMenuItems.Add(new ContextMenuItemSeparatorViewModel());
            
            // Both shift entries start from the kind's current default control data in the shared
            // state data.
            var stateDataDefaultControlData = (IControlDataBaseRw) DrawingViewViewModelBase.StateData.DefaultControlData.Get(kind);
            var closerRackingItemViewModelForShifting = DependencyInjectionFactory.GetInstance<IDrawingAttributeCdOptions>();
            closerRackingItemViewModelForShifting.ControlData = stateDataDefaultControlData;
            // Setting this to true makes the option step the value upward, which the entry below
            // labels as the next racking value to the right.
            closerRackingItemViewModelForShifting.ChangeValueByIncrementing = true;
            
            var closerRackingItemShiftRight = new DrawingAttributeCdOptionsViewModel(closerRackingItemViewModelForShifting)
            {
                DisplayText = TranslationManager.Translation["SymbolView_MenuItem_CdNextRightRackingValue"].ToString(),
                IndicatorText = "+1>",
                IndicatorColor = Color.FromRgb(111, 211, 255),
                ContextMenuItemType = ContextMenuItemType.SpecificCd
            };
            closerRackingItemShiftRight.ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
            {
                // DrawingAttribute is read when the command runs, not when the menu is created.
                SetGlobalStatusAndStartDrawing(kind, closerRackingItemShiftRight.DrawingAttribute!);
            });
            contextMenuItems.Add(closerRackingItemShiftRight);
            
            // The variable is reassigned to another instance from the factory and set to
            // decrement. The right entry has already been built from the earlier instance.
            closerRackingItemViewModelForShifting = DependencyInjectionFactory.GetInstance<IDrawingAttributeCdOptions>();
            closerRackingItemViewModelForShifting.ControlData = stateDataDefaultControlData;
            closerRackingItemViewModelForShifting.ChangeValueByIncrementing = false;
            
            var closerRackingItemShiftLeft = new DrawingAttributeCdOptionsViewModel(closerRackingItemViewModelForShifting)
            {
                DisplayText = TranslationManager.Translation["SymbolView_MenuItem_CdNextLeftRackingValue"].ToString(),
                IndicatorText = "<+1",
                IndicatorColor = Color.FromRgb(111, 211, 255),
                ContextMenuItemType = ContextMenuItemType.SpecificCd
            };
            closerRackingItemShiftLeft.ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
            {
                SetGlobalStatusAndStartDrawing(kind, closerRackingItemShiftLeft.DrawingAttribute!);
            });
            contextMenuItems.Add(closerRackingItemShiftLeft);
            
            contextMenuItems.Add(new ContextMenuItemSeparatorViewModel());
            
            // GetTransparentItemOf may return null, and then no transparent entry is added. The
            // default item is added after it unconditionally.
            var transparentItem = GetTransparentItemOf(kind);
            if (transparentItem is not null) contextMenuItems.Add(transparentItem);
            
            var defaultItem = GetDefaultItemOf(kind);
            contextMenuItems.Add(defaultItem);
            
            // The indexer assignment replaces any list cached earlier for this kind. The cast
            // requires the kind to map onto RasterImageControlDataKind.
            controlDataKindContextMenuItemsCache[(RasterImageControlDataKind) kind] = contextMenuItems;
        }

        /// <summary>
        /// Builds the rear-type menu through the general repository-item path rather than the L/R
        /// variant above. The null-forgiving operator means PatternProjectDataViewModel must
        /// already be set.
        /// </summary>
        private void CreateContextMenuRackingRearType()
        {
            // CreateNewEditableItems is evaluated each time this method runs, and its result feeds
            // the menu.
            CreateContextMenuOfControlDataRepositoryItems<IControlDataItemRackingRearTypeViewModel>(
                ControlDataKind.RackingRearType, DrawingViewViewModelBase.PatternProjectDataViewModel!.ControlDataRackingRearTypeViewModel.CreateNewEditableItems());
        }
    }
}
