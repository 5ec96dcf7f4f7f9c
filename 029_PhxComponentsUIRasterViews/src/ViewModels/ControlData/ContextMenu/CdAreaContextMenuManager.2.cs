/*
 * Supplies the commands behind the control data area's context menus: the design row flag, the
 * column header menu (show, hide, lock and user layouts) and the per-item entries built from
 * repository items. Each ribbon command is created on first read of its property and then reused,
 * and it is tied to an execute method and sometimes a can-execute check. Almost every method works
 * through DrawingViewViewModelBase, mostly its StateData, its CdHeaderManagementViewModel and the
 * control data kind under the mouse. The column user layout is kept through IInterProcessData as
 * XML, which CdHeaderItemsLayout parses and stores under a layout kind taken from the current
 * state data. The item factories give every menu entry two commands, one that calls
 * SetGlobalStatusAndStartDrawing and one that calls SetDefaultControlData, both with the item's
 * control data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.State.RowContent;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.Resources.ControlData.ControlDataGroupSelector;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.UI.RasterViews.ViewModels.DrawingTool.Base;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferMultiSystem;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.GroupedShapes;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Sequences;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Shapes;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.StitchFonts;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu
{
    /// <summary>
    /// Is used for the context menu in Pattern view and Product view.
    /// Provides commands for the context menu of the control data column header.
    /// </summary>
    public partial class CdAreaContextMenuManager : ICleanup
    {
        #region SetRowAsDesignRow
        /// <summary>
        /// Enables a selected-rows removal only when state data exists and at least one of its rows
        /// has IsRowSelected set; a missing view model or missing state data gives false before
        /// Rows is touched.
        /// </summary>
        private bool SelectedRowsRemoveCommandCanExecute(object o)
        {
            if (DrawingViewViewModelBase?.StateData == null)
                return false;

            if (false /* DrawingViewViewModelBase.StateData.StateKind == StateKind.EditShape (other version) */ ||
                false /* DrawingViewViewModelBase.StateData.StateKind == StateKind.NewShape (other version) */ ||
                false /* DrawingViewViewModelBase.StateData.StateKind == StateKind.Appearance (other version) */)
            {
                return false;
            }

            var selectedRows = DrawingViewViewModelBase.StateData.Rows.Where(d => d.IsRowSelected).ToArray();
            return selectedRows.Any();
        }

        /// <summary>
        /// Built on first read with its execute and can-execute methods and a translation key and
        /// small image key, then the same instance is returned on every later read.
        /// </summary>
        public ActionRibbonCommand SetAsDesignRowCommand
        {
            get
            {
                setAsDesignRowCommand ??= new ActionRibbonCommand(SetAsDesignRowCommandExecute,
                    SetAsDesignRowCommandCanExecute)
                {
                    LabelTranslationKey = "SymbolView_MenuItem_CdYcsRowNumberVisualSetAsDesignRow",
                    ImageSourceSmallKey = "ShowDesignRows16",
                };
                return setAsDesignRowCommand;
            }
        }

        /// <summary>
        /// Built once like SetAsDesignRowCommand; it runs the same drawing tool path, but with the
        /// design row flag cleared instead of set.
        /// </summary>
        public ActionRibbonCommand RemoveDesignRowFlagCommand
        {
            get
            {
                removeDesignRowFlagCommand ??= new ActionRibbonCommand(
                    RemoveDesignRowFlagCommandExecute,
                    RemoveDesignRowFlagCommandCanExecute)
                {
                    LabelTranslationKey = "SymbolView_MenuItem_CdYcsRowNumberVisualRemoveDesignRowFlag",
                    ImageSourceSmallKey = "ShowTechnicalRows16",
                };
                return removeDesignRowFlagCommand;
            }
        }

        /// <summary>
        /// Offered only when the current state data implements IModuleStateData; a null view model
        /// or null state data makes the type test false, so the item is disabled.
        /// </summary>
        private bool SetAsDesignRowCommandCanExecute(object o) =>
            DrawingViewViewModelBase?.StateData is IModuleStateData;

        private bool RemoveDesignRowFlagCommandCanExecute(object o) =>
            DrawingViewViewModelBase?.StateData is IModuleStateData;

        /// <summary>
        /// Fetches the CD options from the dependency injection factory, sets its design row flag
        /// to true and then starts the CD area drawing tool, so the flag is set before the tool
        /// starts.
        /// </summary>
        private void SetAsDesignRowCommandExecute()
        {
            IDrawingAttributeCdOptions drawingAttributeCdOptions =
                DependencyInjectionFactory.GetInstance<IDrawingAttributeCdOptions>();
            drawingAttributeCdOptions.RowDataAttributeIsDesignRow = true;

            // The attribute must be registered before StartCdAreaDrawingTool runs, so that the
            // tool starts with this flag.
            // GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.RowDataAttribute, drawingAttributeCdOptions); (other version: no row data attribute kind here)

            //Start drawing tool
            StartCdAreaDrawingTool();
        }

        /// <summary>
        /// Mirror of SetAsDesignRowCommandExecute: the same options interface is fetched, but the
        /// flag is set to false before the drawing tool is started.
        /// </summary>
        private void RemoveDesignRowFlagCommandExecute()
        {
            IDrawingAttributeCdOptions drawingAttributeCdOptions =
                DependencyInjectionFactory.GetInstance<IDrawingAttributeCdOptions>();
            drawingAttributeCdOptions.RowDataAttributeIsDesignRow = false;

            // GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.RowDataAttribute, drawingAttributeCdOptions); (other version: no row data attribute kind here)

            //Start drawing tool
            StartCdAreaDrawingTool();
        }
        #endregion SetRowAsDesignRow

        #region ControlDataHeaderCommands

        /// <summary>
        /// Its can-execute check disables the item while the selector popup is already open, so a
        /// second popup can't be asked for from the menu.
        /// </summary>
        public ActionRibbonCommand OpenControlColumnSelectorCommand
        {
            get
            {
                openControlColumnSelectorCommand ??= new ActionRibbonCommand(OpenControlColumnSelectorCommandExecute,
                    OpenControlColumnSelectorCommandCanExecute)
                {
                    LabelTranslationKey = "SymbolView_ControlDataHeader_MenuItemShowControlDataSelector",
                };
                return openControlColumnSelectorCommand;
            }
        }

        /// <summary>
        /// Built without a can-execute method, so the item is always enabled; the execute method
        /// reaches CdHeaderManagementViewModel without a null check.
        /// </summary>
        public ActionRibbonCommand ExpandUsedControlDataColumnsCommand
        {
            get
            {
                expandUsedControlDataColumnsCommand ??= new ActionRibbonCommand(
                    ExpandUsedControlDataColumnsCommandExecute)
                {
                    LabelTranslationKey = "SymbolView_ControlDataHeader_MenuItemShowOnlyUsedControlData",
                };
                return expandUsedControlDataColumnsCommand;
            }
        }

        public ActionRibbonCommand ExpandAllControlColumnsCommand
        {
            get
            {
                expandAllControlColumnsCommand ??= new ActionRibbonCommand(ExpandAllControlColumnsCommandExecute)
                {
                    LabelTranslationKey = "SymbolView_ControlDataHeader_MenuItemShowAllControlData",
                };
                return expandAllControlColumnsCommand;
            }
        }
        public ActionRibbonCommand CollapseAllControlColumnsCommand
        {
            get
            {
                collapseAllControlColumnsCommand ??= new ActionRibbonCommand(
                    CollapseAllControlColumnsCommandExecute)
                {
                    LabelTranslationKey = "SymbolView_ControlDataHeader_MenuItemHideAll",
                };
                return collapseAllControlColumnsCommand;
            }
        }

        /// <summary>
        /// Loads the stored column layout for the current layout kind, or falls back to showing
        /// only the used control data when no stored layout exists.
        /// </summary>
        public ActionRibbonCommand LoadControlColumnUserLayoutCommand
        {
            get
            {
                loadControlColumnUserLayoutCommand ??= new ActionRibbonCommand(LoadControlColumnUserLayoutCommandExecute)
                {
                    LabelTranslationKey = "ViewControlDataColumnSelection_Load",
                };
                return loadControlColumnUserLayoutCommand;
            }
        }

        /// <summary>
        /// Although the property is named Lock, it runs the toggle method, and its can-execute
        /// check also pushes the current lock state into the menu item's check mark.
        /// </summary>
        public ActionRibbonCommand LockThisControlColumnCommand
        {
            get
            {
                lockThisControlColumnCommand ??= new ActionRibbonCommand(ToggleThisControlColumnLockCommandExecute,
                    ToggleThisControlColumnLockCommandCanExecute)
                {
                    LabelTranslationKey = "SymbolView_ControlDataHeader_MenuItemFixThisControlData",
                };
                return lockThisControlColumnCommand;
            }
        }

        public ActionRibbonCommand CollapseThisControlColumnCommand
        {
            get
            {
                collapseThisControlColumnCommand ??= new ActionRibbonCommand(
                    CollapseThisControlColumnCommandExecute,
                    CollapseThisControlColumnCommandCanExecute)
                {
                    LabelTranslationKey = "SymbolView_ControlDataHeader_MenuItemHideThisControlData",
                };
                return collapseThisControlColumnCommand;
            }
        }

        public ActionRibbonCommand CollapseControlColumnGroupCommand
        {
            get
            {
                collapseControlColumnGroupCommand ??= new ActionRibbonCommand(
                    CollapseControlColumnGroupCommandExecute)
                {
                    LabelTranslationKey = "SymbolView_ControlDataHeader_MenuItemHideControlDataGroup",
                };
                return collapseControlColumnGroupCommand;
            }
        }

        public ActionRibbonCommand ResetControlColumnUserLayoutCommand
        {
            get
            {
                resetControlColumnUserLayoutCommand ??= new ActionRibbonCommand(
                    ResetControlColumnsUserLayoutCommandExecute)
                {
                    LabelTranslationKey = "ViewControlDataColumnSelection_Reset",
                };
                return resetControlColumnUserLayoutCommand;
            }
        }

        public ActionRibbonCommand SaveControlColumnUserLayoutCommand
        {
            get
            {
                saveControlColumnUserLayoutCommand ??= new ActionRibbonCommand(
                    SaveControlColumnsUserLayoutCommandExecute)
                {
                    LabelTranslationKey = "ViewControlDataColumnSelection_Save",
                };
                return saveControlColumnUserLayoutCommand;
            }
        }

        /// <summary>
        /// The selector controller is built on the first call with the header management view model
        /// current at that moment and is kept in a field for later calls. The popup is shown only
        /// when not already open, at the mouse position read relative to the main window and then
        /// converted to screen coordinates by PointToScreen.
        /// </summary>
        private void OpenControlColumnSelectorCommandExecute()
        {
            controlDataGroupSelector ??=
                new ControlDataGroupSelectorController(DrawingViewViewModelBase.CdHeaderManagementViewModel);
            if (controlDataGroupSelector.IsPopupOpened == false)
            {
                var mainWindow = Application.Current.MainWindow;
                var mousePositionOnPopup = mainWindow.PointToScreen(Mouse.GetPosition(mainWindow));
                controlDataGroupSelector.Show(mousePositionOnPopup);
            }
        }

        private void ExpandUsedControlDataColumnsCommandExecute()
        {
            DrawingViewViewModelBase.CdHeaderManagementViewModel.ShowUsedOnlyControlData();
        }

        private void ExpandAllControlColumnsCommandExecute()
        {
            DrawingViewViewModelBase.CdHeaderManagementViewModel.ShowAll();
        }

        /// <summary>
        /// Passes a one-element array holding only PersistentControlDataKind, so after this call
        /// that single column stays visible and every other control data column is hidden.
        /// </summary>
        private void CollapseAllControlColumnsCommandExecute()
        {
            DrawingViewViewModelBase.SetVisibleControlData(
                new[] { DrawingViewViewModelBase.PersistentControlDataKind });
        }

        /// <summary>
        /// Reads the stored layout XML through IInterProcessData and parses it; the result may be
        /// null, which the branch below treats like a layout without an entry for this kind. The
        /// layout kind depends on the current state data, so the same stored XML can hold separate
        /// column sets for different views. Example: if an entry exists only for one kind and the
        /// state data maps to another, ShowUsedOnlyControlData runs instead.
        /// </summary>
        private void LoadControlColumnUserLayoutCommandExecute()
        {
            var interProcessComm = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            var controlColumnUserLayoutV2 =
                CdHeaderItemsLayout.Parse(interProcessComm.GetControlColumnUserLayoutV2());
            var layoutKind = CdHeaderItemsLayout.GetHeaderItemsLayoutKind(DrawingViewViewModelBase.StateData);
            if (controlColumnUserLayoutV2 != null && controlColumnUserLayoutV2.HasLayout(layoutKind))
            {
                // The stored kinds are applied in the order the layout returns them, as the full
                // set of visible control data.
                List<RasterImageControlDataKind> layout = controlColumnUserLayoutV2.GetLayout(layoutKind).ToList();
                DrawingViewViewModelBase.SetVisibleControlData(layout.ToArray());
            }
            else
            {
                DrawingViewViewModelBase.CdHeaderManagementViewModel.ShowUsedOnlyControlData();
            }
        }

        /// <summary>
        /// Toggles the lock of whatever control data kind is under the mouse when the command runs;
        /// the can-execute check below keeps the item disabled when there is no kind under the
        /// mouse.
        /// </summary>
        protected void ToggleThisControlColumnLockCommandExecute()
        {
            DrawingViewViewModelBase.CdHeaderManagementViewModel.ToggleCdHeaderItemLock(
                DrawingViewViewModelBase.CurrentRasterImageControlDataKindUnderMouse);
        }

        /// <summary>
        /// Returns true only when the header view model exists, a control data kind is under the
        /// mouse and the parameter is an ICheckableCommandParameter. In that case it also sets
        /// IsChecked to the item's current lock state and marks the parameter handled, so the menu
        /// shows a check mark on locked columns. In every other case it returns false and leaves
        /// the parameter unchanged.
        /// </summary>
        private bool ToggleThisControlColumnLockCommandCanExecute(object o)
        {
            if (DrawingViewViewModelBase?.CdHeaderManagementViewModel != null)
            {
                if (DrawingViewViewModelBase.CurrentRasterImageControlDataKindUnderMouse.HasValue &&
                    o is ICheckableCommandParameter parameter)
                {
                    var isLocked = DrawingViewViewModelBase.CdHeaderManagementViewModel.IsHeaderItemLocked(
                        DrawingViewViewModelBase.CurrentRasterImageControlDataKindUnderMouse.Value);
                    parameter.IsChecked = isLocked;
                    parameter.Handled = true;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Does nothing when no control data kind is under the mouse; the can-execute check always
        /// returns true, so this HasValue test is the only guard before the cast.
        /// </summary>
        private void CollapseThisControlColumnCommandExecute()
        {
            if (DrawingViewViewModelBase.CurrentRasterImageControlDataKindUnderMouse.HasValue)
            {
                DrawingViewViewModelBase.CdHeaderManagementViewModel.HideHeaderItem(
                    (RasterImageControlDataKind)DrawingViewViewModelBase.CurrentRasterImageControlDataKindUnderMouse);
            }
        }

        /// <summary>
        /// Maps the kind under the mouse to its control data group with ControlDataKindHelper and
        /// hides that whole group, not just the one column; with no kind under the mouse nothing
        /// happens.
        /// </summary>
        private void CollapseControlColumnGroupCommandExecute()
        {
            if (DrawingViewViewModelBase.CurrentRasterImageControlDataKindUnderMouse.HasValue)
            {
                var groupKind =
                    ControlDataKindHelper
                        .GetControlDataGroupKindOfControlDataKind(DrawingViewViewModelBase
                            .CurrentRasterImageControlDataKindUnderMouse!.Value);
                DrawingViewViewModelBase.CdHeaderManagementViewModel.HideGroup(groupKind);
            }
        }

        /// <summary>
        /// Starts from the stored layout, or an empty one when parsing gives null, and resets only
        /// the entry for the current layout kind, so entries for other kinds are kept. When the
        /// layout's string form is empty, null is stored instead of parsing an empty string into an
        /// XElement.
        /// </summary>
        private void ResetControlColumnsUserLayoutCommandExecute()
        {
            var inter = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            var currentLayout = CdHeaderItemsLayout.Parse(inter.GetControlColumnUserLayoutV2()) ??
                                new CdHeaderItemsLayout();
            var layoutKind = CdHeaderItemsLayout.GetHeaderItemsLayoutKind(DrawingViewViewModelBase.StateData);
            currentLayout.ResetLayout(layoutKind);
            if (!string.IsNullOrEmpty(currentLayout.ToString()))
                inter.SetControlColumnUserLayoutV2(System.Xml.Linq.XElement.Parse(currentLayout.ToString()));
            else
                inter.SetControlColumnUserLayoutV2(null);

            // The reload goes through the same branch as the load command, so if no entry for this
            // kind remains, ShowUsedOnlyControlData decides which columns are shown.
            LoadControlColumnUserLayoutCommandExecute(); // To get default layout for this header
        }

        /// <summary>
        /// Merges into the stored layout instead of replacing it: only the entry for the current
        /// layout kind is overwritten, from the kinds of the header items that are non-null and
        /// visible, in their collection order. Example: with three visible items and one hidden
        /// item, three kinds are stored for this layout kind, and the entries for other kinds stay
        /// as they were.
        /// </summary>
        private void SaveControlColumnsUserLayoutCommandExecute()
        {
            var inter = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            var currentLayout = CdHeaderItemsLayout.Parse(inter.GetControlColumnUserLayoutV2()) ??
                                new CdHeaderItemsLayout();
            var layoutKind = CdHeaderItemsLayout.GetHeaderItemsLayoutKind(DrawingViewViewModelBase.StateData);
            currentLayout.SetLayout(layoutKind,
                DrawingViewViewModelBase.CdHeaderManagementViewModel.CdHeaderItemViewModels
                    .Where(cdHeaderItemViewModel => cdHeaderItemViewModel != null && cdHeaderItemViewModel.IsVisible)
                    .Select(d => d.RasterImageControlDataKind)
                    .ToList());
            inter.SetControlColumnUserLayoutV2(System.Xml.Linq.XElement.Parse(currentLayout.ToString()));
        }

        #endregion ControlDataHeaderCommands

        /// <summary>
        /// Enabled while no selector exists yet, because a null controller gives a null
        /// IsPopupOpened, which is not equal to true; disabled only while the popup is open.
        /// </summary>
        private bool OpenControlColumnSelectorCommandCanExecute(object o)
        {
            return controlDataGroupSelector?.IsPopupOpened != true;
        }

        /// <summary>
        /// Always enabled; the execute method itself returns without effect when no kind is under
        /// the mouse.
        /// </summary>
        private bool CollapseThisControlColumnCommandCanExecute(object o)
        {
            return true;
        }
        /// <summary>
        /// Create a context menu item view model for a given <paramref name="localKnittingElementBaseItemViewModelBase"/>
        /// </summary>
        internal ContextMenuRepositoryItemViewModel CreateContextMenuItemsOfKnittingElementBasedRepositoryItems(
            IKnittingElementViewModelBase localKnittingElementBaseItemViewModelBase,
            ControlDataKind kind,
            IControlDataBaseRw controlData)
        {
            // The created object is a ContextMenuItemKnittingElementViewModelBase, which must
            // convert to the declared return type. Both lambdas capture kind and controlData, so
            // each command acts on the values passed to this call, whenever the menu item is later
            // clicked.
            var contextMenuItem = new ContextMenuItemKnittingElementViewModelBase(kind, localKnittingElementBaseItemViewModelBase)
            {
                ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
                {
                    // Sets the global drawing status for this kind and control data and starts
                    // drawing in the CD area.
                    SetGlobalStatusAndStartDrawing(kind, controlData);
                }),

                ContextMenuCdDefaultAreaActiveItemCommand = new ActionCommand(() =>
                {
                    // Applies this item's control data as the default instead of starting a
                    // drawing tool.
                    SetDefaultControlData(controlData);
                })
            };
            return contextMenuItem;
        }

        /// <summary>
        /// Create a context menu item view model for a given repository <paramref name="repositoryItem"/>.
        /// </summary>
        /// <param name="repositoryItem">Selected item from repository.</param>
        /// <param name="kind">Control data kind of the <paramref name="repositoryItem"/></param>
        /// <param name="controlData">Pattern data of the <paramref name="repositoryItem"/></param>
        internal ContextMenuRepositoryItemViewModel CreateContextMenuItemViewModelOfRepositoryItem(
            IRepositoryItem repositoryItem,
            ControlDataKind kind,
            IControlDataBaseRw controlData)
        {
            // Simplest repository overload: only the two commands are set, and the item carries no
            // value delegates and no extra command.
            var contextMenuItem = new ContextMenuRepositoryItemViewModel(kind, repositoryItem)
            {
                ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
                {
                    SetGlobalStatusAndStartDrawing(kind, controlData);
                }),

                ContextMenuCdDefaultAreaActiveItemCommand = new ActionCommand(() =>
                {
                    SetDefaultControlData(controlData);
                })
            };
            return contextMenuItem;
        }

        /// <summary>
        /// Create a context menu item view model for a given repository <paramref name="repositoryItem"/>.
        /// </summary>
        /// <param name="repositoryItem">Selected item from repository.</param>
        /// <param name="kind">Control data kind of the <paramref name="repositoryItem"/></param>
        /// <param name="controlData">Pattern data of the <paramref name="repositoryItem"/></param>
        /// <param name="setValue">Action to trigger on set value</param>
        internal ContextMenuRepositoryItemViewModel CreateContextMenuItemViewModelOfRepositoryItem(
            IRepositoryItem repositoryItem,
            ControlDataKind kind,
            IControlDataBaseRw controlData,
            Action<IRepositoryBindingBase, object> setValue,
            Func<IRepositoryBindingBase, object> getValue)
        {
            // Same two commands as the simpler overload, plus the value delegates stored on the
            // item so it can write and read a value through an IRepositoryBindingBase; both
            // delegates are stored as passed, null included.
            var contextMenuItem = new ContextMenuRepositoryItemViewModel(kind, repositoryItem)
            {
                ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
                {
                    SetGlobalStatusAndStartDrawing(kind, controlData);
                }),

                ContextMenuCdDefaultAreaActiveItemCommand = new ActionCommand(() =>
                {
                    SetDefaultControlData(controlData);
                }),
                SetValue = setValue,
                GetValue = getValue
            };
            return contextMenuItem;
        }

        /// <summary>
        /// Create a context menu item view model for a given repository <paramref name="repositoryItem"/>.
        /// </summary>
        /// <param name="repositoryItem">Selected item from repository.</param>
        /// <param name="kind">Control data kind of the <paramref name="repositoryItem"/>.</param>
        /// <param name="controlData">Pattern data of the <paramref name="repositoryItem"/>.</param>
        internal ContextMenuRepositoryItemViewModel CreateContextMenuItemViewModelOfRepositoryItem(
            IRepositoryItem repositoryItem,
            ControlDataKind kind,
            IControlDataBaseRw controlData,
            ActionCommand additionalCommand,
            string additionalCommandIconResource)
        {
            // Same two commands, plus an extra command and the resource key of its icon, both
            // stored on the item exactly as passed.
            var contextMenuItem = new ContextMenuRepositoryItemViewModel(kind, repositoryItem)
            {
                ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
                {
                    SetGlobalStatusAndStartDrawing(kind, controlData);
                }),

                ContextMenuCdDefaultAreaActiveItemCommand = new ActionCommand(() =>
                {
                    SetDefaultControlData(controlData);
                }),

                AdditionalCommand = additionalCommand,
                AdditionalCommandIconResource = additionalCommandIconResource
            };
            return contextMenuItem;
        }

        /// <summary>
        /// Create a context menu item view model for a given repository <paramref name="repositoryItem"/>.
        /// </summary>
        /// <param name="controlDataKind">Kind of the <paramref name="repositoryItem"/></param>
        /// <param name="repositoryItem">related ControlDataTransferMultiSystemViewModel</param>
        internal ContextMenuMultiSystemItemViewModel CreateContextMenuMultiSystemItemViewModel(
            ControlDataKind controlDataKind, IRepositoryItem repositoryItem)
        {
            // IsOversizedMenuItem is set to false here, so items from this factory are never shown
            // as oversized.
            var multiSystemVmItem = new ContextMenuMultiSystemItemViewModel(controlDataKind, repositoryItem)
            {
                IsOversizedMenuItem =
                    false /* ((IControlDataItemTransferMultiSystemViewModel)repositoryItem)
                    ?.TransferMultiSystemInstruction ==
                    IControlDataEnums.TransferMultiSystem.ResizeToOtherSystemFitSmaller (other version) */
            };
            // The commands are set after the item exists: their lambdas read it.
            multiSystemVmItem.ContextMenuCdAreaActiveItemCommand =
                    new ActionCommand(() =>
                    {
                        // ControlDataMultiSystem is read from the item each time the command runs,
                        // not when the command is created, so the value current at click time is
                        // used.
                        SetGlobalStatusAndStartDrawing(controlDataKind,
                            multiSystemVmItem.ControlDataMultiSystem);
                    });
            multiSystemVmItem.ContextMenuCdDefaultAreaActiveItemCommand = new ActionCommand(
                    () =>
                    {
                        // Like the drawing command, this reads ControlDataMultiSystem when it is
                        // invoked, so it always matches the drawing command for the same item.
                        SetDefaultControlData(multiSystemVmItem.ControlDataMultiSystem);
                    });
            return multiSystemVmItem;
        }
    }
}
