/*
 * Opens, reuses, activates, queries and closes the document windows of the main window, working on
 * the open view models and dock site that the main window view model provides. OpenView first
 * looks for an open window that matches the parameter's kind and its state, shape, order or
 * pattern. A found window is activated at idle priority, and only when none fits does CreateView
 * build a new one. CreateView picks a factory method by parameter type, stamps serialization ids,
 * adds the view to the main window's items, settles floating through AssignViewOptions and
 * SetOpenFloating, then opens and activates it. Expanded and technic handling is partly handed to
 * a TechnicProcessDocumentService that holds a reference back to this instance.
 */
using ActiproSoftware.Windows.Controls.Docking;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Enums;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.KnittingElements.Chainlink.ShapeLink.Repeat;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.UsageListData;
using Phx.Components.UI;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Services.Infrastructure;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Common.Base;
using Phx.Components.UI.Dialogs.Common.Base.Dialogs;
using Phx.Components.UI.Dialogs.Common.ProgressBar;
using Phx.Components.UI.FabricView.Common;
using Phx.Components.UI.MainWindow.ViewModel;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.FabricView;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.FabricView2;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.LineShapeView;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.StitchNotation;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.KwPattern;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.Pattern;
using Phx.Components.UI.MainWindow.View.MainWindow;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.RasterViews.ViewModels.Modules;
using Phx.Components.UI.RasterViews.ViewModels.Options;
using Phx.Components.UI.Views;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter.FabricView2;
using Phx.Components.ViewModelFactory.Option.ViewOption;
using Phx.Components.ViewModelFactory.Option.ViewOption.Common;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using Phx.Components.Infrastructure;
using System.Windows;

namespace Phx.Components.UI.MainWindow.Service
{
    /// <summary>
    /// Implements the public and the internal view manager interface on one instance. The main
    /// window view model passed in supplies the open windows, the dock site and the options. No
    /// list of views is kept here except the snapshot taken by BeginOpenMultipleViews.
    /// </summary>
    public class ViewManagerService : IViewManagerService, IViewManagerServiceInternal
    {
        /// <summary>
        /// Group name that CreateView gives to module, color arrangement and module arrangement
        /// views requested as floating. AssignViewOptions sees the non empty group name on those
        /// views and then leaves their floating choice as it is.
        /// </summary>
        readonly string caMaKeGroupName = "CaMaKeGroup";
        /// <summary>
        /// Event store behind CurrentDocumentChanged; the add and remove accessors register
        /// handlers here, and FireActiveDocumentChanged raises it.
        /// </summary>
        readonly UiWeakEvent currentViewChanged = new UiWeakEvent("MainWindow.CurrentViewChanged");

        /// <summary>
        /// The technic process service is built last and receives this instance so it can call back
        /// into the lookups here; MainWindowViewModel is already assigned by then.
        /// </summary>
        public ViewManagerService(MainWindowViewModelBase mainWindowViewModel)
        {
            MainWindowViewModel = mainWindowViewModel;
            TechnicProcessDocumentService = new TechnicProcessDocumentService(this);
        }

        public TechnicProcessDocumentService TechnicProcessDocumentService { get; }

        internal MainWindowViewModelBase MainWindowViewModel { get; }

        /// <summary>
        /// Snapshot of the open views taken by BeginOpenMultipleViews. EndOpenMultipleViews
        /// compares the current views against it to find those opened in between, and then empties
        /// it.
        /// </summary>
        public List<IDocumentWindowViewModelBase> OpenViewsBeforeOpenMultipleViews { get; set; }

        /// <summary>
        /// Resolved from the dependency injection container on every access. AssignViewOptions
        /// reads the per view display options from it, where the value "Float" means float on first
        /// opening.
        /// </summary>
        internal IInterProcessData InterProcessData => DependencyInjectionFactory.GetInstance<IInterProcessData>();

        /// <summary>
        /// Handling of a failed technic run for a pattern belongs to the technic process service;
        /// openYcView is passed on unchanged.
        /// </summary>
        public void HandleTechnicProcessingFailure(ISinglePatternData singlePatternData, bool openYcView)
        {
            TechnicProcessDocumentService.HandleTechnicProcessFailure(singlePatternData, openYcView);
        }

        /// <summary>
        /// Returns the view the user worked with last. A single document application returns its
        /// fixed content at once. Otherwise the result is null when no document view models are
        /// open or there is no dock site. In all other cases the dock site's documents are scanned
        /// for the window with the latest LastActiveDateTime whose DataContext is a document view
        /// model. Example: windows last active at 09:00, 09:10 and 09:05 give the 09:10 window.
        /// </summary>
        public IDocumentWindowViewModelBase GetActiveView()
        {
            if (MainWindowViewModel != null)
            {
                if (MainWindowViewModel.IsSingleDocumentApplication)
                {
                    return MainWindowViewModel.GetSingleDocumentApplicationContent();
                }

                var openViewModels = MainWindowViewModel.GetOpenDocumentWindowViewModels();

                if (openViewModels == null || openViewModels.Length == 0)
                {
                    return null;
                }

                var dockSiteControl = MainWindowViewModel.DockSiteControl;
                if (dockSiteControl == null)
                {
                    return null;
                }

                var openedDockWindows = dockSiteControl.Documents.ToArray();

                if (openedDockWindows.Length != 0)
                {
                    // Starts at the smallest DateTime, so the first qualifying window with a later
                    // activation time becomes the candidate. The strict greater than keeps the
                    // earlier window when two times are equal, and a window whose time equals the
                    // start value is never picked.
                    var v = new DateTime(0);
                    DockingWindow maxDockWindow = null;

                    for (int i = 0; i < openedDockWindows.Length; i++)
                    {
                        DockingWindow dockingWindow = openedDockWindows[i];
                        if (dockingWindow.DataContext is IDocumentWindowViewModelBase &&
                            dockingWindow.LastActiveDateTime > v)
                        {
                            v = dockingWindow.LastActiveDateTime;
                            maxDockWindow = dockingWindow;
                        }
                    }

                    // Null when no docking window qualified, for example when every DataContext is
                    // of another type.
                    return maxDockWindow?.DataContext as IDocumentWindowViewModelBase;
                }
            }

            return null;
        }

        public MainWindowType MainWindowType => MainWindowViewModel.MainWindowType;

        /// <summary>
        /// Expanded state handling lives in the technic process service, while the technic state
        /// overload below does its work here.
        /// </summary>
        public void SetViewsInactive(IExpandedStateData expandedStateData)
        {
            TechnicProcessDocumentService.SetViewsInactive(expandedStateData);
        }

        /// <summary>
        /// Finds the technic views whose StateData equals the given state through GetViews, which
        /// also considers the single document content. Each of them is made inactive and has its
        /// content dropped. Views of other types that show the same state are left untouched.
        /// </summary>
        public void SetViewsInactive(ITechnicStateData technicStateData)
        {
            foreach (var documentWindowTechnicViewViewModel in GetViews<DocumentWindowTechnicViewViewModel>(technicStateData))
            {
                documentWindowTechnicViewViewModel.SetInactiveAndCleanContent();
            }
        }

        /// <summary>
        /// True as soon as one yarn carrier view is open, whatever order it belongs to.
        /// </summary>
        public bool IsYarnCarrierDefinitionViewOpen()
        {
            return MainWindowViewModel.GetOpenDocumentWindowViewModels().OfType<DocumentWindowYcViewViewModel>().Any();
        }

        /// <summary>
        /// Returns the view that shows the requested content and reuses an open one where the
        /// parameter kind allows it. A wait cursor is shown for the whole call, and the previous
        /// cursor is put back before each return. OpenDuplicate skips every lookup, and a state
        /// data parameter without StateData yields null. Otherwise the first parameter kind below
        /// that matches decides how an open view is searched. A found view is activated later at
        /// idle priority, and when none is found CreateView builds one.
        /// </summary>
        public IDocumentWindowViewModelBase OpenView(OpenViewParameterBase openViewParameter)
        {
            // Kept so that every return path can restore whatever cursor was set before, which may
            // itself be an override.
            Cursor current = Mouse.OverrideCursor;

            Mouse.OverrideCursor = Cursors.Wait;

            IDocumentWindowViewModelBase documentWindowViewModel = null;

            // A duplicate request builds a new window even when an equal one is already open.
            if (openViewParameter.OpenDuplicate)
            {
                documentWindowViewModel = CreateView(openViewParameter);
                Mouse.OverrideCursor = current;
                return documentWindowViewModel;
            }

            var openViewStateDataParameter = openViewParameter as OpenStateDataViewParameterBase;

            // Checked before the type tests so no branch below has to handle missing state;
            // CanCreateView would reject the same case later.
            if (openViewStateDataParameter != null && openViewStateDataParameter.StateData == null)
            {
                Mouse.OverrideCursor = current;
                return null;
            }

            // Each cast yields null unless the parameter is of that type. The branches below are
            // tested in order, so a parameter that fits several of these types is handled by the
            // first branch that matches.
            var fabricViewParameter = openViewParameter as OpenFabricViewParameterBase;
            var fabricView2Parameter = openViewParameter as OpenFabricView2ParameterBase;
            var stitchNotationViewParameter = openViewParameter as OpenStitchNotationViewParameterBase;
            var graphViewParameter = openViewParameter as OpenLineShapeViewParameter;
            var openRasterViewSearchAndReplacePatternElementParameter = openViewParameter as OpenSearchAndReplaceRasterViewPatternElementParameter;
            var openRasterViewPatternElementParameter = openViewParameter as OpenRasterViewPatternElementParameter;
            var openRasterViewJacquardParameter = openViewParameter as OpenRasterViewJacquardParameter;
            var openRasterViewSingleShapeRasterformPreviewParameter = openViewParameter as OpenRasterViewSingleShapeRasterformPreviewParameter;
            var openRasterViewCaParameter = openViewParameter as OpenRasterViewCaParameter;
            var openRasterViewMaParameter = openViewParameter as OpenRasterViewMaParameter;
            var openRasterViewKnittingElementParameter = openViewParameter as OpenRasterViewKnittingElementParameter;
            var openRasterViewSinglePatternDesignViewParameter = openViewParameter as OpenRasterViewSinglePatternDesignViewParameter;
            var openRasterViewSinglePatternExpandedViewParameter = openViewParameter as OpenRasterViewSinglePatternExpandedViewParameter;
            var openRasterViewSinglePatternPartlyExpandedViewParameter = openViewParameter as OpenRasterViewSinglePatternPartlyExpandedViewParameter;
            var openRasterViewSinglePatternTechnicViewParameter = openViewParameter as OpenRasterViewSinglePatternTechnicViewParameter;
            var ycViewParameter = openViewParameter as OpenYarnCarrierViewParameter;
            var openSyntaxEditorViewParameter = openViewParameter as OpenSyntaxEditorViewParameter;

            if (fabricViewParameter != null)
            {
                // Fabric, fabric 2 and stitch notation views are matched by reference to the same
                // state object, not by element key.
                documentWindowViewModel = GetAllFabricViews(fabricViewParameter.StateData).FirstOrDefault();
            }
            else if (fabricView2Parameter != null)
            {
                documentWindowViewModel = GetAllFabric2Views(fabricView2Parameter.StateData).FirstOrDefault();
            }
            else if (stitchNotationViewParameter != null)
            {
                documentWindowViewModel = GetAllStitchNotationViews(stitchNotationViewParameter.StateData).FirstOrDefault();
            }
            else if (openViewParameter is OpenGradingViewParameter)
            {
                // A grading request reuses the single document content; when that is null,
                // CreateView builds the grading view.
                documentWindowViewModel = MainWindowViewModel.GetSingleDocumentApplicationContent();
            }
            else if (graphViewParameter != null)
            {
                IDocumentWindowLineShapeViewViewModel lineShapeView = GetAllLineShapeViews(graphViewParameter.SingleShapeData).FirstOrDefault();
                if (lineShapeView != null)
                {
                    documentWindowViewModel = lineShapeView;
                }
            }
            else if (openRasterViewSearchAndReplacePatternElementParameter != null)
            {
                IDocumentWindowPatternElementViewViewModelBase searchAndReplaceView = GetAllViews(openRasterViewSearchAndReplacePatternElementParameter.StateData).FirstOrDefault();
                if (searchAndReplaceView != null)
                {
                    documentWindowViewModel = searchAndReplaceView;
                }
            }
            else if (openRasterViewPatternElementParameter != null)
            {
                IDocumentWindowPatternElementViewViewModelBase patternElementView = GetAllViews(openRasterViewPatternElementParameter.StateData).FirstOrDefault();
                if (patternElementView != null)
                {
                    documentWindowViewModel = patternElementView;
                }
            }
            else if (openRasterViewJacquardParameter != null)
            {
                IDocumentWindowJacquardViewViewModel jacquardView = GetAllJacquardViews(openRasterViewJacquardParameter.StateData).FirstOrDefault();
                if (jacquardView != null)
                {
                    documentWindowViewModel = jacquardView;
                }
            }
            else if (openRasterViewSingleShapeRasterformPreviewParameter != null)
            {
                // Rasterform previews are matched by their source shape. A found preview is
                // returned at once, without the idle activation that other found views get. No
                // lookup takes place when the parameter lacks pattern element data or a source
                // shape.
                var document = GetAllRasterformPreviewViews(openRasterViewSingleShapeRasterformPreviewParameter).FirstOrDefault();

                if (document != null)
                {
                    Mouse.OverrideCursor = current;
                    return document;
                }
            }
            else if (openRasterViewCaParameter != null)
            {
                // The color arrangement lookup goes by arrangement key, so a view opened for
                // another state of the same arrangement is reused. An offset centers the view on
                // that needle and row and shows the reference mark there. A color key also selects
                // that color segment.
                var documentWindowCaViewViewModel = GetAllViews(openRasterViewCaParameter.StateData).FirstOrDefault();
                if (documentWindowCaViewViewModel != null)
                {
                    if (openRasterViewCaParameter.Offset.HasValue)
                    {
                        // Example: an offset of X 12 and Y 40 becomes Position 12, 40, which is
                        // used both to center the view and to place the mark.
                        var position = new Position<int>(openRasterViewCaParameter.Offset.Value.X, openRasterViewCaParameter.Offset.Value.Y);

                        documentWindowCaViewViewModel.CenterView(position);
                        documentWindowCaViewViewModel.ShowNeedlePositionReferenceMark(position);
                    }

                    if (openRasterViewCaParameter.ColorKey != null)
                    {
                        // The span index inside the shape is passed along unchanged with the color
                        // key.
                        documentWindowCaViewViewModel.SelectColorSegment(openRasterViewCaParameter.ColorKey.Value, openRasterViewCaParameter.InsideShapeSpanIndex);
                    }

                    documentWindowViewModel = documentWindowCaViewViewModel;
                }
            }
            else if (openRasterViewMaParameter != null)
            {
                // Same as the color arrangement branch without color selection: matched by module
                // arrangement key, then centered and marked when an offset is given.
                var documentWindowMaViewViewModel = GetAllViews(openRasterViewMaParameter.StateData).FirstOrDefault();
                if (documentWindowMaViewViewModel != null)
                {
                    if (openRasterViewMaParameter.Offset.HasValue)
                    {
                        var position = new Position<int>(openRasterViewMaParameter.Offset.Value.X, openRasterViewMaParameter.Offset.Value.Y);

                        documentWindowMaViewViewModel.CenterView(position);
                        documentWindowMaViewViewModel.ShowNeedlePositionReferenceMark(position);
                    }
                    documentWindowViewModel = documentWindowMaViewViewModel;
                }
            }
            else if (openRasterViewKnittingElementParameter != null)
            {
                // Open module views are reused only when the parameter carries a module view
                // model. Without one nothing is reused and CreateView is reached, which refuses to
                // build a module view in that case as well, so the result is null.
                var views = GetAllViews(openRasterViewKnittingElementParameter.StateData);

                if (openRasterViewKnittingElementParameter.ModuleViewModelBase != null)
                {
                    var vm = views.FirstOrDefault();

                    if (vm is DocumentWindowModuleViewViewModel documentWindowModuleViewViewModel)
                    {
                        if (openRasterViewKnittingElementParameter.Offset.HasValue)
                        {
                            if (documentWindowModuleViewViewModel.ModuleViewViewModel != null)
                            {
                                var options = documentWindowModuleViewViewModel.ModuleViewViewModel.KnittingElementOptionsViewModel.VmfRasterViewBaseOptionsViewModel.VmfKnittingElementFilterOptionViewModel;

                                // With the row filter on, the target row could be hidden. The row
                                // at the offset's Y is looked up; a design row switches design
                                // rows on and a technic row switches technic rows on. Row kinds
                                // already shown stay shown, and nothing is switched off here.
                                if (options.IsFilterActive)
                                {
                                    // Only the Y part of the offset, the row index, takes part in
                                    // the filter decision.
                                    var point = openRasterViewKnittingElementParameter.Offset.Value.Y;
                                    var row = documentWindowModuleViewViewModel.StateData.GetRowByIndex(point);
                                    if (row != null)
                                    {
                                        if (row.IsDesignRow)
                                        {
                                            options.ShowDesignRows = true;
                                        }

                                        if (row.IsTechnicalRow)
                                        {
                                            options.ShowTechnicRows = true;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Centering uses the first view found. When none is open, vm is null, both
                    // calls are skipped, and the null result sends the request on to CreateView.
                    if (openRasterViewKnittingElementParameter.Offset.HasValue)
                    {
                        var position = new Position<int>(openRasterViewKnittingElementParameter.Offset.Value.X, openRasterViewKnittingElementParameter.Offset.Value.Y);

                        if (vm != null)
                        {
                            vm.CenterView(position);
                        }

                        if (vm != null)
                        {
                            vm.ShowNeedlePositionReferenceMark(position);
                        }
                    }

                    documentWindowViewModel = vm;
                }
            }
            else if (openRasterViewSinglePatternDesignViewParameter != null)
            {
                // Kw states are opened in the Kw design view and other states in the plain design
                // view, both matched by the same single pattern view model reference. A missing
                // StateData counts as not Kw.
                if (openRasterViewSinglePatternDesignViewParameter.StateData?.IsStateKw ?? false)
                {
                    documentWindowViewModel = MainWindowViewModel.GetOpenDocumentWindowViewModels().OfType<IDocumentWindowDesignKwViewViewModel>().FirstOrDefault(itm => itm.SinglePatternDataViewModel == openRasterViewSinglePatternDesignViewParameter.SinglePatternDataViewModel);
                }
                else
                {
                    documentWindowViewModel = MainWindowViewModel.GetOpenDocumentWindowViewModels().OfType<DocumentWindowDesignViewViewModel>().FirstOrDefault(itm => itm.SinglePatternDataViewModel == openRasterViewSinglePatternDesignViewParameter.SinglePatternDataViewModel);
                }
            }
            else if (openRasterViewSinglePatternExpandedViewParameter != null)
            {
                // Expanded and technic views are matched only by their single pattern view model
                // reference, so one view of each kind is reused per pattern.
                documentWindowViewModel = MainWindowViewModel.GetOpenDocumentWindowViewModels().OfType<DocumentWindowExpandedViewViewModel>().FirstOrDefault(itm => itm.SinglePatternDataViewModel == openRasterViewSinglePatternExpandedViewParameter.SinglePatternDataViewModel);
            }
            else if (openRasterViewSinglePatternPartlyExpandedViewParameter != null)
            {
                // An open partly expanded view is reused by retargeting it: its old partial
                // expander service is disposed, the parameter's service takes its place, and the
                // new state is set. Disposing comes first; after the assignment the same call
                // would dispose the new service. A view without its inner view model counts as not
                // found, so a new one is created.
                documentWindowViewModel = MainWindowViewModel.GetOpenDocumentWindowViewModels().OfType<DocumentWindowPartlyExpandedViewViewModel>().FirstOrDefault(itm => itm.SinglePatternDataViewModel == openRasterViewSinglePatternPartlyExpandedViewParameter.SinglePatternDataViewModel);
                var expanded = documentWindowViewModel as DocumentWindowPartlyExpandedViewViewModel;

                if (expanded != null && expanded.PartlyExpandedViewViewModel != null)
                {
                    expanded.PartialExpanderService?.Dispose();
                    expanded.PartialExpanderService = openRasterViewSinglePatternPartlyExpandedViewParameter.PartialExpanderService;
                    expanded.PartlyExpandedViewViewModel.StateData = openRasterViewSinglePatternPartlyExpandedViewParameter.StateData;
                }
                else
                {
                    documentWindowViewModel = null;
                }
            }
            else if (openRasterViewSinglePatternTechnicViewParameter != null)
            {
                documentWindowViewModel = MainWindowViewModel.GetOpenDocumentWindowViewModels().OfType<DocumentWindowTechnicViewViewModel>().FirstOrDefault(itm => itm.SinglePatternDataViewModel == openRasterViewSinglePatternTechnicViewParameter.SinglePatternDataViewModel);
            }
            else if (ycViewParameter != null)
            {
                // Yarn carrier views are matched by order, so one view per order is reused.
                var openYcView = MainWindowViewModel.GetOpenDocumentWindowViewModels().OfType<DocumentWindowYcViewViewModel>().FirstOrDefault(itm => itm.OrderDataViewModel == ycViewParameter.OrderDataViewModel);

                if (openYcView != null)
                {
                    documentWindowViewModel = openYcView;
                }
            }
            else if (openSyntaxEditorViewParameter != null)
            {
                // Syntax editors are matched by comparing the pattern behind the editor's view
                // model with the parameter's pattern data by reference.
                var editorView = MainWindowViewModel.GetOpenDocumentWindowViewModels().OfType<DocumentWindowSyntaxEditorViewModel>().FirstOrDefault(itm => itm.SinglePatternDataViewModel.SinglePattern == openSyntaxEditorViewParameter.SinglePatternData);

                if (editorView != null)
                {
                    documentWindowViewModel = editorView;
                }
            }

            if (documentWindowViewModel != null)
            {
                // Activation is queued on the dock site's dispatcher at ApplicationIdle priority,
                // so it runs after pending layout and input work and after this method has already
                // returned the view.
                MainWindowViewModel.DockSiteControl.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action<IDocumentWindowViewModelBase>(ActiveDocumentWindowViewModel), documentWindowViewModel);

                Mouse.OverrideCursor = current;

                return documentWindowViewModel;
            }

            // Reached when no open view fits, including parameter kinds that no branch above looks
            // up.
            documentWindowViewModel = CreateView(openViewParameter);
            Mouse.OverrideCursor = current;
            return documentWindowViewModel;
        }

        /// <summary>
        /// Runs from the queue set up in OpenView. Marks the view active, then looks for the
        /// docking window bound to it. When that window's dock host sits in a top level window that
        /// is minimized, the window is restored to normal so the activated view becomes visible.
        /// </summary>
        void ActiveDocumentWindowViewModel(IDocumentWindowViewModelBase documentWindowViewModel)
        {
            documentWindowViewModel.IsActive = true;

            foreach (DockingWindow dockingWindow in MainWindowViewModel.DockSiteControl.Documents)
            {
                var documentViewModel = dockingWindow.DataContext as IDocumentWindowViewModelBase;

                if (documentViewModel == documentWindowViewModel)
                {
                    var documentControl = dockingWindow.DockHost.Parent as Window;

                    if (documentControl is { WindowState: WindowState.Minimized })
                    {
                        documentControl.WindowState = WindowState.Normal;
                    }
                }
            }
        }

        /// <summary>
        /// Call before opening a batch of views and pair it with EndOpenMultipleViews. The snapshot
        /// includes the single document content when there is one.
        /// </summary>
        public void BeginOpenMultipleViews()
        {
            OpenViewsBeforeOpenMultipleViews = GetAllViews().ToList();
        }

        /// <summary>
        /// Without a prior BeginOpenMultipleViews nothing happens. The views opened since the
        /// snapshot are found by set difference, and one of them is activated: a module view first,
        /// otherwise a color arrangement view, otherwise a module arrangement view. Example: if a
        /// batch opened a color arrangement view and a module view, the module view becomes active.
        /// Newly opened views of other kinds are not activated here.
        /// </summary>
        public void EndOpenMultipleViews()
        {
            if (OpenViewsBeforeOpenMultipleViews == null)
            {
                return;
            }

            var newOpenDocumentWindowViewModels = GetAllViews().ToList().Except(OpenViewsBeforeOpenMultipleViews).ToList();
            OpenViewsBeforeOpenMultipleViews.Clear();

            var documentWindows = newOpenDocumentWindowViewModels.Where(x => (x is DocumentWindowCaViewViewModel) || (x is DocumentWindowMaViewViewModel) || (x is DocumentWindowModuleViewViewModel)).ToList();

            var moduleView = documentWindows.FirstOrDefault(x => x is DocumentWindowModuleViewViewModel);
            if (moduleView != null)
            {
                moduleView.IsActive = true;
                return;
            }

            var caView = documentWindows.FirstOrDefault(x => x is DocumentWindowCaViewViewModel);
            if (caView != null)
            {
                caView.IsActive = true;
                return;
            }

            var maView = documentWindows.FirstOrDefault(x => x is DocumentWindowMaViewViewModel);
            if (maView != null)
            {
                maView.IsActive = true;
            }
        }

        /// <summary>
        /// Opening or activating the expanded view is left wholly to the technic process service.
        /// </summary>
        public void OpenOrActivateExpandedView(OpenRasterViewSinglePatternExpandedViewParameter openRasterViewSinglePatternExpandedViewParameter)
        {
            TechnicProcessDocumentService.OpenOrActivateExpandedView(openRasterViewSinglePatternExpandedViewParameter);
        }

        /// <summary>
        /// Opening or activating the partly expanded view is left wholly to the technic process
        /// service.
        /// </summary>
        public void OpenOrActivatePartlyExpandedView(OpenRasterViewSinglePatternPartlyExpandedViewParameter openRasterViewSinglePatternPartlyExpandedViewParameter)
        {
            TechnicProcessDocumentService.OpenOrActivatePartlyExpandedView(openRasterViewSinglePatternPartlyExpandedViewParameter);
        }

        public void OpenOrActivateTechnicView(OpenRasterViewSinglePatternTechnicViewParameter openRasterViewSinglePatternTechnicViewParameter)
        {
            TechnicProcessDocumentService.OpenOrActivateExpandedView(openRasterViewSinglePatternTechnicViewParameter);
        }

        /// <summary>
        /// Both reactivation calls are handled wholly by the technic process service for the given
        /// pattern.
        /// </summary>
        public void ReactivateTechnicViews(ISinglePatternData singlePatternData)
        {
            TechnicProcessDocumentService.ReactivateTechnicViews(singlePatternData);
        }

        public void ReactivateExpandedViews(ISinglePatternData singlePatternData)
        {
            TechnicProcessDocumentService.ReactivateExpandedViews(singlePatternData);
        }

        /// <summary>
        /// Tells whether any open view still shows the given state, and gives false for null. For
        /// the four keyed state kinds the key based GetAllViews overloads are asked first, so a
        /// view of the same element under another state object also counts. If they find nothing,
        /// the check falls back to an Equals test on each state view's StateData. Recolor slim
        /// states are checked only against yarn carrier views.
        /// </summary>
        public bool IsAnyViewAlive(IStateDataBase stateDataBase)
        {
            if (stateDataBase != null)
            {
                var stateDataViewModels = MainWindowViewModel.GetOpenDocumentWindowViewModels().OfType<IDocumentWindowStateDataViewModelBase>().ToList();

                if (stateDataBase.StateKind == StateKind.KnittingElement)
                {
                    var stateData = stateDataBase as IModuleStateData;
                    if (stateData != null && GetAllViews(stateData).Any())
                    {
                        return true;
                    }
                }
                else if (stateDataBase.StateKind == StateKind.PatternElement)
                {
                    var stateData = stateDataBase as IPatternElementStateData;

                    if (stateData != null && GetAllViews(stateData).Any())
                    {
                        return true;
                    }
                }
                else if (stateDataBase.StateKind == StateKind.ColorArrangement)
                {
                    var stateData = stateDataBase as IColorArrangementStateData;

                    if (stateData != null && GetAllViews(stateData).Any())
                    {
                        return true;
                    }
                }
                else if (stateDataBase.StateKind == StateKind.ModuleArrangement)
                {
                    var stateData = stateDataBase as IModuleArrangementStateData;

                    if (stateData != null && GetAllViews(stateData).Any())
                    {
                        return true;
                    }
                }
                else if (stateDataBase is IRecolorSlimStateData)
                {
                    // Yarn carrier views without an inner view model are skipped; for the rest,
                    // the inner view model's StateData is compared with Equals.
                    return MainWindowViewModel.GetOpenDocumentWindowViewModels().OfType<DocumentWindowYcViewViewModel>().ToList().Any(itm =>
                        itm.YcViewViewModel != null && itm.YcViewViewModel.StateData.Equals(stateDataBase));
                }

                return stateDataViewModels.Any(itm =>
                {
                    return Equals(itm.StateData, stateDataBase);
                });
            }

            return false;
        }

        /// <summary>
        /// Matches line shape views by reference to the shape behind their shape view model.
        /// Rasterform previews of the shape are not counted here, unlike in GetAllViews for a
        /// shape.
        /// </summary>
        public bool IsAnyViewAlive(ISingleShapeData singleShape)
        {
            return MainWindowViewModel.GetOpenDocumentWindowViewModels().OfType<DocumentWindowLineShapeViewViewModel>().Any(itm =>
            {
                return itm.SingleShapeDataViewModel.SingleShape == singleShape;
            });
        }

        /// <summary>
        /// Closes by setting IsOpen to false on every view that GetAllViews finds for the state,
        /// including key based matches of the same element.
        /// </summary>
        public void CloseAllActiveViews(IStateDataBase stateDataBase)
        {
            if (stateDataBase != null)
            {
                var documents = GetAllViews(stateDataBase);

                foreach (var document in documents)
                {
                    document.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// Closes both the line shape views and the rasterform previews that were opened from the
        /// shape.
        /// </summary>
        public void CloseAllActiveViews(ISingleShapeData singleShape)
        {
            var documents = GetAllViews(singleShape);

            foreach (var document in documents)
            {
                document.IsOpen = false;
            }
        }

        /// <summary>
        /// Closes the syntax editors whose pattern data is this very pattern object.
        /// </summary>
        public void CloseSpecificSintralView(ISinglePatternData singlePatternData)
        {
            var documents = GetAllSintralViews(singlePatternData);

            foreach (var document in documents)
            {
                document.IsOpen = false;
            }
        }

        /// <summary>
        /// Returns a new list on each call, so a caller can keep it as a snapshot. In a single
        /// document application the fixed content is appended after the open windows.
        /// </summary>
        public IEnumerable<IDocumentWindowViewModelBase> GetAllViews()
        {
            List<DocumentWindowViewModelBase> result = MainWindowViewModel.GetOpenDocumentWindowViewModels().ToList();
            if (MainWindowViewModel.IsSingleDocumentApplication)
            {
                result.Add(MainWindowViewModel.GetSingleDocumentApplicationContent());
            }

            return result;
        }

        /// <summary>
        /// Fabric views are matched by reference to the same state object. The query is lazy, so it
        /// reflects the windows that are open when it is enumerated.
        /// </summary>
        public IEnumerable<IDocumentWindowStateDataViewModelBase> GetAllFabricViews(ISinglePatternStateDataBase singlePatternStateDataBase)
        {
            return MainWindowViewModel.GetOpenDocumentWindowViewModels().OfType<IDocumentWindowFabricViewViewModelBase>().Where(itm =>
            {
                return itm.StateData == singlePatternStateDataBase;
            });
        }

        public IEnumerable<IDocumentWindowStateDataViewModelBase> GetAllFabric2Views(ISinglePatternStateDataBase singlePatternStateDataBase)
        {
            return MainWindowViewModel.GetOpenDocumentWindowViewModels().OfType<IDocumentWindowFabricView2ViewModelBase>().Where(itm =>
            {
                return itm.StateData == singlePatternStateDataBase;
            });
        }

        /// <summary>
        /// All fabric 2 views regardless of their state, also evaluated lazily.
        /// </summary>
        public IEnumerable<IDocumentWindowFabricView2ViewModelBase> GetAllFabric2Views()
        {
            return MainWindowViewModel.GetOpenDocumentWindowViewModels().OfType<
                IDocumentWindowFabricView2ViewModelBase>();
        }

        /// <summary>
        /// Matches on the view's SingleShapeData directly, while IsAnyViewAlive for a shape goes
        /// through the shape view model of the concrete class.
        /// </summary>
        public IEnumerable<IDocumentWindowLineShapeViewViewModel> GetAllLineShapeViews(ISingleShapeData singleShapeData)
        {
            return MainWindowViewModel.GetOpenDocumentWindowViewModels().OfType<IDocumentWindowLineShapeViewViewModel>().Where(itm =>
            {
                return itm.SingleShapeData == singleShapeData;
            });
        }

        /// <summary>
        /// Runs on the UI thread through ThreadingHelper. Every open view is first made inactive
        /// and cleaned, and only then are all of them recreated, so no view builds new content
        /// while another still holds content from before the machine change. After that, yarn
        /// carrier views are closed in pattern and Kw pattern main windows, and an open search and
        /// replace dialog is closed.
        /// </summary>
        public void UpdateViewsAfterMachineChange()
        {
            ThreadingHelper.SyncToUiThread(() =>
            {
                foreach (DocumentWindowViewModelBase documentWindowViewModelBase in MainWindowViewModel.GetOpenDocumentWindowViewModels())
                {
                    documentWindowViewModelBase.SetInactiveAndCleanContent();
                }

                foreach (DocumentWindowViewModelBase documentWindowViewModelBase in MainWindowViewModel.GetOpenDocumentWindowViewModels())
                {
                    documentWindowViewModelBase.SetActiveAndCreateContent();
                }

                if (MainWindowViewModel is MainWindowPatternViewModel)
                {
                    MainWindowPatternViewModel mainWindowPatternViewModel = MainWindowViewModel as MainWindowPatternViewModel;
                    mainWindowPatternViewModel.CloseAllYarnCarrierViews();
                }

                if (MainWindowViewModel is MainWindowKwPatternViewModel)
                {
                    MainWindowKwPatternViewModel mainWindowKwPatternViewModel = MainWindowViewModel as MainWindowKwPatternViewModel;
                    mainWindowKwPatternViewModel.CloseAllYarnCarrierViews();
                }

                if (MainWindowViewModel.DialogContainerService.InternalSearchAndReplaceDialogService.IsDialogOpen())
                {
                    MainWindowViewModel.DialogContainerService.InternalSearchAndReplaceDialogService.CloseDialog();
                }
            });
        }

        /// <summary>
        /// Stitch notation views are matched by reference to the same state object and evaluated
        /// lazily.
        /// </summary>
        public IEnumerable<IDocumentWindowStitchNotationViewViewModelBase> GetAllStitchNotationViews(ISinglePatternStateDataBase singlePatternStateDataBase)
        {
            return MainWindowViewModel.GetOpenDocumentWindowViewModels().OfType<IDocumentWindowStitchNotationViewViewModelBase>().Where(itm =>
            {
                return itm.StateData == singlePatternStateDataBase;
            });
        }

        /// <summary>
        /// Module views are matched by module key rather than by state object, so every state of
        /// the same module counts. Nothing is returned unless at least one open module view has a
        /// knitting element state; once that holds, every view with the same key is taken. Views
        /// without StateData are skipped, and a null state gives an empty list. Example: with two
        /// module views open on module A and one on module B, a request for A returns both A views.
        /// </summary>
        public IEnumerable<IDocumentWindowModuleViewViewModel> GetAllViews(IModuleStateData moduleState)
        {
            var result = new List<IDocumentWindowModuleViewViewModel>();

            if (moduleState != null)
            {
                var models = MainWindowViewModel.GetOpenDocumentWindowViewModels().OfType<IDocumentWindowModuleViewViewModel>().ToList();
                var key = moduleState.Module.Key.Key;
                if (models.Any(itm => itm.StateData != null && itm.StateData.StateKind == StateKind.KnittingElement))
                {
                    models.ForEach(itm =>
                    {
                        if (itm.StateData != null && itm.StateData.Module.Key.Key == key)
                        {
                            result.Add(itm);
                        }
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Same scheme as for modules, keyed by color arrangement. The gate needs at least one open
        /// color arrangement view whose state kind is ColorArrangement.
        /// </summary>
        public IEnumerable<IDocumentWindowCaViewViewModel> GetAllViews(IColorArrangementStateData colorArrangementStateData)
        {
            var result = new List<IDocumentWindowCaViewViewModel>();
            if (colorArrangementStateData != null)
            {
                var models = MainWindowViewModel.GetOpenDocumentWindowViewModels().OfType<IDocumentWindowCaViewViewModel>().ToList();
                var colorArrangeKey = colorArrangementStateData.ColorArrangement.Key.Key;
                if (models.Any(itm => itm.StateData != null && itm.StateData.StateKind == StateKind.ColorArrangement))
                {
                    models.ForEach(itm =>
                    {
                        if (itm.StateData != null && itm.StateData.ColorArrangement.Key.Key == colorArrangeKey)
                        {
                            result.Add(itm);
                        }
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Same scheme keyed by module arrangement. The gate needs an open view whose state kind is
        /// ModuleArrangement.
        /// </summary>
        public IEnumerable<IDocumentWindowMaViewViewModel> GetAllViews(IModuleArrangementStateData knittingArrangementStateData)
        {
            var result = new List<IDocumentWindowMaViewViewModel>();
            if (knittingArrangementStateData != null)
            {
                var models = MainWindowViewModel.GetOpenDocumentWindowViewModels().OfType<IDocumentWindowMaViewViewModel>().ToList();
                var knittingArrangeKey = knittingArrangementStateData.ModuleArrangement.Key.Key;
                if (models.Any(itm => itm.StateData != null && itm.StateData.StateKind == StateKind.ModuleArrangement))
                {
                    models.ForEach(itm =>
                    {
                        if (itm.StateData != null && itm.StateData.ModuleArrangement.Key.Key == knittingArrangeKey)
                        {
                            result.Add(itm);
                        }
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Same scheme keyed by pattern element. Every open view that implements the pattern
        /// element view interface is considered.
        /// </summary>
        public IEnumerable<IDocumentWindowPatternElementViewViewModelBase> GetAllViews(IPatternElementStateData patternElementStateData)
        {
            var result = new List<IDocumentWindowPatternElementViewViewModelBase>();
            if (patternElementStateData != null)
            {
                var models = MainWindowViewModel.GetOpenDocumentWindowViewModels().OfType<IDocumentWindowPatternElementViewViewModelBase>().ToList();
                var peKey = patternElementStateData.PatternElement.Key.Key;
                if (models.Any(itm => itm.StateData != null && itm.StateData.StateKind == StateKind.PatternElement))
                {
                    models.ForEach(itm =>
                    {
                        if (itm.StateData != null && itm.StateData.PatternElement.Key.Key == peKey)
                        {
                            result.Add(itm);
                        }
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Restricted to search and replace views. The gate uses a null conditional test, which has
        /// the same effect as the explicit null checks in the sibling methods.
        /// </summary>
        public IEnumerable<IDocumentWindowSearchAndReplacePatternElementViewViewModel> GetSeachAndReplaceViews(IPatternElementStateData patternElementStateData)
        {
            var result = new List<IDocumentWindowSearchAndReplacePatternElementViewViewModel>();
            if (patternElementStateData != null)
            {
                var models = MainWindowViewModel.GetOpenDocumentWindowViewModels().OfType<IDocumentWindowSearchAndReplacePatternElementViewViewModel>().ToList();
                var peKey = patternElementStateData.PatternElement.Key.Key;
                if (models.Any(itm => itm.StateData?.StateKind == StateKind.PatternElement))
                {
                    models.ForEach(itm =>
                    {
                        if (itm.StateData != null && itm.StateData.PatternElement.Key.Key == peKey)
                        {
                            result.Add(itm);
                        }
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Restricted to jacquard views and matched by pattern element key.
        /// </summary>
        public IEnumerable<IDocumentWindowJacquardViewViewModel> GetAllJacquardViews(IPatternElementStateData patternElementStateData)
        {
            var result = new List<IDocumentWindowJacquardViewViewModel>();
            if (patternElementStateData != null)
            {
                var models = MainWindowViewModel.GetOpenDocumentWindowViewModels().OfType<IDocumentWindowJacquardViewViewModel>().ToList();
                var peKey = patternElementStateData.PatternElement.Key.Key;
                if (models.Any(itm => itm.StateData != null && itm.StateData.StateKind == StateKind.PatternElement))
                {
                    models.ForEach(itm =>
                    {
                        if (itm.StateData != null && itm.StateData.PatternElement.Key.Key == peKey)
                        {
                            result.Add(itm);
                        }
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Combines two searches. For the four keyed kinds, the matching overload adds the views of
        /// the same element key; after that, every state view whose StateData equals the given
        /// state is added. A view found by both searches appears twice in the result. Views with
        /// null StateData are dropped first, and the single document content is included when it is
        /// a state view.
        /// </summary>
        public IEnumerable<IDocumentWindowStateDataViewModelBase> GetAllViews(IStateDataBase stateDataBase)
        {
            var result = new List<IDocumentWindowStateDataViewModelBase>();

            if (stateDataBase != null)
            {
                var stateDataViewModels = MainWindowViewModel.GetOpenDocumentWindowViewModels().OfType<IDocumentWindowStateDataViewModelBase>().Where(itm => itm.StateData != null).ToList();

                if (MainWindowViewModel.IsSingleDocumentApplication)
                {
                    var singleApplicationContent = MainWindowViewModel.GetSingleDocumentApplicationContent() as IDocumentWindowStateDataViewModelBase;
                    if (singleApplicationContent != null)
                    {
                        stateDataViewModels.Add(singleApplicationContent);
                    }
                }

                if (stateDataBase.StateKind == StateKind.KnittingElement)
                {
                    var stateData = stateDataBase as IModuleStateData;

                    if (stateData != null)
                    {
                        result.AddRange(GetAllViews(stateData));
                    }
                }
                else if (stateDataBase.StateKind == StateKind.PatternElement)
                {
                    var stateData = stateDataBase as IPatternElementStateData;

                    if (stateData != null)
                    {
                        result.AddRange(GetAllViews(stateData));
                    }
                }
                else if (stateDataBase.StateKind == StateKind.ColorArrangement)
                {
                    var stateData = stateDataBase as IColorArrangementStateData;

                    if (stateData != null)
                    {
                        result.AddRange(GetAllViews(stateData));
                    }
                }
                else if (stateDataBase.StateKind == StateKind.ModuleArrangement)
                {
                    var stateData = stateDataBase as IModuleArrangementStateData;

                    if (stateData != null)
                    {
                        result.AddRange(GetAllViews(stateData));
                    }
                }

                // The comparison uses the Equals of each view's own state against the given state.
                result.AddRange(stateDataViewModels.Where(itm => itm.StateData != null && itm.StateData.Equals(stateDataBase)));
            }

            return result;
        }

        /// <summary>
        /// Collects line shape views by the shape behind their shape view model, and rasterform
        /// previews by the shape they were opened from, both by reference.
        /// </summary>
        public IEnumerable<IDocumentWindowViewModelBase> GetAllViews(ISingleShapeData singleShape)
        {
            var result = new List<IDocumentWindowViewModelBase>();
            result.AddRange(MainWindowViewModel.GetOpenDocumentWindowViewModels().OfType<DocumentWindowLineShapeViewViewModel>().Where(itm =>
            {
                return itm.SingleShapeDataViewModel.SingleShape == singleShape;
            }));

            result.AddRange(MainWindowViewModel.GetOpenDocumentWindowViewModels().OfType<DocumentWindowSingleShapeRasterformPreviewViewModel>().Where(itm => itm.OpenViewParameter.SourceSingleShapeData == singleShape));

            return result;
        }

        /// <summary>
        /// Layout and view configuration are produced entirely by the main window view model; the
        /// two methods below do the same.
        /// </summary>
        public XElement GetToolWindowLayout()
        {
            return MainWindowViewModel.GetToolWindowLayout();
        }

        public XElement GetCompleteLayout()
        {
            return MainWindowViewModel.GetCompleteLayout();
        }

        public XElement GetCurrentViewConfiguration()
        {
            return MainWindowViewModel.GetCurrentViewConfiguration();
        }

        /// <summary>
        /// Handlers are kept in the event store; they receive the main window view model as sender.
        /// </summary>
        public event EventHandler<EventArgs<IDocumentWindowViewModelBase>> CurrentDocumentChanged
        {
            add
            {
                currentViewChanged.Add(value);
            }

            remove
            {
                currentViewChanged.Remove(value);
            }
        }

        /// <summary>
        /// Raises CurrentDocumentChanged with the main window's current active document, which may
        /// be null.
        /// </summary>
        public void FireActiveDocumentChanged()
        {
            currentViewChanged.FireEvent(MainWindowViewModel, new EventArgs<IDocumentWindowViewModelBase>(MainWindowViewModel.CurrentActiveDocumentWindow));
        }

        /// <summary>
        /// Generic lookup by Equals for drawing views of type T, used here for technic views.
        /// Unlike GetAllViews for a state there is no key matching, so only views whose StateData
        /// equals the given state are returned. The single document content is added when it is a
        /// T.
        /// </summary>
        internal IEnumerable<T> GetViews<T>(IStateDataBase stateDataBase) where T : DocumentWindowDrawingViewViewModelBase
        {
            var result = new List<T>();

            if (stateDataBase != null)
            {
                var stateDataViewModels = MainWindowViewModel.GetOpenDocumentWindowViewModels().OfType<T>().Where(itm => itm.StateData != null).ToList();

                if (MainWindowViewModel.IsSingleDocumentApplication)
                {
                    var singleApplicationContent = MainWindowViewModel.GetSingleDocumentApplicationContent() as T;
                    if (singleApplicationContent != null)
                    {
                        stateDataViewModels.Add(singleApplicationContent);
                    }
                }

                result.AddRange(stateDataViewModels.Where(itm => itm.StateData != null && itm.StateData.Equals(stateDataBase)));
            }

            return result;
        }

        /// <summary>
        /// Carries the zoom, the centered needle and row, and the source state of the active
        /// pattern view over to a new expanded, partly expanded or technic view. When
        /// HasInformation is false, the other members hold only default values.
        /// </summary>
        internal struct SourceInformation
        {
            public bool HasInformation { get; set; }

            public double Zoom { get; set; }

            public ushort Needle { get; set; }

            public int Row { get; set; }

            public IStateDataBase SourceState { get; set; }
        }

        /// <summary>
        /// Gives an empty list when the parameter lacks pattern element data or a source shape, so
        /// OpenView then creates a preview.
        /// </summary>
        private IEnumerable<IDocumentWindowSingleShapeRasterformPreviewViewModel> GetAllRasterformPreviewViews(OpenRasterViewSingleShapeRasterformPreviewParameter rasterViewSingleShapeRasterformPreviewParameter)
        {
            var result = new List<IDocumentWindowSingleShapeRasterformPreviewViewModel>();

            if (rasterViewSingleShapeRasterformPreviewParameter.PatternElementData == null || rasterViewSingleShapeRasterformPreviewParameter.SourceSingleShapeData == null)
            {
                return result;
            }

            MainWindowViewModel.GetOpenDocumentWindowViewModels().OfType<IDocumentWindowSingleShapeRasterformPreviewViewModel>().ToList().ForEach(itm =>
            {
                if (itm.OpenViewParameter != null)
                {
                    // Only previews with a stored parameter are compared, and the comparison uses
                    // the Equals of the stored source shape.
                    if (itm.OpenViewParameter.SourceSingleShapeData.Equals(rasterViewSingleShapeRasterformPreviewParameter.SourceSingleShapeData))
                    {
                        result.Add(itm);
                    }
                }
            });

            return result;
        }

        /// <summary>
        /// Matches syntax editors by reference to the pattern data they were opened for.
        /// </summary>
        private IEnumerable<IDocumentWindowViewModelBase> GetAllSintralViews(ISinglePatternData singlePatternData)
        {
            var result = new List<IDocumentWindowViewModelBase>();
            result.AddRange(MainWindowViewModel.GetOpenDocumentWindowViewModels().OfType<DocumentWindowSyntaxEditorViewModel>().Where(itm =>
            {
                return itm.SinglePatternData == singlePatternData;
            }));

            return result;
        }

        /// <summary>
        /// Gives source information only when the active window is a pattern view of the same
        /// single pattern view model, no layout is loading, and the view has a drawing view and is
        /// initialized. The centered visible position is narrowed to a ushort needle and an int
        /// row. If any condition fails, HasInformation is false. Example: an active design view of
        /// the same pattern at zoom 2, centered on needle 120 and row 300, passes those values to
        /// the new view.
        /// </summary>
        private SourceInformation GetPossibleSourceInformation(ISinglePatternDataViewModel singlePatternViewModel)
        {
            var currentActiveDocumentWindow = MainWindowViewModel.CurrentActiveDocumentWindow as DocumentWindowPatternViewViewModel;

            if (currentActiveDocumentWindow != null && !MainWindowViewModel.IsLoadingLayout && currentActiveDocumentWindow.SinglePatternDataViewModel == singlePatternViewModel && currentActiveDocumentWindow.DrawingViewViewModelBase != null && currentActiveDocumentWindow.IsViewInitialized)
            {
                var centeredVisibleStateDataPositionIndex = currentActiveDocumentWindow.DrawingViewViewModelBase.GetCenteredVisibleStateDataPositionIndex();

                return new SourceInformation
                {
                    HasInformation = true,
                    Zoom = currentActiveDocumentWindow.DrawingViewViewModelBase.ZoomValue,
                    Needle = (ushort)centeredVisibleStateDataPositionIndex.X,
                    Row = (int)centeredVisibleStateDataPositionIndex.Y,
                    SourceState = currentActiveDocumentWindow.StateData
                };
            }

            return new SourceInformation
            {
                HasInformation = false
            };
        }

        /// <summary>
        /// Decides whether a newly created view floats. Nothing is done while the main window view
        /// is loading a layout, so restored placements stay as they are. Each known view type reads
        /// its own display option and hands it, together with the view's saved OpenFloating option,
        /// to SetOpenFloating. View types not listed here copy the request's OpenFloating.
        /// </summary>
        private void AssignViewOptions(DocumentWindowViewModelBase documentWindowViewModelBase, OpenViewParameterBase openViewParameter)
        {
            if (MainWindowBaseView.IsLoadingLayout)
            {
                return;
            }

            if (documentWindowViewModelBase is DocumentWindowYcViewViewModel documentWindowYcViewViewModel)
            {
                var displayOption = InterProcessData.GetDisplayOptionYarnCarrierView();

                var openFloatingByDefault = displayOption == "Float";
                SetOpenFloating(documentWindowYcViewViewModel, openFloatingByDefault, ((IViewOptionBaseViewModel)documentWindowYcViewViewModel.VmfYcViewOptionsViewModel).OpenFloating);

            }
            else if (documentWindowViewModelBase is DocumentWindowLineShapeViewViewModel documentWindowLineShapeViewViewModel)
            {
                var displayOption = InterProcessData.GetDisplayOptionWindowLineShapeEditor();

                var openFloatingByDefault = displayOption == "Float";
                SetOpenFloating(documentWindowLineShapeViewViewModel, openFloatingByDefault, ((IViewOptionBaseViewModel)documentWindowLineShapeViewViewModel.LineShapeViewOptionViewModel).OpenFloating);

            }
            else if (documentWindowViewModelBase is DocumentWindowFabricView2ExpandedViewModel documentWindowFabricView2ExpandedViewModel)
            {
                var displayOption = InterProcessData.GetDisplayOptionWindowFabricViewExpanded();

                var openFloatingByDefault = displayOption == "Float";
                SetOpenFloating(documentWindowFabricView2ExpandedViewModel, openFloatingByDefault, ((IViewOptionBaseViewModel)documentWindowFabricView2ExpandedViewModel.FabricViewOptionViewModel).OpenFloating);

            }
            else if (documentWindowViewModelBase is DocumentWindowFabricView2TechnicViewModel documentWindowFabricView2TechnicViewModel)
            {
                var displayOption = InterProcessData.GetDisplayOptionWindowFabricViewTechnic();

                var openFloatingByDefault = displayOption == "Float";
                SetOpenFloating(documentWindowFabricView2TechnicViewModel, openFloatingByDefault, ((IViewOptionBaseViewModel)documentWindowFabricView2TechnicViewModel.FabricViewOptionViewModel).OpenFloating);

            }
            else if (documentWindowViewModelBase is DocumentWindowDesignViewViewModel documentWindowDesignViewViewModel)
            {
                var displayOption = InterProcessData.GetDisplayOptionDocumentWindowRasterViewDesignState();

                var openFloatingByDefault = displayOption == "Float";
                // A missing options view model counts as not floating.
                SetOpenFloating(documentWindowDesignViewViewModel, openFloatingByDefault, documentWindowDesignViewViewModel.VmfDesignViewOptionsViewModel != null && ((IViewOptionBaseViewModel)documentWindowDesignViewViewModel.VmfDesignViewOptionsViewModel).OpenFloating);

            }
            else if (documentWindowViewModelBase is DocumentWindowDesignKwViewViewModel documentWindowDesignKwViewViewModel)
            {
                var displayOption = InterProcessData.GetDisplayOptionDocumentWindowRasterViewDesignKwState();

                var openFloatingByDefault = displayOption == "Float";
                SetOpenFloating(documentWindowDesignKwViewViewModel, openFloatingByDefault, documentWindowDesignKwViewViewModel.VmfDesignKwViewOptionsViewModel is { OpenFloating: true });

            }
            else if (documentWindowViewModelBase is DocumentWindowTechnicViewViewModel documentWindowTechnicViewViewModel)
            {
                var displayOption = InterProcessData.GetDisplayOptionDocumentWindowRasterViewTechnicState();

                var openFloatingByDefault = displayOption == "Float";
                SetOpenFloating(documentWindowTechnicViewViewModel, openFloatingByDefault, documentWindowTechnicViewViewModel.VmfRasterViewOptionsBaseViewModel is { OpenFloating: true });

            }
            else if (documentWindowViewModelBase is DocumentWindowExpandedViewViewModel documentWindowExpandedViewViewModel)
            {
                // An expanded view that remembers a last display container and is not set to float
                // keeps that placement, so no floating decision is made. When its saved option is
                // floating, the default is forced to true as well, so it floats on first and later
                // openings alike.
                if (documentWindowExpandedViewViewModel.VmfRasterViewOptionsBaseViewModel is { LastDisplayContainer: not null, OpenFloating: false })
                {
                    return;
                }

                var displayOption = InterProcessData.GetDisplayOptionDocumentWindowRasterViewExpandedState();

                var openFloatingByDefault = displayOption == "Float";

                var vmfRasterViewOptionsBaseViewModel = documentWindowExpandedViewViewModel.VmfRasterViewOptionsBaseViewModel;

                if (vmfRasterViewOptionsBaseViewModel is { OpenFloating: true })
                {
                    openFloatingByDefault = true;
                }

                SetOpenFloating(documentWindowExpandedViewViewModel, openFloatingByDefault, vmfRasterViewOptionsBaseViewModel is { OpenFloating: true });

            }
            else if (documentWindowViewModelBase is DocumentWindowPartlyExpandedViewViewModel documentWindowPartlyExpandedViewViewModel)
            {
                var displayOption = InterProcessData.GetDisplayOptionDocumentWindowRasterViewExpandedState();

                var openFloatingByDefault = displayOption == "Float";
                SetOpenFloating(documentWindowPartlyExpandedViewViewModel, openFloatingByDefault, documentWindowPartlyExpandedViewViewModel.VmfRasterViewOptionsBaseViewModel is { OpenFloating: true });

            }
            else if (documentWindowViewModelBase is DocumentWindowModuleViewViewModel documentWindowModuleViewViewModel)
            {
                // Module, color arrangement and module arrangement views are left alone in a
                // single document application and when CreateView gave them the floating group
                // name. Otherwise their own display options apply.
                if (MainWindowViewModel.IsSingleDocumentApplication)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(documentWindowViewModelBase.WindowGroupName))
                {
                    return;
                }

                var displayOption = InterProcessData.GetDisplayOptionKnittingElementView();
                SetOpenFloating(documentWindowModuleViewViewModel, displayOption == "Float", documentWindowModuleViewViewModel.VmfRasterViewOptionsBaseViewModel is { OpenFloating: true });


            }
            else if (documentWindowViewModelBase is DocumentWindowCaViewViewModel documentWindowCaViewViewModel)
            {
                if (MainWindowViewModel.IsSingleDocumentApplication)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(documentWindowViewModelBase.WindowGroupName))
                {
                    return;
                }

                var displayOption = InterProcessData.GetDisplayOptionColorArrangeElementView();
                SetOpenFloating(documentWindowCaViewViewModel, displayOption == "Float", documentWindowCaViewViewModel.VmfRasterViewOptionsBaseViewModel is { OpenFloating: true });

            }
            else if (documentWindowViewModelBase is DocumentWindowMaViewViewModel documentWindowMaViewViewModel)
            {
                if (MainWindowViewModel.IsSingleDocumentApplication)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(documentWindowViewModelBase.WindowGroupName))
                {
                    return;
                }

                var displayOption = InterProcessData.GetDisplayOptionKnittingArrangeElementView();
                SetOpenFloating(documentWindowMaViewViewModel, displayOption == "Float", documentWindowMaViewViewModel.VmfRasterViewOptionsBaseViewModel is { OpenFloating: true });
            }
            else if (documentWindowViewModelBase is DocumentWindowPatternElementViewViewModel documentWindowPatternElementViewViewModel)
            {
                // Pattern element and jacquard views skip this step only in a single document
                // application.
                if (MainWindowViewModel.IsSingleDocumentApplication)
                {
                    return;
                }

                var displayOption = InterProcessData.GetDisplayOptionPatternElementView();
                SetOpenFloating(documentWindowViewModelBase, displayOption == "Float", documentWindowPatternElementViewViewModel.VmfRasterViewOptionsBaseViewModel is { OpenFloating: true });
            }
            else if (documentWindowViewModelBase is DocumentWindowJacquardViewViewModel documentWindowJacquardViewViewModel)
            {
                if (MainWindowViewModel.IsSingleDocumentApplication)
                {
                    return;
                }

                var displayOption = InterProcessData.GetDisplayOptionJacquardView();
                SetOpenFloating(documentWindowViewModelBase, displayOption == "Float", documentWindowJacquardViewViewModel.VmfRasterViewOptionsBaseViewModel is { OpenFloating: true });
            }
            else if (documentWindowViewModelBase is DocumentWindowSingleShapeRasterformPreviewViewModel documentWindowSingleShapeRasterformPreviewViewModel)
            {
                // Rasterform previews reuse the pattern element display option.
                var displayOption = InterProcessData.GetDisplayOptionPatternElementView();

                SetOpenFloating(documentWindowViewModelBase, displayOption == "Float", documentWindowSingleShapeRasterformPreviewViewModel.VmfRasterViewOptionsBaseViewModel is { OpenFloating: true });

            }
            else if (documentWindowViewModelBase is DocumentWindowSyntaxEditorViewModel documentWindowSyntaxEditorViewModel)
            {
                var displayOption = InterProcessData.GetDisplayOptionWindowSyntaxEditor();

                var openFloatingByDefault = displayOption == "Float";
                // The saved option is passed as false, so the syntax editor floats only on a first
                // opening whose display option says so.
                SetOpenFloating(documentWindowSyntaxEditorViewModel, openFloatingByDefault, false);
            }
            else
            {
                // View types with no entry above take the request's OpenFloating, which CreateView
                // has also copied.
                documentWindowViewModelBase.OpenFloating = openViewParameter.OpenFloating;
            }
        }

        /// <summary>
        /// On the first opening of a view the display option decides, and on later openings the
        /// view's saved option does. It only switches floating on; a false value leaves IsFloating
        /// and OpenFloating as CreateView set them. Example: a display option of "Float" with a
        /// saved option of false floats a first opening but not a reopening. The view's
        /// OpenViewParameter is read here, so it must already be set.
        /// </summary>
        void SetOpenFloating(DocumentWindowViewModelBase documentWindowViewModelBase, bool openFloatingByDefault, bool openFloatingOption)
        {
            if (documentWindowViewModelBase.OpenViewParameter.IsInitialOpening)
            {
                if (openFloatingByDefault)
                {
                    documentWindowViewModelBase.IsFloating = true;
                    documentWindowViewModelBase.OpenFloating = true;
                }
            }
            else
            {
                if (openFloatingOption)
                {
                    documentWindowViewModelBase.IsFloating = true;
                    documentWindowViewModelBase.OpenFloating = true;
                }
            }
        }

        /// <summary>
        /// Shows a translated message box and gives null when the graphics check fails. Expanded
        /// state parameters give an expanded fabric view and technic state parameters a technic
        /// one. Any other fabric parameter gives null, so CreateView returns null.
        /// </summary>
        private DocumentWindowFabricViewViewModelBase CreateFabricView(OpenFabricViewParameterBase openFabricViewParameter)
        {
            if (!DependencyInjectionFactory.GetInstance<IFabricViewCheck>().Verify())
            {
                PhxMessageBox.Show(MainWindowViewModel.Translation["FabricViewNotSupportedByGraphicBoardMessage"].ToString());

                return null;
            }

            var expandedStateParameter = openFabricViewParameter as OpenFabricViewExpandedStateParameter;

            if (expandedStateParameter != null)
            {
                return new DocumentWindowFabricViewExpandedViewModel(MainWindowViewModel, expandedStateParameter);
            }

            var openFabricViewTechnicParameter = openFabricViewParameter as OpenFabricViewTechnicStateParameter;

            if (openFabricViewTechnicParameter != null)
            {
                return new DocumentWindowFabricViewTechnicViewModel(MainWindowViewModel, openFabricViewTechnicParameter);
            }

            return null;
        }

        /// <summary>
        /// Needs a single pattern view model. When the fabric 2 check fails, VerifyAndFailMessage
        /// handles the report, and a progress bar dialog that is still open is closed before null
        /// is returned. Expanded, technic and predefined distortion parameters are tried in that
        /// order.
        /// </summary>
        private DocumentWindowViewModelBase CreateFabricView2(OpenFabricView2ParameterBase openFabricViewParameter)
        {
            if (openFabricViewParameter.SinglePatternDataViewModel == null)
            {
                return null;
            }

            if (!FabricView2Check.VerifyAndFailMessage())
            {
                if (DependencyInjectionFactory.GetInstance<IApplicationService>().DialogContainerService.ProcessProgressBarDialogService.IsDialogOpen(out IProcessProgressBarDialog openDialog))
                {
                    openDialog.Close();
                }

                return null;
            }

            var openFabricViewExpandedStateParameter = openFabricViewParameter as OpenFabricView2ExpandedStateParameter;
            var openFabricView2TechnicStateParameter = openFabricViewParameter as OpenFabricView2TechnicStateParameter;
            var openFabricViewPredefinedDistortionModeParameter = openFabricViewParameter as OpenFabricViewPredefinedDistortionModeParameter;

            if (openFabricViewExpandedStateParameter != null)
            {
                return new DocumentWindowFabricView2ExpandedViewModel(MainWindowViewModel, openFabricViewExpandedStateParameter);
            }

            if (openFabricView2TechnicStateParameter != null)
            {
                var technicStateData = openFabricViewParameter.SinglePatternDataViewModel.TechnicState;

                // The technic state's content is loaded first if it is not loaded yet, so the
                // technic fabric view is built on loaded content.
                if (technicStateData != null && !technicStateData.IsContentLoaded)
                {
                    openFabricViewParameter.SinglePatternDataViewModel.TechnicState.LoadContent();
                }

                return new DocumentWindowFabricView2TechnicViewModel(MainWindowViewModel, openFabricView2TechnicStateParameter);
            }

            if (openFabricViewPredefinedDistortionModeParameter != null)
            {
                return new DocumentWindowFabricViewPredefinedDistortionViewModel(MainWindowViewModel, openFabricViewPredefinedDistortionModeParameter);
            }

            return null;
        }

        private DocumentWindowGradingViewViewModel CreateGradingView(OpenGradingViewParameter openGradingViewParameter)
        {
            return new DocumentWindowGradingViewViewModel(MainWindowViewModel, openGradingViewParameter);
        }

        /// <summary>
        /// The shape's Id is copied to the parameter before construction, so the parameter carries
        /// the shape's id along with it.
        /// </summary>
        private DocumentWindowLineShapeViewViewModel CreateLineShapeView(OpenLineShapeViewParameter openLineShapeViewParameter)
        {
            openLineShapeViewParameter.SingleShapeGuid = openLineShapeViewParameter.SingleShapeData.Id;
            return new DocumentWindowLineShapeViewViewModel(MainWindowViewModel, openLineShapeViewParameter);
        }

        /// <summary>
        /// Gives null when the arrangement is already open in a raster view. Otherwise an
        /// arrangement view model already in edit mode is preferred, and only when there is none is
        /// an unmanaged one created. If that also fails, the result is null.
        /// </summary>
        private DocumentWindowCaViewViewModel CreateRasterViewColorArrangeElementView(OpenRasterViewCaParameter openRasterViewCaParameter)
        {
            if (openRasterViewCaParameter.ColorArrangementLocalViewModel is { IsOpenInRasterView: true })
            {
                return null;
            }

            var colorArrangementEditModeViewModel =
                MainWindowViewModel.PatternProjectDataViewModel.ColorArrangementCollectionViewModel.GetColorArrangementLocalInEditModeViewModel(openRasterViewCaParameter.StateData.ColorArrangement);

            if (colorArrangementEditModeViewModel != null)
            {
                return new DocumentWindowCaViewViewModel(MainWindowViewModel, openRasterViewCaParameter, colorArrangementEditModeViewModel);
            }

            var colorArrangementUnmanaged = MainWindowViewModel.PatternProjectDataViewModel.ColorArrangementCollectionViewModel.CreateColorArrangementUnmanagedViewModel(openRasterViewCaParameter.StateData.ColorArrangement);

            if (colorArrangementUnmanaged != null)
            {
                return new DocumentWindowCaViewViewModel(MainWindowViewModel, openRasterViewCaParameter, colorArrangementUnmanaged);
            }

            return null;
        }

        /// <summary>
        /// Same preference as for color arrangements: refuse when the arrangement is already open
        /// in a raster view, then use edit mode, then unmanaged, else null.
        /// </summary>
        private DocumentWindowMaViewViewModel CreateRasterViewKnittingArrangeElementView(OpenRasterViewMaParameter openRasterViewMaParameter)
        {
            if (openRasterViewMaParameter.ModuleArrangementLocalViewModel is { IsOpenInRasterView: true })
            {
                return null;
            }

            var moduleArrangementEditModeViewModel =
                MainWindowViewModel.PatternProjectDataViewModel.ModuleArrangementCollectionViewModel.GetModuleArrangementLocalInEditModeViewModel(openRasterViewMaParameter.StateData.ModuleArrangement);

            if (moduleArrangementEditModeViewModel == null)
            {
                moduleArrangementEditModeViewModel = MainWindowViewModel.PatternProjectDataViewModel.ModuleArrangementCollectionViewModel.CreateModuleArrangementUnmanagedViewModel(openRasterViewMaParameter.StateData.ModuleArrangement);
            }

            if (moduleArrangementEditModeViewModel == null)
            {
                return null;
            }

            return new DocumentWindowMaViewViewModel(MainWindowViewModel, openRasterViewMaParameter, moduleArrangementEditModeViewModel);
        }

        /// <summary>
        /// Needs a module view model that is not already open in a raster view, and knitting
        /// element raster options from the file options. The module view model in edit mode is
        /// preferred over a new unmanaged one.
        /// </summary>
        private DocumentWindowModuleViewViewModel CreateRasterViewModuleView(OpenRasterViewKnittingElementParameter openRasterViewKnittingElementParameter)
        {
            if (openRasterViewKnittingElementParameter.ModuleViewModelBase == null || openRasterViewKnittingElementParameter.ModuleViewModelBase.IsOpenInRasterView)
            {
                return null;
            }

            var vmfRasterViewOptionsViewModel =
                MainWindowViewModel.FileOptionViewModel.GetRasterViewKnittingElementOptionViewModel(openRasterViewKnittingElementParameter);

            if (vmfRasterViewOptionsViewModel == null)
            {
                return null;
            }

            var moduleEditModeViewModel =
                MainWindowViewModel.PatternProjectDataViewModel.ModuleCollectionViewModel.GetModuleLocalInEditModeViewModel(openRasterViewKnittingElementParameter.StateData.Module);

            if (moduleEditModeViewModel == null)
            {
                moduleEditModeViewModel = MainWindowViewModel.PatternProjectDataViewModel.ModuleCollectionViewModel.CreateModuleUmanangedViewModel(openRasterViewKnittingElementParameter.StateData.Module);
            }

            if (moduleEditModeViewModel == null)
            {
                return null;
            }

            var knittingElementType = openRasterViewKnittingElementParameter.ModuleViewModelBase.ModuleType;

            // Only StartElement has a case: it switches the row filter on with technic rows shown
            // and design rows hidden. Every other module type keeps the options as the file
            // options returned them.
            switch (knittingElementType)
            {
                case ModuleTypes.StartElement:
                // case ModuleTypes.End: (other version)
                // case ModuleTypes.KnittingElementSwitch: (other version)
                {
                    vmfRasterViewOptionsViewModel.VmfKnittingElementFilterOptionViewModel.IsFilterActive = true;
                    vmfRasterViewOptionsViewModel.VmfKnittingElementFilterOptionViewModel.ShowDesignRows = false;
                    vmfRasterViewOptionsViewModel.VmfKnittingElementFilterOptionViewModel.ShowTechnicRows = true;
                    break;
                }
            }

            return new DocumentWindowModuleViewViewModel(MainWindowViewModel, openRasterViewKnittingElementParameter, moduleEditModeViewModel, vmfRasterViewOptionsViewModel);
        }

        /// <summary>
        /// Always builds a new unmanaged pattern element view model, even when one in edit mode
        /// exists, and does not check whether the element is already open in a raster view.
        /// </summary>
        private DocumentWindowSearchAndReplacePatternElementViewViewModel CreateSearchAndReplaceRasterViewPatternElementView(OpenSearchAndReplaceRasterViewPatternElementParameter openSearchAndReplaceRasterViewPatternElementParameter)
        {
            var patternElementLocalTemporaryViewModel = MainWindowViewModel.PatternProjectDataViewModel.PatternElementCollectionViewModel.CreatePatternElementUnmanagedViewModel(openSearchAndReplaceRasterViewPatternElementParameter.StateData.PatternElement);

            return new DocumentWindowSearchAndReplacePatternElementViewViewModel(MainWindowViewModel, openSearchAndReplaceRasterViewPatternElementParameter, patternElementLocalTemporaryViewModel);
        }

        /// <summary>
        /// Same preference as for arrangements: refuse when the local view model is open in a
        /// raster view, then use edit mode, then unmanaged, else null.
        /// </summary>
        private DocumentWindowPatternElementViewViewModel CreateRasterViewPatternElementView(OpenRasterViewPatternElementParameter openRasterViewPatternElementParameter)
        {
            if (openRasterViewPatternElementParameter.PatternElementLocalViewModel is { IsOpenInRasterView: true })
            {
                return null;
            }

            var patternElementEditModeViewModel =
                MainWindowViewModel.PatternProjectDataViewModel.PatternElementCollectionViewModel.GetPatternElementInEditModeViewModel(openRasterViewPatternElementParameter.StateData.PatternElement);

            if (patternElementEditModeViewModel != null)
            {
                return new DocumentWindowPatternElementViewViewModel(MainWindowViewModel, openRasterViewPatternElementParameter, patternElementEditModeViewModel);
            }

            var patternElementUnmanaged = MainWindowViewModel.PatternProjectDataViewModel.PatternElementCollectionViewModel.CreatePatternElementUnmanagedViewModel(openRasterViewPatternElementParameter.StateData.PatternElement);
            if (patternElementUnmanaged != null)
            {
                return new DocumentWindowPatternElementViewViewModel(MainWindowViewModel, openRasterViewPatternElementParameter, patternElementUnmanaged);
            }

            return null;
        }

        /// <summary>
        /// Same steps as the pattern element view method, for the rasterform parameter and view
        /// type.
        /// </summary>
        private DocumentWindowPatternElementRasterformViewViewModel CreateRasterViewPatternElementRasterFormView(OpenRasterViewPatternElementRasterformParameter openRasterViewPatternElementParameter)
        {
            if (openRasterViewPatternElementParameter.PatternElementLocalViewModel is { IsOpenInRasterView: true })
            {
                return null;
            }

            var patternElementEditModeViewModel =
                MainWindowViewModel.PatternProjectDataViewModel.PatternElementCollectionViewModel.GetPatternElementInEditModeViewModel(openRasterViewPatternElementParameter.StateData.PatternElement);

            if (patternElementEditModeViewModel != null)
            {
                return new DocumentWindowPatternElementRasterformViewViewModel(MainWindowViewModel, openRasterViewPatternElementParameter, patternElementEditModeViewModel);
            }

            var patternElementUnmanaged = MainWindowViewModel.PatternProjectDataViewModel.PatternElementCollectionViewModel.CreatePatternElementUnmanagedViewModel(openRasterViewPatternElementParameter.StateData.PatternElement);
            if (patternElementUnmanaged != null)
            {
                return new DocumentWindowPatternElementRasterformViewViewModel(MainWindowViewModel, openRasterViewPatternElementParameter, patternElementUnmanaged);
            }

            return null;
        }

        /// <summary>
        /// Needs a jacquard pattern element. An unmanaged view model is created, and the view is
        /// refused when that view model reports being open in a raster view. A null unmanaged view
        /// model is still handed to the new view.
        /// </summary>
        private DocumentWindowJacquardViewViewModel CreateRasterViewJacquardView(OpenRasterViewJacquardParameter openRasterViewJacquardParameter)
        {
            if (openRasterViewJacquardParameter.McJacquardPatternElement == null)
            {
                return null;
            }

            var patternElementMcJacquardUnmanaged = MainWindowViewModel.PatternProjectDataViewModel.PatternElementCollectionViewModel.CreatePatternElementMcJacquardUnmanagedViewModel(openRasterViewJacquardParameter.McJacquardPatternElement);
            if (patternElementMcJacquardUnmanaged != null && patternElementMcJacquardUnmanaged.IsOpenInRasterView)
            {
                return null;
            }

            return new DocumentWindowJacquardViewViewModel(MainWindowViewModel, openRasterViewJacquardParameter, patternElementMcJacquardUnmanaged);
        }

        /// <summary>
        /// Previews always get a new unmanaged pattern element view model for the parameter's
        /// state.
        /// </summary>
        private DocumentWindowSingleShapeRasterformPreviewViewModel CreateRasterViewRasterformPreviewView(OpenRasterViewSingleShapeRasterformPreviewParameter openRasterViewRasterformPreviewParameter)
        {
            var patternElementUnmanaged = MainWindowViewModel.PatternProjectDataViewModel.PatternElementCollectionViewModel.CreatePatternElementUnmanagedViewModel(openRasterViewRasterformPreviewParameter.StateData.PatternElement);

            return new DocumentWindowSingleShapeRasterformPreviewViewModel(MainWindowViewModel, openRasterViewRasterformPreviewParameter, patternElementUnmanaged);
        }

        private DocumentWindowPatternViewViewModel CreateRasterViewSinglePatternDesignView(OpenRasterViewSinglePatternDesignViewParameter openRasterViewSinglePatternDesignViewParameter)
        {
            return new DocumentWindowDesignViewViewModel(MainWindowViewModel, openRasterViewSinglePatternDesignViewParameter);
        }

        /// <summary>
        /// CreateView chooses between this and the plain design view by the state's IsStateKw.
        /// </summary>
        private DocumentWindowPatternViewViewModel CreateRasterViewSinglePatternDesignKwView(OpenRasterViewSinglePatternDesignViewParameter openRasterViewSinglePatternDesignViewParameter)
        {
            return new DocumentWindowDesignKwViewViewModel(MainWindowViewModel, openRasterViewSinglePatternDesignViewParameter);
        }

        /// <summary>
        /// The source information lets the new expanded view take over the zoom and position of the
        /// pattern's active view; the partly expanded and technic methods below do the same.
        /// </summary>
        private DocumentWindowPatternViewViewModel CreateRasterViewSinglePatternExpandedView(OpenRasterViewSinglePatternExpandedViewParameter openRasterViewSinglePatternExpandedViewParameter)
        {
            var information = GetPossibleSourceInformation(openRasterViewSinglePatternExpandedViewParameter.SinglePatternDataViewModel);

            return new DocumentWindowExpandedViewViewModel(MainWindowViewModel, openRasterViewSinglePatternExpandedViewParameter, information);
        }

        private DocumentWindowPatternViewViewModel CreateRasterViewSinglePatternPartlyExpandedView(OpenRasterViewSinglePatternPartlyExpandedViewParameter openRasterViewSinglePatternPartlyExpandedViewParameter)
        {
            var information = GetPossibleSourceInformation(openRasterViewSinglePatternPartlyExpandedViewParameter.SinglePatternDataViewModel);

            return new DocumentWindowPartlyExpandedViewViewModel(MainWindowViewModel, openRasterViewSinglePatternPartlyExpandedViewParameter, information);
        }

        private DocumentWindowPatternViewViewModel CreateRasterViewSinglePatternTechnicView(OpenRasterViewSinglePatternTechnicViewParameter openRasterViewSinglePatternTechnicViewParameter)
        {
            var information = GetPossibleSourceInformation(openRasterViewSinglePatternTechnicViewParameter.SinglePatternDataViewModel);

            return new DocumentWindowTechnicViewViewModel(MainWindowViewModel, openRasterViewSinglePatternTechnicViewParameter, information);
        }

        /// <summary>
        /// Expanded and technic stitch notation parameters map to their views; any other parameter
        /// gives null.
        /// </summary>
        private DocumentWindowStitchNotationViewViewModelBase CreateStitchNotationView(OpenStitchNotationViewParameterBase openStitchNotationViewParameter)
        {
            var openStitchNotationViewExpandedStateParameter = openStitchNotationViewParameter as OpenStitchNotationViewExpandedStateParameter;

            if (openStitchNotationViewExpandedStateParameter != null)
            {
                return new DocumentWindowStitchNotationViewExpandedViewModel(MainWindowViewModel, openStitchNotationViewExpandedStateParameter);
            }

            var openStitchNotationViewTechnicStateParameter = openStitchNotationViewParameter as OpenStitchNotationViewTechnicStateParameter;

            if (openStitchNotationViewTechnicStateParameter != null)
            {
                return new DocumentWindowStitchNotationViewTechnicViewModel(MainWindowViewModel, openStitchNotationViewTechnicStateParameter);
            }

            return null;
        }

        private DocumentWindowSyntaxEditorViewModel CreateSyntaxEditorView(OpenSyntaxEditorViewParameter openSyntaxEditorViewParameter)
        {
            return new DocumentWindowSyntaxEditorViewModel(MainWindowViewModel, openSyntaxEditorViewParameter);
        }

        /// <summary>
        /// Parameters that carry no state data can always create a view; state data parameters need
        /// a StateData.
        /// </summary>
        private bool CanCreateView(OpenViewParameterBase openViewParameter)
        {
            if (!(openViewParameter is OpenStateDataViewParameterBase stateDataViewParameterBase))
            {
                return true;
            }

            if (stateDataViewParameterBase.StateData == null)
            {
                return false;
            }

            if (false /* other version: MainWindowViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.CapCollar (no such project kind here) */ && stateDataViewParameterBase is OpenRasterViewKnittingElementParameter)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds, registers and opens a new view. The serialization id is ensured before the
        /// factory runs, and IsInitialOpening is taken from the file options so SetOpenFloating can
        /// later tell a first opening from a repeated one. A factory that returns null, for example
        /// for an element already open in a raster view, ends the call with null and nothing
        /// registered.
        /// </summary>
        private IDocumentWindowViewModelBase CreateView(OpenViewParameterBase openViewParameter)
        {
            if (!CanCreateView(openViewParameter))
            {
                return null;
            }

            DocumentWindowViewModelBase viewModel = null;

            // A new id is generated only when none was given, so a stored parameter that is opened
            // again keeps its id.
            if (openViewParameter.SerializationId == Guid.Empty)
            {
                openViewParameter.SerializationId = Guid.NewGuid();
            }

            openViewParameter.IsInitialOpening = MainWindowViewModel.FileOptionViewModel.IsInitialOpening(openViewParameter);

            var stateDataViewParameterBase = openViewParameter as OpenStateDataViewParameterBase;

            if (stateDataViewParameterBase != null)
            {
                // StateData is non null here because CanCreateView has rejected the null case.
                stateDataViewParameterBase.SerializationStateId = stateDataViewParameterBase.StateData.Id;
            }

            // As in OpenView, the casts are tested in the order below, and the first non null one
            // decides the factory.
            var ycViewParameter = openViewParameter as OpenYarnCarrierViewParameter;
            var openTestFabricViewParameter = openViewParameter as OpenTestFabricViewParameter;
            var graphViewParameter = openViewParameter as OpenLineShapeViewParameter;
            var stitchNotationViewParameter = openViewParameter as OpenStitchNotationViewParameterBase;
            var fabricViewParameter = openViewParameter as OpenFabricViewParameterBase;
            var fabricView2Parameter = openViewParameter as OpenFabricView2ParameterBase;
            var gradingViewParameter = openViewParameter as OpenGradingViewParameter;
            var rasterViewSinglePatternDesignViewParameter = openViewParameter as OpenRasterViewSinglePatternDesignViewParameter;
            var rasterViewSinglePatternExpandedViewParameter = openViewParameter as OpenRasterViewSinglePatternExpandedViewParameter;
            var rasterViewSinglePatternPartlyExpandedViewParameter = openViewParameter as OpenRasterViewSinglePatternPartlyExpandedViewParameter;
            var rasterViewSinglePatternTechnicViewParameter = openViewParameter as OpenRasterViewSinglePatternTechnicViewParameter;
            var rasterViewModuleParameter = openViewParameter as OpenRasterViewKnittingElementParameter;
            var rasterViewPatternElementParameter = openViewParameter as OpenRasterViewPatternElementParameter;
            var rasterViewPatternElementRasterformParameter = openViewParameter as OpenRasterViewPatternElementRasterformParameter;
            var rasterViewSearchAndReplacePatternElementParameter = openViewParameter as OpenSearchAndReplaceRasterViewPatternElementParameter;
            var rasterViewJacquardParameter = openViewParameter as OpenRasterViewJacquardParameter;
            var rasterViewRasterformPreviewParameter = openViewParameter as OpenRasterViewSingleShapeRasterformPreviewParameter;
            var rasterViewCaParameter = openViewParameter as OpenRasterViewCaParameter;
            var rasterViewMaParameter = openViewParameter as OpenRasterViewMaParameter;
            var openSyntaxEditorViewParameter = openViewParameter as OpenSyntaxEditorViewParameter;
            var openYcDebugViewParameter = openViewParameter as OpenYcDebugViewParameter;

            if (ycViewParameter != null)
            {
                viewModel = CreateYcView(ycViewParameter);
            }
            else if (openTestFabricViewParameter != null)
            {
                viewModel = new DocumentWindowTestFabricViewViewModel(MainWindowViewModel, openTestFabricViewParameter);
            }
            else if (graphViewParameter != null)
            {
                viewModel = CreateLineShapeView(graphViewParameter);
            }
            else if (stitchNotationViewParameter != null)
            {
                viewModel = CreateStitchNotationView(stitchNotationViewParameter);
            }
            else if (fabricViewParameter != null)
            {
                viewModel = CreateFabricView(fabricViewParameter);
            }
            else if (fabricView2Parameter != null)
            {
                viewModel = CreateFabricView2(fabricView2Parameter);
            }
            else if (gradingViewParameter != null)
            {
                viewModel = CreateGradingView(gradingViewParameter);
                // Set only for the grading view; other views keep the CanClose value their
                // constructor gives them.
                viewModel.CanClose = false;
            }
            else if (rasterViewSinglePatternDesignViewParameter != null)
            {
                viewModel = rasterViewSinglePatternDesignViewParameter.StateData.IsStateKw
                    ? CreateRasterViewSinglePatternDesignKwView(rasterViewSinglePatternDesignViewParameter)
                    : CreateRasterViewSinglePatternDesignView(rasterViewSinglePatternDesignViewParameter);
            }
            else if (rasterViewSinglePatternExpandedViewParameter != null)
            {
                viewModel = CreateRasterViewSinglePatternExpandedView(rasterViewSinglePatternExpandedViewParameter);
            }
            else if (rasterViewSinglePatternPartlyExpandedViewParameter != null)
            {
                viewModel = CreateRasterViewSinglePatternPartlyExpandedView(rasterViewSinglePatternPartlyExpandedViewParameter);
            }
            else if (rasterViewSinglePatternTechnicViewParameter != null)
            {
                viewModel = CreateRasterViewSinglePatternTechnicView(rasterViewSinglePatternTechnicViewParameter);
            }
            else if (rasterViewModuleParameter != null)
            {
                viewModel = CreateRasterViewModuleView(rasterViewModuleParameter);

                // Module, color arrangement and module arrangement views requested as floating
                // join the shared group, which makes AssignViewOptions leave their floating choice
                // alone.
                if (openViewParameter.OpenFloating && viewModel != null)
                {
                    viewModel.WindowGroupName = caMaKeGroupName;
                }
            }
            else if (rasterViewPatternElementParameter != null)
            {
                viewModel = CreateRasterViewPatternElementView(rasterViewPatternElementParameter);
            }
            else if (rasterViewPatternElementRasterformParameter != null)
            {
                viewModel = CreateRasterViewPatternElementRasterFormView(rasterViewPatternElementRasterformParameter);
            }
            else if (rasterViewSearchAndReplacePatternElementParameter != null)
            {
                viewModel = CreateSearchAndReplaceRasterViewPatternElementView(rasterViewSearchAndReplacePatternElementParameter);
            }
            else if (rasterViewJacquardParameter != null)
            {
                viewModel = CreateRasterViewJacquardView(rasterViewJacquardParameter);
            }
            else if (rasterViewRasterformPreviewParameter != null)
            {
                viewModel = CreateRasterViewRasterformPreviewView(rasterViewRasterformPreviewParameter);
            }
            else if (rasterViewCaParameter != null)
            {
                viewModel = CreateRasterViewColorArrangeElementView(rasterViewCaParameter);

                if (openViewParameter.OpenFloating && viewModel != null)
                {
                    viewModel.WindowGroupName = caMaKeGroupName;
                }
            }
            else if (rasterViewMaParameter != null)
            {
                viewModel = CreateRasterViewKnittingArrangeElementView(rasterViewMaParameter);

                if (openViewParameter.OpenFloating && viewModel != null)
                {
                    viewModel.WindowGroupName = caMaKeGroupName;
                }
            }
            else if (openSyntaxEditorViewParameter != null)
            {
                viewModel = CreateSyntaxEditorView(openSyntaxEditorViewParameter);
            }
            else if (openYcDebugViewParameter != null)
            {
                viewModel = CreateYcDebugView(openYcDebugViewParameter);
            }

            if (viewModel == null)
            {
                return null;
            }

            // Views whose constructor set a floating size keep it; an empty size defaults to 480
            // by 320.
            if (viewModel.InitialFloatingSize.IsEmpty)
            {
                viewModel.InitialFloatingSize = new System.Windows.Size(480, 320);
            }

            viewModel.OpenViewParameter = openViewParameter;
            // After these steps the view and its parameter carry the same serialization id; for
            // yarn carrier views that is the order's id set by CreateYcView.
            viewModel.SerializationId = openViewParameter.SerializationId == Guid.Empty ? Guid.NewGuid() : openViewParameter.SerializationId;
            viewModel.OpenViewParameter = openViewParameter;
            viewModel.OpenViewParameter.SerializationId = viewModel.SerializationId;
            viewModel.OpenFloating = openViewParameter.OpenFloating;

            // In a single document application only floating views are added to the main window's
            // items, and they are locked against attaching, docking and tab dragging; non floating
            // views are not added. Otherwise every view is added.
            if (MainWindowViewModel.IsSingleDocumentApplication)
            {
                if (viewModel.OpenFloating)
                {
                    viewModel.CanAttach = false;
                    viewModel.CanDock = false;
                    viewModel.CanDragTab = false;

                    MainWindowViewModel.DocumentWindowItems.Add(viewModel);
                }
            }
            else
            {
                MainWindowViewModel.DocumentWindowItems.Add(viewModel);
            }

            // Runs after OpenViewParameter and WindowGroupName are set, because SetOpenFloating
            // reads IsInitialOpening from the parameter and the module and arrangement branches
            // check the group name.
            AssignViewOptions(viewModel, openViewParameter);

            // Opened and activated last, once floating has been decided.
            viewModel.IsOpen = true;
            viewModel.IsActive = true;

            return viewModel;
        }

        private DocumentWindowViewModelBase CreateYcDebugView(OpenYcDebugViewParameter openYcViewParameter)
        {
            return new DocumentWindowYcDebugViewViewModel(MainWindowViewModel, openYcViewParameter);
        }

        /// <summary>
        /// Only a pattern main window with a current yarn carrier definition and an order can host
        /// the view. The serialization id is replaced by the order's id, so the view's id follows
        /// its order rather than the id CreateView generated.
        /// </summary>
        private DocumentWindowViewModelBase CreateYcView(OpenYarnCarrierViewParameter openYcViewParameter)
        {
            var mainWindowPatternViewModelBase = MainWindowViewModel as MainWindowPatternViewModelBase;
            if (mainWindowPatternViewModelBase == null ||
                openYcViewParameter.OrderDataViewModel == null ||
                mainWindowPatternViewModelBase.CurrentYarnCarrierDefinitionViewModel == null)
            {
                return null;
            }

            openYcViewParameter.SerializationId = openYcViewParameter.OrderDataViewModel.Id;
            return new DocumentWindowYcViewViewModel(mainWindowPatternViewModelBase, openYcViewParameter);
        }
    }
}
