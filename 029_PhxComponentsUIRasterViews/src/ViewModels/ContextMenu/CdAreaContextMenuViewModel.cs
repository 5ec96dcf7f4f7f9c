using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Common.ViewModel.VisualVision;
using Phx.Components.UI.BasicControls.Extensions.ImageControl;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurIndexRef;

namespace Phx.Components.UI.RasterViews.ViewModels.ContextMenu
{
    /// <summary>
    /// Content of "CdAreaContextMenu"
    /// </summary>
    public class CdAreaContextMenuViewModel : ViewModelBase
    {
        /// <summary>
        /// The backing fields start as true, so the flags report items before any menu has been
        /// built.
        /// </summary>
        private IEnumerable<ActionRibbonCommand> cdAreaRibbonBasedContextMenuCommands;
        private IEnumerable<ActionRibbonCommand> cdHeaderItemsContextMenuCommands;
        private bool hasCdAreaContextMenuItems = true;
        private bool hasDefaultCdAreaContextMenuItems = true;

        /// <summary>
        /// Gets the commands of the cd header items context menu, created on first access.
        /// </summary>
        public IEnumerable<ActionRibbonCommand> CdHeaderItemsContextMenuCommands
        {
            get
            {
                // This is created lazily on first read and then cached, so the manager builds the
                // header commands only once for each view model.
                return cdHeaderItemsContextMenuCommands ?? (cdHeaderItemsContextMenuCommands = CdAreaContextMenuManager.CreateCdHeaderItemsCommands());
            }
        }
    
        /// <summary>
        /// Gets the current control data typed context menu item view models cd area.
        /// </summary>
        /// <c>Null</c> if no type supported context menu is available at all.
        public ControlDataTypedContextMenuContentElements CurrentControlDataTypedContextMenuContentElements_CdArea
        {
            get
            {
                return currentControlDataTypedContextMenuContentElementsCdArea;
            }
            set
            {
                currentControlDataTypedContextMenuContentElementsCdArea = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the current control data typed context menu item view models cd default area.
        /// </summary>
        /// <c>Null</c> if no type supported context menu is available at all.
        public ControlDataTypedContextMenuContentElements CurrentControlDataTypedContextMenuContentElements_CdDefaultArea
        {
            get
            {
                return currentControlDataTypedContextMenuContentElementsCdDefaultArea;
            }
            set
            {
                currentControlDataTypedContextMenuContentElementsCdDefaultArea = value;
                OnAutoPropertyChanged();
            }
        }
    
        /// <summary>
        /// True if any CdAreaContextMenu item is available.
        /// </summary>
        public bool HasCdAreaContextMenuItems
        {
            get
            {
                return hasCdAreaContextMenuItems;
            }
            private set
            {
                // The flag raises a change notification only when its value actually changes, so
                // repeated opens with the same result stay quiet.
                if (hasCdAreaContextMenuItems != value)
                {
                    hasCdAreaContextMenuItems = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// True if the default CdAreaContextMenu items are shown (pattern and trace state only).
        /// </summary>
        public bool HasDefaultCdAreaContextMenuItems
        {
            get
            {
                return hasDefaultCdAreaContextMenuItems;
            }
            private set
            {
                if (hasDefaultCdAreaContextMenuItems != value)
                {
                    hasDefaultCdAreaContextMenuItems = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the ribbon based commands of the cd area context menu and updates <see cref="HasCdAreaContextMenuItems"/>.
        /// </summary>
        public IEnumerable<ActionRibbonCommand> CdAreaRibbonBasedContextMenuCommands
        {
            get { return cdAreaRibbonBasedContextMenuCommands; }
            set
            {
                cdAreaRibbonBasedContextMenuCommands = value;
            
                // A null or empty sequence both make this false, which hides the ribbon-based menu
                // part.
                HasCdAreaContextMenuItems = cdAreaRibbonBasedContextMenuCommands?.Any() == true;
                OnAutoPropertyChanged();
            }
        }

        private ControlDataTypedContextMenuContentElements currentControlDataTypedContextMenuContentElementsCdArea;
        private ControlDataTypedContextMenuContentElements currentControlDataTypedContextMenuContentElementsCdDefaultArea;

        // Private
        private CdAreaContextMenuManager CdAreaContextMenuManager { get; }

        public CdAreaContextMenuViewModel(DrawingViewViewModelBase drawingViewViewModelBase)
        {
            CdAreaContextMenuManager = new CdAreaContextMenuManager(drawingViewViewModelBase);
            // When the manager reports a removed data type, the current menu content is dropped in
            // OnContextMenuTypeRemoved.
            CdAreaContextMenuManager.ContextMenuTypeRemoved += OnContextMenuTypeRemoved;

            // This is evaluated once at construction from the state kind at that time. Only the
            // Pattern and Trace states show the default menu.
            HasDefaultCdAreaContextMenuItems =
                false /* CdAreaContextMenuManager.DrawingViewViewModelBase.StateData.StateKind is StateKind.Pattern
                    or StateKind.Trace (other version) */;
        }

        public override void Cleanup()
        {
            // The manager is cleaned up before the base cleanup runs.
            CdAreaContextMenuManager.Cleanup();

            base.Cleanup();
        }

        [UsedImplicitly]
        public void OnContextMenuOpeningCdArea()
        {
            // If nothing is under the mouse, the previous menu content is left untouched.
            if (CdAreaContextMenuManager.DrawingViewViewModelBase.CurrentRasterImageControlDataKindUnderMouse == null)
            {
                return;
            }

            if (CdAreaContextMenuManager.DrawingViewViewModelBase is ExpandedViewViewModel &&
                CdAreaContextMenuManager.DrawingViewViewModelBase.CurrentRasterImageControlDataKindUnderMouse == null)
            {
                return;
            }

            // This stays null for kinds the switch does not list, including ModelSplitterPart.
            // Once assigned, a null value makes HasCdAreaContextMenuItems false.
            IEnumerable<ActionRibbonCommand> cdAreaRibbonBasedContextMenuCommands = null;

            
            switch (CdAreaContextMenuManager.DrawingViewViewModelBase.CurrentRasterImageControlDataKindUnderMouse)
            {
                // case RasterImageControlDataKind.DataGridTableSoll: (other version)
                // case RasterImageControlDataKind.DataGridTableSollPartlyExpanded: (other version)
                // case RasterImageControlDataKind.DataGridTableSollExpanded: (other version)
                // case RasterImageControlDataKind.DataGridTableSollVector: (other version)
                // case RasterImageControlDataKind.DataGridTableSollClickArea: (other version)
                // {
                    // cdAreaRibbonBasedContextMenuCommands = CdAreaContextMenuManager.CreateContextMenuRowNumber();
                // }
                    // break;
                // case RasterImageControlDataKind.DataGridTableSollVisualVision: (other version)
                // {
                    // // Module state data gets the visual row-number menu. Every other state falls
                    // // back to the plain row-number menu.
                    // if (CdAreaContextMenuManager.DrawingViewViewModelBase.StateData is IModuleStateData)
                        // cdAreaRibbonBasedContextMenuCommands =
                            // CdAreaContextMenuManager.CreateContextMenuRowNumberVisual();
                    // else
                        // cdAreaRibbonBasedContextMenuCommands = CdAreaContextMenuManager.CreateContextMenuRowNumber();
                // }
                    // break;
                // case RasterImageControlDataKind.FournisseurAreaClickArea: (other version)
                // {
                    // cdAreaRibbonBasedContextMenuCommands = CdAreaContextMenuManager.CreateContextMenuRowNumber();
                // }
                    // break;
                // case RasterImageControlDataKind.ModelSplitterPart: (other version)
                // {
                    // // ModelSplitterPart uses the default menu (CdDefaultAreaContextMenu)
                // }
                    // break;
            }

            if (this.CdAreaContextMenuManager.DrawingViewViewModelBase is ExpandedViewViewModel or PartlyExpandedViewViewModel == false)
            {
                CdAreaRibbonBasedContextMenuCommands = cdAreaRibbonBasedContextMenuCommands;
            }

            var currentCdAreaRasterImageControlDataKindUnderMouse =
                CdAreaContextMenuManager.DrawingViewViewModelBase.CurrentRasterImageControlDataKindUnderMouse;
            if (currentCdAreaRasterImageControlDataKindUnderMouse != null)
            {
                // The menu content is rebuilt first, and only then are the table-dependent
                // commands updated for the same kind.
                UpdateCurrentCdAreaContextMenuItems(currentCdAreaRasterImageControlDataKindUnderMouse.Value);

                CdAreaContextMenuManager.OpenTableInteractionViewModel.UpdateTableDependentCommands(
                    currentCdAreaRasterImageControlDataKindUnderMouse.Value);
            }
        }
    
        /// <summary>
        /// Remove context menu if type removed from data kind
        /// </summary>
        private void OnContextMenuTypeRemoved(object sender, ControlDataKind e)
        {
            if (CurrentControlDataTypedContextMenuContentElements_CdArea == null)
            {
                return;
            }

            ControlDataKind currentContextMenuType =
                CurrentControlDataTypedContextMenuContentElements_CdArea.RasterImageControlDataKind.ToControlDataKind();

            // Both menus are cleared together because the default menu is built from the same kind
            // under the mouse.
            if (currentContextMenuType == e)
            {
                CurrentControlDataTypedContextMenuContentElements_CdArea = null;
                CurrentControlDataTypedContextMenuContentElements_CdDefaultArea = null;
            }
        }

        /// <summary>
        /// This builds two menus for one kind. The area menu holds the manager's items. The default
        /// menu gets a copy of the same items unless there are no rows, no items, or the state is
        /// TeachIn.
        /// </summary>
        private void UpdateCurrentCdAreaContextMenuItems(RasterImageControlDataKind
            currentRasterImageControlDataKindUnderMouse)
        {
            var menuItemsCdArea = new List<ContextMenuItemBaseViewModel>();
            var menuItemsCdDefaultArea = new List<ContextMenuItemBaseViewModel>();

            // This is set to true on every rebuild, even when the resulting item list turns out
            // empty.
            HasCdAreaContextMenuItems = true;

            var stateData = CdAreaContextMenuManager.DrawingViewViewModelBase.StateData;
            // With zero rows the manager is not asked, and the area menu keeps an empty list.
            if (stateData.NrOfRows > 0)
            {
                menuItemsCdArea =
                    CdAreaContextMenuManager.GetContextMenuAndRefreshMenuItems(
                        currentRasterImageControlDataKindUnderMouse)?.ToList();
            }

            CurrentControlDataTypedContextMenuContentElements_CdArea = new ControlDataTypedContextMenuContentElements
            {
                RasterImageControlDataKind = currentRasterImageControlDataKindUnderMouse,
                ContextMenuItemBaseViewModels = menuItemsCdArea
            };
            // The helper may return a different subtype (the supplier grouping), so the property
            // is assigned a second time. Listeners therefore see two change notifications.
            CurrentControlDataTypedContextMenuContentElements_CdArea =
                UpdateRasterImageControlDataKindDependentElements(CurrentControlDataTypedContextMenuContentElements_CdArea);
            
            if (stateData.NrOfRows > 0)
            {
                // In TeachIn state the default menu stays empty even when the area menu has items.
                if (menuItemsCdArea != null && menuItemsCdArea.Any() &&
                    true /* stateData.StateKind != StateKind.TeachIn (other version) */)
                {
                    // The same item instances are shared by both menus and are not copied.
                    menuItemsCdArea.ForEach(d =>
                    {
                        menuItemsCdDefaultArea.Add(d);
                    });
                }
            }

            CurrentControlDataTypedContextMenuContentElements_CdDefaultArea = new ControlDataTypedContextMenuContentElements
            {
                RasterImageControlDataKind = currentRasterImageControlDataKindUnderMouse,
                ContextMenuItemBaseViewModels = menuItemsCdDefaultArea
            };
            CurrentControlDataTypedContextMenuContentElements_CdDefaultArea =
                UpdateRasterImageControlDataKindDependentElements(CurrentControlDataTypedContextMenuContentElements_CdDefaultArea);
        }

        /// <summary>
        /// This returns either the input instance unchanged or a new supplier-specific container
        /// with the items regrouped.
        /// </summary>
        private ControlDataTypedContextMenuContentElements UpdateRasterImageControlDataKindDependentElements(ControlDataTypedContextMenuContentElements controlDataTypedContextMenuContentElements)
        {
            switch (controlDataTypedContextMenuContentElements.RasterImageControlDataKind)
            {
                // Items are split into four groups: additional CAL items, supplier entries with
                // key up to 25, supplier entries with key above 25, and standard items after a
                // leading separator.
                // case RasterImageControlDataKind.FournisseurArea: (other version)
                // {
                    // // Copy Additional CAL to new menu to update
                    // var currentCdAreaContextMenuItemsFournisseurPart1 =
                        // controlDataTypedContextMenuContentElements.ContextMenuItemBaseViewModels
                            // .OfType<ContextMenuFournisseurAdditionalCALViewModel>().ToList();

                    // // The boundary is inclusive. A key of 25 lands in part 2, and a key of 26
                    // // lands in part 3.
                    // var currentCdAreaContextMenuItemsFournisseurPart2 =
                        // controlDataTypedContextMenuContentElements.ContextMenuItemBaseViewModels.OfType<ContextMenuRepositoryItemViewModel>().Where(
                            // d => d.Repository is ITableItemFournisseurIndexViewModel fournisseur && fournisseur.Key.Key <= 25).ToList();

                    // var currentCdAreaContextMenuItemsFournisseurPart3 =
                        // controlDataTypedContextMenuContentElements.ContextMenuItemBaseViewModels.OfType<ContextMenuRepositoryItemViewModel>().Where(
                            // d => d.Repository is ITableItemFournisseurIndexViewModel fournisseur && fournisseur.Key.Key > 25).ToList();

                    // // Part 4 always starts with a separator, even when no standard items follow
                    // // it.
                    // var currentCdAreaContextMenuItemsFournisseurPart4 =
                        // new List<ContextMenuItemBaseViewModel>
                        // {
                            // new ContextMenuItemSeparatorViewModel()
                        // };
                    // currentCdAreaContextMenuItemsFournisseurPart4.AddRange(controlDataTypedContextMenuContentElements
                        // .ContextMenuItemBaseViewModels.OfType<ContextMenuItemStandardViewModel>().ToList());
                    // // When the last standard item is the open-table interaction, a separator is
                    // // put just before it. For example, with a count of 4 the separator is inserted
                    // // at index 3, so the open-table item moves to index 4.
                    // if (currentCdAreaContextMenuItemsFournisseurPart4.LastOrDefault() is
                        // ContextMenuOpenTableInteractionViewModel)
                    // {
                        // currentCdAreaContextMenuItemsFournisseurPart4.Insert(
                            // currentCdAreaContextMenuItemsFournisseurPart4.Count - 1,
                            // new ContextMenuItemSeparatorViewModel());
                    // }

                    // return new ControlDataTypedContextMenuContentElementsFournisseur
                    // {
                        // CurrentCdAreaContextMenuItemsFournisseurPart1 = currentCdAreaContextMenuItemsFournisseurPart1,
                        // CurrentCdAreaContextMenuItemsFournisseurPart2 = currentCdAreaContextMenuItemsFournisseurPart2,
                        // CurrentCdAreaContextMenuItemsFournisseurPart3 = currentCdAreaContextMenuItemsFournisseurPart3,
                        // CurrentCdAreaContextMenuItemsFournisseurPart4 = currentCdAreaContextMenuItemsFournisseurPart4,
                    // };
                // }
                
                // Any kind other than FournisseurArea is passed through as the same instance.
                default:
                    return controlDataTypedContextMenuContentElements;
            }
        }
    }
}
