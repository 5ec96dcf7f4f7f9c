/*
 * Base window for the application's main views: it routes keyboard and mouse input to the main
 * view model, stops focus changes and window activation caused by clicks on the ribbon, and places
 * docking windows as they open, float and close. Opening a docking window runs through
 * HandleWindowOpening, which decides whether and where it floats. Opening a document window runs
 * through SetLastContainerLayout, which reads a seven-field comma-separated layout string from the
 * window's option view model and docks the window on a side of the main tabbed area. Closing
 * stores the floating position and the layout state through the shared inter-process data service.
 * The static IsLoadingLayout flag turns off this placement while a saved layout is restored.
 */
using Phx.Extensions.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Ribbon;
using ActiproSoftware.Windows.Controls.Ribbon.UI;
using ActiproSoftware.Windows.Media;
using ActiproSoftware.Windows.Themes;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.MainWindow.View.Ribbon;
using Phx.Components.UI.MainWindow.ViewModel;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.FabricView2;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.LineShapeView;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView.Interfaces;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.Option.ViewOption;
using DockStyle = System.Windows.Forms.DockStyle;

namespace Phx.Components.UI.MainWindow.View.MainWindow;

/// <summary>
/// Derived main windows get ribbon chrome from RibbonWindow and hot-key forwarding to their view
/// model through IHotKeyReceiver.
/// </summary>
public abstract class MainWindowBaseView : RibbonWindow, IHotKeyReceiver {
    /// <summary>
    /// Kept in a field so that OnClosed can remove the same delegate it added in
    /// OnSourceInitialized.
    /// </summary>
    HwndSourceHook hook;
    /// <summary>
    /// Set only when the window's presentation source is an HwndSource; OnClosed uses null here to
    /// tell that no hook was added.
    /// </summary>
    HwndSource hwndSource;

    /// <summary>
    /// Native runtime library whose Shutdown export is called once the main window has closed.
    /// </summary>
    const string DllName = "Dalranix.Cps.Runtime.dll";
    [DllImport(DllName, EntryPoint = "Shutdown")]
    static extern bool ScShutdown();

    /// <summary>
    /// Changes several process-wide WPF and ribbon settings, so creating any derived window affects
    /// every window in the application.
    /// </summary>
    protected MainWindowBaseView() {
        ScreenTipService.AllowScreenTipsOnInactiveWindows = true;
        // Display formatting mode renders text aligned to the pixel grid rather than in ideal
        // layout.
        TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);
        HwndSource.DefaultAcquireHwndFocusInMenuMode = false;
        Keyboard.DefaultRestoreFocusMode = RestoreFocusMode.None;

        MinHeight = 300;
        MinWidth = 400;

        // These are class handlers, so they run for every Window and Menu in the application,
        // including floating dock hosts and popup menus, and not just this window.
        EventManager.RegisterClassHandler(typeof(Window), PreviewKeyDownEvent, new KeyEventHandler(OnPreviewWindowKeyDown));
        EventManager.RegisterClassHandler(typeof(Menu), PreviewKeyDownEvent, new KeyEventHandler(OnPreviewMenuKeyDown));
        EventManager.RegisterClassHandler(typeof(Window), PreviewKeyUpEvent, new KeyEventHandler(OnPreviewKeyUp));
        EventManager.RegisterClassHandler(typeof(Menu), PreviewKeyUpEvent, new KeyEventHandler(OnPreviewKeyUp));
        EventManager.RegisterClassHandler(typeof(Window), MouseMoveEvent, new MouseEventHandler(OnMouseMove));
        EventManager.RegisterClassHandler(typeof(Menu), MouseMoveEvent, new MouseEventHandler(OnMouseMove));
        // The same handler covers gaining and losing focus, so a focus move into the ribbon is
        // checked from both ends.
        PreviewGotKeyboardFocus += OnPreviewFocusRibbonEvent;
        PreviewLostKeyboardFocus += OnPreviewFocusRibbonEvent;

        HwndSource.DefaultAcquireHwndFocusInMenuMode = true;
        Keyboard.DefaultRestoreFocusMode = RestoreFocusMode.None;

        // Image colours are adapted to the current theme in every case.
        ImageProvider.Default.ChromaticAdaptationMode = ImageChromaticAdaptationMode.Always;
    }

    /// <summary>
    /// Static, so one flag covers every main-window instance. While it is true, the opening, opened
    /// and closing handlers below skip all placement logic, which keeps a restored layout from
    /// being rearranged.
    /// </summary>
    public static bool IsLoadingLayout { get; set; }

    /// <summary>
    /// Clamps only the size, not the position, to the virtual screen spanning all monitors. For
    /// example, a 2000 by 1200 window on a 1920 by 1080 desktop becomes 1920 by 1080.
    /// </summary>
    public void SizeToScreen() {
        if (Height > SystemParameters.VirtualScreenHeight) {
            Height = SystemParameters.VirtualScreenHeight;
        }

        if (Width > SystemParameters.VirtualScreenWidth) {
            Width = SystemParameters.VirtualScreenWidth;
        }
    }

    /// <summary>
    /// Applies the template only if a resource with that key resolves from this window; otherwise
    /// the chrome keeps its current right-hand title bar content.
    /// </summary>
    internal void LoadChromeTitleBarRightContentTemplate() {
        if (TryFindResource("TitleBarRightContent") is DataTemplate chromeTitleBarRightContentTemplate) {
            WindowChrome.GetChrome(this).TitleBarRightContentTemplate = chromeTitleBarRightContentTemplate;
        }
    }

    /// <summary>
    /// Marking a preview focus event handled cancels the focus change. A change is cancelled only
    /// when the pointer is over the ribbon, some element had focus before, and the new target lies
    /// inside the ribbon, so clicking ribbon controls leaves focus in the document.
    /// </summary>
    protected void OnPreviewFocusRibbonEvent(object sender, KeyboardFocusChangedEventArgs e) {
        if (!GetIsMouseOverRibbon() || e.OldFocus == null) {
            return;
        }

        if (IsRibbonChild(e.NewFocus)) {
            e.Handled = true;
        }
    }

	/// <summary>
	/// After each activation, keyboard focus goes to the dock site of the main view model, but only
	/// once the application has a main window and this window's DataContext is a main-window view
	/// model.
	/// </summary>
	protected override void OnActivated(EventArgs e) {
        base.OnActivated(e);
        if (Application.Current.MainWindow != null) {
            if (DataContext is MainWindowViewModelBase vm) {
                vm.DockSiteControl?.Focus();
            }
        }
    }

    /// <summary>
    /// Runs after a dock site has opened windows, and restores each document window's last docking
    /// position from its stored layout string.
    /// </summary>
    protected void OnWindowsOpened(object sender, DockingWindowsEventArgs e) {
        if (sender is not DockSite) {
            return;
        }

        if (IsLoadingLayout) {
            return;
        }

        // SetLastContainerLayout ignores windows whose DataContext is not a document view model,
        // so tool windows pass through unchanged.
        foreach (var window in e.Windows) {
            SetLastContainerLayout(window);
        }
    }

    /// <summary>
    /// Runs before windows open. Each window may be floated by HandleWindowOpening and is then
    /// given focus.
    /// </summary>
    protected void OnWindowsOpening(object sender, DockingWindowsEventArgs e) {
        if (sender is not DockSite dockSite) {
            return;
        }

        if (IsLoadingLayout) {
            return;
        }

        foreach (var window in e.Windows) {
            HandleWindowOpening(window, dockSite);
            window.Focus();
        }
    }

    /// <summary>
    /// Decides whether an opening window floats and where. The checks run in order: float
    /// permission, view model, a pending float request, a hidden main window, grouped tool windows,
    /// other tool windows, grouped document windows, and then the general floating position. Each
    /// path that floats the window first clears OpenFloating so the request is acted on only once.
    /// </summary>
    void HandleWindowOpening(DockingWindow window, DockSite dockSite) {
        if (!window.CanFloatResolved) {
            return;
        }

        var dockingViewModelBase = window.DataContext as DockingViewModelBase;
        if (dockingViewModelBase == null) {
            return;
        }

        // Selected windows, and windows with no float request, keep their docked position.
        if (!dockingViewModelBase.OpenFloating || dockingViewModelBase.IsSelected) {
            return;
        }

        // When the main window is not visible, the window floats at its initial size only, without
        // the stored position.
        if (Application.Current.MainWindow != null) {
            if (Application.Current.MainWindow.Visibility != Visibility.Visible) {
                dockingViewModelBase.OpenFloating = false;
                window.Float(dockingViewModelBase.InitialFloatingSize);
                return;
            }
        }

        // A border-colour tool window and a marks tool window with the same group name share a
        // floating slot: if any partner in the group is open, the float request is dropped and
        // this window stays docked.
        if (window.DataContext is ToolWindowFormBorderColorViewModel borderColorVm) {
            // A window that is already open and has no pending float request is left alone.
            if (window.IsOpen && !dockingViewModelBase.OpenFloating) {
                return;
            }

            var toolWindowFormMarksViewModels = borderColorVm.MainWindowViewModel.ToolWindowItems
                .OfType<ToolWindowFormMarksViewModel>().Where(toolWindow => toolWindow.WindowGroupName == borderColorVm.WindowGroupName);
            if (toolWindowFormMarksViewModels.Any(toolWindow => toolWindow.IsOpen)) {
                dockingViewModelBase.OpenFloating = false;
                return;
            }

            dockingViewModelBase.OpenFloating = false;
            window.Float(dockingViewModelBase.InitialFloatingPoint, dockingViewModelBase.InitialFloatingSize);
            return;
        }

        // Mirror of the case above with the roles swapped, so the border-colour windows of the
        // group are checked instead.
        if (window.DataContext is ToolWindowFormMarksViewModel marksVm) {
            if (window.IsOpen && !dockingViewModelBase.OpenFloating) {
                return;
            }

            var toolWindowFormMarksViewModels = marksVm.MainWindowViewModel.ToolWindowItems
                .OfType<ToolWindowFormBorderColorViewModel>().Where(toolWindow => toolWindow.WindowGroupName == marksVm.WindowGroupName);
            if (toolWindowFormMarksViewModels.Any(toolWindow => toolWindow.IsOpen)) {
                dockingViewModelBase.OpenFloating = false;
                return;
            }

            dockingViewModelBase.OpenFloating = false;
            window.Float(dockingViewModelBase.InitialFloatingPoint, dockingViewModelBase.InitialFloatingSize);
            return;
        }

        // Yarn-carrier tool windows float at their initial point and size with no group check.
        if (window.DataContext is ToolWindowYarnCarrierViewModel) {
            if (window.IsOpen && !dockingViewModelBase.OpenFloating) {
                return;
            }

			dockingViewModelBase.OpenFloating = false;
			window.Float(dockingViewModelBase.InitialFloatingPoint, dockingViewModelBase.InitialFloatingSize);
			return;
        }

        if (window.DataContext is ToolWindowSingleShapeShapeTableViewModel toolWindowSingleShapeShapeTableViewModel) {
            if (false /* other version: toolWindowSingleShapeShapeTableViewModel.State is ToolItemState.Opened or ToolItemState.Hidden (no such states here) */) {
                return;
            }

			dockingViewModelBase.OpenFloating = false;
			window.Float(dockingViewModelBase.InitialFloatingPoint, dockingViewModelBase.InitialFloatingSize);
			return;
        }

        // Any other tool window floats at its stored initial point and size, unless it is already
        // open with no float request.
        if (window.DataContext is ToolWindowViewModelBase) {
            if (window.IsOpen && !dockingViewModelBase.OpenFloating) {
                return;
            }

            dockingViewModelBase.OpenFloating = false;
            window.Float(dockingViewModelBase.InitialFloatingPoint, dockingViewModelBase.InitialFloatingSize);
            return;
        }

        var service = DependencyInjectionFactory.GetInstance<IInterProcessData>();

        // The knitting-element display option is compared with the enum name of
        // TabbedMdiDisplayOption.Float, so grouping applies only when that option is set to float.
        var result = service.GetDisplayOptionKnittingElementView();
        // For grouped document windows, if another document of one of the three kinds below is in
        // the same group, the first such document found has its OpenFloating cleared and this
        // window is not floated. The window's own entry is skipped by comparing serialization ids
        // as strings.
        if (window.DataContext is IDocumentWindowGrouping dataContext &&
                                result == TabbedMdiDisplayOption.Float.ToString() && !string.IsNullOrEmpty(dataContext.WindowGroupName)) {
            var docs = dataContext.MainWindowViewModel.DocumentWindowItems.OfType<DocumentWindowCaViewViewModel>();
            var maDocs = dataContext.MainWindowViewModel.DocumentWindowItems.OfType<DocumentWindowMaViewViewModel>();
            var docsModule = dataContext.MainWindowViewModel.DocumentWindowItems.OfType<DocumentWindowModuleViewViewModel>();
            foreach (var doc in docs) {
                if (doc.SerializationId.ToString() == window.SerializationId) {
                    continue;
                }

                if (doc.WindowGroupName != dataContext.WindowGroupName) {
                    continue;
                }

                if (!dataContext.IsOpen) {
                    continue;
                }

                doc.OpenFloating = false;
                return;
            }

            foreach (var doc in maDocs) {
                if (doc.WindowGroupName != dataContext.WindowGroupName) {
                    continue;
                }

                if (doc.SerializationId.ToString() == window.SerializationId) {
                    continue;
                }

                if (!dataContext.IsOpen) {
                    continue;
                }

                doc.OpenFloating = false;
                return;
            }

            foreach (var doc in docsModule) {
                if (doc.WindowGroupName != dataContext.WindowGroupName) {
                    continue;
                }

                if (doc.SerializationId.ToString() == window.SerializationId) {
                    continue;
                }

                if (!dataContext.IsOpen) {
                    continue;
                }

                doc.OpenFloating = false;
                return;
            }
        }

        // Maps each floating host that contains documents to its top-level window, keyed by the
        // most recent LastActiveDateTime among that host's documents.
        var floatingWindows = new Dictionary<DateTime, Window>();
        foreach (var floatWindow in dockSite.FloatingDockHosts.Where(itm => itm.MdiHost != null)) {
            if (floatWindow.Parent is not Window element) {
                continue;
            }

            var windows = floatWindow.MdiHost.GetDocuments().ToList();
            if (!windows.Any()) {
                continue;
            }

            var lastActive = windows.Max(itm2 => itm2.LastActiveDateTime);
            floatingWindows.Add(lastActive, element);
        }

        // The default position is the one stored when a floating window last closed; it is
        // replaced below when any floating document host exists.
        var pos = service.GetLastActiveFloatingWindowPosition().ToPoint();
        // The new window cascades 32 units right and down from the most recently active floating
        // window. For example, a host at Left 400 and Top 150 gives a position of 432, 182.
        if (floatingWindows.Any()) {
            var lastActive = floatingWindows.Max(itm => itm.Key);
            var window2 = floatingWindows[lastActive];
            floatingWindows.Clear();
            if (window2 != null) {
                pos.X = window2.Left + 32;
                pos.Y = window2.Top + 32;
            }
        }

        double screenHeight = SystemParameters.VirtualScreenHeight;
        double screenWidth = SystemParameters.VirtualScreenWidth;

        var initialSize = dockingViewModelBase.InitialFloatingSize;

        // The size is cut so the window fits between its position and the far edge of the virtual
        // screen. For example, position 1500, 200 on a 1920 by 1080 desktop with an initial size
        // of 600 by 400 gives a width of min(420, 600) = 420 and a height of min(880, 400) = 400.
        double currentWidth = Math.Min(screenWidth - Math.Abs(pos.X), initialSize.Width);
        double currentHeight = Math.Min(screenHeight - Math.Abs(pos.Y), initialSize.Height);

        // A position beyond the screen edge would give a negative size, so both values are floored
        // at zero.
        currentWidth = Math.Max(currentWidth, 0);
        currentHeight = Math.Max(currentHeight, 0);

        dockingViewModelBase.OpenFloating = false;
        window.Float(pos, new System.Windows.Size(currentWidth, currentHeight));

        // Only windows in the AdditionalElement group are also moved into a new vertical container
        // after floating.
        if (dockingViewModelBase.WindowGroupName != "AdditionalElement") {
            return;
        }

        if (window.CanMoveToNewVerticalContainer) {
            window.MoveToNewVerticalContainer();
        }
    }

    /// <summary>
    /// Before windows close: document windows may cancel the close, and table editors commit any
    /// pending cell edit. For each window that is not cancelled, the floating position is saved and
    /// the main view model is told the window closed.
    /// </summary>
    protected void OnWindowsClosing(object sender, DockingWindowsEventArgs e) {
        var vm = DataContext as MainWindowViewModelBase;
        if (vm != null) {
            // While a layout is loading, the checks are skipped only if a main-window view model
            // is present; without one the loop still runs.
            if (IsLoadingLayout) {
                return;
            }
        }

        foreach (var window in e.Windows) {
            if (window.DataContext is DocumentWindowViewModelBase viewModel) {
                // The close goes ahead only if the document view model allows it.
                e.Cancel = !viewModel.CanCloseDocumentWindow();
            }
            else if (window.DataContext is ToolWindowSetupEditorViewModel setupEditorVm) {
                setupEditorVm.ToolWindowContentViewModel.CommitTableEditBeforeClose();
            }
            else if (window.DataContext is ToolWindowViewModelBase toolWindowViewModelBase) {
                if (toolWindowViewModelBase.ContentViewModel is TableBaseControlViewModel tableBaseControlViewModel) {
                    tableBaseControlViewModel.CommitTableEditBeforeClose();
                }
            }

            if (!e.Cancel) {
                if (e.Source is DockSite dockSite) {
                    // Only windows in a floating host record their position. The top-left corner
                    // of that host window is stored and is later used as the default position when
                    // HandleWindowOpening floats a window.
                    if (dockSite.FloatingDockHosts.Contains(window.DockHost)) {
                        if (window.DockHost.Parent is Window element) {
                            var serv = DependencyInjectionFactory.GetInstance<IInterProcessData>();
                            serv.SetLastActiveFloatingWindowPosition(new Phx.Components.Data.Position<double>(element.Left, element.Top));
                        }
                    }
                }

                if (window.DataContext is DockingViewModelBase vmBase) {
                    // Runs only if the close was not cancelled, so the main view model never hears
                    // about a window that stays open.
                    vm?.DockingWindowClosed(vmBase);
                }
            }
        }
    }

    /// <summary>
    /// Gives floating host windows a minimum size of 200 by 88.
    /// </summary>
    protected void OnFloatingWindowOpening(object sender, FloatingWindowOpeningEventArgs e) {
        // Handle float out problem in WPF.
        if (e.DockHost.Parent is Window window) {
            window.MinWidth = 200;
            window.MinHeight = 88;
            // Only the horizontal position is checked. A host whose Left lies past the virtual
            // screen width moves to a quarter of that width; for example, Left 2500 on a 1920-wide
            // desktop becomes 480.
            var size = SystemParameters.VirtualScreenWidth;
            if (window.Left > size) {
                window.Left = size / 4;
            }
        }
    }

    /// <summary>
    /// Finds out whether an element sits inside the ribbon that belongs to the current main-window
    /// type. Only five main-window types are mapped to a ribbon type; for every other type, and for
    /// elements that are not FrameworkElements, the result is false.
    /// </summary>
    bool IsRibbonChild(IInputElement element) {
        if (element is not FrameworkElement thisFe) {
            return false;
        }

        Type type = null;

        if (Application.Current.MainWindow is MainWindowPatternView) {
            type = typeof(RibbonPatternView);
        }

        if (Application.Current.MainWindow is MainWindowPatternElementView) {
            type = typeof(RibbonPatternElementView);
        }

        if (Application.Current.MainWindow is MainWindowKnittingElementView) {
            type = typeof(RibbonKnittingElementView);
        }

        if (Application.Current.MainWindow is MainWindowLineShapeView) {
            type = typeof(RibbonLineShapeView);
        }

        if (Application.Current.MainWindow is MainWindowShapeGradingView) {
            type = typeof(RibbonShapeGradingView);
        }

        // Walks up the visual tree from the element, looking for an ancestor of the mapped ribbon
        // type.
        if (type != null && VisualHelperClass.FindVisualParent(thisFe, type) != null) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Works out which stored layout string and which default display option apply to an opening
    /// document window, then passes both to SetLastContainerData. Single-document applications and
    /// windows with no option view model are skipped.
    /// </summary>
    void SetLastContainerLayout(DockingWindow window) {
        var viewModelBase = window.DataContext as DocumentWindowViewModelBase;
        if (viewModelBase == null) {
            return;
        }

        var service = viewModelBase.InterProcessData;
        // A single-document application has no tabbed area to arrange, so nothing is restored.
        if (viewModelBase.MainWindowViewModel.IsSingleDocumentApplication) {
            return;
        }

        // Stays empty for document types not listed below, and such windows then take the
        // default-option path.
        string result = string.Empty;
        string standardDockingValue = string.Empty;

        if (viewModelBase is DocumentWindowDesignViewViewModel designViewVm) {
            if (designViewVm.VmfDesignViewOptionsViewModel == null) {
                return;
            }

            result = designViewVm.VmfDesignViewOptionsViewModel.LastDisplayContainer;
            standardDockingValue = service.GetDisplayOptionDocumentWindowRasterViewDesignState();
        }
        else if (viewModelBase is DocumentWindowExpandedViewViewModel expandedViewVm) {
            if (expandedViewVm.VmfRasterViewOptionsBaseViewModel == null) {
                return;
            }

            result = expandedViewVm.VmfRasterViewOptionsBaseViewModel.LastDisplayContainer;
            standardDockingValue = service.GetDisplayOptionDocumentWindowRasterViewExpandedState();
        }
        else if (viewModelBase is DocumentWindowPartlyExpandedViewViewModel partlyExpandedViewVm) {
            if (partlyExpandedViewVm.VmfRasterViewOptionsBaseViewModel == null) {
                return;
            }

            result = partlyExpandedViewVm.VmfRasterViewOptionsBaseViewModel.LastDisplayContainer;
            standardDockingValue = service.GetDisplayOptionDocumentWindowRasterViewExpandedState();
        }
        else if (viewModelBase is DocumentWindowTechnicViewViewModel technicViewVm) {
            if (technicViewVm.VmfRasterViewOptionsBaseViewModel == null) {
                return;
            }

            result = technicViewVm.VmfRasterViewOptionsBaseViewModel.LastDisplayContainer;
            standardDockingValue = service.GetDisplayOptionDocumentWindowRasterViewTechnicState();
        }
        else if (viewModelBase is DocumentWindowModuleViewViewModel elementViewVm) {
            // Module, colour-arrange and knitting-arrange documents that belong to a window group
            // are skipped; their placement is handled through the grouping logic in
            // HandleWindowOpening.
            if (!string.IsNullOrEmpty(elementViewVm.WindowGroupName)) {
                return;
            }

            if (elementViewVm.VmfRasterViewOptionsBaseViewModel == null) {
                return;
            }

            result = elementViewVm.VmfRasterViewOptionsBaseViewModel.LastDisplayContainer;
            standardDockingValue = service.GetDisplayOptionKnittingElementView();
        }
        else if (viewModelBase is DocumentWindowPatternElementViewViewModel patternElementViewVm) {
            if (patternElementViewVm.VmfRasterViewOptionsBaseViewModel == null) {
                return;
            }

            result = patternElementViewVm.VmfRasterViewOptionsBaseViewModel.LastDisplayContainer;
            standardDockingValue = service.GetDisplayOptionPatternElementView();
        }
        else if (viewModelBase is DocumentWindowJacquardViewViewModel jacquardViewVm) {
            if (jacquardViewVm.VmfRasterViewOptionsBaseViewModel == null) {
                return;
            }

            result = jacquardViewVm.VmfRasterViewOptionsBaseViewModel.LastDisplayContainer;
            standardDockingValue = service.GetDisplayOptionJacquardView();
        }
        else if (viewModelBase is DocumentWindowCaViewViewModel colorArrangeViewVm) {
            if (!string.IsNullOrEmpty(colorArrangeViewVm.WindowGroupName)) {
                return;
            }

            if (colorArrangeViewVm.VmfRasterViewOptionsBaseViewModel == null) {
                return;
            }

            result = colorArrangeViewVm.VmfRasterViewOptionsBaseViewModel.LastDisplayContainer;
            standardDockingValue = service.GetDisplayOptionColorArrangeElementView();
        }
        else if (viewModelBase is DocumentWindowMaViewViewModel knittingArrangeViewVm) {
            if (!string.IsNullOrEmpty(knittingArrangeViewVm.WindowGroupName)) {
                return;
            }

            if (knittingArrangeViewVm.VmfRasterViewOptionsBaseViewModel == null) {
                return;
            }

            result = knittingArrangeViewVm.VmfRasterViewOptionsBaseViewModel.LastDisplayContainer;
            standardDockingValue = service.GetDisplayOptionKnittingArrangeElementView();
        }
        else if (viewModelBase is DocumentWindowFabricView2ExpandedViewModel expandedViewVm2) {
            result = expandedViewVm2.FabricViewOptionViewModel.LastDisplayContainer;
            standardDockingValue = service.GetDisplayOptionWindowFabricViewExpanded();            
        }
        else if (viewModelBase is DocumentWindowFabricView2TechnicViewModel technicViewVm2) {
            result = technicViewVm2.FabricViewOptionViewModel.LastDisplayContainer;
            standardDockingValue = service.GetDisplayOptionWindowFabricViewTechnic();
        }
        else if (viewModelBase is DocumentWindowLineShapeViewViewModel lineShapeViewVm) {
            result = lineShapeViewVm.LineShapeViewOptionViewModel.LastDisplayContainer;
            standardDockingValue = service.GetDisplayOptionWindowLineShapeEditor();
        }        
        else if (viewModelBase is DocumentWindowYcViewViewModel ycVm) {
            result = ycVm.VmfYcViewOptionsViewModel.LastDisplayContainer;
            standardDockingValue = service.GetDisplayOptionYarnCarrierView();
        }
        else if (viewModelBase is DocumentWindowSyntaxEditorViewModel) {
            // The syntax editor has no option view model, so its last container string comes
            // straight from the inter-process data service.
            result = service.GetLastDisplayContainerWindowSyntaxEditor();
            standardDockingValue = service.GetDisplayOptionWindowSyntaxEditor();
        }

        SetLastContainerData(window, result, standardDockingValue);
    }    

    /// <summary>
    /// The layout string holds seven comma-separated fields: index 2 is the split orientation,
    /// index 3 the primary DockStyle, indexes 4 and 5 the container's x and y offsets, and index 6
    /// a secondary DockStyle. Indexes 0 and 1 are not read here. A null string or a wrong field
    /// count counts as no stored layout.
    /// </summary>
    void SetLastContainerData(DockingWindow window, string? lastContainerData, string standardDockingValue) {
        bool isValid = lastContainerData != null;
        string[] values = null;
        if (lastContainerData != null) {
            values = lastContainerData.Split(',');
            isValid = values.Length == 7;
        }

        if (!isValid) {
            // With no usable stored layout, Float leaves the window where it is, Main docks it
            // top-left at the origin, and any other option docks it on the right at offset 100,
            // 100 and saves that default so the next opening has a layout string.
            if (standardDockingValue == TabbedMdiDisplayOption.Float.ToString()) {
                return;
            }

            if (standardDockingValue == TabbedMdiDisplayOption.Main.ToString()) {
                MoveDocumentToMainTabTopLeft(window, offsetX: 0, offsetY: 0);
            }
            else {
                MoveDocumentToMainTabRight(window, offsetX: 100, offsetY: 100);
                SaveStandardRightTabValues(window);
            }
        }
        else {
            // An empty orientation field means no stored placement, so the window stays where the
            // dock site put it.
            if (string.IsNullOrEmpty(values[2])) {
                return;
            }

            // If parsing fails, initialStyle is left at the default DockStyle value, which is not
            // Left or Top, so the right or bottom branches are taken.
            Enum.TryParse(values[3], out DockStyle initialStyle);
            int offsetX = 100;
            int offsetY = 100;
            // Fallback offsets: 0, 0 for the Main option and 100, 100 otherwise. They are kept
            // only when a stored offset field does not parse.
            if (standardDockingValue == TabbedMdiDisplayOption.Main.ToString()) {
                offsetX = 0;
                offsetY = 0;
            }

            // If x parses and y does not, the parsed x is kept and y keeps its fallback.
            try {
                offsetX = int.Parse(values[4]);
                offsetY = int.Parse(values[5]);
            }
            catch (Exception) { }

            // A Horizontal orientation means a left-or-right split. For example,
            // "0,0,Horizontal,Right,100,100,None" takes the else branch and calls
            // MoveDocumentToMainTabRight with 100, 100. Nothing happens if the window cannot start
            // a new vertical container.
            if (values[2] == Orientation.Horizontal.ToString()) {
                if (window.CanMoveToNewVerticalContainer) {
                    if (initialStyle == DockStyle.Left) {
                        window.MoveToNewVerticalContainer();
                        MoveDocumentToMainTabLeft(window, offsetX, offsetY);
                    }
                    else {
                        MoveDocumentToMainTabRight(window, offsetX, offsetY);
                    }
                }
            }
            else {
                if (!window.CanMoveToNewHorizontalContainer) {
                    return;
                }

                Enum.TryParse(values[6], out DockStyle numberTypeProp);
                if (initialStyle == DockStyle.Top) {
                    if (numberTypeProp == DockStyle.Left) {
                        window.MoveToNewHorizontalContainer();
                        MoveDocumentToMainTabTopLeft(window, offsetX, offsetY);
                    }
                    else {
                        MoveDocumentToMainTabTopRight(window);
                    }
                }
                else {
                    if (numberTypeProp == DockStyle.Left) {
                        MoveDocumentToMainTabBottomLeft(window, offsetX, offsetY);
                    }
                    else {
                        MoveDocumentToMainTabBottomRight(window);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Writes the default right-side layout string to the window's option view model.
    /// SetLastContainerData then finds a valid seven-field layout on the next opening instead of
    /// falling back to the default option again. Windows with no matching option view model are
    /// left unchanged.
    /// </summary>
    void SaveStandardRightTabValues(DockingWindow window) {
        // Fields: two unused leading values, Horizontal split, Right primary style, offsets 100
        // and 100, and None as the secondary style.
        var data = "0,0,Horizontal,Right,100,100,None";

        var vm = window.DataContext;
        IViewOptionBaseViewModel optionVm = null;
        if (vm is DocumentWindowDesignViewViewModel designViewVm) {
            optionVm = designViewVm.VmfDesignViewOptionsViewModel;
        }
        else if (vm is DocumentWindowExpandedViewViewModel expandedViewVm) {
            optionVm = expandedViewVm.VmfRasterViewOptionsBaseViewModel;
        }
        else if (vm is DocumentWindowPartlyExpandedViewViewModel partlyExpandedViewVm) {
            optionVm = partlyExpandedViewVm.VmfRasterViewOptionsBaseViewModel;
        }
        else if (vm is DocumentWindowTechnicViewViewModel technicViewVm) {
            optionVm = technicViewVm.VmfRasterViewOptionsBaseViewModel;
        }
        else if (vm is DocumentWindowModuleViewViewModel elementViewVm) {
            optionVm = elementViewVm.VmfRasterViewOptionsBaseViewModel;
        }
        else if (vm is DocumentWindowPatternElementViewViewModel patternElementViewVm) {
            optionVm = patternElementViewVm.VmfRasterViewOptionsBaseViewModel;
        }
        else if (vm is DocumentWindowJacquardViewViewModel jacquardViewVm) {
            optionVm = jacquardViewVm.VmfRasterViewOptionsBaseViewModel;
        }
        else if (vm is DocumentWindowCaViewViewModel colorArrangeViewVm) {
            optionVm = colorArrangeViewVm.VmfRasterViewOptionsBaseViewModel;
        }
        else if (vm is DocumentWindowMaViewViewModel knittingArrangeViewVm) {
            optionVm = knittingArrangeViewVm.VmfRasterViewOptionsBaseViewModel;
        }
        else if (vm is DocumentWindowFabricView2ExpandedViewModel expandedViewVm2) {
            optionVm = expandedViewVm2.FabricViewOptionViewModel;
        }
        else if (vm is DocumentWindowFabricView2TechnicViewModel technicViewVm2) {
            optionVm = technicViewVm2.FabricViewOptionViewModel;
        }
        else if (vm is DocumentWindowLineShapeViewViewModel lineShapeViewVm) {
            optionVm = lineShapeViewVm.LineShapeViewOptionViewModel;
        }       
        else if (vm is DocumentWindowYcViewViewModel ycVm) {
            optionVm = ycVm.VmfYcViewOptionsViewModel;
        }

        if (optionVm == null) {
            return;
        }

        optionVm.LastDisplayContainer = data;
    }

    /// <summary>
    /// Docks the window in the left-hand container. It first looks for another document whose
    /// TabbedMdiContainer sits at the given offset and that was either last docked on the left or
    /// is at the origin.
    /// </summary>
    void MoveDocumentToMainTabLeft(DockingWindow window, int offsetX, int offsetY) {
        if (DataContext is not MainWindowViewModelBase vm) {
            return;
        }

        bool existingDocument = false;
        bool isCurrentActive = false;
        foreach (var dock in vm.DockSiteControl.Documents) {
            var parent = dock.Parent as TabbedMdiContainer;
            if (parent != null) {
                if (window.SerializationId == dock.SerializationId) {
                    continue;
                }

                var placement = VisualTreeHelper.GetOffset(parent);
                if (placement.X == offsetX && placement.Y == offsetY) {
                    // At the origin any document counts. Elsewhere the document's own stored
                    // layout must say Left, so that a container at the same offset on the other
                    // side is not mistaken for the left one.
                    if (WasDocumentOpenOnTheLeftSideBefore(dock) || (offsetX == 0 && offsetY == 0)) {
                        existingDocument = true;
                        // isCurrentActive is set only when the matching document is not the active
                        // window; if it is the active window the loop stops with the flag false.
                        if (vm.DockSiteControl.ActiveWindow == dock) {
                            break;
                        }

                        isCurrentActive = true;
                        break;
                    }
                }
            }
        }

        if (existingDocument) {
            if (isCurrentActive) {
                // Up to five steps to the previous container, stopping early at the first
                // container. This bounds the walk back to the leftmost container.
                for (int i = 0; i < 5; i++) {
                    if (!window.CanMoveToPreviousContainer) {
                        break;
                    }

                    window.MoveToPreviousContainer();
                }
            }
            else {
                if (window.CanMoveToPreviousContainer) {
                    window.MoveToPreviousContainer();
                }
            }
        }
        else {            
            // With no left container yet, the window moves back one container, and every other
            // document that can move goes to the next container or, failing that, to a new
            // vertical container, which clears the left side for this window.
            window.MoveToPreviousContainer();
            foreach (var dock in vm.DockSiteControl.Documents) {
                if (dock.CanMoveToNextContainer || dock.CanMoveToNewVerticalContainer) {
                    if (window.SerializationId == dock.SerializationId) {
                        continue;
                    }

                    if (!dock.MoveToNextContainer()) {                        
                        dock.MoveToNewVerticalContainer();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the stored layout string of another document window for the offset and side checks.
    /// Several cases also require a multi-document application and a non-null option view model;
    /// any unmatched type returns an empty string.
    /// </summary>
    string GetLastContainerData(DockingWindow window) {
        var windowVm = window.DataContext;
        switch (windowVm) {
            case DocumentWindowDesignViewViewModel designViewVm when designViewVm.VmfDesignViewOptionsViewModel != null:
                return designViewVm.VmfDesignViewOptionsViewModel.LastDisplayContainer;

            case DocumentWindowExpandedViewViewModel expandedViewVm when expandedViewVm.VmfRasterViewOptionsBaseViewModel != null:
                return expandedViewVm.VmfRasterViewOptionsBaseViewModel.LastDisplayContainer;

            case DocumentWindowPartlyExpandedViewViewModel partlyExpandedViewVm when partlyExpandedViewVm.VmfRasterViewOptionsBaseViewModel != null:
                return partlyExpandedViewVm.VmfRasterViewOptionsBaseViewModel.LastDisplayContainer;

            case DocumentWindowTechnicViewViewModel technicViewVm when technicViewVm.VmfRasterViewOptionsBaseViewModel != null:
                return technicViewVm.VmfRasterViewOptionsBaseViewModel.LastDisplayContainer;

            case DocumentWindowModuleViewViewModel elementViewVm when !elementViewVm.MainWindowViewModel.IsSingleDocumentApplication && elementViewVm.VmfRasterViewOptionsBaseViewModel != null:
                return elementViewVm.VmfRasterViewOptionsBaseViewModel.LastDisplayContainer;

            case DocumentWindowPatternElementViewViewModel patterElementViewVm when !patterElementViewVm.MainWindowViewModel.IsSingleDocumentApplication && patterElementViewVm.VmfRasterViewOptionsBaseViewModel != null:
                return patterElementViewVm.VmfRasterViewOptionsBaseViewModel.LastDisplayContainer;

            case DocumentWindowJacquardViewViewModel jacquardViewVm when !jacquardViewVm.MainWindowViewModel.IsSingleDocumentApplication && jacquardViewVm.VmfRasterViewOptionsBaseViewModel != null:
                return jacquardViewVm.VmfRasterViewOptionsBaseViewModel.LastDisplayContainer;

            case DocumentWindowCaViewViewModel colorArrangeViewVm when !colorArrangeViewVm.MainWindowViewModel.IsSingleDocumentApplication && colorArrangeViewVm.VmfRasterViewOptionsBaseViewModel != null:
                return colorArrangeViewVm.VmfRasterViewOptionsBaseViewModel.LastDisplayContainer;

            case DocumentWindowMaViewViewModel knittingArrangeViewVm when !knittingArrangeViewVm.MainWindowViewModel.IsSingleDocumentApplication && knittingArrangeViewVm.VmfRasterViewOptionsBaseViewModel != null:
                return knittingArrangeViewVm.VmfRasterViewOptionsBaseViewModel.LastDisplayContainer;

            // Matches both fabric view kinds through their shared base type.
            case DocumentWindowFabricView2ViewModelBase fabricViewVm:
                return fabricViewVm.FabricViewOptionViewModel.LastDisplayContainer;            

            case DocumentWindowLineShapeViewViewModel lineShapeViewVm when !lineShapeViewVm.MainWindowViewModel.IsSingleDocumentApplication:
                return lineShapeViewVm.LineShapeViewOptionViewModel.LastDisplayContainer;

            case DocumentWindowYcViewViewModel ycVm when ycVm.MainWindowViewModel.IsSingleDocumentApplication:
                return ycVm.VmfYcViewOptionsViewModel.LastDisplayContainer;
        }

        return string.Empty;
    }


    /// <summary>
    /// True only when the window's stored layout string has seven fields and its primary DockStyle
    /// field parses to Left.
    /// </summary>
    bool WasDocumentOpenOnTheLeftSideBefore(DockingWindow window) {
        string lastContainerData = GetLastContainerData(window);
        if (string.IsNullOrEmpty(lastContainerData)) {
            return false;
        }

        string[] values = lastContainerData.Split(',');
        if (values.Length != 7) {
            return false;
        }

        Enum.TryParse(values[3], out DockStyle initialStyle);
        return initialStyle == DockStyle.Left;
    }

    /// <summary>
    /// Reads the stored x and y offsets of a document. An empty string gives 0, 0; a wrong field
    /// count gives -1, -1, which no caller's offsets match; and unparsable numbers give 0, 0.
    /// </summary>
    Vector GetLastOffset(DockingWindow window) {
        string lastContainerData = GetLastContainerData(window);
        if (string.IsNullOrEmpty(lastContainerData)) {
            return new Vector(0, 0);
        }

        string[] values = lastContainerData.Split(',');
        if (values.Length != 7) {
            return new Vector(-1, -1);
        }

        try {
            int offsetX = int.Parse(values[4]);
            int offsetY = int.Parse(values[5]);
            return new Vector(offsetX, offsetY);
        }
        catch (Exception) {
            return new Vector(0, 0);
        }
    }

    /// <summary>
    /// Docks the window in a right-hand container. An existing container counts as a match if its
    /// current offset or its stored offset equals the requested one.
    /// </summary>
    void MoveDocumentToMainTabRight(DockingWindow window, int offsetX, int offsetY) {
        if (DataContext is not MainWindowViewModelBase vm) {
            return;
        }

        bool existingDocument = false;
        bool isCurrentActive = false;
        foreach (var dock in vm.DockSiteControl.Documents) {
            var parent = dock.Parent as TabbedMdiContainer;
            if (parent != null) {
                if (window.SerializationId == dock.SerializationId) {
                    continue;
                }

                var placementCurrent = VisualTreeHelper.GetOffset(parent);
                var placement = GetLastOffset(dock);
                // && binds tighter than ||, so this is a match on either the current position or
                // the stored position.
                if (placementCurrent.X == offsetX && placementCurrent.Y == offsetY || placement.X == offsetX && placement.Y == offsetY) {
                    existingDocument = true;
                    if (vm.DockSiteControl.ActiveWindow == dock) {
                        break;
                    }

                    isCurrentActive = true;
                    break;
                }
            }
        }

        // Only for the default offset 100, 100: when nothing matched exactly, any container to the
        // right of the origin on the top row (x greater than 0, y equal to 0) is taken as the
        // right-hand container.
        if (offsetY == 100 && offsetX == 100 && !existingDocument) {
            foreach (var dock in vm.DockSiteControl.Documents) {
                var parent = dock.Parent as TabbedMdiContainer;
                if (parent != null) {
                    if (window.SerializationId == dock.SerializationId) {
                        continue;
                    }

                    var placement = VisualTreeHelper.GetOffset(parent);
                    // lastValues is computed here but does not affect the decision.
                    var lastValues = GetLastOffset(dock);
                    if (placement.X > 0 && placement.Y == 0) {
                        existingDocument = true;
                        if (vm.DockSiteControl.ActiveWindow == dock) {
                            break;
                        }

                        isCurrentActive = true;
                        break;
                    }
                }
            }
        }

        // With a right-hand container found, the window moves only if that container is not the
        // active window: into the next container, or into a new vertical one if there is no next
        // container. With no container found, a new vertical container is created for the window.
        if (existingDocument) {
            if (isCurrentActive) {
                if (window.CanMoveToNextContainer) {
                    window.MoveToNextContainer();
                }
                else if (window.CanMoveToNewVerticalContainer) {
                    window.MoveToNewVerticalContainer();
                }
            }
        }
        else {
            window.MoveToNewVerticalContainer();
        }
    }

    /// <summary>
    /// Docks the window in the top-left container. A container matches when its x offset equals
    /// offsetX and its y offset is either offsetY or 0.
    /// </summary>
    void MoveDocumentToMainTabTopLeft(DockingWindow window, int offsetX, int offsetY) {
        if (DataContext is not MainWindowViewModelBase vm) {
            return;
        }

        bool existingDocument = false;
        bool isCurrentActive = false;
        foreach (var dock in vm.DockSiteControl.Documents) {
            var parent = dock.Parent as TabbedMdiContainer;
            if (parent != null) {
                if (window.SerializationId == dock.SerializationId) {
                    continue;
                }

                var placement = VisualTreeHelper.GetOffset(parent);
                if (placement.X == offsetX) {
                    if (placement.Y == offsetY || placement.Y == 0) {
                        existingDocument = true;
                        if (vm.DockSiteControl.ActiveWindow == dock) {
                            break;
                        }

                        isCurrentActive = true;
                        break;
                    }
                }
            }
        }

        if (existingDocument) {
            if (isCurrentActive) {
                // Up to five steps back toward the first container, stopping when no previous
                // container exists.
                for (int i = 0; i < 5; i++) {
                    if (!window.CanMoveToPreviousContainer) {
                        break;
                    }

                    window.MoveToPreviousContainer();
                }
            }
            else {
                window.MoveToPreviousContainer();
            }
        }
        else {
            // With no top-left container, the window starts a new horizontal split and every other
            // movable document is pushed to the next container.
            window.MoveToNewHorizontalContainer();
            foreach (var dock in vm.DockSiteControl.Documents) {
                if (dock.CanMoveToNextContainer || dock.CanMoveToNewVerticalContainer) {
                    if (window.SerializationId == dock.SerializationId) {
                        continue;
                    }

                    dock.MoveToNextContainer();
                }
            }
        }
    }

    /// <summary>
    /// Docks the window top-right. Instead of checking offsets, it uses the document count: with at
    /// least two documents it picks the last one as the reference, or the second-to-last when the
    /// last is narrower than 70% of the virtual screen width and cannot move on. For example, a
    /// 1000-wide last document on a 1920-wide desktop gives a ratio of about 0.52.
    /// </summary>
    void MoveDocumentToMainTabTopRight(DockingWindow window) {
        if (DataContext is not MainWindowViewModelBase vm) {
            return;
        }

        bool moveToOtherContainer = false;
        bool isCurrentActive = false;
        if (vm.DockSiteControl.Documents.Count >= 2) {
            moveToOtherContainer = true;
            var lastSecondDocs = vm.DockSiteControl.Documents[vm.DockSiteControl.Documents.Count - 1];
            if (lastSecondDocs.ActualWidth / SystemParameters.VirtualScreenWidth < 0.7) {
                if (!lastSecondDocs.CanMoveToNextContainer) {
                    lastSecondDocs = vm.DockSiteControl.Documents[vm.DockSiteControl.Documents.Count - 2];
                }
            }

            // As in the other methods, isCurrentActive means the reference document is not the
            // active window.
            if (vm.DockSiteControl.ActiveWindow != lastSecondDocs) {
                isCurrentActive = true;
            }
        }

        if (moveToOtherContainer) {
            if (isCurrentActive) {
                // The window moves forward if it can and otherwise back. Other documents that have
                // no next container but can start a vertical one are then given a new horizontal
                // container.
                if (!window.CanMoveToNextContainer) {
                    window.MoveToPreviousContainer();
                }
                else {
                    window.MoveToNextContainer();
                }

                foreach (var dock in vm.DockSiteControl.Documents) {
                    if (dock.CanMoveToNextContainer || dock.CanMoveToNewVerticalContainer) {
                        if (window.SerializationId == dock.SerializationId) {
                            continue;
                        }

                        if (!dock.CanMoveToNextContainer) {
                            dock.MoveToNewHorizontalContainer();
                        }
                    }
                }
            }
        }
        else {
            // With fewer than two documents, the window gets a new horizontal split and every
            // other movable document moves to the next container.
            window.MoveToNewHorizontalContainer();
            foreach (var dock in vm.DockSiteControl.Documents) {
                if (dock.CanMoveToNextContainer || dock.CanMoveToNewVerticalContainer) {
                    if (window.SerializationId == dock.SerializationId) {
                        continue;
                    }

                    dock.MoveToNextContainer();
                }
            }
        }
    }

    /// <summary>
    /// Docks the window bottom-left, matching containers on the current or stored offset the same
    /// way as MoveDocumentToMainTabRight.
    /// </summary>
    void MoveDocumentToMainTabBottomLeft(DockingWindow window, int offsetX, int offsetY) {
        if (DataContext is not MainWindowViewModelBase vm) {
            return;
        }

        bool existingDocument = false;
        bool isCurrentActive = false;
        foreach (var dock in vm.DockSiteControl.Documents) {
            var parent = dock.Parent as TabbedMdiContainer;
            if (parent != null) {
                if (window.SerializationId == dock.SerializationId) {
                    continue;
                }

                var placementCurrent = VisualTreeHelper.GetOffset(parent);
                var placement = GetLastOffset(dock);
                if (placementCurrent.X == offsetX && placementCurrent.Y == offsetY || placement.X == offsetX && placement.Y == offsetY) {
                    existingDocument = true;
                    if (vm.DockSiteControl.ActiveWindow == dock) {
                        break;
                    }

                    isCurrentActive = true;
                    break;
                }
            }
        }

        if (existingDocument) {
            if (isCurrentActive) {
                // Five steps that move back while possible and otherwise forward, stopping only
                // when neither move is possible.
                for (int i = 0; i < 5; i++) {
                    if (window.CanMoveToPreviousContainer) {
                        window.MoveToPreviousContainer();
                        continue;
                    }

                    if (!window.CanMoveToNextContainer) {
                        break;
                    }

                    window.MoveToNextContainer();
                }
            }
        }
        else {
            // Walks the window back to the first container before splitting, so that the new
            // horizontal container is created next to the first container.
            for (int i = 0; i < 5; i++) {
                if (window.CanMoveToPreviousContainer) {
                    window.MoveToPreviousContainer();
                }
            }

            window.MoveToNewHorizontalContainer();
        }
    }

    /// <summary>
    /// Docks the window bottom-right. The reference is any other document in the left column below
    /// the top, meaning x equal to 0 and y greater than 0, whether by its current or its stored
    /// offset.
    /// </summary>
    void MoveDocumentToMainTabBottomRight(DockingWindow window) {
        if (DataContext is not MainWindowViewModelBase vm) {
            return;
        }

        bool existingDocument = false;
        bool isCurrentActive = false;
        foreach (var dock in vm.DockSiteControl.Documents) {
            var parent = dock.Parent as TabbedMdiContainer;
            if (parent != null) {
                if (window.SerializationId == dock.SerializationId) {
                    continue;
                }

                var placement = VisualTreeHelper.GetOffset(parent);
                var placement2 = GetLastOffset(dock);
                if (placement.X == 0 && placement.Y > 0 || placement2.X == 0 && placement2.Y > 0) {
                    existingDocument = true;
                    if (vm.DockSiteControl.ActiveWindow == dock) {
                        break;
                    }

                    isCurrentActive = true;
                    break;
                }
            }
        }

        if (existingDocument) {
            if (isCurrentActive) {
                // Five forward moves, with no check on whether a move is possible.
                for (int i = 0; i < 5; i++) {
                    window.MoveToNextContainer();
                }
            }
        }
        else {
            for (int i = 0; i < 5; i++) {
                window.MoveToNextContainer();
            }

            window.MoveToNewHorizontalContainer();
        }
    }

    /// <summary>
    /// The window handle exists only from this point on, so the message hook is added here and not
    /// in the constructor.
    /// </summary>
    protected override void OnSourceInitialized(EventArgs e) {
        base.OnSourceInitialized(e);
        hook = FilterMessage;
        if (PresentationSource.FromVisual(this) is HwndSource source) {
            hwndSource = source;
            hwndSource.AddHook(hook);
        }
    }

    /// <summary>
    /// Removes the hook before the base close logic runs. The native runtime is then shut down and
    /// the application exits with code 0, so closing any derived main window ends the process.
    /// </summary>
    protected override void OnClosed(EventArgs e) {
        if (hwndSource != null) {
            hwndSource.RemoveHook(hook);
            hwndSource = null;
            hook = null;
        }

        base.OnClosed(e);

        ScShutdown();

        Application.Current.Shutdown(0); // exit code
    }

    /// <summary>
    /// Watches for WM_MOUSEACTIVATE. When the pointer is over the current main window's ribbon, it
    /// returns MA_NOACTIVATE; for any other message it returns zero without marking it handled.
    /// </summary>
    static IntPtr FilterMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
        const int WM_MOUSEACTIVATE = 0x0021;
        const int MA_NOACTIVATE = 3;
        if (msg == WM_MOUSEACTIVATE && GetIsMouseOverRibbon()) {
            return (IntPtr)MA_NOACTIVATE;
        }

        return IntPtr.Zero;
    }


    /// <summary>
    /// Checks each known main-window type in turn and reads its Ribbon. Ribbon is not a member of
    /// this base class, so every type is listed on its own. A null ribbon or an unlisted window
    /// type gives false.
    /// </summary>
    static bool GetIsMouseOverRibbon() {
        if (Application.Current.MainWindow is MainWindowPatternView window) {
            return window.Ribbon?.IsMouseOver == true;
        }

        if (Application.Current.MainWindow is MainWindowColorArrangeElementView window1) {
            return window1.Ribbon?.IsMouseOver == true;
        }

        if (Application.Current.MainWindow is MainWindowDesignPatternView window2) {
            return window2.Ribbon?.IsMouseOver == true;
        }

        if (Application.Current.MainWindow is MainWindowKnittingArrangeElementView window3) {
            return window3.Ribbon?.IsMouseOver == true;
        }

        if (Application.Current.MainWindow is MainWindowKwLineShapeView window4) {
            return window4.Ribbon?.IsMouseOver == true;
        }

        if (Application.Current.MainWindow is MainWindowKwPatternView window5) {
            return window5.Ribbon?.IsMouseOver == true;
        }

        if (Application.Current.MainWindow is MainWindowMcJacquardView window6) {
            return window6.Ribbon?.IsMouseOver == true;
        }

        if (Application.Current.MainWindow is MainWindowPatternElementView window7) {
            return window7.Ribbon?.IsMouseOver == true;
        }

        if (Application.Current.MainWindow is MainWindowKnittingElementView window8) {
            return window8.Ribbon?.IsMouseOver == true;
        }

        if (Application.Current.MainWindow is MainWindowLineShapeView window9) {
            return window9.Ribbon?.IsMouseOver == true;
        }

        if (Application.Current.MainWindow is MainWindowShapeGradingView window10) {
            return window10.Ribbon?.IsMouseOver == true;
        }

        return false;
    }

    /// <summary>
    /// Class handler for every Window and Menu; it forwards mouse moves to this window's main view
    /// model, if one is set.
    /// </summary>
    void OnMouseMove(object sender, MouseEventArgs e) {
        if (DataContext is not MainWindowViewModelBase vm) {
            return;
        }

        vm.DelegateMouseMove(e);
    }

    /// <summary>
    /// Releasing the Oem5 key restores the drawing attributes saved in slot 0 if the set is empty,
    /// which is the case after the key-down below cleared it, and then always clears the swap lock.
    /// </summary>
    void OnPreviewKeyUp(object sender, KeyEventArgs e) {
        (DataContext as MainWindowViewModelBase)?.DelegatePreviewWindowKeyUp(e);

        if (e.Key == System.Windows.Input.Key.Oem5) {
            var globalState = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            var drawingAttributes = globalState.DrawingAttributes;

            bool anyAttrs = drawingAttributes.Any();
            if (!anyAttrs) {
                // restore system attributes
                drawingAttributes.RestoreActiveDrawingAttributesFromMemory(0);
                IsGlobalStatusSwappingKeyDownLocked = true;
            }

            IsGlobalStatusSwappingKeyDownLocked = false;
        }
    }

    /// <summary>
    /// Each key-down is forwarded twice, first as a preview key-down and then as a hot key, both to
    /// the main view model.
    /// </summary>
    void OnPreviewWindowKeyDown(object sender, KeyEventArgs e) {
        (DataContext as MainWindowViewModelBase)?.DelegatePreviewWindowKeyDown(e);

        if (DataContext is MainWindowViewModelBase vm) {
            vm.DelegateHotKey(e);
        }

        // Oem5 swaps the drawing attributes. With attributes present they are stored in slot 0 and
        // cleared, and the lock stops auto-repeated key-downs from restoring them before the key
        // is released. With the set already empty they are restored from slot 0.
        if (e.Key == System.Windows.Input.Key.Oem5 && !IsGlobalStatusSwappingKeyDownLocked) {
            var globalState = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            var drawingAttributes = globalState.DrawingAttributes;

            bool anyAttrs = drawingAttributes.Any();
            if (anyAttrs) {
                // save system attributes
                drawingAttributes.StoreActiveDrawingAttributesToMemory(0);
                drawingAttributes.Clear();
                IsGlobalStatusSwappingKeyDownLocked = true;
            }
            else {
                // restore system attributes
                drawingAttributes.RestoreActiveDrawingAttributesFromMemory(0);
            }
        }
    }

    /// <summary>
    /// True from an Oem5 key-down that cleared the drawing attributes until the next Oem5 key-up.
    /// </summary>
    bool IsGlobalStatusSwappingKeyDownLocked { get; set; }

    /// <summary>
    /// Menus forward only the preview key-down, not the hot-key delegation that window key-downs
    /// also get.
    /// </summary>
    void OnPreviewMenuKeyDown(object sender, KeyEventArgs e) {
        (DataContext as MainWindowViewModelBase)?.DelegatePreviewWindowKeyDown(e);
    }

    /// <summary>
    /// Lets other components route a hot key to this window's main view model.
    /// </summary>
    public void DelegateHotKey(KeyEventArgs e) {
        (DataContext as MainWindowViewModelBase)?.DelegateHotKey(e);
    }
}
