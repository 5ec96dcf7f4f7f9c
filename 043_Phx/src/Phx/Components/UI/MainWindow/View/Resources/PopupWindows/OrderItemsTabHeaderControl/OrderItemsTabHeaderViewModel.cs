/*
 * Backs a popup that belongs to an order tab header. It holds the single pattern the header stands
 * for and exposes ribbon commands that act either on a single pattern or on one of its pending
 * forms, and each command receives its target as the command parameter. All commands are built
 * once: ShowDesignViewCommand in the constructor, and the rest in InitCommands. Each command pairs
 * an _Executed handler with an optional _CanExecute predicate, which mostly tests for null and for
 * a file-exists or technic-state flag. The handlers hand the real work to the single pattern,
 * technic and view manager services reached through ApplicationService. Several handlers then call
 * OrderItemsTabHeaderController.Close(), and the mouse and context-menu handlers share
 * isContextMenuOpened so that the popup stays open while its context menu is shown.
 */
using System;
using System.Linq;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Dialogs.Pattern.NewSinglePattern;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.PendingForm;

namespace Phx.Components.UI.MainWindow.View.Resources.PopupWindows.OrderItemsTabHeaderControl
{
    internal class OrderItemsTabHeaderViewModel : ViewModelBase
    {
        /// <summary>
        /// Expression-bodied, so every read asks DependencyInjectionFactory for the instance again
        /// instead of caching it; each handler below reaches its services through this property.
        /// </summary>
        public IApplicationService ApplicationService => DependencyInjectionFactory.GetInstance<IApplicationService>();

        public ActionRibbonCommand<ISinglePatternDataViewModel> CreateNewSinglePatternCommand { get; private set; }

        /// <summary>
        /// Built in InitCommands with CanExecuteHasTechnicState, so it is enabled only for a
        /// pattern flagged HasTechnicState while no technic process is running.
        /// </summary>
        public ActionRibbonCommand<ISinglePatternDataViewModel> CreateSintralFromTechnicStateCommand { get; set; }

        public ActionRibbonCommand<ISinglePatternDataViewModel> DuplicateSinglePatternWithoutShapeCommand { get; private set; }

        public ActionRibbonCommand<ISinglePatternDataViewModel> DuplicateSinglePatternCommand { get; private set; }

        public ActionRibbonCommand<ISinglePatternDataViewModel> ExportMachineDataCommand { get; set; }

        public bool IsMouseOver { get; set; }

        public ActionRibbonCommand<IPendingFormDataViewModel> OpenLineShapeCommand { get; private set; }
        public ActionRibbonCommand<IPendingFormDataViewModel> RemovePendingFormCommand { get; private set; }
        public ActionRibbonCommand<ISinglePatternDataViewModel> RemoveSinglePatternCommand { get; private set; }

        public ActionRibbonCommand<ISinglePatternDataViewModel> RemoveSintralCommand { get; set; }

        public ActionRibbonCommand<ISinglePatternDataViewModel> RemoveAllSintralCommand { get; set; }

        public ActionRibbonCommand<ISinglePatternDataViewModel> RemoveTechnicStateCommand { get; set; }

        public ActionRibbonCommand<ISinglePatternDataViewModel> RemoveAllTechnicStatesCommand { get; set; }

        /// <summary>
        /// Get-only, so it can only be assigned in the constructor; unlike the other commands it is
        /// not created in InitCommands.
        /// </summary>
        public ActionRibbonCommand<ISinglePatternDataViewModel> ShowDesignViewCommand { get; }

        public ActionRibbonCommand<ISinglePatternDataViewModel> ShowJacquardCommand { get; set; }

        public ActionRibbonCommand<ISinglePatternDataViewModel> ShowSetupCommand { get; set; }

        public ActionRibbonCommand<ISinglePatternDataViewModel> ShowSintralCommand { get; private set; }

        public ActionRibbonCommand<ISinglePatternDataViewModel> ShowTechnicSymbolViewCommand { get; private set; }

        public ActionRibbonCommand<ISinglePatternDataViewModel> ShowWktCommand { get; set; }

        /// <summary>
        /// The pattern this header belongs to; ShowDesignViewCommand compares its parameter against
        /// this value to refuse reopening the header's own pattern.
        /// </summary>
        public ISinglePatternDataViewModel SinglePatternDataViewModel
        {
            get => singlePatternDataViewModel;
            set
            {
                // The interface type has no overloaded operator, so this is a reference
                // comparison: assigning the same instance again raises no change notification.
                if (singlePatternDataViewModel == value)
                {
                    return;
                }

                singlePatternDataViewModel = value;
                OnAutoPropertyChanged();
            }
        }

        public ActionRibbonCommand<ISinglePatternDataViewModel> StartSintralCheckCommand { get; set; }

        /// <summary>
        /// Set by the context-menu opening and closing handlers and read only by OnMouseLeave, so
        /// mouse-leave and context-menu state stay consistent only if all three handlers are wired
        /// to the same view.
        /// </summary>
        private bool isContextMenuOpened;

        private ISinglePatternDataViewModel singlePatternDataViewModel;

        public OrderItemsTabHeaderViewModel(ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            // Goes through the property setter, so the change notification fires during
            // construction as well.
            SinglePatternDataViewModel = singlePatternDataViewModel;

            ShowDesignViewCommand = new ActionRibbonCommand<ISinglePatternDataViewModel>(ShowDesignViewCommand_Executed,
                ShowDesignViewCommand_CanExecute);

            // Runs after ShowDesignViewCommand is assigned; the order between the two does not
            // matter, since neither refers to the other.
            InitCommands();
        }

        public void OnContextMenuClosing(object sender, RoutedEventArgs e) 
        {
            isContextMenuOpened = false;
        }

        public void OnContextMenuOpening(object sender, RoutedEventArgs e) 
        {
            isContextMenuOpened = true;
        }

        /// <summary>
        /// Moving the pointer from the header onto its own context menu raises a leave event; the
        /// flag check keeps the popup from closing underneath the open menu.
        /// </summary>
        public void OnMouseLeave(object sender, RoutedEventArgs e)
        {
            if (isContextMenuOpened)
            {
                return;
            }

            OrderItemsTabHeaderController.Close();
        }

        /// <summary>
        /// Tests the HasTechnicState flag, whereas RemoveTechnicStateCommand_CanExecute tests
        /// TechnicState for null. Both also require that no technic process is in progress, so
        /// starting a process disables these commands until it ends.
        /// </summary>
        private bool CanExecuteHasTechnicState(ISinglePatternDataViewModel currentSinglePatternDataViewModel) 
        {
            return  currentSinglePatternDataViewModel              != null && currentSinglePatternDataViewModel.HasTechnicState   &&
                    !ApplicationService.TechnicService.IsTechnicProcessInProgress;
        }

        private void CreateNewSinglePatternCommand_Executed(ISinglePatternDataViewModel currentSinglePatternDataViewModel)
        {
            // Closes the popup before the modal dialog is shown, so the dialog opens on the main
            // window without the popup still up.
            OrderItemsTabHeaderController.Close();

            INewSinglePatternDialog newSinglePatternDialog = DependencyInjectionFactory.GetInstance<INewSinglePatternDialog>();
            // The new pattern is created in the same order as the pattern the command was invoked
            // on.
            newSinglePatternDialog.Init(currentSinglePatternDataViewModel.OrderDataViewModel, Key16.Empty);
            newSinglePatternDialog.DoModal(Application.Current.MainWindow);

            // Runs once DoModal returns, so the dialog's resources are released after the user has
            // finished with it.
            newSinglePatternDialog.Cleanup();
        }

        private void CreateSintralFromTechnicStateCommand_Executed(ISinglePatternDataViewModel currentSinglePatternDataViewModel)
        {
            if (currentSinglePatternDataViewModel == null)
            {
                return;
            }

            // Wait blocks the calling thread until the task from BeginCreateSintral completes. The
            // handler therefore returns only after creation has finished, and a failure in the
            // task is rethrown here wrapped in an AggregateException.
            ApplicationService.TechnicService.BeginCreateSintral(currentSinglePatternDataViewModel).Wait();
        }

        private void DuplicateSinglePatternCommand_Executed(ISinglePatternDataViewModel currentSinglePatternDataViewModel)
        {
            // The second argument is passed as false;
            // DuplicateSinglePatternWithoutShapeCommand_Executed calls a separate service method
            // instead of this overload.
            ApplicationService.SinglePatternService.DuplicateSinglePattern(currentSinglePatternDataViewModel, false);

            OrderItemsTabHeaderController.Close();
        }

        /// <summary>
        /// Unlike the duplicate-with-shape command, the copy's shapes (pending forms) are detached.
        /// </summary>
        private void DuplicateSinglePatternWithoutShapeCommand_Executed(ISinglePatternDataViewModel currentSinglePatternDataViewModel)
        {
            ApplicationService.SinglePatternService.DuplicateSinglePatternWithoutShape(currentSinglePatternDataViewModel);

            OrderItemsTabHeaderController.Close();
        }

        /// <summary>
        /// Shares its rule with the show, check and remove Sintral commands: export is offered only
        /// when a Sintral file exists for the pattern.
        /// </summary>
        private bool ExportMachineDataCommand_CanExecute(ISinglePatternDataViewModel currentSinglePatternDataViewModel)
        {
            return currentSinglePatternDataViewModel != null && currentSinglePatternDataViewModel.KnitProgramDataViewModel.IsSintralFileExist;
        }

        private void ExportMachineDataCommand_Executed(ISinglePatternDataViewModel currentSinglePatternDataViewModel)
        {
            // Execute can also be reached without CanExecute being consulted, so the null check is
            // repeated here.
            if (currentSinglePatternDataViewModel == null)
            {
                return;
            }

            ApplicationService.SinglePatternService.ExportMachineData(currentSinglePatternDataViewModel);
        }

        /// <summary>
        /// Each command gets a translation key for its label and, for most, an image key; commands
        /// built without a CanExecute delegate carry no enabling rule from this class. The label
        /// and image values are resource keys, not display text.
        /// </summary>
        private void InitCommands()
        {
            RemoveTechnicStateCommand = new ActionRibbonCommand<ISinglePatternDataViewModel>(RemoveTechnicStateCommand_Executed,
                RemoveTechnicStateCommand_CanExecute)
            {
                LabelTranslationKey    = "RegionManagementDialog_DeleteTechnicState",
                ImageSourceSmallKey    = "Delete16",
            };

            // Reuses RemoveTechnicStateCommand_CanExecute, so removing all technic states of the
            // order is enabled only when the pattern the command is invoked on has a technic state
            // itself.
            RemoveAllTechnicStatesCommand = new ActionRibbonCommand<ISinglePatternDataViewModel>(RemoveAllTechnicStatesCommand_Executed,
                RemoveTechnicStateCommand_CanExecute)
            {
                LabelTranslationKey    = "RegionManagementDialog_DeleteAllTechnicStates",
                ImageSourceSmallKey    = "Delete16",
            };

            ShowTechnicSymbolViewCommand = new ActionRibbonCommand<ISinglePatternDataViewModel>(ShowTechnicSymbolViewCommand_Executed)
            {
                LabelTranslationKey    = "RegionManagementDialog_ShowSymbolViewTechnic",
                ImageSourceSmallKey    = "SymbolViewTech16",
            };

            CreateNewSinglePatternCommand = new ActionRibbonCommand<ISinglePatternDataViewModel>(CreateNewSinglePatternCommand_Executed)
            {
                LabelTranslationKey    = "NewRmContextMenu",
                ImageSourceSmallKey    = "NewRegion16",
            };

            DuplicateSinglePatternWithoutShapeCommand = new ActionRibbonCommand<ISinglePatternDataViewModel>(DuplicateSinglePatternWithoutShapeCommand_Executed)
            {
                LabelTranslationKey = "OrderManagement_DuplicateSinglePatternCommand",
            };

            DuplicateSinglePatternCommand = new ActionRibbonCommand<ISinglePatternDataViewModel>(DuplicateSinglePatternCommand_Executed)
            {
                LabelTranslationKey    = "DuplicateWithShapeRmContextMenu",
            };

            RemoveSinglePatternCommand = new ActionRibbonCommand<ISinglePatternDataViewModel>(RemoveSinglePatternCommand_Executed)
            {
                LabelTranslationKey    = "DeleteRmContextMenu",
                ImageSourceSmallKey    = "Delete16",
            };

            // This command and RemovePendingFormCommand take a pending form as parameter instead
            // of a single pattern.
            OpenLineShapeCommand = new ActionRibbonCommand<IPendingFormDataViewModel>(OpenLineShapeViewCommand_Executed)
            {
                LabelTranslationKey    = "SingleShapeBox_OpenLineProperties",
                ImageSourceLargeKey          = "ShapeData32_White",
                ImageSourceSmallKey          = "ShapeData16_White",
            };

            RemovePendingFormCommand = new ActionRibbonCommand<IPendingFormDataViewModel>(RemovePendingFormCommand_Executed)
            {
                LabelTranslationKey    = "ShapeListControl_RemoveFromDesignState",
            };

            // Its handler blocks until Sintral creation completes; see
            // CreateSintralFromTechnicStateCommand_Executed.
            CreateSintralFromTechnicStateCommand = new ActionRibbonCommand<ISinglePatternDataViewModel>(CreateSintralFromTechnicStateCommand_Executed, CanExecuteHasTechnicState)
            {
                LabelTranslationKey    = "RegionManagementDialog_CreateSintralFromTechnicState",
                ImageSourceSmallKey          = "GenerateSintralFromTechnicState16",
            };

            ShowSintralCommand = new ActionRibbonCommand<ISinglePatternDataViewModel>(ShowSintralCommand_Executed, ShowSintralCommand_CanExecute)
            {
                LabelTranslationKey    = "RegionManagementDialog_ShowSintral",
                ImageSourceSmallKey          = "ShowSintral16",
            };

            ShowJacquardCommand = new ActionRibbonCommand<ISinglePatternDataViewModel>(ShowJacquardCommand_Executed, ShowJacquardCommand_CanExecute)
            {
                LabelTranslationKey    = "RegionManagementDialog_ShowJacquard",
                ImageSourceSmallKey          = "ShowJacquard16",
            };

            ShowWktCommand = new ActionRibbonCommand<ISinglePatternDataViewModel>(ShowWktCommand_Executed, ShowWktCommand_CanExecute)
            {
                LabelTranslationKey    = "RegionManagementDialog_ShowWkt",
                ImageSourceSmallKey          = "ShowWkt16",
            };

            ShowSetupCommand = new ActionRibbonCommand<ISinglePatternDataViewModel>(ShowSetupCommand_Executed, ShowSetupCommand_CanExecute)
            {
                LabelTranslationKey    = "RegionManagementDialog_ShowSetup",
                ImageSourceSmallKey          = "ShowSetup16",
            };

            ExportMachineDataCommand = new ActionRibbonCommand<ISinglePatternDataViewModel>(ExportMachineDataCommand_Executed, ExportMachineDataCommand_CanExecute)
            {
                LabelTranslationKey    = "RegionManagementDialog_ExportMachineData",
                ImageSourceSmallKey          = "FileSave16",
            };

            StartSintralCheckCommand = new ActionRibbonCommand<ISinglePatternDataViewModel>(StartSintralCheckCommand_Executed, StartSintralCheckCommand_CanExecute)
            {
                LabelTranslationKey    = "RegionManagementDialog_StartSintralCheck",
                ImageSourceSmallKey          = "CheckSintral16",
            };

            RemoveSintralCommand = new ActionRibbonCommand<ISinglePatternDataViewModel>(RemoveSintralCommand_Executed, RemoveSintralCommand_CanExecute)
            {
                LabelTranslationKey    = "RegionManagementDialog_DeleteSintralFiles",
                ImageSourceSmallKey          = "Delete16",
            };
            
            // Reuses RemoveSintralCommand_CanExecute: deleting the Sintral files of the whole
            // order is enabled only if the pattern the command is invoked on has a Sintral file.
            RemoveAllSintralCommand = new ActionRibbonCommand<ISinglePatternDataViewModel>(RemoveAllSintralCommand_Executed, RemoveSintralCommand_CanExecute)
            {
                LabelTranslationKey    = "RegionManagementDialog_DeleteAllSintralFiles",
                ImageSourceSmallKey          = "Delete16",
            };
        }

        private void OpenLineShapeViewCommand_Executed(IPendingFormDataViewModel pendingFormDataViewModel)
        {
            if (pendingFormDataViewModel == null)
            {
                return;
            }

            // The null-conditional skips the call if the service cannot be resolved. The view
            // receives the single shape taken from the pending form's data, and the popup is
            // closed after the view is requested.
            ApplicationService?.ViewManagerService.OpenView(new OpenLineShapeViewParameter
            {
                SingleShapeData = pendingFormDataViewModel.PendingFormData.SingleShape,
            });

            OrderItemsTabHeaderController.Close();
        }

        /// <summary>
        /// Detaches the pending form's shape from its single pattern and removes every pending form
        /// of that pattern that uses the same shape.
        /// </summary>
        private void RemovePendingFormCommand_Executed(IPendingFormDataViewModel pendingFormDataViewModel)
        {
            if (pendingFormDataViewModel == null)
            {
                return;
            }

            IDesignStateData designState = pendingFormDataViewModel.SinglePatternDataViewModel.DesignState;
            // All removals below share one transaction unit. It is disposed when the block ends,
            // so they are grouped under the SingleShapeRemovedFromNewState id.
            using (new TransactionUnit(TransactionId.SingleShapeRemovedFromNewState))
            {
                // The finishing state is removed from the design state before any pending form is
                // removed.
                designState.RemoveFinishingState();
                Key16 shapeKey      = pendingFormDataViewModel.SingleShapeDataViewModel.Key;

                // Matches on SingleShapeKey.Key. For example, if the pattern holds forms A and C
                // for shape key 5 and B for shape key 7, removing A removes A and C and keeps B.
                // ToList takes a snapshot first, so removing forms does not change the collection
                // while it is being enumerated.
                foreach (IPendingFormDataViewModel formDataViewModel in pendingFormDataViewModel.SinglePatternDataViewModel.PendingFormCollection.Where(x => x.SingleShapeKey.Key == shapeKey.Key).ToList())
                {
                    ApplicationService.SinglePatternService.RemoveSingleShapeFromSinglePattern(formDataViewModel);
                }
            }
        }

        private void RemoveSinglePatternCommand_Executed(ISinglePatternDataViewModel currentSinglePatternDataViewModel)
        {
            // The second argument is passed as true; the popup closes once the service call
            // returns.
            ApplicationService.SinglePatternService.RemoveSinglePattern(currentSinglePatternDataViewModel, true);
            OrderItemsTabHeaderController.Close();
        }

        /// <summary>
        /// Identical to ExportMachineDataCommand_CanExecute, StartSintralCheckCommand_CanExecute
        /// and ShowSintralCommand_CanExecute.
        /// </summary>
        private bool RemoveSintralCommand_CanExecute(ISinglePatternDataViewModel currentSinglePatternDataViewModel)
        {
            return currentSinglePatternDataViewModel != null && currentSinglePatternDataViewModel.KnitProgramDataViewModel.IsSintralFileExist;
        }

        private void RemoveSintralCommand_Executed(ISinglePatternDataViewModel currentSinglePatternDataViewModel)
        {
            // The knit program is deleted before the matching Sintral view is asked to close; with
            // a null argument the delete is skipped by the null-conditional.
            currentSinglePatternDataViewModel?.KnitProgramDataViewModel.KnitProgram.DeleteKnitProgram();

            ApplicationService.ViewManagerService.CloseSpecificSintralView(currentSinglePatternDataViewModel?.SinglePattern);
        }

        private void RemoveAllSintralCommand_Executed(ISinglePatternDataViewModel currentSinglePatternDataViewModel)
        {
            if (currentSinglePatternDataViewModel == null)
            {
                return;
            }

            // Acts on the whole order that owns the pattern, not only on this pattern.
            ApplicationService.SinglePatternService.RemoveAllSintralFiles(currentSinglePatternDataViewModel.OrderDataViewModel);
        }


        private bool RemoveTechnicStateCommand_CanExecute(ISinglePatternDataViewModel currentSinglePatternDataViewModel)
        {
            // Only a non-null TechnicState counts here, not the HasTechnicState flag; a null
            // argument also yields false through the null-conditional.
            return currentSinglePatternDataViewModel?.TechnicState != null && !ApplicationService.TechnicService.IsTechnicProcessInProgress;
        }

        private void RemoveTechnicStateCommand_Executed(ISinglePatternDataViewModel currentSinglePatternDataViewModel)
        {
            if (currentSinglePatternDataViewModel == null)
            {
                return;
            }

            // Removes only this pattern's technic state; RemoveAllTechnicStatesCommand_Executed
            // passes the order instead.
            ApplicationService.SinglePatternService.RemoveTechnicState(currentSinglePatternDataViewModel);
        }

        private void RemoveAllTechnicStatesCommand_Executed(ISinglePatternDataViewModel currentSinglePatternDataViewModel)
        {
            if (currentSinglePatternDataViewModel == null)
            {
                return;
            }

            // The service receives the order, so all technic states of every pattern in that order
            // are targeted.
            ApplicationService.SinglePatternService.RemoveAllTechnicStates(currentSinglePatternDataViewModel.OrderDataViewModel);
        }

        /// <summary>
        /// Disabled for null and for the header's own pattern. For example, on the header of
        /// pattern P, a parameter P is refused, while a different pattern Q is allowed.
        /// </summary>
        private bool ShowDesignViewCommand_CanExecute(ISinglePatternDataViewModel selectedSinglePatternDataViewModel)
        {
            // Equals is used, so any equality override on the pattern view model decides what
            // counts as the same pattern.
            if (selectedSinglePatternDataViewModel == null || selectedSinglePatternDataViewModel.Equals(SinglePatternDataViewModel))
            {
                return false;
            }

            return true;
        }

        private void ShowDesignViewCommand_Executed(ISinglePatternDataViewModel selectedSinglePatternDataViewModel)
        {
            if (selectedSinglePatternDataViewModel == null)
            {
                return;
            }

            // Repeats the CanExecute rule, so a direct Execute call on the header's own pattern
            // opens nothing and leaves the popup open.
            if (selectedSinglePatternDataViewModel.Equals(SinglePatternDataViewModel))
            {
                return;
            }

            // Opens the raster design view for the selected pattern, with that pattern's
            // DesignState as the state data, and then closes the popup.
            ApplicationService.ViewManagerService.OpenView(new OpenRasterViewSinglePatternDesignViewParameter
            {
                SinglePatternDataViewModel = selectedSinglePatternDataViewModel,
                StateData = selectedSinglePatternDataViewModel.DesignState,
            });

            OrderItemsTabHeaderController.Close();
        }

        /// <summary>
        /// Enabled only when a Jacquard file exists for the pattern's knit program.
        /// </summary>
        private bool ShowJacquardCommand_CanExecute(ISinglePatternDataViewModel currentSinglePatternDataViewModel)
        {
            return currentSinglePatternDataViewModel != null && currentSinglePatternDataViewModel.KnitProgramDataViewModel.IsJacquardFileExist;
        }

        private void ShowJacquardCommand_Executed(ISinglePatternDataViewModel currentSinglePatternDataViewModel)
        {
            if (currentSinglePatternDataViewModel == null)
            {
                return;
            }

            ApplicationService.SinglePatternService.OpenJacquard(currentSinglePatternDataViewModel);
        }

        /// <summary>
        /// Enabled only when a setup file exists for the pattern's knit program.
        /// </summary>
        private bool ShowSetupCommand_CanExecute(ISinglePatternDataViewModel currentSinglePatternDataViewModel)
        {
            return currentSinglePatternDataViewModel != null && currentSinglePatternDataViewModel.KnitProgramDataViewModel.IsSetupFileExist;
        }

        private void ShowSetupCommand_Executed(ISinglePatternDataViewModel currentSinglePatternDataViewModel)
        {
            if (currentSinglePatternDataViewModel == null)
            {
                return;
            }

            ApplicationService.SinglePatternService.OpenSetup(currentSinglePatternDataViewModel);
        }

        /// <summary>
        /// Enabled only when a Sintral file exists for the pattern's knit program.
        /// </summary>
        private bool ShowSintralCommand_CanExecute(ISinglePatternDataViewModel currentSinglePatternDataViewModel)
        {
            return currentSinglePatternDataViewModel != null && currentSinglePatternDataViewModel.KnitProgramDataViewModel.IsSintralFileExist;
        }

        private void ShowSintralCommand_Executed(ISinglePatternDataViewModel currentSinglePatternDataViewModel)
        {
            if (currentSinglePatternDataViewModel == null)
            {
                return;
            }

            ApplicationService.SinglePatternService.OpenSintral(currentSinglePatternDataViewModel);
        }

        /// <summary>
        /// This command has no CanExecute delegate; the raster view is opened with the pattern's
        /// TechnicState as its state data.
        /// </summary>
        private void ShowTechnicSymbolViewCommand_Executed(ISinglePatternDataViewModel currentSinglePatternDataViewModel)
        {
            if (currentSinglePatternDataViewModel == null)
            {
                return;
            }

            // Opens the technic raster view; unlike the design view command, this handler does not
            // close the popup afterwards.
            ApplicationService.ViewManagerService.OpenView(new OpenRasterViewSinglePatternTechnicViewParameter
            {
                SinglePatternDataViewModel = currentSinglePatternDataViewModel,
                StateData = currentSinglePatternDataViewModel.TechnicState
            });
        }

        /// <summary>
        /// Enabled only when a WKT file exists for the pattern's knit program.
        /// </summary>
        private bool ShowWktCommand_CanExecute(ISinglePatternDataViewModel currentSinglePatternDataViewModel)
        {
            return currentSinglePatternDataViewModel != null && currentSinglePatternDataViewModel.KnitProgramDataViewModel.IsWktFileExist;
        }

        private void ShowWktCommand_Executed(ISinglePatternDataViewModel currentSinglePatternDataViewModel)
        {
            if (currentSinglePatternDataViewModel == null)
            {
                return;
            }

            ApplicationService.SinglePatternService.OpenWkt(currentSinglePatternDataViewModel);
        }

        /// <summary>
        /// Requires an existing Sintral file, like the other Sintral commands.
        /// </summary>
        private bool StartSintralCheckCommand_CanExecute(ISinglePatternDataViewModel currentSinglePatternDataViewModel)
        {
            return currentSinglePatternDataViewModel != null && currentSinglePatternDataViewModel.KnitProgramDataViewModel.IsSintralFileExist;
        }

        private void StartSintralCheckCommand_Executed(ISinglePatternDataViewModel currentSinglePatternDataViewModel)
        {
            if (currentSinglePatternDataViewModel == null)
            {
                return;
            }

            // The second argument is passed as false; the check is started through the technic
            // service, and this handler does not wait on it or close the popup.
            ApplicationService.TechnicService.StartSintralCheck(currentSinglePatternDataViewModel, false);
        }
    }
}
