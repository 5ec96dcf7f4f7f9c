/*
 * Manages the ribbon's layout selection, its contextual tabs as the active document changes, and
 * the undo/redo icons, and passes cleanup and language changes down to its child control view
 * models. InitLayoutItems fills LayoutConfigurationItems from the layout configuration collection,
 * builds a live-sorted LayoutCollectionView over it and keeps both in step through
 * OnLayoutConfigurationItemsChanged. The SelectedLayout setter stores the window state in the
 * layout being left before it reloads the new one, while the Select* methods only move the
 * selectedLayout field and raise a notification. UpdateContextualTab first runs
 * UpdateActiveDocument and then picks tabs by the active document's type, keeping the standard tab
 * in the lastActiveTab string so it can be restored later. The transaction manager events that
 * Cleanup detaches both lead to UpdateUndoRedoCommandIcons.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.Repository;
using Phx.Components.Infrastructure;
using Phx.Components.RasterController.GksIntegration;
using Phx.Components.RasterController.Main;
using Phx.Components.RasterController.Main.Repository;
using Phx.Components.RasterController.Main.Repository.Element.Needle;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.ApplicationService.Services.TransactionManager;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.IntegrationUtilities;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.LineShapeView;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.BackstageTabs;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.SubControls;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.SubControls.DrawingOptions;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow;
using Phx.Components.UI.VmControls.Common.GlobalDeleteDefault;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Option;
using Phx.Components.ViewModelFactory.Option.Layout;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection.Ribbon;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection.YcView;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection.YcView.Selection;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection.YcView.YcMovable;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.Needle;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.Needle.Plate.Dialog;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.Needle.Plate.Dialog.CustomSymbols;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.Needle.Plate.Dialog.Move;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.Needle.Plate.Dialog.NeedleProtection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.Needle.Plate.Dialog.PlaceNeedle;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.Needle.Plate.Dialog.Plates;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.Needle.Plate.Dialog.Plates.ConvertPlates;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.Needle.Plate.Dialog.Plates.CreatePlates;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.WorkspaceManager;
using Phx.Components.ViewModelFactory.PatternProject.WorkspaceManager.Ribbon.EdgingCollection;
using Phx.Components.ViewModelFactory.PatternProject.WorkspaceManager.Ribbon.NeedleBedCollection;
using Phx.Components.ViewModelFactory.PatternProject.WorkspaceManager.Ribbon.SelectionCollection;
using Phx.Extensions;
using ActiproSoftware.Shared.DragDrop;

namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon;

public abstract partial class RibbonViewModelBase : ViewModelBase
{
    /// <summary>
    /// Gets a value indicating whether the current ribbon is for a standalone project.
    /// </summary>
    /// <value>If the current ribbon is for a standalone project.</value>
    public bool IsStandalone
    {
        get
        {
            return false /* other version: this.ParentViewModel.PatternProjectDataViewModel.ProjectKind is PatternProjectKind.StandaloneNeedleplate or PatternProjectKind.StandaloneDrawing or PatternProjectKind.TranslationMemoryNeedleplate or PatternProjectKind.TranslationMemoryReadWriteDrawings or PatternProjectKind.Pdf (no such project kinds here) */;
        }
    }

    /// <summary>
    /// Gets a value indicating whether the current ribbon is for the lite mode.
    /// </summary>
    /// <value>If the current ribbon is for the lite mode.</value>
    public static bool IsLite
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Built by InitLayoutItems, so it is null until that method has run; it sorts the wrappers by
    /// SortIndex, ascending.
    /// </summary>
    public ListCollectionView LayoutCollectionView { get; private set; }

    /// <summary>
    /// Gets the needle protection view model.
    /// </summary>
    /// <value>The needle protection view model.</value>
    public NeedleProtectionControlViewModel NeedleProtectionControlViewModel { get; }

    /// <summary>
    /// Gets the <see cref="IOptionManagementViewModel"/>.
    /// </summary>
    public IOptionManagementViewModel OptionManagementViewModel { get; }

    /// <summary>
    /// Gets the <see cref="ParentViewModel"/>.
    /// </summary>
    public MainWindowViewModelBase ParentViewModel { get; }

    /// <summary>
    /// Gets or sets the selected layout.
    /// </summary>
    /// <value>The selected layout.</value>
    public Guid SelectedLayout
    {
        get
        {
            return this.selectedLayout;
        }

        // IgnoreLayoutSelection works as a one-shot guard: when it is set, the incoming value is
        // dropped and the flag is cleared. Only that one assignment is swallowed, with no save, no
        // reload and no notification.
        set
        {
            if (this.IgnoreLayoutSelection)
            {
                this.IgnoreLayoutSelection = false;
                return;
            }

            // Assigning the value that is already selected does nothing, so re-binding the same
            // Guid never triggers a reload.
            if (this.SelectedLayout != value)
            {
                var selectedCfg = this.OptionManagementViewModel.LayoutConfigurationViewModel.CurrentConfigurationViewModel;
                // The live tool window layout, view configuration and main window placement are
                // copied into the current configuration only when it is the layout being left.
                // This must happen before selectedLayout changes and before ReloadLayout replaces
                // the windows, or the outgoing layout would keep stale state or get the new
                // layout's state.
                if (selectedCfg.Id == this.selectedLayout)
                {
                    selectedCfg.Layout = this.ParentViewModel.GetToolWindowLayout();
                    selectedCfg.ViewConfiguration = this.ParentViewModel.GetCurrentViewConfiguration();
                    selectedCfg.MainWindowPositionSizeAndWindowsState = this.ParentViewModel.GetMainWindowPositionSizeAndWindowsState();
                }

                // The field is updated before the configuration view model is told about the new
                // selection, so anything reading SelectedLayout during the reload already sees the
                // new Guid.
                this.selectedLayout = value;
                this.OptionManagementViewModel.LayoutConfigurationViewModel.LastTimeSelectedLayout = value;
                this.OptionManagementViewModel.LayoutConfigurationViewModel.SelectedLayout = value;
                // The configuration passed to ReloadLayout is read after LastTimeSelectedLayout
                // has been set just above.
                this.ParentViewModel.ReloadLayout(this.OptionManagementViewModel.LayoutConfigurationViewModel.LastTimeSelectedLayoutConfigurationViewModel);
                // The user-defined name of the current configuration is cleared only after the
                // reload has been done.
                this.OptionManagementViewModel.LayoutConfigurationViewModel.CurrentConfigurationViewModel.UserDefinedName = null;
                this.OnAutoPropertyChanged("SelectedLayout");
            }
        }
    }

    /// <summary>
    /// The getter recomputes the value on every read, so a value stored by the setter lasts only
    /// until the next get. When the tool window list is null the result is false. Because All
    /// returns true on an empty sequence, an empty but non-null list gives true.
    /// </summary>
    public bool AreAllLineShapeTablesOpen
    {
        get
        {
            // Update current value
            var shapeLineTableViewModels = this.ParentViewModel.GetToolWindowShapeLineTableViewModels();
            this.areAllLineShapeTablesOpen = shapeLineTableViewModels != null && shapeLineTableViewModels.All(x => x.IsOpen);
            return this.areAllLineShapeTablesOpen;
        }
        // The setter only updates the cached flag and raises a notification when the value
        // changes; no table is opened or closed here.
        set
        {
            if (this.areAllLineShapeTablesOpen != value)
            {
                this.areAllLineShapeTablesOpen = value;
                this.OnAutoPropertyChanged("AreAllLineShapeTablesOpen");
            }
        }
    }

    /// <summary>
    /// Gets the transaction manager service view model.
    /// </summary>
    /// <value>The transaction manager service view model.</value>
    public ITransactionManagerServiceViewModel TransactionManagerServiceViewModel
    {
        get
        {
            return this.ApplicationService.TransactionManagerServiceViewModel;
        }
    }

    /// <summary>
    /// Cleanup the viewmodel.
    /// </summary>
    public override void Cleanup()
    {
        // The transaction manager handlers are detached first, so no icon update can run on child
        // view models that are being cleaned up. The transaction manager service view model is
        // cleaned up after the child controls, and the base class last.
        this.TransactionManagerServiceViewModel.TransactionManager.ContextChanged -= this.OnUndoRedoContextChanged;
        this.TransactionManagerServiceViewModel.TransactionManager.TransactionClosed -= this.OnTransactionClosed;

        this.DrawingSelectionControlViewModel.Cleanup();
        this.DrawingEdgingControlViewModel.Cleanup();
        this.DrawingNeedleBedControlViewModel.Cleanup();
        this.GlobalDeleteDefaultControlViewModel.Cleanup();
        this.BackstageViewerRecentViewModel.Cleanup();
        this.DrawingOptionsControlViewModel.Cleanup();
        this.TransactionManagerServiceViewModel.Cleanup();

        base.Cleanup();
    }

    /// <summary>
    /// Invoked when the language was changed.
    /// </summary>
    public override void OnLanguageChanged()
    {
        // Each child control view model is re-localized here, and then each layout wrapper, before
        // the base class handles the change.
        this.DrawingSelectionControlViewModel.ChangeLanguage();
        this.DrawingEdgingControlViewModel.ChangeLanguage();
        this.DrawingNeedleBedControlViewModel.ChangeLanguage();
        this.GlobalDeleteDefaultControlViewModel.ChangeLanguage();
        this.NeedleProtectionControlViewModel.ChangeLanguage();
        this.BackstageViewerRecentViewModel.ChangeLanguage();
        this.DrawingOptionsControlViewModel.ChangeLanguage();

        // Each layout wrapper translates its own texts; wrappers are created and removed in
        // OnLayoutConfigurationItemsChanged.
        this.LayoutConfigurationItems.ForEach(itm => itm.ChangeLanguage());

        base.OnLanguageChanged();
    }

    /// <summary>
    /// Raised only from SaveOptionBeforeClose, so subscribers can store the quick access toolbar
    /// configuration when the window closes.
    /// </summary>
    public event EventHandler RequestQuickAccessToolBarConfiguration;

    /// <summary>
    /// Saves the option before close.
    /// </summary>
    public void SaveOptionBeforeClose()
    {
        // The last drawing option is saved before the event is raised. With no subscribers the
        // null-conditional call does nothing.
        this.DrawingOptionsControlViewModel.SaveLastDrawingOption();
        this.RequestQuickAccessToolBarConfiguration?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Select the changed layout.
    /// </summary>
    public void SelectChangedLayout()
    {
        // Writes the field directly rather than through the setter, so the outgoing layout is not
        // saved, ReloadLayout is not called and IgnoreLayoutSelection is left alone. Only
        // LastTimeSelectedLayout is synchronised, followed by a change notification.
        this.selectedLayout = this.OptionManagementViewModel.LayoutConfigurationViewModel.CurrentConfigurationViewModel.Id;
        this.OptionManagementViewModel.LayoutConfigurationViewModel.LastTimeSelectedLayout = this.selectedLayout;
        this.OnPropertyChanged(() => this.SelectedLayout);
    }

    /// <summary>
    /// Select the given layout.
    /// </summary>
    /// <param name="layoutId">The layout id.</param>
    public void SelectedToLayout(Guid layoutId)
    {
        // Sets only the field and raises the notification. Like SelectLayoutWithoutLoadIt, it
        // neither saves the outgoing layout nor reloads anything, and it leaves
        // LastTimeSelectedLayout untouched.
        this.selectedLayout = layoutId;
        this.OnPropertyChanged(() => this.SelectedLayout);
    }

    /// <summary>
    /// Selects a layout without load it.
    /// </summary>
    /// <param name="guid">The id.</param>
    public void SelectLayoutWithoutLoadIt(Guid guid)
    {
        // The same field-only update as SelectedToLayout; bindings see the new Guid but no layout
        // is loaded.
        this.selectedLayout = guid;
        this.OnPropertyChanged(() => this.SelectedLayout);
    }

    /// <summary>
    /// Update IsOpen property on Form Border tools
    /// </summary>
    public void UpdateIsOpenFormBorderAndFormMark()
    {
        // No value is changed here; the notifications make bindings read both IsOpen properties
        // again.
        this.OnPropertyChanged(() => this.IsToolWindowFormBorderColorOpen);
        this.OnPropertyChanged(() => this.IsToolWindowFormMarksOpen);
    }

    /// <summary>
    /// Updates the label FormBorder and Marks commands
    /// </summary>
    public void UpdateLabelFormBorderAndFormMarkCommands()
    {
        // Either out value may be null, and both may be set at once; each one that is present adds
        // a suffix to the labels.
        this.GetActiveSinglePatternOrPatternElement(out ISinglePatternDataViewModel singlePatternViewModel, out IPatternElementLocalViewModel patternElementViewModel);

        string formBorderCmdLabel = this.Translation["FormBorderColor_ToolWindowTitle"].ToString();
        string formMarksCmdLabel = this.Translation["FormMarks_ToolWindowTitle"].ToString();

        // The pattern name is appended first and the element name second. With base title T,
        // pattern "P1" and element "E2" the label becomes "T - P1 - E2". With only the element it
        // is "T - E2", and with neither it stays "T".
        if (singlePatternViewModel != null)
        {
            formBorderCmdLabel = $"{formBorderCmdLabel} - {singlePatternViewModel.Name}";
            formMarksCmdLabel = $"{formMarksCmdLabel} - {singlePatternViewModel.Name}";
        }

        if (patternElementViewModel != null)
        {
            formBorderCmdLabel = $"{formBorderCmdLabel} - {patternElementViewModel.Name}";
            formMarksCmdLabel = $"{formMarksCmdLabel} - {patternElementViewModel.Name}";
        }

        // Assigning the labels updates both ribbon commands together, so their suffixes always
        // stay alike.
        this.ShowTableFormBorderColorCommand.Label = formBorderCmdLabel;
        this.ShowTableFormMarksCommand.Label = formMarksCmdLabel;
    }

    /// <summary>
    /// Returns the first window in Application.Current.Windows whose IsActive is true, or null when
    /// no window reports being active; callers must handle null.
    /// </summary>
    [CanBeNull]
    internal static Window GetCurrentWindow()
    {
        Window currentWindow = null;

        foreach (Window window in Application.Current.Windows)
        {
            if (window.IsActive)
            {
                currentWindow = window;
                break;
            }
        }

        return currentWindow;
    }

    /// <summary>
    /// The view manager is notified before CurrentActiveDocumentWindow is read, and the dialog
    /// container is updated before the documents and tool windows are. The document passed on can
    /// be null, which UpdateContextualTab handles in its own null case.
    /// </summary>
    internal virtual void UpdateActiveDocument()
    {
        this.ParentViewModel.ViewManagerService.FireActiveDocumentChanged();
        DocumentWindowViewModelBase newDocumentWindow = this.ParentViewModel.CurrentActiveDocumentWindow;
        this.ParentViewModel.DialogContainerService.ActiveDocumentChanged(newDocumentWindow);

        // Document and tool windows get the new document only if they implement
        // IDocumentChangedInterest; others are skipped by OfType.
        this.ParentViewModel.DocumentWindowItems.OfType<IDocumentChangedInterest>().ForEach(itm => itm.DocumentChanged(newDocumentWindow));
        this.ParentViewModel.ToolWindowItems.OfType<IDocumentChangedInterest>().ForEach(itm => itm.DocumentChanged(newDocumentWindow));
    }

    internal virtual void UpdateContextualTab(bool isClosingAction)
    {
        // The active document is propagated first, so everything below works on the current
        // CurrentActiveDocumentWindow.
        this.UpdateActiveDocument();

        // Availability is worked out across all open documents, not just the active one: the
        // drawing option tab is available when any drawing document is not read-only.
        bool isDrawingOptionAvailable = this.ParentViewModel.DocumentWindowItems.OfType<DocumentWindowDrawingViewViewModelBase>()
            .Any(itm => !itm.IsReadOnly);

        // The shape editor and Yc view tabs are available while at least one document of that kind
        // is open, whichever one is active.
        bool isShapeEditAvailable = this.ParentViewModel.DocumentWindowItems.OfType<DocumentWindowLineShapeViewViewModel>().Any();

        bool isYcViewAvailable = this.ParentViewModel.DocumentWindowItems.OfType<DocumentWindowYcViewViewModel>().Any();

        // An active design view whose layer switcher has the shape layer selected also makes the
        // shape editor tab available. Without a layer switcher the flag is left as computed above.
        if (this.ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDesignViewViewModel documentWindowDesignViewViewModel)
        {
            if (documentWindowDesignViewViewModel.DesignViewViewModel?.LayerSwitcherViewModel != null)
            {
                isShapeEditAvailable |= documentWindowDesignViewViewModel.DesignViewViewModel.LayerSwitcherViewModel.IsShapeLayerSelected;
            }
        }

        // Cases are tested in order, so a document matching more than one type pattern takes the
        // first matching case.
        switch (this.ParentViewModel.CurrentActiveDocumentWindow)
        {
            case DocumentWindowYcViewViewModel _:
                // The standard tab is recorded only when entering the contextual tab, so switching
                // between two Yc documents keeps the tab recorded on first entry. If none of the
                // five standard tabs is selected, lastActiveTab keeps its old value.
                if (!this.IsContextualTabYcViewSelected)
                {
                    if (this.IsHomeTabSelected)
                    {
                        this.lastActiveTab = "home";
                    }
                    else if (this.IsDrawingToolsTabSelected)
                    {
                        this.lastActiveTab = "drawing";
                    }
                    else if (this.IsSelectionTabSelected)
                    {
                        this.lastActiveTab = "selection";
                    }
                    else if (this.IsViewTabSelected)
                    {
                        this.lastActiveTab = "view";
                    }
                    else if (this.IsDevelopmentTabSelected)
                    {
                        this.lastActiveTab = "dev";
                    }
                }

                this.IsContextualTabYcViewSelected = true;
                break;
            case DocumentWindowLineShapeViewViewModel _:
                // This follows the same rule as the Yc case: the standard tab is remembered only
                // on first entry into the shape editor tab.
                if (!this.IsContextualTabShapeEditorSelected)
                {
                    if (this.IsHomeTabSelected)
                    {
                        this.lastActiveTab = "home";
                    }
                    else if (this.IsDrawingToolsTabSelected)
                    {
                        this.lastActiveTab = "drawing";
                    }
                    else if (this.IsSelectionTabSelected)
                    {
                        this.lastActiveTab = "selection";
                    }
                    else if (this.IsViewTabSelected)
                    {
                        this.lastActiveTab = "view";
                    }
                    else if (this.IsDevelopmentTabSelected)
                    {
                        this.lastActiveTab = "dev";
                    }
                }

                // isShapeEditAvailable is forced to true so that the assignment at the end of the
                // method does not hide the tab just selected.
                this.IsContextualTabShapeEditorAvailable = true;
                this.IsContextualTabShapeEditorSelected = true;
                isShapeEditAvailable = true;
                break;
            case DocumentWindowDrawingViewViewModelBase _:
                // This case checks availability rather than selection, and it records only the
                // home or development tab; the other standard tabs are not remembered here.
                if (!this.IsContextualTabDrawingOptionAvailable)
                {
                    if (this.IsHomeTabSelected)
                    {
                        this.lastActiveTab = "home";
                    }
                    else if (this.IsDevelopmentTabSelected)
                    {
                        this.lastActiveTab = "dev";
                    }
                }

                // The drawing option contextual tab and the home tab are both set selected.
                this.IsContextualTabDrawingOptionSelected = true;
                this.IsHomeTabSelected = true;
                break;
            // With no active document, tab selection is left as it is; only the availability flags
            // below are updated.
            case null:
                break;
            default:
                // For any other document type the remembered tab is restored, except while a
                // window is closing, and lastActiveTab is then cleared so it is restored once. For
                // example, opening a Yc view while the Selection tab is shown stores "selection";
                // activating a different kind of document later selects the Selection tab and
                // resets the value to empty. An empty or unknown value selects nothing.
                if (!isClosingAction)
                {
                    switch (this.lastActiveTab)
                    {
                        case "home":
                            this.IsHomeTabSelected = true;
                            break;
                        case "drawing":
                            this.IsDrawingToolsTabSelected = true;
                            break;
                        case "selection":
                            this.IsSelectionTabSelected = true;
                            break;
                        case "view":
                            this.IsViewTabSelected = true;
                            break;
                        case "dev":
                            this.IsDevelopmentTabSelected = true;
                            break;
                    }

                    this.lastActiveTab = string.Empty;
                }

                break;
        }

        // The availability flags are assigned last, after the tab selection above, from the values
        // computed at the start and adjusted by the switch.
        this.IsContextualTabDrawingOptionAvailable = isDrawingOptionAvailable;
        this.IsContextualTabYcViewAvailable = isYcViewAvailable;
        this.IsContextualTabShapeEditorAvailable = isShapeEditAvailable;
    }

    /// <summary>
    /// Must run before LayoutCollectionView is used, since the view is created here over
    /// LayoutConfigurationItems.
    /// </summary>
    private void InitLayoutItems()
    {
        ILayoutConfigurationViewModel layoutViewModel = this.OptionManagementViewModel.LayoutConfigurationViewModel;

        // Seeds the wrapper list by passing the whole existing collection to the change handler as
        // one synthetic Add event. This reuses the same wrapping path that later additions take.
        this.OnLayoutConfigurationItemsChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, layoutViewModel.LayoutConfigurationCollection));

        // dummyItem is only referenced inside the lambda passed to Property.NameOf, to name the
        // SortIndex property path.
        LayoutConfigurationWrapperViewModel dummyItem = null;
        this.LayoutCollectionView = new ListCollectionView(this.LayoutConfigurationItems);
        this.LayoutCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => dummyItem.LayoutConfigurationItemViewModel.SortIndex), ListSortDirection.Ascending));

        // Live sorting is turned on only where the view supports it; it moves a wrapper when its
        // SortIndex changes without the collection being rebuilt.
        if (this.LayoutCollectionView.CanChangeLiveSorting)
        {
            this.LayoutCollectionView.LiveSortingProperties.Add(Property.NameOf(() => dummyItem.LayoutConfigurationItemViewModel.SortIndex));
            this.LayoutCollectionView.IsLiveSorting = true;
        }

        // The subscription is made after seeding, so the existing items are not wrapped twice. The
        // field is then set directly, without running the setter's save-and-reload logic.
        layoutViewModel.LayoutConfigurationCollection.AddCollectionChanged(this.OnLayoutConfigurationItemsChanged);
        this.selectedLayout = this.OptionManagementViewModel.LayoutConfigurationViewModel.SelectedLayout;
    }

    /// <summary>
    /// Keeps LayoutConfigurationItems in step with the layout configuration collection, one wrapper
    /// per ILayoutConfigurationItemViewModel; items of other types are skipped by OfType.
    /// </summary>
    private void OnLayoutConfigurationItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                if (e.NewItems != null)
                {
                    // ReSharper disable once ParameterTypeCanBeEnumerable.Local
                    // ReSharper disable once LoopCanBeConvertedToQuery
                    foreach (ILayoutConfigurationItemViewModel newItem in e.NewItems.OfType<ILayoutConfigurationItemViewModel>())
                    {
                        this.LayoutConfigurationItems.Add(new LayoutConfigurationWrapperViewModel(newItem));
                    }
                }

                // The SelectedLayout notification is raised after any Add, even with no new items,
                // so a bound selector can match the selection against the current wrappers again.
                this.OnPropertyChanged(() => this.SelectedLayout);
                break;
            // The matching wrapper is found by reference to its inner item, then removed and
            // cleaned up; an unknown item is ignored. Replace, Move and Reset actions fall through
            // the switch and change nothing.
            case NotifyCollectionChangedAction.Remove:
                if (e.OldItems != null)
                {
                    foreach (ILayoutConfigurationItemViewModel oldItem in e.OldItems.OfType<ILayoutConfigurationItemViewModel>())
                    {
                        LayoutConfigurationWrapperViewModel item = this.LayoutConfigurationItems.FirstOrDefault(itm => itm.LayoutConfigurationItemViewModel == oldItem);

                        if (item != null)
                        {
                            this.LayoutConfigurationItems.Remove(item);
                            item.Cleanup();
                        }
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Closing a transaction and changing the undo/redo context both lead to the same icon refresh.
    /// </summary>
    private void OnTransactionClosed(object sender, EventArgs<TransactionId> e)
    {
        this.UpdateUndoRedoCommandIcons();
    }

    private void OnUndoRedoContextChanged(object sender, EventArgs<IDataContract> e)
    {
        this.UpdateUndoRedoCommandIcons();
    }

    /// <summary>
    /// The contextual icon is shown only when the step exists but does not belong to the active
    /// context. If CanUndo is false, or the undo is on the active context, the plain "Undo_2_16"
    /// key is used, and redo follows the same rule. A command that is still null is skipped.
    /// </summary>
    private void UpdateUndoRedoCommandIcons()
    {
        ITransactionManager transactionManager = this.TransactionManagerServiceViewModel.TransactionManager;

        if (this.UndoCommand != null)
        {
            if (transactionManager.CanUndo && !transactionManager.IsUndoOnActiveContext)
            {
                this.UndoCommand.ImageSourceSmallKey = "UndoContextual_2_16";
            }
            else
            {
                this.UndoCommand.ImageSourceSmallKey = "Undo_2_16";
            }
        }

        if (this.RedoCommand != null)
        {
            if (transactionManager.CanRedo && !transactionManager.IsRedoOnActiveContext)
            {
                this.RedoCommand.ImageSourceSmallKey = "RedoContextual_2_16";
            }
            else
            {
                this.RedoCommand.ImageSourceSmallKey = "Redo_2_16";
            }
        }
    }
}
