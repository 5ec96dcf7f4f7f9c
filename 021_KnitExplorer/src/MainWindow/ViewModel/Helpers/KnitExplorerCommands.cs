/*
 * Provides the ribbon command objects for the explorer window as lazily built properties over
 * private backing fields. Each property getter builds its command only on the first read. It wires
 * an execute handler and, for most commands, a can-execute handler, then configures the command
 * either through a RibbonCommandHelper init method or with inline image and label keys. Some
 * commands also get a hotkey looked up from HotkeyConfiguration. Every later read returns the same
 * stored instance, so setup and hotkey lookup happen once per KnitExplorerCommands object, and the
 * constructor only stores the two view models it is given.
 */
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.ActionCommands;
using KnitExplorer.MainWindow.ViewModel.MainWindow;
using KnitExplorer.RepositoryProviderViewModels;

namespace KnitExplorer.MainWindow.ViewModel.Helpers
{
    public partial class KnitExplorerCommands : BindingBase
    {
        /// <summary>
        /// Readonly, so it can be assigned only here and in the constructor. The null initializer
        /// is always replaced by the constructor with whatever the caller passes, since no null
        /// check is made there.
        /// </summary>
        private readonly MainWindowKnitExplorerViewModel mainWindowViewModel = null;
        /// <summary>
        /// Follows the same rule as the main window view model field: it is set once in the
        /// constructor from the argument as given, null included, and never reassigned afterwards.
        /// </summary>
        private readonly RepositoryProviderViewModel providerViewModel = null;

        #region Commands

        /// <summary>
        /// Backing fields for the lazily built commands. Each starts as null and is filled by its
        /// property getter on first read, so a non-null value means the command has already been
        /// constructed and configured. Resetting one to null would make the next read build and
        /// configure a fresh instance.
        /// </summary>
        private ActionRibbonCommand openSelectedItemCommand = null;
        private ActionRibbonCommand createPatternFromSelectedShapeCommand = null;
        private ActionRibbonCommand cutCommand = null;
        private ActionRibbonCommand copyCommand = null;
        private ActionRibbonCommand pasteCommand = null;
        private ActionRibbonCommand pasteAsLinkCommand = null;
        private ActionRibbonCommand deleteSelectedItemsCommand = null;
        private ActionRibbonCommand renameSelectedItemCommand = null;
        private ActionRibbonCommand openPropertiesCommand = null;
        private ActionRibbonCommand openItemPathSelectedItemCommand = null;
        /// <summary>
        /// Typed as ToggleActionRibbonCommand rather than ActionRibbonCommand, so the
        /// ToggleQuickInfoStateCommand property exposes the toggle type, not the plain action type,
        /// to whatever binds to it.
        /// </summary>
        private ToggleActionRibbonCommand toggleQuickInfoItemCommand = null;
        private ActionRibbonCommand sendtoMachineCommand = null;
        private ActionRibbonCommand importCommand = null;
        private ActionRibbonCommand importFolderStructureCommand = null;
        private ActionRibbonCommand exportFolderStructureCommand = null;
        private ActionRibbonCommand importJacCommand = null;
        private ActionRibbonCommand exportCommand = null;

        /// <summary>
        /// Backing fields for the create commands. Directory and knitting element creation are set
        /// up through RibbonCommandHelper. The yarn type, yarn texture, machine, line shape and
        /// grading shape commands get their image and label keys in an object initializer instead.
        /// </summary>
        private ActionRibbonCommand createNewDirectoryCommand = null;
        private ActionRibbonCommand createNewKnittingElementCommand = null;
        private ActionRibbonCommand createNewYarnTypeCommand = null;
        private ActionRibbonCommand createYarnTextureElementCommand = null;
        private ActionRibbonCommand createMachineCommand = null;
        private ActionRibbonCommand createLineShapeCommand = null;
        private ActionRibbonCommand createGradingShapeCommand = null;

        /// <summary>
        /// Backing fields for the sort commands. Their properties build them from an execute
        /// handler alone, with no can-execute handler, unlike the commands above.
        /// </summary>
        private ActionRibbonCommand sortBySortIndexCommand = null;
        private ActionRibbonCommand sortByNameCommand = null;
        private ActionRibbonCommand sortByRepositoryTypeCommand = null;
        private ActionRibbonCommand sortByKnittingElementTypeCommand = null;
        private ActionRibbonCommand sortByKnittingElementSubTypeCommand = null;
        private ActionRibbonCommand sortByObjectSizeCommand = null;
        private ActionRibbonCommand sortByLastModifyCommand = null;
        private ActionRibbonCommand sortByDateCreatedCommand = null;
        #endregion Commands

        #region "Actions angepasst"
        /// <summary>
        /// Further command backing fields, each beginning as null like the groups above.
        /// </summary>
        private ActionRibbonCommand adjustAllColumnsCommand = null;
        private ActionRibbonCommand clearRecycleBinCommand = null;
        private ActionRibbonCommand closeRepositorySearchCommand = null;
        private ActionRibbonCommand restoreCommand = null;
        private ActionRibbonCommand restoreDalranixOrderCommand = null;
        private ActionRibbonCommand searchAuthorCommand = null;
        private ActionRibbonCommand searchDescriptionCommand = null;
        private ActionRibbonCommand searchInAllSubDirectoriesCommand = null;
        private ActionRibbonCommand searchInCurrentDirectoryCommand = null;
        private ActionRibbonCommand searchNameCommand = null;
        private ActionRibbonCommand selectAllCommand = null;
        private ActionRibbonCommand selectLocalRepositoryCommand = null;
        private ActionRibbonCommand setActiveSortingAsDefaultCommand = null;
        private ActionRibbonCommand setViewOptionDetailCommand = null;
        private ActionRibbonCommand setViewOptionListCommand = null;
        private ActionRibbonCommand setViewOptionSymbolCommand = null;
        private ActionRibbonCommand setViewTypeAsDefaultCommand = null;
        private ActionRibbonCommand sortAscendingCommand = null;
        private ActionRibbonCommand sortDescendingCommand = null;
        private ActionRibbonCommand sortByAuthorCommand = null;
        private ActionRibbonCommand toggleColumnAuthorVisibilityCommand = null;
        private ActionRibbonCommand toggleColumnDateCreatedVisibilityCommand = null;
        private ActionRibbonCommand toggleColumnKnittingElementTypeVisibilityCommand = null;
        private ActionRibbonCommand toggleColumnKnittingElementSubTypeVisibilityCommand = null;
        private ActionRibbonCommand toggleColumnLastModifyVisibilityCommand = null;
        private ActionRibbonCommand toggleColumnNameVisibilityCommand = null;
        private ActionRibbonCommand toggleColumnObjectSizeVisibilityCommand = null;
        private ActionRibbonCommand toggleColumnRepositoryTypeVisibilityCommand = null;
        private ActionRibbonCommand showFabricThumbnailsCommand = null;
        private ActionRibbonCommand copySelectedContentCommand = null;
        private ActionRibbonCommand deselectAllCommand = null;
        private ActionRibbonCommand invertSelectionCommand = null;
        private ActionRibbonCommand navigateBackwardCommand = null;
        private ActionRibbonCommand navigateForwardCommand = null;
        #endregion "Actions angepasst"

        #region Constructor and properties
        /// <summary>
        /// Only stores the two view models and creates no commands. Each command is built later, on
        /// the first read of its property, so a command that is never bound is never constructed.
        /// </summary>
        public KnitExplorerCommands(MainWindowKnitExplorerViewModel mainWindowViewModel, RepositoryProviderViewModel providerViewModel)
        {
            this.mainWindowViewModel = mainWindowViewModel;
            this.providerViewModel = providerViewModel;
        }

        /// <summary>
        /// Opens the selected item
        /// </summary>
        public ActionRibbonCommand OpenSelectedItemCommand
        {
            get
            {
                // Lazy creation: a null field means this is the first access. The command is
                // built, configured and stored once. Every later read skips this block and returns
                // the stored instance, so handlers, helper setup and hotkey are applied one time
                // only.
                if (openSelectedItemCommand == null)
                {
                    // Pairs the execute handler with its can-execute handler. The third argument,
                    // true, is passed the same way by every getter in this class that supplies
                    // both handlers.
                    openSelectedItemCommand = new ActionRibbonCommand(
                        OnOpenSelectedItemCommandExecute,
                        OnOpenSelectedItemCommandCanExecute,
                        true);
                    // The field is assigned before the helper call, so InitAsOpenItemCommand
                    // configures the very instance that this and every later read return.
                    RibbonCommandHelper.InitAsOpenItemCommand(openSelectedItemCommand);
                    // The hotkey is looked up once, here, for HotkeyActions.OpenSelectedItem under
                    // the IHotkeyConfigurationKnitExplorer2 type. Later reads don't repeat the
                    // lookup, so the command keeps whatever key was found at first access.
                    openSelectedItemCommand.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.OpenSelectedItem, typeof(IHotkeyConfigurationKnitExplorer2));
                }
                // Returns the stored instance on every read, whether it was just created or built
                // earlier.
                return openSelectedItemCommand;
            }
        }     

        /// <summary>
        /// Creates a new Pattern from the selected shape
        /// </summary>
        public ActionRibbonCommand CreatePatternFromSelectedShapeCommand
        {
            get
            {
                if (createPatternFromSelectedShapeCommand == null)
                {
                    // The this-qualified handler names refer to the same members as the
                    // unqualified form used by the other getters; the qualification changes
                    // nothing.
                    createPatternFromSelectedShapeCommand = new ActionRibbonCommand(
                        this.OnCreatePatternFromSelectedShapeCommandExecute,
                        this.OnCreatePatternFromSelectedShapeCommandCanExecute,
                        true);
                    // No hotkey is set for this command; the helper call is its only
                    // configuration.
                    RibbonCommandHelper.InitAsPatternFromShapeCommand(createPatternFromSelectedShapeCommand);
                }
                return createPatternFromSelectedShapeCommand;
            }
        }      

        /// <summary>
        /// Cut the selected items to the clipboard
        /// </summary>
        public ActionRibbonCommand CutCommand
        {
            get
            {
                if (cutCommand == null)
                {
                    // Cut, copy, paste and delete share one shape: both handlers, a helper init
                    // call, then a hotkey from their own HotkeyActions entry.
                    cutCommand = new ActionRibbonCommand(
                        OnCutCommandExecute,
                        OnCutCommandCanExecute,
                        true);
                    RibbonCommandHelper.InitAsCutItemsCommand(cutCommand);
                    // Bound to HotkeyActions.CutSelectedItems. Each clipboard command uses a
                    // distinct action, so their keys are resolved separately and one can change
                    // without affecting the others.
                    cutCommand.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.CutSelectedItems, typeof(IHotkeyConfigurationKnitExplorer2));
                }
                return cutCommand;
            }
        }       

        /// <summary>
        /// Copy the selected items to the clipboard
        /// </summary>
        public ActionRibbonCommand CopyCommand
        {
            get
            {
                if (copyCommand == null)
                {
                    copyCommand = new ActionRibbonCommand(
                        OnCopyCommandExecute,
                        OnCopyCommandCanExecute,
                        true);
                    RibbonCommandHelper.InitAsCopyItemsCommand(copyCommand);
                    // Resolves HotkeyActions.CopySelectedItems under the same configuration type
                    // used by cut and paste.
                    copyCommand.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.CopySelectedItems, typeof(IHotkeyConfigurationKnitExplorer2));
                }
                return copyCommand;
            }
        }      

        /// <summary>
        /// Paste the selected items of the clipboard to a new location
        /// </summary>
        public ActionRibbonCommand PasteCommand
        {
            get
            {
                if (pasteCommand == null)
                {
                    // Same construction as cut and copy, written on a single line.
                    pasteCommand = new ActionRibbonCommand(OnPasteCommandExecute, OnPasteCommandCanExecute, true);
                    RibbonCommandHelper.InitAsPastItemsCommand(pasteCommand);
                    // Paste takes its key from HotkeyActions.PasteSelectedItems, looked up once
                    // like the others.
                    pasteCommand.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.PasteSelectedItems, typeof(IHotkeyConfigurationKnitExplorer2));
                }
                return pasteCommand;
            }
        }       

        /// <summary>
        ///Paste the selected items of the clipboard to a new location as link
        /// </summary>
        public ActionRibbonCommand PasteAsLinkCommand
        {
            get
            {
                if (pasteAsLinkCommand == null)
                {
                    // Unlike plain paste, this getter assigns no HotKey, so paste as link is
                    // configured by its helper call alone.
                    pasteAsLinkCommand = new ActionRibbonCommand(OnPasteAsLinkCommandExecute, OnPasteAsLinkCommandCanExecute, true);
                    RibbonCommandHelper.InitAsPasteItemsAsLinkCommand(pasteAsLinkCommand);
                }
                return pasteAsLinkCommand;
            }
        }       

        /// <summary>
        /// Delete the selected items
        /// </summary>
        public ActionRibbonCommand DeleteSelectedItemsCommand
        {
            get
            {
                if (deleteSelectedItemsCommand == null)
                {
                    // Delete has its own can-execute handler, so its enabled state follows that
                    // handler rather than the cut or copy ones.
                    deleteSelectedItemsCommand = new ActionRibbonCommand(OnDeleteSelectedItemsCommandExecute, OnDeleteSelectedItemsCommandCanExecute, true);
                    RibbonCommandHelper.InitAsDeleteItemsCommand(deleteSelectedItemsCommand);
                    // The hotkey comes from HotkeyActions.DeleteSelectedItems and is fixed at
                    // first read, like the other hotkeys.
                    deleteSelectedItemsCommand.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.DeleteSelectedItems, typeof(IHotkeyConfigurationKnitExplorer2));
                }
                return deleteSelectedItemsCommand;
            }
        }

        /// <summary>
        /// Rename the selected item
        /// </summary>
        public ActionRibbonCommand RenameSelectedItemCommand
        {
            get
            {
                if (renameSelectedItemCommand == null)
                {
                    // Rename follows the clipboard pattern: both handlers, helper setup, then a
                    // hotkey.
                    renameSelectedItemCommand = new ActionRibbonCommand(OnRenameSelectedItemCommandExecute, OnRenameSelectedItemCommandCanExecute, true);
                    RibbonCommandHelper.InitAsRenameCommand(renameSelectedItemCommand);
                    // Uses HotkeyActions.RenameSelectedItem.
                    renameSelectedItemCommand.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.RenameSelectedItem, typeof(IHotkeyConfigurationKnitExplorer2));
                }
                return renameSelectedItemCommand;
            }
        }

        /// <summary>
        /// Opens the properties dialog for the current selected item
        /// </summary>
        public ActionRibbonCommand OpenPropertiesCommand
        {
            get
            {
                if (openPropertiesCommand == null)
                {
                    // Configured only by InitAsOpenPropertiesCommand; no hotkey is looked up here.
                    openPropertiesCommand = new ActionRibbonCommand(
                        OnOpenPropertiesCommandExecute,
                        OnOpenPropertiesCommandCanExecute,
                        true);
                    RibbonCommandHelper.InitAsOpenPropertiesCommand(openPropertiesCommand);
                }
                return openPropertiesCommand;
            }
        }

        /// <summary>
        /// Show the path to the selected item
        /// </summary>
        public ActionRibbonCommand OpenItemPathCommand
        {
            get
            {
                if (openItemPathSelectedItemCommand == null)
                {
                    // The property name OpenItemPathCommand differs from its backing field
                    // openItemPathSelectedItemCommand. Any rename must keep the null check, the
                    // assignment and the return on the same field, or each read would build a new
                    // command.
                    openItemPathSelectedItemCommand = new ActionRibbonCommand(OnOpenItemPathCommandExecute, OnOpenItemPathCommandCanExecute, true);
                    RibbonCommandHelper.InitAsOpenItemPathCommand(openItemPathSelectedItemCommand);
                }
                return openItemPathSelectedItemCommand;
            }
        }

        /// <summary>
        /// Gets the ToggleQuickInfoStateCommand
        /// </summary>
        public ToggleActionRibbonCommand ToggleQuickInfoStateCommand
        {
            get
            {
                if (toggleQuickInfoItemCommand == null)
                {
                    // The toggle command takes a fresh ToggleBooleanCommandWrapper between its
                    // execute and can-execute handlers. The wrapper is created only on first read,
                    // so it lives exactly as long as the stored command.
                    toggleQuickInfoItemCommand = new ToggleActionRibbonCommand(OnToggleQuickInfoStateCommandExecute, new ToggleBooleanCommandWrapper(), OnToggleQuickInfoStateCommandCanExecute, true);
                    RibbonCommandHelper.InitAsToggleQuickInfoStateCommand(toggleQuickInfoItemCommand);
                    // Hotkey from HotkeyActions.ToggleQuickInfo, the last of the seven hotkey
                    // lookups in this class.
                    toggleQuickInfoItemCommand.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.ToggleQuickInfo, typeof(IHotkeyConfigurationKnitExplorer2));
                }
                return toggleQuickInfoItemCommand;
            }
        }

        /// <summary>
        /// The commands from here through export are configured by a helper init call and get no
        /// hotkey.
        /// </summary>
        public ActionRibbonCommand SendToMachineCommand
        {
            get
            {
                if (sendtoMachineCommand == null)
                {
                    // Built with both handlers and the same true flag, then configured by
                    // InitAsSendToMachineCommand.
                    sendtoMachineCommand = new ActionRibbonCommand(OnSendToMachineCommandExecute, OnSendToMachineCommandCanExecute, true);
                    RibbonCommandHelper.InitAsSendToMachineCommand(sendtoMachineCommand);
                }
                return sendtoMachineCommand;
            }
        }

        public ActionRibbonCommand ImportCommand
        {
            get
            {
                if (importCommand == null)
                {
                    // Plain import has its own handler pair, separate from the folder-structure
                    // and Jac imports below.
                    importCommand = new ActionRibbonCommand(OnImportCommandExecute, OnImportCommandCanExecute, true);
                    RibbonCommandHelper.InitAsImportCommand(importCommand);
                }
                return importCommand;
            }
        }

        public ActionRibbonCommand ImportFolderStructureCommand
        {
            get
            {
                if (importFolderStructureCommand == null)
                {
                    // Import and export of folder structure each have their own can-execute
                    // handler, so one can be enabled while the other is not.
                    importFolderStructureCommand = new ActionRibbonCommand(OnImportFolderStructureCommandExecute, OnImportFolderStructureCommandCanExecute, true);
                    RibbonCommandHelper.InitAsImportFolderStructureCommand(importFolderStructureCommand);
                }
                return importFolderStructureCommand;
            }
        }

        public ActionRibbonCommand ExportFolderStructureCommand
        {
            get
            {
                if (exportFolderStructureCommand == null)
                {
                    // Export of folder structure uses its own helper init,
                    // InitAsExportFolderStructureCommand.
                    exportFolderStructureCommand = new ActionRibbonCommand(OnExportFolderStructureCommandExecute, OnExportFolderStructureCommandCanExecute, true);
                    RibbonCommandHelper.InitAsExportFolderStructureCommand(exportFolderStructureCommand);
                }
                return exportFolderStructureCommand;
            }
        }

        public ActionRibbonCommand ImportJacCommand
        {
            get
            {
                if (importJacCommand == null)
                {
                    // Configured through InitAsImportJacCommand; the name is used as it stands.
                    importJacCommand = new ActionRibbonCommand(OnImportJacCommandExecute, OnImportJacCommandCanExecute, true);
                    RibbonCommandHelper.InitAsImportJacCommand(importJacCommand);
                }
                return importJacCommand;
            }
        }

        public ActionRibbonCommand ExportCommand
        {
            get
            {
                if (exportCommand == null)
                {
                    // General export, distinct from the folder-structure export above, with its
                    // own handlers and helper call.
                    exportCommand = new ActionRibbonCommand(OnExportCommandExecute, OnExportCommandCanExecute, true);
                    RibbonCommandHelper.InitAsExportCommand(exportCommand);
                }
                return exportCommand;
            }
        }

        /// <summary>
        /// Gets the command to create a new directory.
        /// </summary>
        /// <value>The create new directory command.</value>
        public ActionRibbonCommand CreateNewDirectoryCommand
        {
            get
            {
                if (createNewDirectoryCommand == null)
                {
                    // Directory creation is configured by the helper. Most of the create commands
                    // below set their visuals inline instead.
                    createNewDirectoryCommand = new ActionRibbonCommand(OnCreateNewDirectoryCommandExecute, OnCreateNewDirectoryCommandCanExecute, true);
                    RibbonCommandHelper.InitAsCreateNewDirectoryCommand(createNewDirectoryCommand);
                }
                return createNewDirectoryCommand;
            }
        }

        public ActionRibbonCommand CreateNewKnittingElementCommand
        {
            get
            {
                if (createNewKnittingElementCommand == null)
                {
                    // Knitting element creation also uses the helper. From the yarn type command
                    // on, image and label keys are set in an object initializer.
                    createNewKnittingElementCommand = new ActionRibbonCommand(OnCreateNewKnittingElementCommandExecute, OnCreateNewKnittingElementCommandCanExecute, true);
                    RibbonCommandHelper.InitAsCreateNewKnittingElementCommand(createNewKnittingElementCommand);
                }
                return createNewKnittingElementCommand;
            }
        }
        /// <summary>
        /// The property is named CreateYarnTypeElementCommand, but its backing field is
        /// createNewYarnTypeCommand. Keep the two in step when editing.
        /// </summary>
        public ActionRibbonCommand CreateYarnTypeElementCommand
        {
            get
            {
                if (createNewYarnTypeCommand == null)
                {
                    // The object initializer sets ImageSourceLargeKey, ImageSourceSmallKey and
                    // LabelTranslationKey before the field is assigned, so no reader can get the
                    // command without them. Both image keys are NewYarn16.
                    createNewYarnTypeCommand = new ActionRibbonCommand(OnCreateYarnTypeElementCommandExecute, OnCreateYarnTypeElementCommandCanExecute, true)
                    {
                        ImageSourceLargeKey = "NewYarn16",
                        ImageSourceSmallKey = "NewYarn16",
                        LabelTranslationKey = "YarnExplorer_Label_CreateYarnType"
                    };
                }
                return createNewYarnTypeCommand;
            }
        }
        public ActionRibbonCommand CreateYarnTextureElementCommand
        {
            get
            {
                if (createYarnTextureElementCommand == null)
                {
                    // Shares the NewYarn16 image keys with the yarn type command. Apart from its
                    // handlers, only the label key YarnExplorer_Label_CreateYarnTexture sets it
                    // apart.
                    createYarnTextureElementCommand = new ActionRibbonCommand(OnCreateYarnTextureElementCommandExecute, OnCreateYarnTextureElementCommandCanExecute, true)
                    {
                        ImageSourceLargeKey = "NewYarn16",
                        ImageSourceSmallKey = "NewYarn16",
                        LabelTranslationKey = "YarnExplorer_Label_CreateYarnTexture"
                    };
                }
                return createYarnTextureElementCommand;
            }
        }
        public ActionRibbonCommand CreateMachineCommand
        {
            get
            {
                if (createMachineCommand == null)
                {
                    // Uses SelectMachine16 for both the large and the small image key.
                    createMachineCommand = new ActionRibbonCommand(OnCreateMachineCommandExecute, OnCreateMachineCommandCanExecute, true)
                    {
                        ImageSourceLargeKey = "SelectMachine16",
                        ImageSourceSmallKey = "SelectMachine16",
                        LabelTranslationKey = "KnitExplorer_Label_CreateMachine"
                    };
                }
                return createMachineCommand;
            }
        }

        public ActionRibbonCommand CreateLineShapeCommand
        {
            get
            {
                if (createLineShapeCommand == null)
                {
                    // Unlike the yarn and machine commands, the large and small keys differ here:
                    // LineShape32 and LineShape16.
                    createLineShapeCommand = new ActionRibbonCommand(OnCreateLineShapeCommandExecute, OnCreateLineShapeCommandCanExecute, true)
                    {
                        ImageSourceLargeKey = "LineShape32",
                        ImageSourceSmallKey = "LineShape16",
                        LabelTranslationKey = "KnitExplorer_Label_CreateLineShape"
                    };
                }
                return createLineShapeCommand;
            }
        }

        public ActionRibbonCommand CreateGradingShapeCommand
        {
            get
            {
                if (createGradingShapeCommand == null)
                {
                    // Uses the FormularShape32 and FormularShape16 image pair with the
                    // KnitExplorer_Label_CreateGradingShape label key.
                    createGradingShapeCommand = new ActionRibbonCommand(OnCreateGradingShapeCommandExecute, OnCreateGradingShapeCommandCanExecute, true)
                    {
                        ImageSourceLargeKey = "FormularShape32",
                        ImageSourceSmallKey = "FormularShape16",
                        LabelTranslationKey = "KnitExplorer_Label_CreateGradingShape"
                    };
                }
                return createGradingShapeCommand;
            }
        }

        /// <summary>
        /// Gets the command for sorting elements by SortIndex.
        /// </summary>
        /// <value>The sort by sort index command.</value>
        public ActionRibbonCommand SortBySortIndexCommand
        {
            get
            {
                if (sortBySortIndexCommand == null)
                {
                    // Built from the execute handler only. Neither a can-execute delegate nor the
                    // third argument is passed, so this getter supplies no enabling condition for
                    // the command.
                    sortBySortIndexCommand = new ActionRibbonCommand(OnSortBySortIndexCommandExecute);
                    RibbonCommandHelper.InitAsSortBySortIndexCommand(sortBySortIndexCommand);
                }
                return sortBySortIndexCommand;
            }
        }

        /// <summary>
        /// Gets the command for sorting elements by name.
        /// </summary>
        /// <value>The sort by name command.</value>
        public ActionRibbonCommand SortByNameCommand
        {
            get
            {
                if (sortByNameCommand == null)
                {
                    // Same single-handler construction as the sort-index command, followed by the
                    // matching helper init.
                    sortByNameCommand = new ActionRibbonCommand(OnSortByNameCommandExecute);
                    RibbonCommandHelper.InitAsSortByNameCommand(sortByNameCommand);
                }
                return sortByNameCommand;
            }
        }

        /// <summary>
        /// Gets the command for sorting elements by repository type.
        /// </summary>
        /// <value>The sort by repository type command.</value>
        public ActionRibbonCommand SortByRepositoryTypeCommand
        {
            get
            {
                if (sortByRepositoryTypeCommand == null)
                {
                    // Sort by repository type uses only its execute handler and its own helper
                    // setup.
                    sortByRepositoryTypeCommand = new ActionRibbonCommand(OnSortByRepositoryTypeCommandExecute);
                    RibbonCommandHelper.InitAsSortByRepositoryTypeCommand(sortByRepositoryTypeCommand);
                }
                return sortByRepositoryTypeCommand;
            }
        }

        /// <summary>
        /// Gets the command for sorting elements by knitting element type.
        /// </summary>
        /// <value>The sort by knitting element type command.</value>
        public ActionRibbonCommand SortByKnittingElementTypeCommand
        {
            get
            {
                if (sortByKnittingElementTypeCommand == null)
                {
                    // Sort by knitting element type: an execute handler alone, then
                    // InitAsSortByKnittingElementTypeCommand.
                    sortByKnittingElementTypeCommand = new ActionRibbonCommand(OnSortByKnittingElementTypeCommandExecute);
                    RibbonCommandHelper.InitAsSortByKnittingElementTypeCommand(sortByKnittingElementTypeCommand);
                }
                return sortByKnittingElementTypeCommand;
            }
        }

        /// <summary>
        /// Gets the command for sorting elements by knitting element sub type.
        /// </summary>
        /// <value>The sort by knitting element sub type command.</value>
        public ActionRibbonCommand SortByKnittingElementSubTypeCommand
        {
            get
            {
                if (sortByKnittingElementSubTypeCommand == null)
                {
                    // The sub type sort is separate from the type sort above, with its own handler
                    // and helper call.
                    sortByKnittingElementSubTypeCommand = new ActionRibbonCommand(OnSortByKnittingElementSubTypeCommandExecute);
                    RibbonCommandHelper.InitAsSortByKnittingElementSubTypeCommand(sortByKnittingElementSubTypeCommand);
                }
                return sortByKnittingElementSubTypeCommand;
            }
        }

        /// <summary>
        /// Gets the command for sorting elements by object size.
        /// </summary>
        /// <value>The sort by object size command.</value>
        public ActionRibbonCommand SortByObjectSizeCommand
        {
            get
            {
                if (sortByObjectSizeCommand == null)
                {
                    // Object size sort, built and configured like the other sort commands.
                    sortByObjectSizeCommand = new ActionRibbonCommand(OnSortByObjectSizeCommandExecute);
                    RibbonCommandHelper.InitAsSortByObjectSizeCommand(sortByObjectSizeCommand);
                }
                return sortByObjectSizeCommand;
            }
        }

        /// <summary>
        /// Gets the command for sorting elements by last modify time.
        /// </summary>
        /// <value>The sort by last modify command.</value>
        public ActionRibbonCommand SortByLastModifyCommand
        {
            get
            {
                if (sortByLastModifyCommand == null)
                {
                    // Last-modify sort, with the same single-handler construction.
                    sortByLastModifyCommand = new ActionRibbonCommand(OnSortByLastModifyCommandExecute);
                    RibbonCommandHelper.InitAsSortByLastModifyCommand(sortByLastModifyCommand);
                }
                return sortByLastModifyCommand;
            }
        }

        /// <summary>
        /// Gets the command for sorting elements by date created.
        /// </summary>
        /// <value>The sort by date created command.</value>
        public ActionRibbonCommand SortByDateCreatedCommand
        {
            get
            {
                if (sortByDateCreatedCommand == null)
                {
                    // The last sort command, with the same single-handler construction and helper
                    // init as the others. Like all commands here, it is created on first read and
                    // returned unchanged afterwards.
                    sortByDateCreatedCommand = new ActionRibbonCommand(OnSortByDateCreatedCommandExecute);
                    RibbonCommandHelper.InitAsSortByDateCreatedCommand(sortByDateCreatedCommand);
                }
                return sortByDateCreatedCommand;
            }
        }
        #endregion Constructor and properties
    }
}
