/*
 * Hosts the main window's state and behavior: the constructor builds the repository provider view
 * model, the commands, three tool windows and the ribbon view model, and loads translated docking
 * and ribbon texts into Actipro. On close, it saves the window position, the docking layout and
 * the browsing defaults into inter-process settings. It reads them back when the dock site control
 * raises Loaded. For that to happen, DockSiteControl must be assigned before the control loads.
 * Key presses go through DelegateHotKey, which offers them in turn to the mouse-over client, the
 * active docking window, the active tool window, focused application windows and finally this view
 * model.
 */
#region using directive
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;

using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using ActiproSoftware.Windows.Controls.Ribbon;
using JetBrains.Annotations;
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.Repository;
using Phx.Components.UI;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.RasterViews;
using Phx.Components.UI.RasterViews.ViewModels;

using KnitExplorer.MainWindow.ViewModel.Helpers;
using KnitExplorer.MainWindow.ViewModel.Ribbon;
using KnitExplorer.MainWindow.ViewModel.ToolWindow;
using KnitExplorer.RepositoryProviderViewModels;

using SRName = ActiproSoftware.Products.Docking.SRName;
#endregion using directive

namespace KnitExplorer.MainWindow.ViewModel.MainWindow
{
    /// <summary>
    /// Besides the main window's data, this view model acts as the mouse-over service, so clients
    /// under the pointer can register here and get the first chance at a hotkey.
    /// </summary>
    [SuppressMessage("ReSharper", "CoVariantArrayConversion")]
    public class MainWindowKnitExplorerViewModel : ViewModelBase, IHotkeyConfigurationKnitExplorer2, IHotKeyMouseOverService
    {
        #region Fields
        /// <summary>
        /// Backing field for DockSiteControl; it is used to save and restore the layout and to find
        /// the active docking window for hotkeys.
        /// </summary>
        private DockSite dockSiteControl;
        /// <summary>
        /// Set by SetHotKeyMouseOverClient and cleared by ResetHotKeyMouseOverClient;
        /// DelegateHotKey checks it before any other target.
        /// </summary>
        private IHotKeyMouseOverClient currentHotKeyMouseOverClient;

        #endregion Fields

        #region Constructors
        /// <summary>
        /// The order matters: ProviderViewModel must exist before the commands and tool windows,
        /// which all take it in their constructors. The startup element id defaults to Guid.Empty
        /// and is passed unchanged to Init.
        /// </summary>
        public MainWindowKnitExplorerViewModel(IRepositoryProvider repositoryProvider,
            PatternProjectKind patternProjectKind,
            Guid elementIdToActivateOnStartUp = default(Guid))
        {
            ProviderViewModel = new RepositoryProviderViewModel(patternProjectKind);
            KnitExplorerCommands = new KnitExplorerCommands(this, ProviderViewModel);
            ProviderViewModel.Init(repositoryProvider, KnitExplorerCommands, elementIdToActivateOnStartUp, this);
            InitToolWindowViewModels();
            UpdateActiProResources();
            // The ribbon view model is built after the tool window properties are set, but before
            // ProjectKind, which still holds its default value while the ribbon constructor runs.
            RibbonKnitExplorerViewModel = new RibbonKnitExplorerViewModel(this);
            ProjectKind = patternProjectKind;
        }
        #endregion Constructors

        #region Destructors
        /// <summary>
        /// Called as the last step of OnMainWindowClosed; it detaches the Loaded handler so the
        /// dock site no longer holds this view model and lets the preview release its own
        /// resources.
        /// </summary>
        public override void Cleanup()
        {
            dockSiteControl.Loaded -= OnDockSiteControlLoaded;
            if (ToolWindowDetailViewModel.KnitExplorerPreviewViewModel != null)
            {
                ToolWindowDetailViewModel.KnitExplorerPreviewViewModel.Cleanup();
            }
        }
        #endregion Destructors

        #region Properties

        #region  Docking

        /// <summary>
        /// A null assignment is ignored and the previous control is kept.
        /// </summary>
        public DockSite DockSiteControl
        {
            get => dockSiteControl;
            set
            {
                if (value == null)
                {
                    return;
                }
                dockSiteControl = value;

                if (dockSiteControl != null)
                {
                    // Subscribing here is what makes OnDockSiteControlLoaded restore the saved
                    // layout, so the control must be assigned before it loads.
                    dockSiteControl.Loaded += OnDockSiteControlLoaded;
                }
            }
        }

        #endregion  Docking

        #region Base MainWindowViewModel

        /// <summary>
        /// Filled by InitToolWindowViewModels in the order navigation, element, detail; the
        /// FirstOrDefault searches in the hotkey and layout code depend on that order.
        /// </summary>
        public DeferrableObservableCollection<ToolWindowItemViewModel> ToolWindowItems { get; } = new DeferrableObservableCollection<ToolWindowItemViewModel>();

        /// <summary>
        /// Read from the translation table on every get; OnLanguageChanged raises the change so the
        /// binding re-reads it.
        /// </summary>
        public string CopyrightText => Translation["MainWindow_TextBlock_CopyrightText"].ToString();

        public PatternProjectKind ProjectKind { get; }

        /// <summary>
        /// Resolves the storage schema on every get, loads the latest schema and reports its
        /// version; when no instance is registered, "0.0" is returned instead.
        /// </summary>
        public string FileFormat
        {
            get
            {
                var schema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                if (schema != null)
                {
                    schema.LoadLatestSchema();
                    return schema.SchemaVersion;
                }

                return "0.0";
            }
        }

        /// <summary>
        /// Zero or negative ids show as "-", so an id of 0 gives "-" and an id of 1234 gives
        /// "1234".
        /// </summary>
        public string SmartcardNo
        {
            get
            {
                var scId = ScFramework.GetScId();
                return scId <= 0 ? "-" : $"{scId}";
            }
        }

        /// <summary>
        /// The "RELEASE" substream maps to an empty string, and VersionText uses that empty value
        /// to choose its short format.
        /// </summary>
        public string SubStream => AssemblyInfo.SubStream == "RELEASE" ? string.Empty : AssemblyInfo.SubStream;

        /// <summary>
        /// With substream "RELEASE" the text is "ReleaseVersion, FileVersion"; with any other
        /// substream, for example "DEV", it becomes "FileVersion (DEV, BuildDate)".
        /// </summary>
        public string VersionText
        {
            get
            {
                if (string.IsNullOrEmpty(SubStream))
                {
                    return $"{AssemblyInfo.ReleaseVersion}, {AssemblyInfo.AssemblyFileVersion}";
                }
                return $"{AssemblyInfo.AssemblyFileVersion} ({AssemblyInfo.SubStream}, {AssemblyInfo.BuildDate})";
            }
        }

        /// <summary>
        /// Fixed to false; OnDockSiteControlLoaded tests it before closing the detail window.
        /// </summary>
        [UsedImplicitly]
        public static bool IsDesign => false;

        public static bool IsLite => false;
        #endregion Base MainWindowViewModel

        #region KnitExplorer

        public RepositoryProviderViewModel ProviderViewModel { get; }

        public KnitExplorerCommands KnitExplorerCommands { get; }

        public RibbonKnitExplorerViewModel RibbonKnitExplorerViewModel { get; }

        /// <summary>
        /// Assigned once, during construction, by InitToolWindowDetailViewModel; the same pattern
        /// holds for the element and navigation properties below.
        /// </summary>
        public ToolWindowDetailViewModel ToolWindowDetailViewModel { get; private set; }

        public ToolWindowElementViewModel ToolWindowElementViewModel { get; private set; }

        public ToolWindowNavigationViewModel ToolWindowNavigationViewModel { get; private set; }
        #endregion KnitExplorer

        #endregion Properties

        #region Methods

        #region Base MainWindowViewModel

        public override void OnLanguageChanged()
        {
            OnPropertyChanged(() => CopyrightText);
            foreach (var item in ToolWindowItems)
            {
                item.ChangeLanguage();
            }
            UpdateActiProResources();

            base.OnLanguageChanged();
        }
        #endregion Base MainWindowViewModel

        #region KnitExplorer

        #region Handling events

        /// <summary>
        /// If the sender is not a Window, nothing is saved and Cleanup is skipped. Otherwise every
        /// setting is gathered, written to inter-process data and then this view model is cleaned
        /// up.
        /// </summary>
        [UsedImplicitly]
        public void OnMainWindowClosed([CanBeNull]object sender, EventArgs e)
        {
            if (!(sender is Window mainWindow))
            {
                return;
            }

            var settings = new KnitExplorerLastSettings
            {
                SizeAndPositionAsString = mainWindow.GetPositionSizeAndWindowsState()
            };
            // The serializer returns the layout as an XML string. It is wrapped in an XDocument
            // with a UTF-8 declaration so the settings can store it as a document; XElement.Parse
            // throws if the string is not well-formed XML.
            var serValue = new DockSiteLayoutSerializer().SaveToString(DockSiteControl);
            var doc = new XDocument(new XDeclaration("1.0", "UTF-8", "true"));
            doc.Add(XElement.Parse(serValue));
            settings.DockingLayout = doc;
            settings.LastActiveDirectory = ProviderViewModel.LastActiveDirectoryId;
            settings.DefaultViewType = ProviderViewModel.DefaultView;
            settings.DefaultFabricThumbnailState = ProviderViewModel.DefaultFabricThumbnailState;
            settings.DefaultSortProperty = ProviderViewModel.DefaultSortProperty;
            settings.DefaultSortDirection = ProviderViewModel.DefaultSortDirection;
            // The detail window's open state is stored as the preview default, so a closed detail
            // window saves Off.
            settings.DefaultPreviewState = ToolWindowDetailViewModel.IsOpen ? PreviewStateType.On : PreviewStateType.Off;
            settings.VisibleDetailColumns = ToolWindowElementViewModel.VisibleDetailColumns;
            settings.DetailColumnsOrder = ProviderViewModel.LastDetailColumnsOrder;
            // The zoom is stored only when a preview exists; otherwise the setting keeps whatever
            // value KnitExplorerLastSettings starts with.
            if (ToolWindowDetailViewModel.KnitExplorerPreviewViewModel != null)
            {
                settings.RasterViewZoomValue = ToolWindowDetailViewModel.KnitExplorerPreviewViewModel.ZoomValue;
            }

            // The settings are serialized to text and parsed back into an XElement for storage;
            // empty text skips the write.
            if (!string.IsNullOrEmpty(settings.ToString()))
            {
                InterProcessData.SetKnitExplorerLastSettingsV2(XElement.Parse(settings.ToString()));
            }

            // Cleanup runs last because the preview zoom above must be read before the preview is
            // cleaned up.
            Cleanup();
        }

        /// <summary>
        /// Restores only size, position and window state from the saved settings; a null window,
        /// missing settings or an empty string leave the window unchanged.
        /// </summary>
        public void SetWindowSizeAndPosition(Window mainWindow)
        {
            if (mainWindow == null)
            {
                return;
            }
            var settings = KnitExplorerLastSettings.Parse(InterProcessData.GetKnitExplorerLastSettingsV2());
            if (!string.IsNullOrEmpty(settings?.SizeAndPositionAsString))
            {
                mainWindow.SetPositionSizeAndWindowsState(settings.SizeAndPositionAsString);
            }
        }

        /// <summary>
        /// Runs when the dock site loads. With no saved settings it returns at once, so the
        /// defaults set in the Init methods stay in force.
        /// </summary>
        public void OnDockSiteControlLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            var settings = KnitExplorerLastSettings.Parse(InterProcessData.GetKnitExplorerLastSettingsV2());
            if (settings == null)
            {
                return;
            }

            if (settings.DockingLayout != null)
            {
                var ser = new DockSiteLayoutSerializer();
                // The saved document is turned back into a string, loaded and applied to the
                // control, and UpdateLayout forces a layout pass before the check below reads the
                // items' states.
                ser.LoadFromString(settings.DockingLayout.ToString());
                ser.ApplyTo(DockSiteControl);
                DockSiteControl.UpdateLayout();
                // Reopens the first docked tool window if the restored layout left it closed. If
                // that item has IsOpen false, !false is true and Toggle runs. If no item is
                // Docked, the null falls back to true, !true is false and nothing happens.
                if (!(ToolWindowItems.FirstOrDefault(d => d.State == ToolItemState.Docked)?.IsOpen ?? true))
                {
                    ToolWindowItems.FirstOrDefault(d => d.State == ToolItemState.Docked)?.Toggle();
                }
            }
            // The saved zoom is handed over as the preview's initial value whether or not a layout
            // was stored.
            ToolWindowDetailViewModel.InitialPreviewZoomValue = settings.RasterViewZoomValue;

            if (ToolWindowDetailViewModel != null && IsDesign)
            {
                ToolWindowDetailViewModel.IsOpen = false;
            }
        }

        #endregion Handling events

        #region Hotkeys

        /// <summary>
        /// Each stage runs only while no earlier stage reported the key as handled, so the first
        /// target that accepts the key stops the chain.
        /// </summary>
        public void DelegateHotKey(KeyEventArgs keyEventArgs)
        {
            var handled = false;

            // The active tool window is picked up front: it is the first item that is active,
            // selected and open at once.
            var activeToolWindowViewModel = ToolWindowItems.FirstOrDefault(
                itm => itm.IsActive && itm.IsSelected && itm.IsOpen);

            // The mouse-over client gets the key only when the configured hotkey allows mouse-over
            // handling; its result updates only the local flag, which stops the later stages.
            if (this.currentHotKeyMouseOverClient != null)
            {
                var hotKey = HotkeyConfiguration.GetHotKey(this.currentHotKeyMouseOverClient, keyEventArgs);
                if (hotKey != null && hotKey.CanHandleByMouseOver)
                {
                    handled = this.currentHotKeyMouseOverClient.HandleHotKey(keyEventArgs);
                }
            }
            
            // The active docking window gets the key only if its view model is active, open and
            // selected, and the key's source lies inside a visual whose data context is that view
            // model. Keys from other parts of the window are therefore not routed to it.
            if (!handled && DockSiteControl.ActiveWindow?.DataContext is DockingBaseItemViewModel viewModel &&
                viewModel.IsActive && viewModel.IsOpen && viewModel.IsSelected &&
                (keyEventArgs.OriginalSource as FrameworkElement)?.FindVisualParentWithDataContext(viewModel) != null)
            {
                keyEventArgs.Handled = viewModel.HandleHotKey(keyEventArgs);
                handled = keyEventArgs.Handled;
            }

            // The tool window found above needs keyboard focus inside its visual as well, not only
            // a matching data context.
            if (!handled && activeToolWindowViewModel != null &&
                (keyEventArgs.OriginalSource as FrameworkElement)?.FindVisualParentWithDataContext(activeToolWindowViewModel) is {IsKeyboardFocusWithin: true})
            {
                keyEventArgs.Handled = activeToolWindowViewModel.HandleHotKey(keyEventArgs);
                handled = keyEventArgs.Handled;
            }

            if (!handled)
            {
                // Every application window that has keyboard focus and implements IHotKeyClient
                // gets the key. The loop does not stop early, so if several match, the last one
                // sets Handled.
                foreach (Window window in Application.Current.Windows)
                {
                    if (window.IsKeyboardFocusWithin && window as IHotKeyClient is {} viewModel2)
                    {
                        keyEventArgs.Handled = viewModel2.HandleHotKey(keyEventArgs);
                        handled = keyEventArgs.Handled;
                    }
                }
            }
            
            // Fallback to this view model's own handler, which is reached only when no earlier
            // target took the key.
            if (!handled)
            {
                keyEventArgs.Handled = HandleHotKey(keyEventArgs);
            }
        }

        /// <summary>
        /// The help hotkey opens the help tool window through the ribbon command and reports true
        /// even when that command is null; any other action goes to the base class.
        /// </summary>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            if (HotkeyConfiguration.GetHotKeyAction(this, e) == HotkeyActions.ShowHelpToolWindow)
            {
                RibbonKnitExplorerViewModel.ShowToolWindowHelpCommand?.Execute();
                return true;
            }

            return base.HandleHotKey(e);
        }
        #endregion Hotkeys

        #region TranslationsHelper
        /// <summary>
        /// Writes translated texts into the Actipro docking, shared, ribbon and bars string tables.
        /// It runs in the constructor and on every language change, so the library's built-in menus
        /// and tooltips follow the current language. Several Actipro names share one key, for
        /// example Close, Close_Tab and Close_Window all show the Close text.
        /// </summary>
        private void UpdateActiProResources()
        {
            // ActiPro Command --> Command-Id: AutoHide --> 24
            SetActiProResource(SRName.AP_PinDocument, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_AutoHide"]);
            // Unpin reuses the AutoHide text that pin uses, so both menu entries read the same.
            SetActiProResource(SRName.AP_Unpin, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_AutoHide"]);
            SetActiProResource(SRName.Close_Tab, Translation["MainWindow_RibbonWindow_ActiProCustomStringClose"]);
            SetActiProResource(SRName.Close, Translation["MainWindow_RibbonWindow_ActiProCustomStringClose"]);
            SetActiProResource(SRName.Close_Window, Translation["MainWindow_RibbonWindow_ActiProCustomStringClose"]);
            SetActiProResource(SRName.Close, Translation["MainWindow_RibbonWindow_ActiProCustomStringClose"]);
            SetActiProResource(SRName.Options, Translation["MainWindow_RibbonWindow_ActiProCustomStringOptions"]);
            SetActiProResource(SRName.AP_Dock, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Dock"]);
            SetActiProResource(SRName.AP_Float, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Float"]);
            SetActiProResource(SRName.AP_Maximize, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Maximize"]);
            SetActiProResource(SRName.AP_Restore, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Restore"]);
            SetActiProResource(SRName.AP_MoveToNewHorizontal, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MoveToNewHorizontal"]);
            SetActiProResource(SRName.AP_MoveToNewVertical, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MoveToNewVertical"]);
            SetActiProResource(SRName.AP_MakeDocumentWindow, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MakeDocumentWindow"]);
            SetActiProResource(SRName.AP_MoveToPrevious, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MoveToPrevious"]);
            SetActiProResource(SRName.AP_MoveToNext, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MoveToNext"]);
            SetActiProResource(SRName.AP_ActiveViews, Translation["MainWindow_RibbonWindow_ActiProCustomStringActiveViews"]);
            SetActiProResource(SRName.AP_Close, Translation["MainWindow_RibbonWindow_ActiProCustomStringClose"]);
            SetActiProResource(SRName.AP_FloatAll, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_FloatAll"]);
            SetActiProResource(SRName.Maximize, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Maximize"]);
            SetActiProResource(SRName.Restore, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Restore"]);
            SetActiProResource(SRName.AP_MoveToPrimaryHost, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MoveToPrimaryHost"]);
            SetActiProResource(SRName.AP_Close_Others, Translation["MainWindow_RibbonWindow_ActiProCustomStringClose_Others"]);
            SetActiProResource(SRName.AP_Close_All_Documents, Translation["MainWindow_RibbonWindow_ActiProCustomStringClose_All_Documents"]);
            SetActiProResource(SRName.AP_PinTab, Translation["MainWindow_RibbonWindow_ActiProCustomStringPin_Tab"]);
            // Shared-table names need the full namespace because the SRName alias at the top
            // points to the docking enum.
            SetActiProResource(ActiproSoftware.Products.Shared.SRName.Close, Translation["MainWindow_RibbonWindow_ActiProCustomStringClose"]);
            SetActiProResource(ActiproSoftware.Products.Shared.SRName.Maximize, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Maximize"]);
            SetActiProResource(ActiproSoftware.Products.Shared.SRName.Minimize, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Minimize"]);
            SetActiProResource(ActiproSoftware.Products.Shared.SRName.Restore, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Restore"]);
            SetActiProResource(ActiproSoftware.Products.Shared.SRName.Move, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Move"]);
            SetActiProResource(ActiproSoftware.Products.Shared.SRName.Size, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Size"]);
            // From here the ribbon table's quick access, minimize and recent-files texts are set.
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.AP_PressF1ForMoreHelp, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_PressF1ForMoreHelp"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.Ribbon_CustomizeQuickAccess, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_CustomizeQuickAccess"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.QuickAccessToolBar_CustomizeQuickAccess, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_CustomizeQuickAccess"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.QuickAccessToolBar_ShowBelowRibbon, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_ShowQuickAccessBelow"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.Ribbon_ShowQuickAccessBelow, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_ShowQuickAccessBelow"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.Ribbon_ShowQuickAccessAbove, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_ShowQuickAccessAbove"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.QuickAccessToolBar_ShowAboveRibbon, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_ShowQuickAccessAbove"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.MinimizeRibbon, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MinimizeRibbon"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.MinimizeRibbonDescription, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MinimizeRibbonDescription"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.MinimizeRibbonUpDescription, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MinimizeRibbonUpDescription"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.MinimizeRibbonUpHeader, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MinimizeRibbonUpHeader"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.Ribbon_MinimizeRibbon, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MinimizeRibbon"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.Ribbon_MoreCommands, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MoreCommands"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.Bm_RecentFiles, Translation["MainWindow_RibbonWindow_ActiProCustomStringRecentFiles"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.Bm_PinDocument, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_PinDocument"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.Bm_PinDocument, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_PinDocument"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.Bm_UnpinDocument, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UnpinDocument"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.QuickAccessToolBar_AddItemToQuickAccess, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_AddToQuickAccess"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.QuickAccessToolBar_RemoveFromQuickAccess, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_RemoveFromQuickAccess"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.AP_ApplicationButtonScreenTipHeader, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_ApplicationButtonScreenTipHeader"]);
            // These entries fill the bars table, which holds the quick access toolbar menu texts.
            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonMenuHeaderCustomizeQatText, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuHeaderCustomizeQatText"]);
            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonMenuItemShowBelowRibbonText, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemShowBelowRibbonText"]);
            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonMenuItemHideQatText, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemHideQatText"]);
            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonQatCustomizeButtonText, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonQatCustomizeButtonText"]);
            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonMenuItemShowAboveRibbonText, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemShowAboveRibbonText"]);
            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonMenuItemShowQatItemLabelsText, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemShowQatItemLabelsText"]);
            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonMenuItemHideQatItemLabelsText, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemHideQatItemLabelsText"]);
            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonMenuItemAddGroupToQatText, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemAddGroupToQatText"]);
            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonMenuItemRemoveFromQatText, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemRemoveFromQatText"]);
            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonMenuItemCollapseRibbonText, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemCollapseRibbonText"]);
        }
        #endregion TranslationsHelper

        #endregion KnitExplorer

        #region Other

        #region TransationsHelper

        /// <summary>
        /// Allows to set the text shown by ActiPro Resources.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        /// <param name="newValue">The new value.</param>
        private static void SetActiProResource(ActiproSoftware.Products.Shared.SRName enumValue, ResourceString newValue)
        {
            // The enum member's name becomes the custom string key, and the overload is chosen by
            // the enum's type, which fixes the product table the text goes into.
            ActiproSoftware.Products.Shared.SR.SetCustomString(enumValue.ToString(), newValue.ToString());
        }

        /// <summary>
        /// Overload for the ribbon string table; same key and value scheme as above.
        /// </summary>
        private static void SetActiProResource(ActiproSoftware.Products.Ribbon.SRName enumValue, ResourceString newValue)
        {
            ActiproSoftware.Products.Ribbon.SR.SetCustomString(enumValue.ToString(), newValue.ToString());
        }

        /// <summary>
        /// Overload for the docking string table; same key and value scheme as above.
        /// </summary>
        private static void SetActiProResource(ActiproSoftware.Products.Docking.SRName enumValue, ResourceString newValue)
        {
            ActiproSoftware.Products.Docking.SR.SetCustomString(enumValue.ToString(), newValue.ToString());
        }

        /// <summary>
        /// Overload for the bars string table; same key and value scheme as above.
        /// </summary>
        private static void SetActiProResource(ActiproSoftware.Products.Bars.SRName enumValue, ResourceString newValue)
        {
            ActiproSoftware.Products		.Bars.SR.SetCustomString(enumValue.ToString(), newValue.ToString());
        }
        #endregion TransationsHelper

        #region ToolWindowInitialization

        /// <summary>
        /// The detail window starts closed at the bottom with state Unavailable, so the docked-item
        /// lookup in OnDockSiteControlLoaded does not find it. Its SerializationId links it to its
        /// entry in a saved layout.
        /// </summary>
        private void InitToolWindowDetailViewModel()
        {
            ToolWindowDetailViewModel = new ToolWindowDetailViewModel(this, ProviderViewModel)
            {
                SerializationId = "0D8B9EE59DE04781BCFF82F708A5B3D7" // alpha-num sequence of at least 32 chars
            };
            ToolWindowDetailViewModel.IsOpen = false;
            ToolWindowDetailViewModel.DefaultDockSide = ToolItemDockSide.Bottom;
            // Unavailable keeps the item out of the Docked state unless a restored layout or other
            // code changes it.
            ToolWindowDetailViewModel.State = ToolItemState.Unavailable;
            this.ToolWindowItems.Add(ToolWindowDetailViewModel);
        }

        /// <summary>
        /// The element window starts open in the document area and is the only one of the three
        /// given the Docked state here, so it is the item that OnDockSiteControlLoaded may reopen.
        /// </summary>
        private void InitToolWindowElementViewModel()
        {
            ToolWindowElementViewModel = new ToolWindowElementViewModel(this, ProviderViewModel)
            {
                SerializationId = "9D8B9EE59DE04781BCFF82F708A5B3D7" // alpha-num sequence of at least 32 chars
            };

            ToolWindowElementViewModel.IsOpen = true;
            ToolWindowElementViewModel.TitleTranslationKey = "KnitExplorer_Window_TitleContentArea";
            ToolWindowElementViewModel.Icon16 = "Dummy16";
            ToolWindowElementViewModel.DefaultDockSide = ToolItemDockSide.Documents;
            ToolWindowElementViewModel.State = ToolItemState.Docked;
            this.ToolWindowItems.Add(ToolWindowElementViewModel);
        }

        /// <summary>
        /// The navigation window starts open in the document area; its State is left at its default
        /// value.
        /// </summary>
        private void InitToolWindowNavigationViewModel()
        {
            ToolWindowNavigationViewModel = new ToolWindowNavigationViewModel(this, ProviderViewModel)
            {
                SerializationId = "8D8B9EE59DE04781BCFF82F708A5B3D7" // alpha-num sequence of at least 32 chars
            };
            ToolWindowNavigationViewModel.IsOpen = true;
            ToolWindowNavigationViewModel.TitleTranslationKey = "KnitExplorer_Window_TitleNavigationArea";
            ToolWindowNavigationViewModel.Icon16 = "Dummy16";
            ToolWindowNavigationViewModel.DefaultDockSide = ToolItemDockSide.Documents;
            this.ToolWindowItems.Add(ToolWindowNavigationViewModel);
        }

        /// <summary>
        /// The three additions are grouped between BeginUpdate and EndUpdate on the collection.
        /// Their order sets the order of ToolWindowItems, which the FirstOrDefault lookups
        /// elsewhere rely on.
        /// </summary>
        private void InitToolWindowViewModels()
        {
            ToolWindowItems.BeginUpdate();
            InitToolWindowNavigationViewModel();
            InitToolWindowElementViewModel();
            InitToolWindowDetailViewModel();
            ToolWindowItems.EndUpdate();
        }
        #endregion ToolWindowInitialization

        #endregion Other

        #endregion Methods
        #region IHotKeyMouseOverService

        /// <summary>
        /// Replaces any earlier client; from now on DelegateHotKey offers matching hotkeys to this
        /// client first.
        /// </summary>
        public void SetHotKeyMouseOverClient(IHotKeyMouseOverClient hotKeyMouseOverClient)
        {
            this.currentHotKeyMouseOverClient = hotKeyMouseOverClient;
        }

        /// <summary>
        /// Clears the current client whichever client is passed in.
        /// </summary>
        public void ResetHotKeyMouseOverClient(IHotKeyMouseOverClient hotKeyMouseOverClient)
        {
            this.currentHotKeyMouseOverClient = null;
        }

        #endregion

    }
}
