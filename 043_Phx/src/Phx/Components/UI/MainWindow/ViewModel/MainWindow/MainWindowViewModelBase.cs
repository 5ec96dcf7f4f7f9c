/*
 * Acts as the shared view model behind the main application window. It holds the document and tool
 * window collections, the docking layout, hot-key and help routing, and the licence and version
 * texts shown to the user. The constructor creates the helper services, aligns the drawing area
 * defaults, hooks collection and layout events, registers inter-process callbacks and subscribes
 * to the event aggregator, in that order. Assigning DockSiteControl is what loads the saved
 * layout, so FileOptionViewModel and RibbonViewModel need to be set before it. The many Show
 * methods forward a request to whichever tool window view model exists, with a fallback order that
 * differs per feature.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.ApplicationService.Services.TransactionManager;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.DataContextProvider;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.MainWindow.Service;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.DocumentWindowContentViewModel;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.KnittingElementList;
using Phx.Components.UI.VmControls.Common.ShapeAttributeSymbols;
using Phx.Components.UI.VmControls.Common.Tables.RowSintralFunctionCall;
using Phx.Components.UI.VmControls.Common.Tables.YarnElement;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Components.ViewModelFactory.Option;
using Phx.Components.ViewModelFactory.Option.FileOption;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.Simulate;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Context;
using Phx.Translation;
using Phx.Components.Infrastructure;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.Measurement;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.OutputMessages;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.SetupEditor;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.StitchLength;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.Variables;
using Phx.Components.UI.VmControls.Common.Tables.StitchCreationDataCopyList;
using Phx.Components.PatternEngine.Checking;

namespace Phx.Components.UI.MainWindow.ViewModel.MainWindow
{
    public abstract partial class MainWindowViewModelBase : ViewModelBase, 
        IToolWindowManagerService, 
        IEventAggregatorConsumer<ActivateHelpMessage>, 
        IHotkeyConfigurationMainWindowViewModel,
        IHotKeyMouseOverService, 
        IEventAggregatorConsumer<EvidenceMessageOutput>
    {
        public ToolWindowSettingsManager ToolWindowSettingsManager { get; }

        public DocumentWindowSettingsManager DocumentWindowSettingsManager { get; }

        /// <summary>
        /// Resolved by a field initializer, which runs before the constructor body, so the licence
        /// properties below can use it right away.
        /// </summary>
        private readonly ILicenseManager licenseManager = DependencyInjectionFactory.GetInstance<ILicenseManager>( );

        private DocumentWindowViewModelBase currentActiveDocumentWindow;

        private Cursor cursor;

        private DockSite dockSiteControl;

        /// <summary>
        /// Holds document window view models; its fill and use are not in this part of the class.
        /// </summary>
        private DocumentWindowViewModelBase[] documentWindowViewModelCache;

        private bool isAsyncOperationActive;

        private IHotKeyMouseOverClient currentHotKeyMouseOverClient;

        /// <summary>
        /// Keeps the last key event this view model handled.
        /// </summary>
        private KeyEventArgs lastHandledEvent;

        public ViewPositionSynchronizationService ViewPositionSynchronizationService { get; }

        public IFileOptionBaseViewModel FileOptionViewModel { get; set; }

        public RibbonViewModelBase RibbonViewModel { get; set; }

        public DialogContainerService DialogContainerService { get; }

        public string CopyrightText
        {
            get
            {
                // Looked up on every get, so the text follows the active translation without a
                // cached copy.
                return Translation["MainWindow_TextBlock_CopyrightText"].ToString( );
            }
        }

        public string ProductDetailText
        {
            get
            {
                return Translation["MainWindowSupport_ProductDetails_CreatePlus"].ToString( );
            }
        }

        public DocumentWindowViewModelBase CurrentActiveDocumentWindow
        {
            get
            {
                return currentActiveDocumentWindow;
            }
            set
            {
                // Only a real change stores the value and raises the notification, so re-assigning
                // the same window does not make bindings refresh.
                if (CurrentActiveDocumentWindow != value)
                {
                    currentActiveDocumentWindow = value;
                    OnAutoPropertyChanged( );
                }
            }
        }

        public Cursor Cursor
        {
            get
            {
                return cursor;
            }
            set
            {
                // The notification is raised only on a change, so IsAsyncOperationActive can set
                // the same cursor repeatedly without extra updates.
                if (Cursor != value)
                {
                    cursor = value;
                    OnAutoPropertyChanged( );
                }
            }
        }

        public DockSite DockSiteControl
        {
            get
            {
                return dockSiteControl;
            }
            set
            {
                // A null assignment is ignored and keeps the previous dock site. A non-null one
                // hooks PrimaryDocumentChanged and then restores the layout.
                if (value != null)
                {
                    dockSiteControl = value;
                    dockSiteControl.PrimaryDocumentChanged += OnPrimaryDocumentChanged;

                    try
                    {
                        // Restores docking, view and main window size and state from the file
                        // options. If FileOptionViewModel or RibbonViewModel is still null, the
                        // exception is raised inside this try and ends in the default layout
                        // fallback below.
                        InitializeLayout(
                            FileOptionViewModel.LayoutConfiguration,
                            FileOptionViewModel.ViewConfiguration,
                            FileOptionViewModel.MainWindowPositionSizeAndWindowsState);

                        if (FileOptionViewModel.IsLayoutDefault == false)
                        {
                            // A restored layout that differs from the default is marked as changed
                            // in the ribbon.
                            RibbonViewModel.SelectChangedLayout( );
                        }
                    }

                    catch (Exception)
                    {
                        // Any failure while restoring the saved layout falls back to the default
                        // layout configuration instead of leaving the dock site half loaded.
                        ReloadLayout(OptionManagementViewModel.LayoutConfigurationViewModel.DefaultLayoutConfigurationViewModel);
                    }

                    if (isSingleDocumentApplication)
                    {
                        // In single-document mode the active document is read once the layout
                        // exists, because there is none to read before.
                        CurrentActiveDocumentWindow = GetCurrentActiveDocument( );
                    }

                    // Runs whether the saved layout loaded or the default one replaced it.
                    LayoutInitializedFinish( );
                }
            }
        }

        public string FileFormat
        {
            get
            {
                // Resolved and reloaded on every get, so the text reflects the newest schema
                // loaded at that moment.
                IStorageSchema schema = DependencyInjectionFactory.GetInstance<IStorageSchema>( );

                if (schema != null)
                {
                    schema.LoadLatestSchema( );
                    return schema.SchemaVersion;
                }

                // Used when no schema service is registered.
                return "0.0";
            }
        }

        public DeferrableObservableCollection<DocumentWindowViewModelBase> DocumentWindowItems
        {
            get;
        } = new DeferrableObservableCollection<DocumentWindowViewModelBase>( );

        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        /// <summary>
        /// Also set by a field initializer, so the constructor can write the active drawing area
        /// view models into it.
        /// </summary>
        public IGlobalStatus GlobalStatus { get; } = DependencyInjectionFactory.GetInstance<IGlobalStatus>( );

        public MainWindowType MainWindowType { get; }

        public DeferrableObservableCollection<ToolWindowViewModelBase> ToolWindowItems
        {
            get;
        } = new DeferrableObservableCollection<ToolWindowViewModelBase>( );

        public ActionCommand<System.ComponentModel.CancelEventArgs> OnClosingCommand { get; set; }

        public IOptionManagementViewModel OptionManagementViewModel { get; }

        public ITransactionManagerServiceViewModel TransactionManagerServiceViewModel
        {
            get
            {
                // Resolved through the container on every access rather than stored.
                return DependencyInjectionFactory.GetInstance<IApplicationService>( ).TransactionManagerServiceViewModel;
            }
        }

        public string SmartcardNo
        {
            get
            {
                int scId = ScFramework.GetScId( );

                // Only a positive id is shown. Zero or a negative value yields "-".
                if (scId > 0)
                {
                    return scId.ToString( );
                }

                return "-";
            }
        }

        public string SmartcardLicense
        {
            get
            {
                // Shows the second element of the current licence tuple.
                return licenseManager.CurrentLicense.Item2;
            }
        }

        public bool HasAutocreateLicense
        {
            get
            {
                return licenseManager.HasAutocreateLicense;
            }
        }

        public int AutocreateRuns
        {
            get
            {
                return licenseManager.AutocreateRuns;
            }
        }

        public bool SmartcardHasExpiration
        {
            get
            {
                // Inverse of IsUnlimited, so an unlimited licence reports no expiration.
                return licenseManager.IsUnlimited == false;
            }
        }

        public string SmartcardExpirationInfo
        {
            get
            {
                // Returns the date with a leading space inside parentheses, formatted with the
                // current culture's date format, so it can be appended straight after
                // SmartcardLicense. Without an expiration date it returns an empty string.
                if (licenseManager.IsExpirationDate)
                {
                    return " (" + licenseManager.ExpirationDate.ToString(TranslationManager.CurrentCulture.DateTimeFormat) + ")";
                }

                return string.Empty;
            }
        }

        public string VersionText
        {
            get
            {
                string additionalVersionInformation = ThisAssembly.Git.BaseTag;
                // With no base tag, the text is the base semantic version, a comma, then
                // major.minor.patch.commits.
                if (string.IsNullOrEmpty(additionalVersionInformation)) {
                    return ThisAssembly.Git.BaseVersion.SemVer + ", " + ThisAssembly.Git.SemVer.Major + "." + ThisAssembly.Git.SemVer.Minor + "." + ThisAssembly.Git.SemVer.Patch + "." + ThisAssembly.Git.Commits;
                }

                // With a base tag, the text is major.minor.patch.commits followed by the tag in
                // parentheses.
                return ThisAssembly.Git.SemVer.Major + "." + ThisAssembly.Git.SemVer.Minor + "." + ThisAssembly.Git.SemVer.Patch + "." + ThisAssembly.Git.Commits + ", (" + additionalVersionInformation + ")";
            }
        }

        public ViewManagerService ViewManagerService { get; }

        protected MainWindowViewModelBase(IPatternProjectDataViewModel patternProjectDataViewModel, MainWindowType mainWindowType)
        {
            PatternProjectDataViewModel = patternProjectDataViewModel;
            MainWindowType = mainWindowType;
            // Document windows are discarded on deserialization and tool windows are lazy-loaded.
            // All layout data is written, including lazy-load data not yet used, so tool windows
            // that were never opened keep their stored positions.
            dockSiteLayoutSerializer = new DockSiteLayoutSerializer
            {
                DocumentWindowDeserializationBehavior = DockingWindowDeserializationBehavior.Discard,
                SerializationBehavior = DockSiteSerializationBehavior.All,
                ToolWindowDeserializationBehavior = DockingWindowDeserializationBehavior.LazyLoad,
                CanSerializeUnusedLazyLoadData = true
            };

            // ViewManagerService, DialogContainerService and ViewPositionSynchronizationService
            // all receive this instance as their owner.
            ViewManagerService = new ViewManagerService(this);

            DialogContainerService = new DialogContainerService(this);

            ViewPositionSynchronizationService = new ViewPositionSynchronizationService(this);

            ToolWindowSettingsManager = new ToolWindowSettingsManager( );
            DocumentWindowSettingsManager = new DocumentWindowSettingsManager( );

            // The rectangle, click-click and bar click-click drawing views from the drawing
            // repository become the active Nd, Cd and Nd bar areas.
            GlobalStatus.CurrentActiveDrawingNdAreaViewModel =
                (IDrawingNdAreaBaseViewModel)Phx.Components.ViewModelFactory.ViewModel.Factory.GetDrawingBusinessRepositoryViewModel( ).DrawingNdAreaRectangleViewModel;

            GlobalStatus.CurrentActiveDrawingCdAreaViewModel =
                (IDrawingCdAreaBaseViewModel)Phx.Components.ViewModelFactory.ViewModel.Factory.GetDrawingBusinessRepositoryViewModel( ).DrawingCdAreaClickClickViewModel;

            GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel =
                (IDrawingNdBarAreaBaseViewModel)Phx.Components.ViewModelFactory.ViewModel.Factory.GetDrawingBusinessRepositoryViewModel( ).DrawingNdBarAreaClickClickViewModel;

            // The assignment chains right to left: the Nd area's KwLayerMode is copied to the Cd
            // area and then to the Nd bar area, so all three start in the same mode.
            GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel.KwLayerMode =
            GlobalStatus.CurrentActiveDrawingCdAreaViewModel.KwLayerMode =
            GlobalStatus.CurrentActiveDrawingNdAreaViewModel.KwLayerMode;

            // Hooked before any window is added, so every later change to the document collection
            // reaches the handler.
            DocumentWindowItems.CollectionChanged += OnDocumentWindowCollectionChanged;
            OnClosingCommand = new ActionCommand<System.ComponentModel.CancelEventArgs>(
                OnClosingCommandExecute);

            UpdateActiProResources( );

            OptionManagementViewModel = Phx.Components.ViewModelFactory.ViewModel.Factory.GetOptionManagementViewModel( );

            // Lets a layout picked in the options trigger OnCurrentLayoutChanged.
            OptionManagementViewModel.LayoutConfigurationViewModel.SelectedLayoutChanged +=
                OnCurrentLayoutChanged;

            ToolWindowItems.CollectionChanged += OnToolWindowItemsChanged;

            // Callbacks for other running instances: activation by file name and changes to the
            // knitting element and yarn element repositories.
            InterProcessData.RegisterNotifyActiveInstanceByFileName(OnActiveByFileName);
            InterProcessData.RegisterNotifyRepositoryKnittingElementChanged(RepositoryKnittingElementChanged);
            InterProcessData.RegisterNotifyRepositoryYarnElementChanged(RepositoryYarnElementChanged);
            RecentFileService.UpdateTaskBar();

            // Subscribing last means help and evidence messages are handled only after every
            // member they use has been set up.
            EventAggregator.Subscribe(this);
        }

        protected abstract void OpenAnyViewAfterLayoutReload();

        internal bool IsAsyncOperationActive
        {
            get
            {
                return isAsyncOperationActive;
            }
            set
            {
                isAsyncOperationActive = value;
                // Every assignment also sets the cursor: true shows the wait cursor, false the
                // arrow.
                Cursor = isAsyncOperationActive ? Cursors.Wait : Cursors.Arrow;
            }
        }

        public abstract override bool HandleHotKey(KeyEventArgs e);

        public void Handle(ActivateHelpMessage message)
        {
            // A topic id takes precedence: the browser opens that help topic and the evidence
            // message is ignored.
            if (message.TopicId is not null)
            {
                var uriString = HelpUriBuilder.ToTopic(message.TopicId.Value);
                ProcessStarter.StartBrowser(uriString);
                return;
            }

            if (message.EvidenceMessage is null)
            {
                // With neither a topic nor an evidence message, the default help page opens.
                ProcessStarter.StartBrowser(HelpUriBuilder.ToDefault());
                return;
            }
            // The message code is the numeric value of ShortSign plus MessageCode. For example,
            // 0x1000 and 5 give 0x1005.
            var code = (int)message.EvidenceMessage.ShortSign + message.EvidenceMessage.MessageCode;
            var parameters = message.EvidenceMessage.GetParametersForUri();

            if (AccessSecurity.IsRightGranted(SecurityRights.CheckMessageCode))
            {
                // Users with the CheckMessageCode right first see the hex code and the parameters
                // in a message box. The browser still opens afterwards.
                PhxMessageBox.Show($"0x{code:X}" + "\n" + parameters);
            }

            // Parameters are added to the help address only when the evidence message supplies
            // any.
            var uri = string.IsNullOrEmpty(parameters)
                ? HelpUriBuilder.ToMessage(code)
                : HelpUriBuilder.ToMessage(code, parameters);

            ProcessStarter.StartBrowser(uri);
        }

        public void Handle(EvidenceMessageOutput message)
        {
            // Any published evidence message brings the output messages tool window forward.
            ToolWindowOutputMessagesViewModel.Show();
        }

        /// <summary>
        /// Configured once in the constructor and used for saving and restoring the dock site
        /// layout.
        /// </summary>
        private readonly DockSiteLayoutSerializer dockSiteLayoutSerializer;

        /// <summary>
        /// When true, the DockSiteControl setter reads the active document after the layout is
        /// loaded.
        /// </summary>
        private bool isSingleDocumentApplication;

        private KnittingElementOverViewModel knittingElementOverViewModel;

        private ShapeAttributeSymbolsViewModel shapeAttributeSymbolsViewModel;

        public void ShowCarriageSpeedIfVisible(Key16[] keys)
        {
            // Both the carriage speed window and the setup editor get the request. Either one may
            // be absent.
            ToolWindowCarriageSpeedViewModel?.ShowCarriageSpeedIfVisible(keys);
            ToolWindowSetupEditorViewModel?.ShowCarriageSpeedIfVisible(keys);
        }

        public void ShowStitchLengthIfVisible(Key16[] keys)
        {
            // Only the first existing window of setup editor, stitch length and stitch length
            // configuration receives the keys. With none, nothing happens.
            if (ToolWindowSetupEditorViewModel is not null) ToolWindowSetupEditorViewModel.ShowStitchLengthIfVisible(keys);
            else if (ToolWindowStitchLengthViewModel is not null) ToolWindowStitchLengthViewModel.ShowStitchLengthIfVisible(keys);
            else ToolWindowStitchLengthConfigurationViewModel?.ShowStitchLengthIfVisible(keys);
        }

        public void ShowTakeDownAuxiliaryIfVisible(Key16[] keys)
        {
            // Without a setup editor the take-down configuration window is called with no null
            // check, so one of the two has to exist.
            if (ToolWindowSetupEditorViewModel is not null) ToolWindowSetupEditorViewModel.ShowTakeDownAuxiliaryIfVisible(keys);
            else ToolWindowTakeDownConfigurationViewModel.ShowTakeDownAuxiliaryIfVisible(keys);
        }

        public void ShowTakeDownMain()
        {
            if (ToolWindowSetupEditorViewModel is not null) ToolWindowSetupEditorViewModel.ShowTakeDownMain();
            else ToolWindowTakeDownConfigurationViewModel.ShowTakeDownMain();
        }

        public void ShowTakeDownMain(Key16[] keys)
        {
            if (ToolWindowSetupEditorViewModel is not null) ToolWindowSetupEditorViewModel.ShowTakeDownMain(keys);
            else ToolWindowTakeDownConfigurationViewModel.ShowTakeDownMain(keys);
        }

        public void ShowTakeDownMainMainItems(Key16[] keys)
        {
            // The configuration fallback has no main-items variant, so it gets the plain
            // ShowTakeDownMain call with the same keys.
            if (ToolWindowSetupEditorViewModel is not null) ToolWindowSetupEditorViewModel.ShowTakeDownMainMainItems(keys);
            else ToolWindowTakeDownConfigurationViewModel.ShowTakeDownMain(keys);
        }

        public void ShowTakeDownAuxiliary()
        {
            if (ToolWindowSetupEditorViewModel is not null) ToolWindowSetupEditorViewModel.ShowTakeDownAuxiliary();
            else ToolWindowTakeDownConfigurationViewModel.ShowTakeDownAuxiliary();
        }

        public void ShowTakeDownAuxiliary(Key16[] keys)
        {
            if (ToolWindowSetupEditorViewModel is not null) ToolWindowSetupEditorViewModel.ShowTakeDownAuxiliary(keys);
            else ToolWindowTakeDownConfigurationViewModel.ShowTakeDownAuxiliary(keys);
        }

        public void ShowTakeDownAuxiliaryMainItems(Key16[] keys)
        {
            // As with the main take-down, the configuration fallback uses its plain auxiliary
            // call.
            if (ToolWindowSetupEditorViewModel is not null) ToolWindowSetupEditorViewModel.ShowTakeDownAuxiliaryMainItems(keys);
            else ToolWindowTakeDownConfigurationViewModel.ShowTakeDownAuxiliary(keys);
        }


        public void ShowCarriageSpeed()
        {
            // Only the setup editor offers the parameterless carriage speed view. Without it the
            // call does nothing.
            ToolWindowSetupEditorViewModel?.ShowCarriageSpeed();
        }

        public void ShowStitchLength(Key16[] stitchLengthKeys)
        {
            // First brings the stitch length view forward, then selects the keys in the same
            // window. The order tried here is stitch length, configuration, then setup editor, the
            // reverse of ShowStitchLengthIfVisible.
            ShowStitchLength();
            if (ToolWindowStitchLengthViewModel is not null) ToolWindowStitchLengthViewModel.ShowStitchLength(stitchLengthKeys);
            else if (ToolWindowStitchLengthConfigurationViewModel is not null) ToolWindowStitchLengthConfigurationViewModel.ShowStitchLength(stitchLengthKeys);
            else ToolWindowSetupEditorViewModel.ShowStitchLength(stitchLengthKeys);
        }

        public void ShowStitchLengthMainItems(Key16[] stitchLengthKeys)
        {
            ShowStitchLength();
            // Same routing as ShowStitchLength with keys, except only the main items are selected.
            if (ToolWindowStitchLengthViewModel is not null) ToolWindowStitchLengthViewModel.ShowStitchLengthMainItems(stitchLengthKeys);
            else if (ToolWindowStitchLengthConfigurationViewModel is not null) ToolWindowStitchLengthConfigurationViewModel.ShowStitchLengthMainItems(stitchLengthKeys);
            else ToolWindowSetupEditorViewModel.ShowStitchLengthMainItems(stitchLengthKeys);
        }

        public void ShowStitchLength()
        {
            // The setup editor is the last resort and is called with no null check, so at least
            // one of the three windows must exist.
            if (ToolWindowStitchLengthViewModel is not null) ToolWindowStitchLengthViewModel.ShowStitchLength();
            else if (ToolWindowStitchLengthConfigurationViewModel is not null) ToolWindowStitchLengthConfigurationViewModel.ShowStitchLength();
            else ToolWindowSetupEditorViewModel.ShowStitchLength();
        }

        public void ShowStitchDensity()
        {
            // Runs the ribbon command, so it behaves like the matching ribbon button.
            RibbonViewModel.ShowTableStitchDensityCommand.Execute();
        }

        public void ShowCarriageSpeed(Key16[] carriageSpeedKeys)
        {
            // Prefers the dedicated carriage speed window. Otherwise the setup editor has to
            // exist.
            if (ToolWindowCarriageSpeedViewModel is not null) ToolWindowCarriageSpeedViewModel.ShowCarriageSpeed(carriageSpeedKeys);
            else ToolWindowSetupEditorViewModel.ShowCarriageSpeed(carriageSpeedKeys);
        }

        public void ShowCarriageSpeedMainItems(Key16[] carriageSpeedKeys)
        {
            if (ToolWindowCarriageSpeedViewModel is not null) ToolWindowCarriageSpeedViewModel.ShowCarriageSpeedMainItems(carriageSpeedKeys);
            else ToolWindowSetupEditorViewModel.ShowCarriageSpeedMainItems(carriageSpeedKeys);
        }

        public void ShowCycle()
        {
            // The cycle, column cycle, fournisseur, presser foot, racking, reclaiming and Sintral
            // global function requests below go only to the setup editor and do nothing when it is
            // absent.
            ToolWindowSetupEditorViewModel?.ShowCycle();
        }

        public void ShowCycle(Key16[] cycleKeys)
        {
            ToolWindowSetupEditorViewModel?.ShowCycle(cycleKeys);
        }

        public void ShowCycleMainItems(Key16[] cycleKeys)
        {
            ToolWindowSetupEditorViewModel?.ShowCycleMainItems(cycleKeys);
        }

        public void ShowCycleIfVisible(Key16[] cycleKeys)
        {
            ToolWindowSetupEditorViewModel?.ShowCycleIfVisible(cycleKeys);
        }

        public void ShowColumnCycle()
        {
            ToolWindowSetupEditorViewModel?.ShowColumnCycle();
        }

        public void ShowColumnCycle(Key16[] cycleKeys)
        {
            ToolWindowSetupEditorViewModel?.ShowColumnCycle(cycleKeys);
        }

        public void ShowColumnCycleMainItems(Key16[] cycleKeys)
        {
            ToolWindowSetupEditorViewModel?.ShowColumnCycleMainItems(cycleKeys);
        }

        public void ShowColumnCycleIfVisible(Key16[] cycleKeys)
        {
            ToolWindowSetupEditorViewModel?.ShowColumnCycleIfVisible(cycleKeys);
        }

        public void ShowFournisseur()
        {
            ToolWindowSetupEditorViewModel?.ShowFournisseur();
        }

        public void ShowFournisseur(Key16[] fournisseurKeys)
        {
            ToolWindowSetupEditorViewModel?.ShowFournisseur(fournisseurKeys);
        }

        public void ShowPresserFootCorrection()
        {
            ToolWindowSetupEditorViewModel?.ShowPresserFootCorrection();
        }

        public void ShowPresserFootCorrection(Key16[] presserFootCorrectionKeys)
        {
            ToolWindowSetupEditorViewModel?.ShowPresserFootCorrection(presserFootCorrectionKeys);
        }

        public void ShowPresserFootCorrectionMainItems(Key16[] presserFootCorrectionKeys)
        {
            ToolWindowSetupEditorViewModel?.ShowPresserFootCorrectionMainItems(presserFootCorrectionKeys);
        }

        public void ShowPresserFootCorrectionIfVisible(Key16[] presserFootCorrectionKeys)
        {
            ToolWindowSetupEditorViewModel?.ShowPresserFootCorrectionIfVisible(presserFootCorrectionKeys);
        }

        public void ShowRackingCorrection()
        {
            ToolWindowSetupEditorViewModel?.ShowRackingCorrection();
        }

        public void ShowRackingCorrection(Key16[] rackingCorrectionKeys)
        {
            ToolWindowSetupEditorViewModel?.ShowRackingCorrection(rackingCorrectionKeys);
        }

        public void ShowRackingCorrectionMainItems(Key16[] rackingCorrectionKeys)
        {
            ToolWindowSetupEditorViewModel?.ShowRackingCorrectionMainItems(rackingCorrectionKeys);
        }

        public void ShowRackingCorrectionIfVisible(Key16[] rackingCorrectionKeys)
        {
            ToolWindowSetupEditorViewModel?.ShowRackingCorrectionIfVisible(rackingCorrectionKeys);
        }

        public void ShowReclaiming()
        {
            ToolWindowSetupEditorViewModel?.ShowReclaiming();
        }

        public void ShowReclaiming(Key16[] reclaimingKeys)
        {
            ToolWindowSetupEditorViewModel?.ShowReclaiming(reclaimingKeys);
        }

        public void ShowReclaimingMainItems(Key16[] reclaimingKeys)
        {
            ToolWindowSetupEditorViewModel?.ShowReclaimingMainItems(reclaimingKeys);
        }

        public void ShowSintralGlobalFunction()
        {
            ToolWindowSetupEditorViewModel?.ShowSintralGlobalFunction();
        }

        public void ShowRowSintralFunctionCall()
        {
            // Opens the Sintral function call table through the ribbon command, the same path as
            // the ribbon button.
            RibbonViewModel.ShowTableSintralFunctionCallCommand.Execute();
        }

        public void ShowRowSintralFunctionCall(Key16[] keys)
        {
            // The table is opened first so that its tool window view model exists before
            // selection.
            ShowRowSintralFunctionCall();
            // Selects every row whose wrapped item key appears in keys. Duplicate keys change
            // nothing, and an empty array passes an empty list. Rows that are not the expected
            // wrapper type would throw on the cast. Without the tool window, the setup editor
            // handles the keys.
            if (ToolWindowRowSintralFunctionCallViewModel is not null) ((ToolWindowRowSintralFunctionCallViewModel)ToolWindowRowSintralFunctionCallViewModel).ToolWindowContentViewModel.ScrollAndSelectedItem(((ToolWindowRowSintralFunctionCallViewModel)ToolWindowRowSintralFunctionCallViewModel).ToolWindowContentViewModel.InternalItems.Where((itm) => ((IEnumerable<Key16>)keys).Contains(((Phx.Components.UI.VmControls.Common.Tables.Base.TableItemBaseWrapperViewModel<Phx.Components.Data.PatternData.Tables.ITableItemRefRowSintralFunctionCall, Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef.ITableItemRowSintralFunctionCallViewModel>)itm).ItemViewModel.Key)).ToList());
            else ToolWindowSetupEditorViewModel.ShowRowSintralFunctionCall(keys);
        }

        public void ShowSintralPrint()
        {
            // Opens the Sintral print table through its ribbon command.
            RibbonViewModel.ShowTableSintralPrintCommand.Execute();
        }
    }
}
