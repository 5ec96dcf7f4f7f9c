/*
 * Drives one design-view document window for a single pattern. It builds a DesignViewViewModel
 * from the pattern's design state and stored view options, and owns a set of inner tool windows: a
 * form-border-colour table, a form-marks table and one shape table per pending form. The docking
 * layout of those tool windows is kept in the options object. The constructor builds a default
 * layout when none is stored, and pending-form changes extend it, firing the save event before the
 * edit and the reload event after it. Activation and cleanup point the transaction manager's
 * active data contract at the finishing state, the design filter state or the pattern project.
 * SetActiveAndCreateContent and SetInactiveAndCleanContent switch the heavy content on and off,
 * guarded by IsViewInitialized.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.RasterViews.ViewModels.EvidenceMessages;
using Phx.Components.UI.VmControls.KnittingElement.McJacquardSymbolModules;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.Option.ViewOption;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.PendingForm;
using Phx.Extensions;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;

[DebuggerDisplay("{DebuggerDisplay}")]
public class DocumentWindowDesignViewViewModel : DocumentWindowPatternViewViewModel, IDocumentWindowDesignViewViewModel,
        IDocumentWindowLayoutStorageProvider
{
  /// <summary>
  /// Options fetched once in the constructor and held for the window's lifetime. Used as the layout
  /// store by the pending-form handler and reused whenever the DesignViewViewModel is recreated in
  /// SetActiveAndCreateContent.
  /// </summary>
  private readonly IVmfDesignViewOptionsViewModel vmfDesignViewOptionsViewModel;
  /// <summary>
  /// Backing store for RequestSaveLayout, fired by SaveLayout and at the start of
  /// OnPendingFormCollectionChanged.
  /// </summary>
  private readonly UiWeakEvent requestSaveLayoutWeakEvent = new UiWeakEvent("RequestSaveLayoutEvent");
  /// <summary>
  /// Backing store for RequestReloadLayout, fired only after OnPendingFormCollectionChanged has
  /// written the extended layout back to the options.
  /// </summary>
  private readonly UiWeakEvent requestReloadLayoutWeakEvent = new UiWeakEvent("RequestReloadLayoutEvent");

  public DocumentWindowDesignViewViewModel(MainWindowViewModelBase mainWindowViewModel, OpenRasterViewSinglePatternDesignViewParameter openRasterViewSinglePatternViewParameter)
          : base(mainWindowViewModel, Phx.Components.UI.MainWindow.ViewModel.DocumentWindowType.DesignView, openRasterViewSinglePatternViewParameter.SinglePatternDataViewModel)
  {

    Icon16 = "BaseState16";
    OpenViewParameter = openRasterViewSinglePatternViewParameter;
    // Fetched before the DesignViewViewModel is built, because that view model takes these options
    // as a constructor argument.
    vmfDesignViewOptionsViewModel = MainWindowViewModel.FileOptionViewModel.GetRasterViewSinglePatternDesignOptionViewModel(openRasterViewSinglePatternViewParameter);
    DesignViewViewModel = new DesignViewViewModel(openRasterViewSinglePatternViewParameter.SinglePatternDataViewModel.DesignStateViewModel, vmfDesignViewOptionsViewModel);
    // This subscription is undone in Cleanup and moved to the new instance in
    // SetActiveAndCreateContent, which replaces the DesignViewViewModel.
    DesignViewViewModel.LayerSwitcherViewModel.ShapeEditModeChangedEvent += OnShapeEditModeChangedEvent;
    IPatternProjectDataViewModel patternProjectDataViewModel = MainWindowViewModel.PatternProjectDataViewModel;
    McJacquardSymbolModulesViewModel = new McJacquardSymbolModulesViewModel(patternProjectDataViewModel, StateData);
    InitialFloatingSize = vmfDesignViewOptionsViewModel.InitialFloatingSize;
    // Both fixed tool windows must exist before GetToolWindowLayoutConfig runs below, since it
    // reads their SerializationId, dock side and floating settings.
    InitToolWindowFormBorder();
    InitToolWindowFormMarks();
    // Adds one shape-table tool window per pending form that already exists, before the default
    // layout is built, so the OfType filter below includes them in the layout config.
    DesignViewViewModel.SinglePatternDataViewModel.PendingFormCollection.ForEach(delegate(IPendingFormDataViewModel model)
    {
      ToolWindowSingleShapeShapeTableViewModel toolWindowSingleShapeShapeTableViewModel = new ToolWindowSingleShapeShapeTableViewModel(MainWindowViewModel, new VmControls.Shape.ShapeEditorTable.ShapeEditorTableSingleShapeSpecificShapeViewModel(model.SingleShapeDataViewModel));
      InnerToolWindowViewModelsInternal.Add(toolWindowSingleShapeShapeTableViewModel);
    });
    if (false /* other version: MainWindowViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.TranslationMemory (no such project kind here) */)
    {
      InnerToolWindowViewModelsInternal.Remove(ToolWindowFormMarksViewModel);
      InnerToolWindowViewModelsInternal.Remove(ToolWindowFormBorderColorViewModel);
      return;
    }

    // Later additions and removals of pending forms are handled by OnPendingFormCollectionChanged;
    // Cleanup removes this handler again.
    DesignViewViewModel.SinglePatternDataViewModel.PendingFormCollection.AddCollectionChanged(OnPendingFormCollectionChanged);

    OnWindowsClosing += OnOnWindowsClosing;
    // Runs over every inner tool window, including the shape tables added above.
    InnerToolWindowViewModelsInternal.ForEach(delegate(ToolWindowViewModelBase itm)
    {
      itm.ResetIsOpen();
    });
    // A layout already stored in the options is kept as it is; only when none exists is a default
    // built with initial = true, so each tool window's IsOpenInitially comes from
    // InterProcessData.
    if (vmfDesignViewOptionsViewModel.Layout != null)
    {
      return;
    }

    List<InnerToolwindowDefaultLayoutBuilder.ToolWindowLayoutConfig> toolWindowLayoutConfig = GetToolWindowLayoutConfig(true, InnerToolWindowViewModelsInternal.OfType<ToolWindowSingleShapeShapeTableViewModel>());
    vmfDesignViewOptionsViewModel.Layout = InnerToolwindowDefaultLayoutBuilder.CreateNewLayout(toolWindowLayoutConfig);
  }

  public string DebuggerDisplay => $"{"DocumentWindowDesignViewViewModel"} {"SinglePatternDataViewModel"} : {SinglePatternDataViewModel.DisplayName} \t {"IsActive"} : {IsActive} \t {"IsSelected"} : {IsSelected}";

  public McJacquardSymbolModulesViewModel? McJacquardSymbolModulesViewModel { get; private set; }

  [CanBeNull]
  public DesignViewViewModel? DesignViewViewModel
  {
    // Stored in the base class's DrawingViewViewModelBase; the as-cast yields null if that slot
    // holds a different drawing view type.
    get => DrawingViewViewModelBase as DesignViewViewModel;
    set => DrawingViewViewModelBase = value;
  }

  public bool IsFinishingLayerSelected
  {
    get
    {
      DesignViewViewModel designViewViewModel = DesignViewViewModel;
      // True only when the finishing layer is both available and selected; false whenever there is
      // no design view.
      return designViewViewModel != null && designViewViewModel.LayerSwitcherViewModel.IsFinishingLayerAvailable && designViewViewModel.LayerSwitcherViewModel.IsFinishingLayerSelected;
    }
  }

  public new OpenRasterViewSinglePatternDesignViewParameter OpenViewParameter
  {
    // Hides the base property with the narrower type. The explicit cast throws if the base slot
    // holds a non-null parameter of another type.
    get => (OpenRasterViewSinglePatternDesignViewParameter)base.OpenViewParameter;
    protected set => base.OpenViewParameter = value;
  }

  /// <summary>
  /// Derived from the current DesignViewViewModel rather than from the field, so it is null while
  /// no design view exists. GetDockSiteLayout and SetLayout then return nothing or do nothing.
  /// </summary>
  public IVmfDesignViewOptionsViewModel? VmfDesignViewOptionsViewModel => DesignViewViewModel?.VmfDesignViewBaseOptionsViewModel as IVmfDesignViewOptionsViewModel;

  public new IDesignStateData StateData => (IDesignStateData)base.StateData;

  public IPatternElementStateData? MergedStateLayerData => DesignViewViewModel?.CurrentMergedStateLayer;

  public ToolWindowFormMarksViewModel ToolWindowFormMarksViewModel { get; private set; }

  public ToolWindowFormBorderColorViewModel ToolWindowFormBorderColorViewModel { get; private set; }

  public event EventHandler? RequestSaveLayout
  {
    add => requestSaveLayoutWeakEvent.Add(value);
    remove => requestSaveLayoutWeakEvent.Remove(value);
  }

  public event EventHandler? RequestReloadLayout
  {
    add => requestReloadLayoutWeakEvent.Add(value);
    remove => requestReloadLayoutWeakEvent.Remove(value);
  }

  /// <summary>
  /// Does nothing when no design view exists.
  /// </summary>
  public void SetBaseLayerVisible()
  {
    DesignViewViewModel? designViewViewModel = DesignViewViewModel;
    if (designViewViewModel != null)
    {
      designViewViewModel.LayerSwitcherViewModel.IsBaseLayerVisible = true;
    }
  }

  public override void Cleanup()
  {
    // Every inner tool window is cleaned up, including shape tables added later by the
    // pending-form handler.
    InnerToolWindowViewModelsInternal.ForEach(delegate(ToolWindowViewModelBase x)
    {
      x.Cleanup();
    });
    if (DesignViewViewModel != null)
    {
      DesignViewViewModel.LayerSwitcherViewModel.ShapeEditModeChangedEvent -= OnShapeEditModeChangedEvent;
      DesignViewViewModel.SinglePatternDataViewModel.PendingFormCollection.RemoveCollectionChanged(OnPendingFormCollectionChanged);
      ITransactionManager instance = DependencyInjectionFactory.GetInstance<ITransactionManager>();
      // The active contract is reset to the pattern project only when all four conditions hold: no
      // other live view shows this state, the finishing layer is selected, and the transaction
      // manager's active contract is this state's finishing state. Otherwise the active contract
      // is left unchanged.
      if (StateData != null && !MainWindowViewModel.ViewManagerService.IsAnyViewAlive(StateData) && DesignViewViewModel.LayerSwitcherViewModel.IsFinishingLayerSelected && object.Equals(instance.ActiveDataContract, StateData.FinishingState))
      {
        instance.ActiveDataContract = StateData.PatternProject;
      }
    }

    OnWindowsClosing -= OnOnWindowsClosing;
    base.Cleanup();
    // Runs after base.Cleanup; the property is then nulled, so a second Cleanup call skips it
    // through the null-conditional.
    McJacquardSymbolModulesViewModel?.Cleanup();
    McJacquardSymbolModulesViewModel = null;
  }

  public override void OnActivated()
  {
    base.OnActivated();
    if (DesignViewViewModel == null)
    {
      return;
    }

    ITransactionManager instance = DependencyInjectionFactory.GetInstance<ITransactionManager>();
    // The finishing layer takes precedence: with it selected the finishing state becomes active.
    // Otherwise the design filter state is used if present, and when neither applies the active
    // contract is left as it was.
    if (DesignViewViewModel.LayerSwitcherViewModel.IsFinishingLayerSelected)
    {
      instance.ActiveDataContract = StateData.FinishingState;
    }
    else if (DesignViewViewModel.DesignStateData.DesignFilterState != null)
    {
      instance.ActiveDataContract = DesignViewViewModel.DesignStateData.DesignFilterState;
    }
  }

  public XmlDockSiteLayout? GetDockSiteLayout()
  {
    return VmfDesignViewOptionsViewModel?.Layout;
  }

  public void SetLayout(XmlDockSiteLayout layout)
  {
    if (VmfDesignViewOptionsViewModel == null)
    {
      return;
    }

    VmfDesignViewOptionsViewModel.Layout = layout;
  }

  public override void SaveLayout()
  {
    // Subscribers are asked to store the current layout before the base class performs its own
    // save.
    requestSaveLayoutWeakEvent.FireEvent(this, EventArgs.Empty);
    base.SaveLayout();
  }

  public void SelectEvidenceMessage(IEvidenceMessageData? messageData)
  {
    EvidenceMessageDataComparer comparer = new EvidenceMessageDataComparer();
    // A match is found with EvidenceMessageDataComparer, not by reference, so an equal message
    // data object from elsewhere still finds its item.
    EvidenceMessageItemViewModel? evidenceMessageItemViewModel = DesignViewViewModel?.EvidenceMessagesViewModel?.EvidenceMessageItemViewModels.FirstOrDefault((EvidenceMessageItemViewModel d) => comparer.Equals(d.EvidenceMessageData, messageData));
    if (evidenceMessageItemViewModel != null)
    {
      List<EvidenceMessageItemViewModel> removedItems = new List<EvidenceMessageItemViewModel>();
      List<EvidenceMessageItemViewModel> addedItems = new List<EvidenceMessageItemViewModel>();
      // Makes the matched item the only selected one. It records the items that lose selection and
      // whether the match newly gained it, so UpdateSelection receives only the actual changes.
      // Example: items A (selected), B and C, match B → removed [A], added [B]; if B was already
      // the only selection, both lists are empty.
      foreach (EvidenceMessageItemViewModel evidenceMessageItemViewModel2 in DesignViewViewModel.EvidenceMessagesViewModel.EvidenceMessageItemViewModels)
      {
        if (evidenceMessageItemViewModel2 == evidenceMessageItemViewModel)
        {
          if (!evidenceMessageItemViewModel2.IsSelected)
          {
            addedItems.Add(evidenceMessageItemViewModel);
          }

          evidenceMessageItemViewModel2.IsSelected = true;
          continue;
        }

        if (evidenceMessageItemViewModel2.IsSelected)
        {
          removedItems.Add(evidenceMessageItemViewModel2);
        }

        evidenceMessageItemViewModel2.IsSelected = false;
      }

      evidenceMessageItemViewModel.EvidenceMessagesViewModel.UpdateSelection(removedItems, addedItems);
    }

    // A null argument clears every selection. A non-null argument with no matching item leaves the
    // current selection untouched.
    if (messageData == null)
    {
      DesignViewViewModel?.EvidenceMessagesViewModel?.DeselectAllEvidenceMessageItems();
    }
  }

  internal override void SetActiveAndCreateContent()
  {
    // Content is created only once per activation cycle; SetInactiveAndCleanContent resets the
    // flag so the next call builds a fresh design view.
    if (IsViewInitialized)
    {
      return;
    }

    if (DesignViewViewModel != null)
    {
      // The old instance is unsubscribed before being replaced, so its events no longer reach this
      // window.
      DesignViewViewModel.LayerSwitcherViewModel.ShapeEditModeChangedEvent -= OnShapeEditModeChangedEvent;
    }

    DesignViewViewModel = new DesignViewViewModel(SinglePatternDataViewModel.DesignStateViewModel, vmfDesignViewOptionsViewModel);
    DesignViewViewModel.LayerSwitcherViewModel.ShapeEditModeChangedEvent += OnShapeEditModeChangedEvent;
    IsViewInitialized = true;
    CanClose = true;
  }

  internal override void SetInactiveAndCleanContent()
  {
    if (!IsViewInitialized)
    {
      return;
    }

    // The layout is saved while the content still exists, before the flags are cleared and the
    // design view is cleaned up. The DesignViewViewModel is cleaned but not set to null.
    SaveLayout();
    IsViewInitialized = false;
    CanClose = false;
    DesignViewViewModel?.Cleanup();
  }

  /// <summary>
  /// Builds one layout entry per tool window, each with a new random UniqueId. The border-colour
  /// and marks entries are included only when the pattern has no pending forms. Example: initial =
  /// true, no pending forms, two shape tables passed → four entries, with open states taken from
  /// InterProcessData.
  /// </summary>
  private List<InnerToolwindowDefaultLayoutBuilder.ToolWindowLayoutConfig> GetToolWindowLayoutConfig(bool initial, IEnumerable<ToolWindowSingleShapeShapeTableViewModel> toolWindowSingleShapeShapeTableViewModels)
  {
    List<InnerToolwindowDefaultLayoutBuilder.ToolWindowLayoutConfig> list = new List<InnerToolwindowDefaultLayoutBuilder.ToolWindowLayoutConfig>();
    if (!SinglePatternDataViewModel.HasPendingForms)
    {
      list.Add(new InnerToolwindowDefaultLayoutBuilder.ToolWindowLayoutConfig
      {
        UniqueId = Guid.NewGuid(),
        SerializationId = ToolWindowFormBorderColorViewModel.SerializationId,
        DefaultDockSide = ToolWindowFormBorderColorViewModel.DefaultDockSide,
        IsOpenInitially = InterProcessData.GetOpenTableFormBorderColorInitially(),
        OpenFloating = ToolWindowFormBorderColorViewModel.OpenFloating,
        FloatingSize = ToolWindowFormBorderColorViewModel.InitialFloatingSize,
        FloatingPoint = ToolWindowFormBorderColorViewModel.InitialFloatingPoint
      });
      list.Add(new InnerToolwindowDefaultLayoutBuilder.ToolWindowLayoutConfig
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

    foreach (ToolWindowSingleShapeShapeTableViewModel toolWindowSingleShapeShapeTableViewModel in toolWindowSingleShapeShapeTableViewModels)
    {
      list.Add(new InnerToolwindowDefaultLayoutBuilder.ToolWindowLayoutConfig
      {
        UniqueId = Guid.NewGuid(),
        SerializationId = toolWindowSingleShapeShapeTableViewModel.SerializationId,
        DefaultDockSide = toolWindowSingleShapeShapeTableViewModel.DefaultDockSide,
        IsOpenInitially = InterProcessData.GetOpenTableShapeLineInitially(),
        OpenFloating = toolWindowSingleShapeShapeTableViewModel.OpenFloating,
        FloatingSize = toolWindowSingleShapeShapeTableViewModel.InitialFloatingSize,
        FloatingPoint = toolWindowSingleShapeShapeTableViewModel.InitialFloatingPoint
      });
    }

    // For layout extensions after start-up (initial = false), all entries start closed regardless
    // of the InterProcessData settings.
    if (!initial)
    {
      list.ForEach(delegate(InnerToolwindowDefaultLayoutBuilder.ToolWindowLayoutConfig itm)
      {
        itm.IsOpenInitially = false;
      });
    }

    return list;
  }

  private void OnOnWindowsClosing(object? sender, EventArgs e)
  {
    DocumentWindowViewModelBaseLayoutHelper.SetLastActiveLayout();
    DocumentWindowViewModelBaseLayoutHelper.SetLastContainerLayout();
  }

  private void InitToolWindowFormMarks()
  {
    // SerializationIds are derived from the design state's Id by replacing its last four
    // characters with a fixed suffix. Example: "…-0123456789ab" becomes "…-012345670002". The same
    // state therefore always yields the same ids, and "0001" (border colour) and "0002" (marks)
    // never collide with each other.
    string text = ((IStateDataBase)SinglePatternDataViewModel.DesignState).Id.ToString();
    text = text.Substring(0, text.Length - 4);
    text += "0002";
    Guid uniqueId = new Guid(text);
    // The content view model is supplied as a factory, so the table control view model is created
    // only when the tool window invokes it.
    ToolWindowFormMarksViewModel toolWindowFormMarksViewModel = new ToolWindowFormMarksViewModel(MainWindowViewModel, () => new VmControls.Common.Tables.FormMarks.TableFormMarksControlViewModel(SinglePatternDataViewModel.TableFormMarksViewModel, SinglePatternDataViewModel, null))
    {
      Icon16 = "ShapeMarkings16",
      DataContract = SinglePatternDataViewModel.TableFormMarksViewModel.DataTable,
      SerializationId = uniqueId
    };
    ToolWindowFormMarksViewModel = toolWindowFormMarksViewModel;
    InnerToolWindowViewModelsInternal.Add(ToolWindowFormMarksViewModel);
  }

  private void InitToolWindowFormBorder()
  {
    string text = ((IStateDataBase)SinglePatternDataViewModel.DesignState).Id.ToString();
    text = text.Substring(0, text.Length - 4);
    text += "0001";
    Guid uniqueId = new Guid(text);
    ToolWindowFormBorderColorViewModel toolWindowFormBorderColorViewModel = new ToolWindowFormBorderColorViewModel(MainWindowViewModel, () => new VmControls.Common.Tables.FormBorderColor.TableFormBorderColorControlViewModel(SinglePatternDataViewModel.TableFormBorderColorViewModel, SinglePatternDataViewModel, null))
    {
      Icon16 = "FormBorderColors16",
      DataContract = SinglePatternDataViewModel.TableFormBorderColorViewModel.DataTable,
      SerializationId = uniqueId
    };
    ToolWindowFormBorderColorViewModel = toolWindowFormBorderColorViewModel;
    InnerToolWindowViewModelsInternal.Add(ToolWindowFormBorderColorViewModel);
  }

  /// <summary>
  /// Keeps shape-table tool windows and the stored layout in step with the pending forms.
  /// Subscribers save the current layout first. The collection change is then applied to the tool
  /// windows, the stored layout is extended with the new entries, and subscribers are told to
  /// reload.
  /// </summary>
  private void OnPendingFormCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
  {
    if (DesignViewViewModel == null)
    {
      return;
    }

    requestSaveLayoutWeakEvent.FireEvent(this, EventArgs.Empty);
    // Collects only tool windows created in this call, so GetToolWindowLayoutConfig adds layout
    // entries for new shape tables and not for existing ones.
    List<ToolWindowSingleShapeShapeTableViewModel> list = new List<ToolWindowSingleShapeShapeTableViewModel>();
    switch (e.Action)
    {
      case NotifyCollectionChangedAction.Add:
        if (e.NewItems != null)
        {
          foreach (IPendingFormDataViewModel item in e.NewItems.OfType<IPendingFormDataViewModel>())
          {
            // Skips a pending form whose shape data, compared by reference, already has a shape
            // table, so repeated add notifications do not create duplicate windows.
            if (!InnerToolWindowViewModelsInternal.OfType<ToolWindowSingleShapeShapeTableViewModel>().Any((ToolWindowSingleShapeShapeTableViewModel itm) => itm.ToolWindowContentViewModel.SingleShapeDataViewModel == item.SingleShapeDataViewModel))
            {
              VmControls.Shape.ShapeEditorTable.ShapeEditorTableSingleShapeSpecificShapeViewModel singleShapeSpecificShapeViewModel = new VmControls.Shape.ShapeEditorTable.ShapeEditorTableSingleShapeSpecificShapeViewModel(item.SingleShapeDataViewModel);
              ToolWindowSingleShapeShapeTableViewModel toolWindowSingleShapeShapeTableViewModel = new ToolWindowSingleShapeShapeTableViewModel(MainWindowViewModel, singleShapeSpecificShapeViewModel);
              list.Add(toolWindowSingleShapeShapeTableViewModel);
              InnerToolWindowViewModelsInternal.Add(toolWindowSingleShapeShapeTableViewModel);
            }
          }
        }

        break;
      case NotifyCollectionChangedAction.Remove:
        if (e.OldItems != null)
        {
          foreach (IPendingFormDataViewModel item2 in e.OldItems.OfType<IPendingFormDataViewModel>())
          {
            // The tool window is matched to the removed pending form through the shape data
            // reference held by its content view model.
            ToolWindowSingleShapeShapeTableViewModel? toolWindowSingleShapeShapeTableViewModel2 = InnerToolWindowViewModelsInternal.OfType<ToolWindowSingleShapeShapeTableViewModel>().FirstOrDefault((ToolWindowSingleShapeShapeTableViewModel itm) => itm.ToolWindowContentViewModel.SingleShapeDataViewModel == item2.SingleShapeDataViewModel);
            if (toolWindowSingleShapeShapeTableViewModel2 != null)
            {
              toolWindowSingleShapeShapeTableViewModel2.Cleanup();
            }

            InnerToolWindowViewModelsInternal.Remove(toolWindowSingleShapeShapeTableViewModel2);
          }
        }

        break;
    }

    // When the change leaves no pending forms, the config also contains closed entries for the
    // border-colour and marks windows, since GetToolWindowLayoutConfig adds them in that case.
    List<InnerToolwindowDefaultLayoutBuilder.ToolWindowLayoutConfig> toolWindowLayoutConfig = GetToolWindowLayoutConfig(false, list);
    XmlDockSiteLayout? layout = vmfDesignViewOptionsViewModel.Layout;
    // While pending forms exist, the border-colour and marks windows are removed from the stored
    // layout before it is extended.
    if (SinglePatternDataViewModel.HasPendingForms)
    {
      InnerToolwindowDefaultLayoutBuilder.RemoveToolWindow(layout, ToolWindowFormMarksViewModel.SerializationString);
      InnerToolwindowDefaultLayoutBuilder.RemoveToolWindow(layout, ToolWindowFormBorderColorViewModel.SerializationString);
    }

    // The extended layout replaces the stored one before the reload event fires, so subscribers
    // reload the updated layout.
    vmfDesignViewOptionsViewModel.Layout = InnerToolwindowDefaultLayoutBuilder.ExtendLayout(layout, toolWindowLayoutConfig);
    requestReloadLayoutWeakEvent.FireEvent(this, EventArgs.Empty);
  }

  private void OnShapeEditModeChangedEvent(object? sender, EventArgs<string> e)
  {
    if (DesignViewViewModel == null)
    {
      return;
    }

    MainWindowViewModel.RibbonViewModel.UpdateContextualTab(DesignViewViewModel == null && !DesignViewViewModel.LayerSwitcherViewModel.IsShapeLayerSelected);
  }
}
