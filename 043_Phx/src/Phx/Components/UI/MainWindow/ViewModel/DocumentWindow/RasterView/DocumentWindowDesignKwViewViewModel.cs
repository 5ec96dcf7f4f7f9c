/*
 * Hosts the design Kw raster view of one pattern as a document window and keeps its dock layout of
 * inner tool windows in a per-pattern options object. The constructor takes the options from the
 * main window's file options, builds the content view model, adds the form border color and form
 * marks tables, and adds one shape table per pending form. When no stored layout exists, it builds
 * a default layout. A change to the pending form collection asks listeners to save the layout,
 * adds or removes shape tables, rewrites the stored layout, and then asks listeners to reload it.
 * The inactive and active transitions tear down and rebuild the content view model, while the
 * options and the layout stored in them stay in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.Manager;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.V222;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.MainWindow.ViewModel;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.VmControls.Common.Tables.FormBorderColor;
using Phx.Components.UI.VmControls.Common.Tables.FormMarks;
using Phx.Components.UI.VmControls.Shape.ShapeEditorTable;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.Option.ViewOption;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.PendingForm;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Extensions;
using static Phx.Components.UI.MainWindow.View.MainWindow.MainWindowBaseView;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;

/// <summary>
/// Acts as a layout storage provider: GetDockSiteLayout and SetLayout read and write the stored
/// layout, and the two request events let the hosting view save or reapply the dock state.
/// </summary>
public class DocumentWindowDesignKwViewViewModel : DocumentWindowPatternViewViewModel, IDocumentWindowDesignKwViewViewModel, IDocumentWindowLayoutStorageProvider
{
    /// <summary>
    /// Single store for this window's dock layout and table visibility flags; held as a field
    /// because the public VmfDesignKwViewOptionsViewModel property reads through a content view
    /// model that may be null.
    /// </summary>
    private readonly IVmfDesignKwViewOptionsViewModel vmfDesignKwViewOptionsViewModel;

    public DocumentWindowDesignKwViewViewModel(MainWindowViewModelBase mainWindowViewModel, OpenRasterViewSinglePatternDesignViewParameter openRasterViewSinglePatternViewParameter) : base(mainWindowViewModel, DocumentWindowType.DesignKwView, openRasterViewSinglePatternViewParameter.SinglePatternDataViewModel)
    {
        Icon16 = "BaseState16";

        OpenViewParameter = openRasterViewSinglePatternViewParameter;

        // The options come from the main window's file options for this parameter, so the layout
        // and flags written into them outlive this view model.
        vmfDesignKwViewOptionsViewModel = MainWindowViewModel.FileOptionViewModel.GetRasterViewSinglePatternDesignKwOptionViewModel(openRasterViewSinglePatternViewParameter);
        // Content and window share the same options instance, which SetActiveAndCreateContent
        // passes again when it rebuilds the content.
        DesignKwViewViewModel = new DesignKwViewViewModel(openRasterViewSinglePatternViewParameter.SinglePatternDataViewModel.DesignStateViewModel, vmfDesignKwViewOptionsViewModel);
        InitialFloatingSize = vmfDesignKwViewOptionsViewModel.InitialFloatingSize;
        // The border table is added to the inner list first and the marks table second; both are
        // added before any shape table.
        InitToolWindowFormBorder();
        InitToolWindowFormMarks();
        ((PatternViewViewModel)DesignKwViewViewModel).SinglePatternDataViewModel.PendingFormCollection.ForEach((Action<IPendingFormDataViewModel>)(model =>
        {
            // Each pending form that exists at construction gets its own shape table tool window
            // bound to that form's shape data.
            ToolWindowSingleShapeShapeTableViewModel toolWindowSingleShapeShapeTableViewModel = new ToolWindowSingleShapeShapeTableViewModel(MainWindowViewModel, new ShapeEditorTableSingleShapeSpecificShapeViewModel(model.SingleShapeDataViewModel));
            this.InnerToolWindowViewModelsInternal.Add(toolWindowSingleShapeShapeTableViewModel);
        }));
        ((PatternViewViewModel)DesignKwViewViewModel).SinglePatternDataViewModel.PendingFormCollection.AddCollectionChanged(new NotifyCollectionChangedEventHandler(OnPendingFormCollectionChanged));
        // Unsubscribed again in Cleanup.
        OnWindowsClosing += OnOnWindowsClosing;
        // Resets the open state of every inner tool window, including the ones created just above.
        InnerToolWindowViewModelsInternal.ForEach((Action<ToolWindowViewModelBase>)(itm =>
        {
            itm.ResetIsOpen();
        }));
        // A default layout is built only when the options hold none. The value true keeps the
        // InterProcessData open-initially settings, and only the shape tables are passed, since
        // the border and marks entries are added inside GetToolWindowLayoutConfig.
        if (vmfDesignKwViewOptionsViewModel.Layout == null)
        {
            List<InnerToolwindowDefaultLayoutBuilder.ToolWindowLayoutConfig> toolWindowLayoutConfig = GetToolWindowLayoutConfig(true, InnerToolWindowViewModelsInternal.OfType<ToolWindowSingleShapeShapeTableViewModel>());
            vmfDesignKwViewOptionsViewModel.Layout = InnerToolwindowDefaultLayoutBuilder.CreateNewLayout(toolWindowLayoutConfig);
        }
    }

    /// <summary>
    /// Builds one layout entry per tool window, each with a fresh UniqueId. Border and marks
    /// entries are included only when the pattern has no pending forms, and a shape entry is added
    /// for each table passed in. For example, no pending forms plus two shape tables gives four
    /// entries, while pending forms plus two tables gives two.
    /// </summary>
    private List<InnerToolwindowDefaultLayoutBuilder.ToolWindowLayoutConfig> GetToolWindowLayoutConfig(bool initial, IEnumerable<ToolWindowSingleShapeShapeTableViewModel> toolWindowSingleShapeShapeTableViewModels)
    {
        List<InnerToolwindowDefaultLayoutBuilder.ToolWindowLayoutConfig> result = [];
        if (!SinglePatternDataViewModel.HasPendingForms)
        {
            result.Add(new InnerToolwindowDefaultLayoutBuilder.ToolWindowLayoutConfig()
            {
                UniqueId = Guid.NewGuid(),
                SerializationId = ToolWindowFormBorderColorViewModel.SerializationId,
                DefaultDockSide = ToolWindowFormBorderColorViewModel.DefaultDockSide,
                IsOpenInitially = InterProcessData.GetOpenTableFormBorderColorInitially(),
                OpenFloating = ToolWindowFormBorderColorViewModel.OpenFloating,
                FloatingSize = ToolWindowFormBorderColorViewModel.InitialFloatingSize,
                FloatingPoint = ToolWindowFormBorderColorViewModel.InitialFloatingPoint
            });
            result.Add(new InnerToolwindowDefaultLayoutBuilder.ToolWindowLayoutConfig()
            {
                UniqueId = Guid.NewGuid(),
                SerializationId = ToolWindowFormMarksViewModel.SerializationId,
                DefaultDockSide = ToolWindowFormMarksViewModel.DefaultDockSide,
                IsOpenInitially = InterProcessData.GetOpenTableFormMarksInitially(),
                OpenFloating = ToolWindowFormMarksViewModel.OpenFloating,
                FloatingSize = ToolWindowFormMarksViewModel.InitialFloatingSize,
                FloatingPoint = ToolWindowFormMarksViewModel.InitialFloatingPoint
            });
        }

        // Only the tables passed in get entries, so the change handler can limit this to newly
        // created tables.
        foreach (ToolWindowSingleShapeShapeTableViewModel toolWindowSingleShapeShapeTable in toolWindowSingleShapeShapeTableViewModels)
        {
            result.Add(new InnerToolwindowDefaultLayoutBuilder.ToolWindowLayoutConfig()
            {
                UniqueId = Guid.NewGuid(),
                SerializationId = toolWindowSingleShapeShapeTable.SerializationId,
                DefaultDockSide = toolWindowSingleShapeShapeTable.DefaultDockSide,
                IsOpenInitially = InterProcessData.GetOpenTableShapeLineInitially(),
                OpenFloating = toolWindowSingleShapeShapeTable.OpenFloating,
                FloatingSize = toolWindowSingleShapeShapeTable.InitialFloatingSize,
                FloatingPoint = toolWindowSingleShapeShapeTable.InitialFloatingPoint
            });
        }

        // When called with false, every entry starts closed, including the border and marks
        // entries.
        if (!initial)
        {
            result.ForEach(itm => itm.IsOpenInitially = false);
        }

        return result;
    }

    /// <summary>
    /// Returns whatever the options hold, which may be the default built in the constructor or a
    /// layout written back through SetLayout.
    /// </summary>
    public XmlDockSiteLayout GetDockSiteLayout()
    {
        return vmfDesignKwViewOptionsViewModel.Layout;
    }

    public void SetLayout(XmlDockSiteLayout layout)
    {
        vmfDesignKwViewOptionsViewModel.Layout = layout;
    }

    /// <summary>
    /// Raised at the start of SaveLayout and before the pending form handler changes the tool
    /// window list.
    /// </summary>
    private readonly UiWeakEvent requestSaveLayoutWeakEvent = new UiWeakEvent("RequestSaveLayoutEvent");
    public event EventHandler RequestSaveLayout
    {
        add => requestSaveLayoutWeakEvent.Add(value);
        remove => requestSaveLayoutWeakEvent.Remove(value);
    }

    /// <summary>
    /// Assigned once in InitToolWindowFormMarks during construction.
    /// </summary>
    public ToolWindowFormMarksViewModel ToolWindowFormMarksViewModel { get; private set; }

    /// <summary>
    /// Assigned once in InitToolWindowFormBorder during construction.
    /// </summary>
    public ToolWindowFormBorderColorViewModel ToolWindowFormBorderColorViewModel { get; private set; }

    [CanBeNull]
    public DesignKwViewViewModel DesignKwViewViewModel
    {
        // Typed view of the base drawing view model; returns null when the base holds nothing or a
        // different type.
        get => DrawingViewViewModelBase as DesignKwViewViewModel;
        set => DrawingViewViewModelBase = value;
    }

    /// <summary>
    /// Hides the base property with a stronger type; the getter's cast throws if the base holds a
    /// parameter of another type.
    /// </summary>
    public new OpenRasterViewSinglePatternDesignViewParameter OpenViewParameter
    {
        get => (OpenRasterViewSinglePatternDesignViewParameter)base.OpenViewParameter;
        protected set => base.OpenViewParameter = value;
    }

    /// <summary>
    /// Null when the content view model is null, which makes OnOpened and SaveLayout skip their
    /// table handling.
    /// </summary>
    public IVmfDesignKwViewOptionsViewModel VmfDesignKwViewOptionsViewModel => DesignKwViewViewModel?.VmfDesignKwViewOptionsViewModel;
    /// <summary>
    /// Casts the base state data, so it throws if that state is not design state data.
    /// </summary>
    public IDesignStateData DesignStateData => (IDesignStateData)StateData;

    private readonly UiWeakEvent requestReloadLayoutWeakEvent = new UiWeakEvent("RequestReloadLayoutEvent");
    public event EventHandler RequestReloadLayout
    {
        add => requestReloadLayoutWeakEvent.Add(value);
        remove => requestReloadLayoutWeakEvent.Remove(value);
    }

    // Methoden-------------------------------------------------------
    public override void OnOpened()
    {
        // While a layout is loading, nothing is shown and the base OnOpened is not called either.
        if (IsLoadingLayout)
        {
            return;
        }

        // Restores the main window's border color and marks tables for this pattern from the flags
        // that SaveLayout last stored.
        if (VmfDesignKwViewOptionsViewModel != null)
        {
            if (VmfDesignKwViewOptionsViewModel.IsRasterformBorderColorTableVisible)
            {
                var toolWindowBorderColorTableViewModel = MainWindowViewModel.GetOrCreateToolWindowFormBorderColorViewModel(SinglePatternDataViewModel);
                ((IToolWindowViewModel)toolWindowBorderColorTableViewModel).Show();
            }

            if (VmfDesignKwViewOptionsViewModel.IsRasterformSymbolsTableVisible)
            {
                var toolWindowMarkTableViewModel = MainWindowViewModel.GetOrCreateToolWindowFormMarksViewModel(SinglePatternDataViewModel);
                ((IToolWindowViewModel)toolWindowMarkTableViewModel).Show();
            }
        }

        base.OnOpened();
    }

    public override void SaveLayout()
    {
        // Fired first so subscribers can write the current dock state into the options before the
        // flags and the base save run.
        requestSaveLayoutWeakEvent.FireEvent(this, EventArgs.Empty);

        if (VmfDesignKwViewOptionsViewModel != null)
        {
            // Records whether each shared table is currently open, which is what OnOpened reads
            // back.
            VmfDesignKwViewOptionsViewModel.IsRasterformBorderColorTableVisible = MainWindowViewModel.IsToolWindowFormBorderColorViewModelOpen(SinglePatternDataViewModel);

            VmfDesignKwViewOptionsViewModel.IsRasterformSymbolsTableVisible = MainWindowViewModel.IsToolWindowFormMarksViewModelOpen(SinglePatternDataViewModel);
        }

        base.SaveLayout();
    }

    public override void Cleanup()
    {
        // Hides the main window's shared tables for this pattern only if they are open, then
        // cleans up the inner tool windows, unsubscribes, and lets the base finish.
        if (MainWindowViewModel.IsToolWindowFormBorderColorViewModelOpen(SinglePatternDataViewModel))
        {
            var formBorderColorTableViewModel = MainWindowViewModel.GetOrCreateToolWindowFormBorderColorViewModel(SinglePatternDataViewModel);
            ((IToolWindowViewModel)formBorderColorTableViewModel).Hide();
        }

        if (MainWindowViewModel.IsToolWindowFormMarksViewModelOpen(SinglePatternDataViewModel))
        {
            var formMarksTableViewModel = MainWindowViewModel.GetOrCreateToolWindowFormMarksViewModel(SinglePatternDataViewModel);
            ((IToolWindowViewModel)formMarksTableViewModel).Hide();
        }

        InnerToolWindowViewModelsInternal.ForEach(itm => itm.Cleanup());
        ((PatternViewViewModel)DesignKwViewViewModel).SinglePatternDataViewModel.PendingFormCollection.RemoveCollectionChanged(OnPendingFormCollectionChanged);
        OnWindowsClosing -= OnOnWindowsClosing;
        base.Cleanup();
    }

    public override void OnActivated()
    {
        base.OnActivated();
        // After base activation, makes the design filter state the transaction manager's active
        // data contract, but only when that state exists.
        if (DesignKwViewViewModel?.DesignStateData.DesignFilterState != null)
        {
            DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract =
                DesignKwViewViewModel.DesignStateData.DesignFilterState;
        }
    }

    internal override void SetActiveAndCreateContent()
    {
        // Guarded by IsViewInitialized, so repeated activation does not rebuild the content. The
        // rebuild reuses the stored options field, so the layout survives a round trip through
        // SetInactiveAndCleanContent.
        if (!IsViewInitialized)
        {
            DesignKwViewViewModel = new DesignKwViewViewModel(SinglePatternDataViewModel.DesignStateViewModel, vmfDesignKwViewOptionsViewModel);
            IsViewInitialized = true;
            CanClose = true;
        }
    }

    internal override void SetInactiveAndCleanContent()
    {
        // Saves the layout while the content still exists, then marks the view uninitialized and
        // not closable before cleaning up the content view model.
        if (IsViewInitialized)
        {
            SaveLayout();
            IsViewInitialized = false;
            CanClose = false;
            (DesignKwViewViewModel as ViewModelBase)?.Cleanup();
        }
    }

    private void OnOnWindowsClosing(object sender, EventArgs e)
    {
        // On window closing, records the last active layout and then the last container layout
        // through the shared helper.
        DocumentWindowViewModelBaseLayoutHelper.SetLastActiveLayout();
        DocumentWindowViewModelBaseLayoutHelper.SetLastContainerLayout();
    }

    private void InitToolWindowFormMarks()
    {
        // Derives a stable serialization id from the design state id. In its string form the last
        // four characters are replaced, so "…-0123456789ab" becomes "…-012345670001" for the
        // border table and "…-012345670002" for the marks table.
        var id = SinglePatternDataViewModel.DesignState.Id.ToString();
        id = id[..^4];
        id += "0002";
        // Parsing throws if the edited string is not a valid Guid.
        Guid resultId = new(id);
        // The table control view model is supplied as a factory lambda rather than created here.
        ToolWindowFormMarksViewModel = new ToolWindowFormMarksViewModel(this.MainWindowViewModel,
            () => new TableFormMarksControlViewModel(SinglePatternDataViewModel.TableFormMarksViewModel, SinglePatternDataViewModel, null))
        {
            Icon16 = "ShapeMarkings16",
            DataContract = SinglePatternDataViewModel.TableFormMarksViewModel.DataTable,
            SerializationId = resultId
        };
        // Adding it to the inner list lets ResetIsOpen, Cleanup and the layout code reach it.
        InnerToolWindowViewModelsInternal.Add(ToolWindowFormMarksViewModel);
    }

    private void InitToolWindowFormBorder()
    {
        var id = SinglePatternDataViewModel.DesignState.Id.ToString();
        id = id[..^4];
        id += "0001";
        Guid resultId = new(id);
        ToolWindowFormBorderColorViewModel = new ToolWindowFormBorderColorViewModel(MainWindowViewModel,
            () => new TableFormBorderColorControlViewModel(SinglePatternDataViewModel.TableFormBorderColorViewModel, SinglePatternDataViewModel, null))
        {
            Icon16 = "FormBorderColors16",
            DataContract = SinglePatternDataViewModel.TableFormBorderColorViewModel.DataTable,
            SerializationId = resultId
        };
        InnerToolWindowViewModelsInternal.Add(ToolWindowFormBorderColorViewModel);
    }

    private void OnPendingFormCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Changes are ignored when there is no content view model.
        if (DesignKwViewViewModel == null)
        {
            return;
        }

        //HACK Item-Ids werden nach einem Save geändert, deshalb muss man Layout speichern, aktuelle Ids in das Layout schreiben, Toolwindows löschen, Layout neu laden
        requestSaveLayoutWeakEvent.FireEvent(this, EventArgs.Empty);

        // Collects only the tables created in this call, so only they receive new layout entries
        // further down.
        var newToolWindowViewModels = new List<ToolWindowSingleShapeShapeTableViewModel>();
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                if (e.NewItems != null)
                {
                    foreach (var newItem in e.NewItems.OfType<IPendingFormDataViewModel>())
                    {
                        // Skips a pending form whose shape data already has a table, so duplicate
                        // add notifications create no second window.
                        if (!InnerToolWindowViewModelsInternal.OfType<ToolWindowSingleShapeShapeTableViewModel>().Any(itm => itm.ToolWindowContentViewModel.SingleShapeDataViewModel == newItem.SingleShapeDataViewModel))
                        {
                            ShapeEditorTableSingleShapeSpecificShapeViewModel shapeEditorTableSingleShapeSpecificShapeViewModel = new ShapeEditorTableSingleShapeSpecificShapeViewModel(newItem.SingleShapeDataViewModel);
                            ToolWindowSingleShapeShapeTableViewModel toolWindowSingleShapeShapeTableViewModel =
                                new ToolWindowSingleShapeShapeTableViewModel(this.MainWindowViewModel, shapeEditorTableSingleShapeSpecificShapeViewModel);
                            newToolWindowViewModels.Add(toolWindowSingleShapeShapeTableViewModel);
                            InnerToolWindowViewModelsInternal.Add(toolWindowSingleShapeShapeTableViewModel);
                        }
                    }
                }

                break;
            case NotifyCollectionChangedAction.Remove:
                if (e.OldItems != null)
                {
                    foreach (var oldItem in e.OldItems.OfType<IPendingFormDataViewModel>())
                    {
                        // Finds the table by the same shape data match used for adding, then
                        // cleans it up and removes it from the inner list.
                        var viewModel = InnerToolWindowViewModelsInternal.OfType<ToolWindowSingleShapeShapeTableViewModel>().FirstOrDefault(
                            itm => itm.ToolWindowContentViewModel.SingleShapeDataViewModel == oldItem.SingleShapeDataViewModel);
                        if (viewModel != null)
                        {
                            viewModel.Cleanup();
                        }

                        InnerToolWindowViewModelsInternal.Remove(viewModel);
                    }
                }

                break;
            // Reset, Replace and Move change no tool windows, but the layout is still rewritten
            // with an empty entry list and a reload is requested.
            case NotifyCollectionChangedAction.Reset:
                break;
            case NotifyCollectionChangedAction.Replace:
                break;
            case NotifyCollectionChangedAction.Move:
                break;
        }

        // The value false makes new entries start closed. If the pattern has no pending forms at
        // this point, for example after the last one was removed, closed border and marks entries
        // are added as well.
        List<InnerToolwindowDefaultLayoutBuilder.ToolWindowLayoutConfig> newToolWindowLayoutConfig = GetToolWindowLayoutConfig(false, newToolWindowViewModels);
        XmlDockSiteLayout oldLayout = vmfDesignKwViewOptionsViewModel.Layout;
        // While pending forms exist, the border and marks tables are removed from the stored
        // layout.
        if (SinglePatternDataViewModel.HasPendingForms)
        {
            InnerToolwindowDefaultLayoutBuilder.RemoveToolWindow(oldLayout, ToolWindowFormMarksViewModel.SerializationString);
            InnerToolwindowDefaultLayoutBuilder.RemoveToolWindow(oldLayout, ToolWindowFormBorderColorViewModel.SerializationString);
        }

        // Merges the new entries into the old layout and stores the result as the window's layout.
        vmfDesignKwViewOptionsViewModel.Layout = InnerToolwindowDefaultLayoutBuilder.ExtendLayout(oldLayout,
            newToolWindowLayoutConfig);

        // Raised last so listeners apply the rebuilt layout after the tool window list and the
        // stored layout are both updated.
        requestReloadLayoutWeakEvent.FireEvent(this, EventArgs.Empty);
    }
}
