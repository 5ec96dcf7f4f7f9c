/*
 * Backs a tool window that lists the shape sizes of a shape collection and the single shapes
 * inside each size. The constructor mirrors the collection's sizes into ShapeSizeItems as wrapper
 * view models, shown through a view that sorts live by SortIndex. It also follows orders, their
 * single patterns and those patterns' pending forms by attaching handlers and replaying their
 * current contents as Add events; Cleanup detaches the size handler and replays a Remove. Ribbon
 * commands create, duplicate, rename, delete, import and save sizes and shapes by calling the
 * shape, single pattern and view manager services, mostly inside TransactionUnit blocks and after
 * confirmation or name dialogs. Hot keys and the selection logic decide which size or shape a
 * command acts on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using GongSolutions.Wpf.DragDrop;
using Phx.Components.Business;
using Phx.Components.Business.Base;
using Phx.Components.Business.Importers;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Pattern.ChangeNameBeforeCreation;
using Phx.Components.UI.Dialogs.Shape.AssignKwShapes;
using Phx.Components.UI.Dialogs.Shape.NewLineShape;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.PendingForm;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.DependencyInjection.Contracts;
using Phx.Extensions;
using Phx.Translation;
using Phx.UI.Core.Controls.Helper;

namespace Phx.Components.UI.VmControls.Shape.ShapeList
{
    /// <summary>
    /// ViewModel for a shape list control
    /// </summary>
    [HelpTopic(HelpTopicId.ToolShapeList)]
    public class ShapeListViewModel : ToolWindowContentViewModelBase, IHotkeyConfigurationShapeListViewModel
    {
        #region Private fields

        /// <summary>
        /// Backing field for ShowSelection. It is set true by OnActivated and false by
        /// OnDeactivated, so bindings can show the selection only while the tool window is active.
        /// </summary>
        private bool showSelection;

        #endregion

        #region ctor

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="shapeCollectionViewModel">IShapeCollectionViewModel</param>
        public ShapeListViewModel(IShapeCollectionViewModel shapeCollectionViewModel)
        {
            // The shape collection is the one source for sizes, single shapes and the pattern
            // project; every command and handler below reads through it.
            ShapeCollectionViewModel = shapeCollectionViewModel;
            ShapeCollectionViewModel.ShapeSizeCollection.AddCollectionChanged(this.OnShapeSizeCollectionChanged);
            // The handler is attached first and then called once by hand with an Add event that
            // carries the whole current size collection. This way sizes that existed before
            // construction also get ShapeSizeWrapperViewModel entries in ShapeSizeItems, and later
            // events keep the list in step. Cleanup undoes this pair in reverse order.
            this.OnShapeSizeCollectionChanged(default, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (IList)ShapeCollectionViewModel.ShapeSizeCollection));

            // This null local only gives the lambdas below a typed receiver from which
            // Property.NameOf builds the name of the SortIndex property used for sorting.
            ShapeSizeWrapperViewModel defaultItem = default;
            // The view is built after the replay above, over an already filled ShapeSizeItems. It
            // sorts ascending by each wrapper's size SortIndex, so the list shows this order
            // rather than the raw insertion order of the collection.
            ShapeSizeView = new ListCollectionView(ShapeSizeItems);
            ShapeSizeView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => defaultItem.ShapeSizeDataViewModel.SortIndex), ListSortDirection.Ascending));
            // Live sorting is switched on only where the view allows it. With it on, a changed
            // SortIndex, such as one set by the drag-and-drop renumbering, moves the item in the
            // view without a manual refresh.
            if (ShapeSizeView.CanChangeLiveSorting)
            {
                ShapeSizeView.LiveSortingProperties.Add(Property.NameOf(() => defaultItem.ShapeSizeDataViewModel.SortIndex));
                ShapeSizeView.IsLiveSorting = true;
            }

            // This subscription is made after the initial fill, so the constructor replay does not
            // reach the renumbering handler.
            this.ShapeSizeItems.CollectionChanged += OnMyShapeSizeCollectionChanged;

            // A pattern project may have no pattern collection. In that case no order, single
            // pattern or pending form events are tracked, and AllSinglePattern falls back to an
            // empty sequence.
            if (ShapeCollectionViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null)
            {
                ShapeCollectionViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.OrderCollection.AddCollectionChanged(this.OnOrderCollectionChanged);
                // This is the same attach-then-replay step as for sizes. Each existing order gets
                // its single pattern collection subscribed, and the replay there in turn
                // subscribes each pattern's pending forms.
                this.OnOrderCollectionChanged(default, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (IList)ShapeCollectionViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.OrderCollection));
            }

            // Each command with a Kw twin differs from it only in the handler it calls; labels,
            // tooltips and images are the same for both members of the pair.
            ImportShapeCommand = new ActionRibbonCommand(this.OnImportShapeCommandExecute) { LabelTranslationKey = "ImportShape", ScreenTipDescriptionTranslationKey = "ImportShapeTooltip", ScreenTipHeaderTranslationKey = "ImportShapeTooltipHeader", ImageSourceSmallKey = "LoadShapeFile16", ImageSourceLargeKey = "LoadShapeFile16" };
            ImportShapeKwCommand = new ActionRibbonCommand(this.OnImportShapeKwCommandExecute) { LabelTranslationKey = "ImportShape", ScreenTipDescriptionTranslationKey = "ImportShapeTooltip", ScreenTipHeaderTranslationKey = "ImportShapeTooltipHeader", ImageSourceSmallKey = "LoadShapeFile16", ImageSourceLargeKey = "LoadShapeFile16" };
            // Both save-all commands share one CanExecute predicate,
            // OnSaveAllShapesToFileCommandCanExecute.
            SaveAllShapesToFileCommand = new ActionRibbonCommand(this.OnSaveAllShapesToFileCommandExecute, this.OnSaveAllShapesToFileCommandCanExecute) { LabelTranslationKey = "ShapeListControl_SaveAllShapesToFile" };
            SaveAllKwShapesToFileCommand = new ActionRibbonCommand(this.OnSaveAllKwShapesToFileCommandExecute, this.OnSaveAllShapesToFileCommandCanExecute) { LabelTranslationKey = "ShapeListControl_SaveAllShapesToFile" };
            CreateNewShapeSizeCommand = new ActionRibbonCommand(this.OnCreateNewShapeSizeCommandExecute) { LabelTranslationKey = "ShapeListControl_AddNewShapeSize" };
            CreateNewShapeSizeKwCommand = new ActionRibbonCommand(this.OnCreateNewShapeSizeKwCommandExecute) { LabelTranslationKey = "ShapeListControl_AddNewShapeSize" };
            CreateNewShapeSizeBeforeCommand = new ActionRibbonCommand<ShapeSizeWrapperViewModel>(this.OnCreateNewShapeSizeBeforeExecute) { LabelTranslationKey = "ShapeListControl_AddNewSizeAbove" };
            CreateNewShapeSizeAfterCommand = new ActionRibbonCommand<ShapeSizeWrapperViewModel>(this.OnCreateNewShapeSizeAfterExecute) { LabelTranslationKey = "ShapeListControl_AddNewSizeBelow" };
            DuplicateShapeSizeCommand = new ActionRibbonCommand<ShapeSizeWrapperViewModel>(OnDuplicateShapeSizeCommandExecute) { LabelTranslationKey = "ShapeSizeViewModel_Duplicate" };
            // The size, single-shape and multi-shape removal commands all get the same configured
            // delete hot key, and both rename commands share one rename key. HandleHotKey decides
            // which command a key press runs, depending on what is selected.
            RemoveShapeSizeCommand = new ActionRibbonCommand<ShapeSizeWrapperViewModel>(OnRemoveShapeSizeCommandExecute, OnRemoveShapeSizeCommandCanExecute) { LabelTranslationKey = "ShapeListControl_DeleteShapeSize", ImageSourceSmallKey = "Delete16", HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.DeleteObjectFromProject, typeof(IHotkeyConfigurationShapeListViewModel)) };
            RenameShapeSizeCommand = new ActionRibbonCommand<ShapeSizeWrapperViewModel>(OnRenameShapeSizeCommandExecute) { HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.RenameObject, typeof(IHotkeyConfigurationShapeListViewModel)), LabelTranslationKey = "ShapeSizeViewModel_Rename" };
            // These create commands take the target size wrapper as their parameter. The
            // OnSelectedSize variants below take no parameter and act only when exactly one size
            // exists.
            CreateNewSingleShapeCommand = new ActionRibbonCommand<ShapeSizeWrapperViewModel>(OnCreateNewSingleShapeCommandExecute) { ImageSourceLargeKey = "NewSingleShape32", ImageSourceSmallKey = "NewSingleShape16", LabelTranslationKey = "SingleShapeList_NewShape" };
            CreateNewSingleShapeKwCommand = new ActionRibbonCommand<ShapeSizeWrapperViewModel>(OnCreateNewSingleShapeKwCommandExecute) { ImageSourceLargeKey = "NewSingleShape32", ImageSourceSmallKey = "NewSingleShape16", LabelTranslationKey = "SingleShapeList_NewShape" };
            CreateNewSingleShapeOnSelectedSizeCommand = new ActionRibbonCommand(this.OnCreateNewSingleShapeOnSelectedSizeCommandExecute) { ImageSourceLargeKey = "NewSingleShape32", ImageSourceSmallKey = "NewSingleShape16", LabelTranslationKey = "SingleShapeList_NewShape" };
            CreateNewSingleShapeKwOnSelectedSizeCommand = new ActionRibbonCommand(this.OnCreateNewSingleShapeKwOnSelectedSizeCommandExecute) { ImageSourceLargeKey = "NewSingleShape32", ImageSourceSmallKey = "NewSingleShape16", LabelTranslationKey = "SingleShapeList_NewShape" };
            CollapseAllSizesCommand = new ActionRibbonCommand(this.OnCollapseAllSizesCommandExecute) { LabelTranslationKey = "ShapeListControl_CollapseAllSizes" };
            ExpandAllSizesCommand = new ActionRibbonCommand(this.OnExpandAllSizesCommandExecute) { LabelTranslationKey = "ShapeListControl_ExpandAllSizes" };
            OpenSingleShapeEditorCommand = new ActionRibbonCommand<SingleShapeWrapperViewModel>(OnOpenSingleShapeEditorCommandExecute) { LabelTranslationKey = "ShapeManagement_ContextMenu_OpenShape" };
            DuplicateSingleShapeCommand = new ActionRibbonCommand<SingleShapeWrapperViewModel>(this.DuplicateSingleShapeCommandExecute) { LabelTranslationKey = "SingleShapeViewModel_DuplicateShape" };
            RemoveSingleShapeCommand = new ActionRibbonCommand<SingleShapeWrapperViewModel>(OnRemoveSingleShapeCommandExecute, OnRemoveSingleShapeCommandCanExecute) { LabelTranslationKey = "ShapeListControl_Delete", ImageSourceSmallKey = "Delete16", HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.DeleteObjectFromProject, typeof(IHotkeyConfigurationShapeListViewModel)) };
            RemoveMultipleSingleShapeCommand = new ActionRibbonCommand(this.OnRemoveMultipleSingleShapeCommandExecute) { LabelTranslationKey = "ShapeListControl_DeleteShapes", ImageSourceSmallKey = "Delete16", HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.DeleteObjectFromProject, typeof(IHotkeyConfigurationShapeListViewModel)) };
            RenameSingleShapeCommand = new ActionRibbonCommand<SingleShapeWrapperViewModel>(OnRenameSingleShapeCommandExecute) { LabelTranslationKey = "SingleShapeViewModel_Rename", HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.RenameObject, typeof(IHotkeyConfigurationShapeListViewModel)) };
            SaveSingleShapeAsShapeCommand = new ActionRibbonCommand<SingleShapeWrapperViewModel>(OnSaveSingleShapeAsShapeCommandExecute) { LabelTranslationKey = "ShapeListControl_ShapeSaveAs" };
            SaveSingleShapeAsShapeKwCommand = new ActionRibbonCommand<SingleShapeWrapperViewModel>(OnSaveSingleShapeAsShapeKwCommandExecute) { LabelTranslationKey = "ShapeListControl_ShapeSaveAs" };
            SaveShapeSizeAsShapeCommand = new ActionRibbonCommand<ShapeSizeWrapperViewModel>(OnSaveShapeSizeAsShapeCommandExecute, OnSaveShapeSizeAsShapeCommandCanExecute) { LabelTranslationKey = "ShapeListControl_SizeSaveAs" };
            SaveShapeSizeAsShapeKwCommand = new ActionRibbonCommand<ShapeSizeWrapperViewModel>(OnSaveShapeSizeAsShapeKwCommandExecute, OnSaveShapeSizeAsShapeCommandCanExecute) { LabelTranslationKey = "ShapeListControl_SizeSaveAs" };
            ShowSingleShapeRasterFormPreviewCommand = new ActionRibbonCommand<SingleShapeWrapperViewModel>(OnShowSingleShapeRasterFormPreviewCommandExecute) { LabelTranslationKey = "ShowRasterizedShapeRibbonCommand", ImageSourceLargeKey = "ShapeGreen32", ImageSourceSmallKey = "ShapeGreen16", ScreenTipHeaderTranslationKey = "ShowRasterizedShapeRibbonCommandTooltipHeader", ScreenTipDescriptionTranslationKey = "ShowRasterizedShapeRibbonCommandTooltip" };
            RemoveAllSinglePatternCommand = new ActionRibbonCommand<SingleShapeWrapperViewModel>(OnRemoveAllSinglePatternCommandExecute) { LabelTranslationKey = "ShapeListControl_RemoveFromAllDesignStates" };
            OpenKwShapePositioningDialog = new ActionRibbonCommand<ISinglePatternDataViewModel>(this.OnOpenKwShapePositioningDialogExecute);

            DropHandler = new CustomDropHandler(ShapeCollectionViewModel);
        }

        #endregion

        #region public Methods & Properties

        /// <summary>
        /// Shows the selection when the tool window is activated.
        /// </summary>
        public override void OnActivated()
        {
            // Activation only turns the selection display back on; it does not restore size
            // selections that were cleared on the last deactivation.
            this.ShowSelection = true;
        }

        /// <summary>
        /// Hides the selection and unselects all sizes when the tool window is deactivated.
        /// </summary>
        public override void OnDeactivated()
        {
            // Deactivation hides the selection and clears IsSelected on the size wrappers.
            // SetIsUnselected does not touch single shape wrappers, so their selection flags stay
            // set.
            this.ShowSelection = false;
            this.SetIsUnselected();
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show selection].
        /// </summary>
        /// <value><c>true</c> if [show selection]; otherwise, <c>false</c>.</value>
        public bool ShowSelection
        {
            get => this.showSelection;
            set
            {
                // Comparing with the current value keeps repeated activation or deactivation calls
                // from raising PropertyChanged again.
                if (this.ShowSelection != value)
                {
                    this.showSelection = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Is KW shape list?
        /// </summary>
        public bool IsKw => false /* other version: this.ShapeCollectionViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.KwFront || this.ShapeCollectionViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.KwRear (no such kinds here) */;

        /// <summary>
        /// Gets the SaveAllShapesToFileCommand
        /// </summary>
        public ActionRibbonCommand SaveAllShapesToFileCommand { get; }

        /// <summary>
        /// Gets the SaveAllKwShapesToFileCommand
        /// </summary>
        public ActionRibbonCommand SaveAllKwShapesToFileCommand { get; }

        /// <summary>
        /// Gets the RemoveAllSinglePatternCommand
        /// </summary>
        public ActionRibbonCommand<SingleShapeWrapperViewModel> RemoveAllSinglePatternCommand { get; }

        /// <summary>
        /// Gets the ExpandAllSizesCommand
        /// </summary>
        public ActionRibbonCommand ExpandAllSizesCommand { get; }

        /// <summary>
        /// Gets the CollapseAllSizesCommand
        /// </summary>
        public ActionRibbonCommand CollapseAllSizesCommand { get; }

        /// <summary>
        /// Gets all single pattern.
        /// </summary>
        /// <value>All single pattern.</value>
        public IEnumerable<ISinglePatternDataViewModel> AllSinglePattern => ShapeCollectionViewModel.PatternProjectDataViewModel.PatternCollectionViewModel?.AllSinglePatternCollection ?? Enumerable.Empty<ISinglePatternDataViewModel>();

        /// <summary>
        /// Gets any single pattern.
        /// </summary>
        /// <value>Is any pattern?</value>
        public bool AnySinglePattern => this.AllSinglePattern.Any();

        /// <summary>
        /// Gets any single pattern without pending form.
        /// </summary>
        public bool AnySinglePatternWithoutPendingForm => this.AllSinglePattern.Any(m => m.PendingForms.Any() == false);

        /// <summary>
        /// Gets any order.
        /// </summary>
        /// <value>Is any order.</value>
        public bool AnyOrder => this.ShapeCollectionViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null && this.ShapeCollectionViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.OrderCollection.Any();

        /// <summary>
        /// Gets the CreateNewShapeSizeAfterCommand
        /// </summary>
        public ActionRibbonCommand<ShapeSizeWrapperViewModel> CreateNewShapeSizeAfterCommand { get; }

        /// <summary>
        /// Gets the CreateNewShapeSizeBeforeCommand
        /// </summary>
        public ActionRibbonCommand<ShapeSizeWrapperViewModel> CreateNewShapeSizeBeforeCommand { get; }

        /// <summary>
        /// Gets the CreateNewShapeSizeCommand
        /// </summary>
        public ActionRibbonCommand CreateNewShapeSizeCommand { get; }

        /// <summary>
        /// Gets the CreateNewShapeSizeKwCommand
        /// </summary>
        public ActionRibbonCommand CreateNewShapeSizeKwCommand { get; }

        /// <summary>
        /// Gets the CreateNewSingleShapeCommand
        /// </summary>
        public ActionRibbonCommand<ShapeSizeWrapperViewModel> CreateNewSingleShapeCommand { get; }

        /// <summary>
        /// Gets the CreateNewSingleShapeKwCommand
        /// </summary>
        public ActionRibbonCommand<ShapeSizeWrapperViewModel> CreateNewSingleShapeKwCommand { get; }

        /// <summary>
        /// Gets the CreateNewSingleShapeOnSelectedSizeCommand
        /// </summary>
        public ActionRibbonCommand CreateNewSingleShapeOnSelectedSizeCommand { get; }

        /// <summary>
        /// Gets the CreateNewSingleShapeKwOnSelectedSizeCommand
        /// </summary>
        public ActionRibbonCommand CreateNewSingleShapeKwOnSelectedSizeCommand { get; }

        /// <summary>
        /// Gets the DuplicateShapeSizeCommand
        /// </summary>
        public ActionRibbonCommand<ShapeSizeWrapperViewModel> DuplicateShapeSizeCommand { get; }

        /// <summary>
        /// Gets the OpenKwShapePositioningDialog
        /// </summary>
        public ActionRibbonCommand<ISinglePatternDataViewModel> OpenKwShapePositioningDialog { get; }

        /// <summary>
        /// Gets the DuplicateSingleShapeCommand
        /// </summary>
        public ActionRibbonCommand<SingleShapeWrapperViewModel> DuplicateSingleShapeCommand { get; }

        /// <summary>
        /// Gets the ImportShapeCommand
        /// </summary>
        public ActionRibbonCommand ImportShapeCommand { get; }

        /// <summary>
        /// Gets the ImportShapeKwCommand
        /// </summary>
        public ActionRibbonCommand ImportShapeKwCommand { get; }

        /// <summary>
        /// Gets the OpenSingleShapeEditorCommand
        /// </summary>
        public ActionRibbonCommand<SingleShapeWrapperViewModel> OpenSingleShapeEditorCommand { get; }

        /// <summary>
        /// Gets the RemoveShapeSizeCommand
        /// </summary>
        public ActionRibbonCommand<ShapeSizeWrapperViewModel> RemoveShapeSizeCommand { get; }

        /// <summary>
        /// Gets the RemoveSingleShapeCommand
        /// </summary>
        public ActionRibbonCommand<SingleShapeWrapperViewModel> RemoveSingleShapeCommand { get; }

        /// <summary>
        /// Gets the RemoveMultipleSingleShapeCommand
        /// </summary>
        public ActionRibbonCommand RemoveMultipleSingleShapeCommand { get; }

        /// <summary>
        /// Gets the RenameShapeSizeCommand
        /// </summary>
        public ActionRibbonCommand<ShapeSizeWrapperViewModel> RenameShapeSizeCommand { get; }

        /// <summary>
        /// Gets the RenameSingleShapeCommand
        /// </summary>
        public ActionRibbonCommand<SingleShapeWrapperViewModel> RenameSingleShapeCommand { get; }

        /// <summary>
        /// Gets the SaveShapeSizeAsShapeCommand
        /// </summary>
        public ActionRibbonCommand<ShapeSizeWrapperViewModel> SaveShapeSizeAsShapeCommand { get; }

        /// <summary>
        /// Gets the SaveShapeSizeAsShapeKwCommand
        /// </summary>
        public ActionRibbonCommand<ShapeSizeWrapperViewModel> SaveShapeSizeAsShapeKwCommand { get; }

        /// <summary>
        /// Gets the SaveSingleShapeAsShapeCommand
        /// </summary>
        public ActionRibbonCommand<SingleShapeWrapperViewModel> SaveSingleShapeAsShapeCommand { get; }

        /// <summary>
        /// Gets the SaveSingleShapeAsShapeKwCommand
        /// </summary>
        public ActionRibbonCommand<SingleShapeWrapperViewModel> SaveSingleShapeAsShapeKwCommand { get; }

        /// <summary>
        /// Gets the ShapeCollectionViewModel
        /// </summary>
        public IShapeCollectionViewModel ShapeCollectionViewModel { get; }

        /// <summary>
        /// Gets the ShapeSizeItems
        /// </summary>
        public ObservableCollection<ShapeSizeWrapperViewModel> ShapeSizeItems { get; } = new ObservableCollection<ShapeSizeWrapperViewModel>();

        /// <summary>
        /// Gets the ShapeSizeView
        /// </summary>
        public ListCollectionView ShapeSizeView { get; }

        /// <summary>
        /// Gets the DropHandler
        /// </summary>
        public IDropTarget DropHandler { get; }

        /// <summary>
        /// Gets the ShowSingleShapeRasterFormPreviewCommand
        /// </summary>
        public ActionRibbonCommand<SingleShapeWrapperViewModel> ShowSingleShapeRasterFormPreviewCommand { get; }

        /// <summary>
        /// Is one size available
        /// </summary>
        public bool IsOneSizeAvailable => this.ShapeSizeItems.Count == 1;

        /// <summary>
        /// Is more than one size available
        /// </summary>
        public bool IsMultiSizeAvailable => this.ShapeSizeItems.Count > 1;

        /// <summary>
        /// Each access resolves the service from the dependency injection container. Static members
        /// such as AddSingleShapeToSinglePattern and the static command handlers use it without
        /// needing an instance.
        /// </summary>
        internal static IApplicationService ApplicationService => DependencyInjectionFactory.GetInstance<IApplicationService>();

        /// <summary>
        /// Handle keyboard input
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            // GetHotKeyAction maps the key event to a configured action for this view model.
            // Actions the switch does not handle go to the base class at the end.
            var hotkeyAction = HotkeyConfiguration.GetHotKeyAction(this, e);
            switch (hotkeyAction)
            {
                case HotkeyActions.RenameObject:
                    // Rename prefers a selected size: the first selected size wrapper enters
                    // rename mode. Only if no size is selected is the first selected single shape,
                    // in size order, put into rename mode. The key counts as handled even when
                    // nothing was selected.
                    ShapeSizeWrapperViewModel selShapeSizeWrapperViewModel = ShapeSizeItems.FirstOrDefault(itm => itm.IsSelected);
                    if (selShapeSizeWrapperViewModel != null)
                    {
                        selShapeSizeWrapperViewModel.IsRenamingActive = true;
                    }
                    else
                    {
                        SingleShapeWrapperViewModel selSingleShapeWrapperViewModel = this.GetAllSingleShapeItems().FirstOrDefault(itm => itm.IsSelected);
                        if (selSingleShapeWrapperViewModel != null)
                        {
                            selSingleShapeWrapperViewModel.IsRenamingActive = true;
                        }
                    }

                    return true;
                case HotkeyActions.DeleteObjectFromProject:
                    // Delete also checks sizes first. If a size is selected but
                    // RemoveShapeSizeCommand cannot run because that size is being renamed, the
                    // method returns false without looking at single shapes.
                    ShapeSizeWrapperViewModel removeShapeSizeWrapperViewModel = ShapeSizeItems.FirstOrDefault(itm => itm.IsSelected);
                    if (removeShapeSizeWrapperViewModel != null)
                    {
                        if (RemoveShapeSizeCommand.CanExecute(removeShapeSizeWrapperViewModel))
                        {
                            RemoveShapeSizeCommand.Execute(removeShapeSizeWrapperViewModel);
                            return true;
                        }
                    }
                    else
                    {
                        // With no size selected, the number of selected single shapes picks the
                        // command. One shape goes through RemoveSingleShapeCommand and its rename
                        // check, two or more go through RemoveMultipleSingleShapeCommand, and none
                        // returns false so the key stays unhandled.
                        List<SingleShapeWrapperViewModel> removeSingleShapeWrapperViewModel = this.GetAllSingleShapeItems().Where(itm => itm.IsSelected).ToList();
                        if (removeSingleShapeWrapperViewModel.Any() && removeSingleShapeWrapperViewModel.Count == 1)
                        {
                            if (RemoveSingleShapeCommand.CanExecute(removeSingleShapeWrapperViewModel.First()))
                            {
                                RemoveSingleShapeCommand.Execute(removeSingleShapeWrapperViewModel.First());
                                return true;
                            }
                        }
                        else if (removeSingleShapeWrapperViewModel.Any() && removeSingleShapeWrapperViewModel.Count > 1)
                        {
                            RemoveMultipleSingleShapeCommand.Execute();
                            return true;
                        }
                    }

                    return false;
                case HotkeyActions.SingleShapeListClearSelection:
                case HotkeyActions.ShapeListClearSelection:
                    // Both clear-selection actions reset every size wrapper and every single shape
                    // wrapper, unlike SetIsUnselected, which resets sizes only.
                    this.ShapeSizeItems.ForEach(itm => itm.IsSelected = false);
                    this.GetAllSingleShapeItems().ForEach(itm => itm.IsSelected = false);
                    return true;
            }

            return base.HandleHotKey(e);
        }

        /// <summary>
        /// Adds a SingleShape to a SinglePattern
        /// </summary>
        /// <param name="singleShapeDataViewModel">SingleShapeDataViewModel</param>
        /// <param name="singlePatternDataViewModel">SinglePatternDataViewModel</param>
        public static void AddSingleShapeToSinglePattern(ISingleShapeDataViewModel singleShapeDataViewModel, ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            // This static method forwards to the single pattern service with the two flag
            // arguments fixed, so every caller gets the same flag values.
            ApplicationService.SinglePatternService.AddSingleShapeToSinglePattern(singleShapeDataViewModel, singlePatternDataViewModel, false, true);
        }

        /// <summary>
        /// Gibt es mehrere selektierte Objekte
        /// </summary>
        public bool MultipleSingleShapesSelected
        {
            get
            {
                // Selected shapes are counted across all sizes, and counting stops as soon as a
                // second one is found. For example, one selected shape in each of two different
                // sizes returns true, while zero or one selected shape returns false.
                var selSingleShapes = 0;
                foreach (var sizes in this.ShapeSizeItems)
                {
                    foreach (var shape in sizes.SingleShapeItems)
                    {
                        if (shape.IsSelected)
                        {
                            selSingleShapes++;
                        }

                        if (selSingleShapes > 1)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Cleanup
        /// </summary>
        public override void Cleanup()
        {
            // The handler is detached first, and then a Remove of the whole size collection is
            // replayed. As a result each wrapper still in ShapeSizeItems is taken out and its own
            // Cleanup runs.
            ShapeCollectionViewModel.ShapeSizeCollection.RemoveCollectionChanged(this.OnShapeSizeCollectionChanged);
            this.OnShapeSizeCollectionChanged(default, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, (IList)ShapeCollectionViewModel.ShapeSizeCollection));
            base.Cleanup();
        }

        /// <summary>
        /// Call MultipleSingleShapesSelected Update
        /// </summary>
        public void UpdateMultipleSingleShapesSelected()
        {
             // This lets callers outside this class refresh bindings on
             // MultipleSingleShapesSelected after they change a shape's IsSelected without going
             // through SetIsSelected.
             this.OnPropertyChanged(() => this.MultipleSingleShapesSelected);
        }

        /// <inheritdoc cref="ISelectable"/>
        internal void SetIsSelected(ISelectable selectableItem)
        {
            // This builds the list of items to deselect: every size wrapper, and the single shape
            // wrappers only when neither Ctrl nor Shift is held. With Ctrl or Shift held, earlier
            // shape selections survive, which allows several shapes to be selected, while only one
            // size can be selected at a time.
            var allSelectableItems = new List<ISelectable>();
            foreach (var itm in this.ShapeSizeItems)
            {
                allSelectableItems.Add(itm);

                if ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control && (Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift)
                {
                    foreach (var singleShapeWrapperViewModel in itm.SingleShapeItems)
                    {
                        allSelectableItems.Add(singleShapeWrapperViewModel);
                    }
                }
            }

            foreach (var itm in allSelectableItems)
            {
                // Every collected item except the target is cleared. The target is then set even
                // if it was not in the list, for example a shape clicked while Ctrl is held.
                if (itm != selectableItem)
                {
                    itm.IsSelected = false;
                }
            }

            selectableItem.IsSelected = true;
            // The notification is raised after the selection change, so the multiple-selection
            // binding sees the new count.
            this.OnPropertyChanged(() => this.MultipleSingleShapesSelected);
        }

        internal void SetIsUnselected()
        {
            // Only size wrappers are cleared here; OnDeactivated relies on this.
            foreach (var itm in this.ShapeSizeItems)
            {
                itm.IsSelected = false;
            }
        }
        #endregion

        #region Handle commands

        /// <summary>
        /// For example, one size with no single shapes gives false, and so does any size whose
        /// IsRenamingActive is set, which keeps a save from starting while a size name is being
        /// edited.
        /// </summary>
        private bool OnSaveAllShapesToFileCommandCanExecute(object obj) => ShapeCollectionViewModel.GetAllSingleShapeViewModels().Any() && this.ShapeSizeItems.Any() && this.ShapeSizeItems.All(itm => itm.IsRenamingActive == false);

        private void OnSaveAllShapesToFileCommandExecute()
        {
            // The service reports success as a bool. On false a translated error message box is
            // shown; nothing is undone or retried. The per-size and per-shape save handlers below
            // follow the same pattern.
            var result = ApplicationService.ShapeService.SaveLocalizedAllShapesAsNewFile(ShapeCollectionViewModel);
            if (!result)
            {
                var messageBoxText = this.Translation["ComponentControls_MsgBox_ErrorSaveShapeFile"].ToString();
                var caption = this.Translation["Error"].ToString();
                var button = MessageBoxButton.OK;
                var icon = MessageBoxImage.Error;
                PhxMessageBox.Show(messageBoxText, caption, button, icon);
            }
        }

        private void OnSaveAllKwShapesToFileCommandExecute()
        {
            // This follows the same flow as the non-Kw save-all handler but calls the Kw save
            // method of the shape service.
            var result = ApplicationService.ShapeService.SaveLocalizedAllKwShapesAsNewFile(ShapeCollectionViewModel);
            if (!result)
            {
                var messageBoxText = this.Translation["ComponentControls_MsgBox_ErrorSaveShapeFile"].ToString();
                var caption = this.Translation["Error"].ToString();
                var button = MessageBoxButton.OK;
                var icon = MessageBoxImage.Error;
                PhxMessageBox.Show(messageBoxText, caption, button, icon);
            }
        }

        private static void OnRemoveAllSinglePatternCommandExecute(SingleShapeWrapperViewModel singleShapeWrapperViewModel)
        {
            // Endfertigung abbrechen
            var designStates = singleShapeWrapperViewModel.SingleShapeDataViewModel.PendingFormCollection.Select(m => m.SinglePattern.DesignState);
            // The finishing-state reset and the removals are grouped in one TransactionUnit. The
            // design-state sequence above is lazy: the ForEach inside the unit enumerates it
            // before any pending form is removed, so it still visits the design state of each
            // single pattern listed in the shape's pending forms. Moving that call after the
            // removal loop would run it over a changed collection.
            using (TransactionUnit transactionUnit = new TransactionUnit(TransactionId.RemoveSingleShapeFromAllSinglePattern))
            {
                designStates.ForEach(d => d.RemoveFinishingState());
                // ToList takes a snapshot of the pending forms because each removal call may
                // change the collection being walked.
                foreach (var itm in singleShapeWrapperViewModel.SingleShapeDataViewModel.PendingFormCollection.ToList())
                {
                    ApplicationService.SinglePatternService.RemoveSingleShapeFromSinglePattern(itm);
                }
            }
        }

        /// <summary>
        /// A shape cannot be deleted while its name is being edited; HandleHotKey checks this
        /// predicate before deleting.
        /// </summary>
        private static bool OnRemoveSingleShapeCommandCanExecute(SingleShapeWrapperViewModel singleShapeWrapperViewModel) => singleShapeWrapperViewModel.IsRenamingActive == false;

        private void OnExpandAllSizesCommandExecute()
        {
            // Expanding and collapsing change only the size wrappers' IsExpanded; shape wrappers
            // and the selection are left as they are.
            this.ShapeSizeItems.ForEach(itm =>
            {
                itm.IsExpanded = true;
            });
        }

        private void OnCollapseAllSizesCommandExecute()
        {
            this.ShapeSizeItems.ForEach(itm =>
            {
                itm.IsExpanded = false;
            });
        }
        /// <summary>
        /// A size can be saved as a shape file only if it contains at least one single shape and is
        /// not being renamed. Both size save commands use this predicate.
        /// </summary>
        private static bool OnSaveShapeSizeAsShapeCommandCanExecute(ShapeSizeWrapperViewModel shapeSizeWrapperViewModel) => shapeSizeWrapperViewModel.ShapeSizeDataViewModel.SingleShapeCollection.Any() && shapeSizeWrapperViewModel.IsRenamingActive == false;

        private void OnMyShapeSizeCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only changes made while a drag-and-drop modifies the collection renumber the sizes.
            // Ordinary adds and removes made by OnShapeSizeCollectionChanged leave SortIndex
            // alone.
            if (GongSolutions.Wpf.DragDrop.DragDrop.IsModifyCollectionWhileDrop)
            {
                using (TransactionUnit transactionUnit = new TransactionUnit(TransactionId.ShapeListSetShapeSizeSortIndex))
                {
                    // Inside one transaction, SortIndex is rewritten as 1 to n in the current
                    // ShapeSizeItems order. For example, dragging the third of sizes A, B, C to
                    // the top gives C = 1, A = 2, B = 3, and the live-sorted ShapeSizeView then
                    // follows these values.
                    ushort sortIndex = 1;
                    foreach (var itm in this.ShapeSizeItems)
                    {
                        itm.ShapeSizeDataViewModel.SortIndex = sortIndex;
                        sortIndex++;
                    }
                }
            }
        }

        private void CreateNewSize(bool before, IShapeSizeDataViewModel shapeSizeDataViewModel = null)
        {
            // Sizes can only be created with a line-shape shaping base; with any other shaping
            // base this method does nothing.
            if (ApplicationService.ShapeService.ShapingBase is IShapingLineShape shapingLineShape)
            {
                using (TransactionUnit transactionUnit = new TransactionUnit(TransactionId.ShapeListCreateNewShapeSize))
                {
                    if (this.ShapeCollectionViewModel.ShapeSizeCollection.Any())
                    {
                        // The reference size is the last size by SortIndex by default, the first
                        // one when inserting before, and an explicitly passed size overrides both.
                        // For example, with sizes S(1), M(2), L(3), CreateNewShapeSizeCommand
                        // passes before = true and no size, so the new size is inserted before S;
                        // the context command "after" on M inserts after M.
                        var shapeSizeDataViewModels = this.ShapeCollectionViewModel.ShapeSizeCollection.OrderBy(itm => itm.SortIndex).ToList();
                        Guid refId = shapeSizeDataViewModels.Last().Id;
                        if (before)
                        {
                            refId = shapeSizeDataViewModels.First().Id;
                        }

                        if (shapeSizeDataViewModel != null)
                        {
                            refId = shapeSizeDataViewModel.Id;
                        }

                        // The name comes from GetShapeSizeName with the same direction flag. Its
                        // free names are therefore taken from before the first or after the last
                        // existing size, even when the reference size is in the middle.
                        var newShapeSizeParameter = new NewShapeSizeParameter
                        {
                            Name = this.GetShapeSizeName(before),
                            InsertBefore = before,
                            ReferenceSizeIdForInsert = refId
                        };

                        shapingLineShape.ShapeSizeBusiness.CreateNewShapeSizeForLineShape(this.ShapeCollectionViewModel, newShapeSizeParameter);
                    }
                    else
                    {
                        // With no sizes yet, the first-size business method is used and no name is
                        // computed here.
                        shapingLineShape.ShapeSizeBusiness.CreateFirstShapeSizeForLineShape(this.ShapeCollectionViewModel);
                    }
                }
            }
        }

        private void DuplicateSingleShapeCommandExecute(SingleShapeWrapperViewModel singleShapeWrapperViewModel)
        {
            // The transaction is opened before the name dialog, so a cancelled dialog ends the
            // unit without any change made inside it.
            using (TransactionUnit transactionUnit = new TransactionUnit(TransactionId.ShapeListSingleShapeDuplicate))
            {
                var name = singleShapeWrapperViewModel.SingleShapeDataViewModel.FabricPieceViewModel.Name;
                IChangeNameBeforeCreationDialog dialog = DependencyInjectionFactory.GetInstance<IChangeNameBeforeCreationDialog>();
                dialog.DialogHeader = TranslationManager.Translation["SingleShapeViewModel_DuplicateShape"].ToString();
                // The dialog is prefilled with the original fabric piece's name. Only an Ok exit
                // duplicates; any other exit state skips the duplication.
                dialog.NameForCreation = name;
                dialog.Topmost = true;
                dialog.DoModal();
                if (dialog.ExitState == DialogExitState.Ok)
                {
                    // A null duplicate ends the command silently, without a message.
                    ITableItemFabricPieceViewModel newShape = ApplicationService.ShapeService.ShapingBase.FabricPieceBusiness.Duplicate(singleShapeWrapperViewModel.SingleShapeDataViewModel.FabricPieceViewModel);
                    if (newShape == null)
                    {
                        return;
                    }

                    newShape.Name = dialog.NameForCreation;
                    // The copy's single shape in the same size gets a SortIndex equal to that size
                    // wrapper's current shape count; for example, with three wrappers in the size
                    // the copy gets 3.
                    var singleShape = newShape.GetSingleShapeViewModel(singleShapeWrapperViewModel.ShapeSizeWrapperViewModel.ShapeSizeDataViewModel);
                    if (singleShape != null)
                    {
                        singleShape.SortIndex = singleShapeWrapperViewModel.ShapeSizeWrapperViewModel.SingleShapeItems.Count;
                    }
                }
            }
        }

        private IEnumerable<SingleShapeWrapperViewModel> GetAllSingleShapeItems()
        {
            // The shapes of all sizes are flattened into a new list in ShapeSizeItems order.
            // Callers get a separate list, so they can change selection flags while iterating over
            // it.
            var result = new List<SingleShapeWrapperViewModel>();
            foreach (var itm in this.ShapeSizeItems)
            {
                result.AddRange(itm.SingleShapeItems);
            }

            return result;
        }

        private string GetShapeSizeName(bool before, bool firstRun = true)
        {
            if (ApplicationService.ShapeService.ShapingBase is IShapingLineShape shapingLineShape)
            {
                // The free names come from the business layer: either names before the first
                // existing size or names after the last one, depending on the direction.
                var freeNames = before ? shapingLineShape.ShapeSizeBusiness.GetSizeNamesBeforeFirstExisting(this.ShapeCollectionViewModel).ToList() : shapingLineShape.ShapeSizeBusiness.GetSizeNamesAfterLastExisting(this.ShapeCollectionViewModel).ToList();
                var existingNames = this.ShapeCollectionViewModel.ShapeSizeCollection.Select(itm => itm.Name).ToList();

                string result;
                // The counter branch runs when there are no free names or on the retry pass. It
                // takes the translated NewSizeDummy text, adds a space and a number starting at 1,
                // and counts up until the name is unused. For example, if the text is X and sizes
                // X 1 and X 2 exist, the result is X 3.
                if (freeNames.Any() == false || firstRun == false)
                {
                    // create new
                    var lfdNr = 0;
                    result = this.Translation["NewSizeDummy"].ToString();
                    string newName;
                    do
                    {
                        lfdNr++;
                        newName = result + " " + lfdNr;
                    }
                    while (existingNames.Contains(newName));

                    result = newName;
                }
                else
                {
                    // use free names
                    freeNames = freeNames.Except(existingNames).ToList();
                    result = before ? freeNames.LastOrDefault() : freeNames.FirstOrDefault();
                }

                // If every free name was already used, or the chosen one is empty, the method
                // calls itself once with firstRun false. That pass always takes the counter
                // branch, whose result contains at least a space and a number, so the recursion
                // stops after one level.
                if (string.IsNullOrEmpty(result))
                {
                    result = this.GetShapeSizeName(before, false);
                }

                return result;
            }

            // Without a line-shape shaping base no name is produced; CreateNewSize returns before
            // it would call this method in that case.
            return string.Empty;
        }

        private void OnCreateNewShapeSizeAfterExecute(ShapeSizeWrapperViewModel shapeSizeWrapperViewModel)
        {
            // The context commands pass the clicked size as the reference, so the new size is
            // placed directly after it, or directly before it in the next handler.
            CreateNewSize(false, shapeSizeWrapperViewModel.ShapeSizeDataViewModel);
        }

        private void OnCreateNewShapeSizeBeforeExecute(ShapeSizeWrapperViewModel shapeSizeWrapperViewModel)
        {
            CreateNewSize(true, shapeSizeWrapperViewModel.ShapeSizeDataViewModel);
        }

        private void OnCreateNewShapeSizeCommandExecute()
        {
            // This records whether the list was empty before creation; only in that case is the
            // new-shape dialog then opened for the new first size.
            var firstShapeSize = !this.ShapeSizeItems.Any();

            CreateNewSize(true);

            // The follow-up step depends on ShapeSizeItems already holding the new wrapper, which
            // is the case when the size collection raised Add and OnShapeSizeCollectionChanged ran
            // during CreateNewSize. If no size was created, nothing more happens.
            if (firstShapeSize && this.ShapeSizeItems.Any())
            {
                this.OnCreateNewSingleShapeCommandExecute(this.ShapeSizeItems.First());
            }
        }

        private void OnCreateNewShapeSizeKwCommandExecute()
        {
            var firstShapeSize = !this.ShapeSizeItems.Any();

            CreateNewSize(true);

            if (firstShapeSize && this.ShapeSizeItems.Any())
            {
                this.OnCreateNewSingleShapeKwCommandExecute(this.ShapeSizeItems.First());
            }
        }

        private void OnCreateNewSingleShapeOnSelectedSizeCommandExecute()
        {
            // The selection is not read here. The command acts only when exactly one size exists
            // and uses that size; with zero or several sizes it does nothing.
            if (this.ShapeSizeItems.Count == 1)
            {
                ShapeSizeWrapperViewModel shapeSizeWrapperViewModel = this.ShapeSizeItems.FirstOrDefault();
                this.OnCreateNewSingleShapeCommandExecute(shapeSizeWrapperViewModel);
            }
        }

        private void OnCreateNewSingleShapeKwOnSelectedSizeCommandExecute()
        {
            if (this.ShapeSizeItems.Count == 1)
            {
                ShapeSizeWrapperViewModel shapeSizeWrapperViewModel = this.ShapeSizeItems.FirstOrDefault();
                this.OnCreateNewSingleShapeKwCommandExecute(shapeSizeWrapperViewModel);
            }
        }

        private void OnCreateNewSingleShapeCommandExecute(ShapeSizeWrapperViewModel shapeSizeWrapperViewModel)
        {
            CreateNewSingleShape(shapeSizeWrapperViewModel, false);
        }

        private void OnCreateNewSingleShapeKwCommandExecute(ShapeSizeWrapperViewModel shapeSizeWrapperViewModel)
        {
            CreateNewSingleShape(shapeSizeWrapperViewModel, true);
        }

        private void CreateNewSingleShape(ShapeSizeWrapperViewModel shapeSizeWrapperViewModel, bool isKw)
        {
            INewLineShapeDialogBase dialog;
            // The Kw flag only decides which dialog implementation is resolved; the rest of the
            // flow is the same for both.
            if (isKw)
            {
                dialog = DependencyInjectionFactory.GetInstance<INewLineShapeKwDialog>();
            }
            else
            {
                dialog = DependencyInjectionFactory.GetInstance<INewLineShapeDialog>();
            }

            dialog.Init(ShapeCollectionViewModel.ShapeCollection);
            // Only Cancel aborts; any other exit state goes on with the values entered in the
            // dialog.
            dialog.DoModal(Application.Current.MainWindow, false);
            if (dialog.ExitState == DialogExitState.Cancel)
            {
                return;
            }

            // All dialog values are copied into locals before dialog.Cleanup, because they are
            // used after the dialog has been cleaned up.
            ShapeInputType shapeType = dialog.SelectedInputType;
            ShapeInputUnit shapeUnit = dialog.SelectedUnit;
            var comment = dialog.Comment;
            var lineShapeName = dialog.LineShapeName;
            var isCreateShapeFromImage = dialog.IsCreateShapeFromImage;
            var isManualMode = dialog.IsManualMode;
            var colorsForOutsideShape = dialog.ColorsForOutsideShape;
            var imageFilePath = dialog.ImageFilePath;
            var bitmap = dialog.Bitmap;
            dialog.Cleanup();
            // With a non-line-shape shaping base the method stops here, after the dialog was
            // already shown and cleaned up.
            if (!(ApplicationService.ShapeService.ShapingBase is IShapingLineShape shapingLineShape))
            {
                return;
            }

            IShapeSizeDataViewModel newShapeSize = shapeSizeWrapperViewModel.ShapeSizeDataViewModel;

            ISingleShapeData newItem = null;
            using (TransactionUnit transactionUnit = new TransactionUnit(TransactionId.ShapeListNewSingleShape))
            {
                // There are three creation paths. An image without manual mode builds the shape
                // from the image file path. An image in manual mode builds it from the dialog's
                // bitmap, with the entered name and outside colours. Otherwise the business layer
                // creates a line shape of the chosen type and unit, and the comment and name are
                // set on its fabric piece; the comment is used only in this last path.
                if (isCreateShapeFromImage && !isManualMode)
                {
                    newItem = DependencyInjectionFactory.GetInstance<ICreateSingleShapeFromImage>().CreateSingleShape(imageFilePath, shapeType, newShapeSize.ShapeCollectionViewModel, newShapeSize)?.SingleShape;
                }
                else if (isCreateShapeFromImage)
                {
                    newItem = DependencyInjectionFactory.GetInstance<ICreateSingleShapeFromImage>().CreateSingleShape(bitmap, lineShapeName, shapeType, newShapeSize.ShapeCollectionViewModel, newShapeSize, colorsForOutsideShape)?.SingleShape;
                }
                else
                {
                    var newShape = shapingLineShape.FabricPieceBusiness.CreateNewSingleShapeForLineShape(shapeType, shapeUnit, newShapeSize);
                    if (newShape != null)
                    {
                        newShape.FabricPieceViewModel.Description = comment;
                        newShape.FabricPieceViewModel.Name = lineShapeName;
                        newItem = newShape.SingleShape;
                    }
                }
            }

            // The editor is opened after the transaction unit has been disposed, and only when one
            // of the paths produced a shape; a null result ends the command silently.
            if (newItem != null)
            {
                ApplicationService.ViewManagerService.OpenView(new OpenLineShapeViewParameter { SingleShapeData = newItem });
            }
        }

        private static void OnDuplicateShapeSizeCommandExecute(ShapeSizeWrapperViewModel shapeSizeWrapperViewModel)
        {
            if (!(ApplicationService.ShapeService.ShapingBase is IShapingLineShape shapingLineShape))
            {
                return;
            }

            // The proposed name is the size name followed by " 1", so "M" becomes "M 1"; the user
            // can change it in the dialog.
            var name = shapeSizeWrapperViewModel.ShapeSizeDataViewModel.Name + " 1";
            IChangeNameBeforeCreationDialog dialog = DependencyInjectionFactory.GetInstance<IChangeNameBeforeCreationDialog>();
            dialog.DialogHeader = TranslationManager.Translation["ShapeSizeViewModel_Duplicate"].ToString();
            dialog.NameForCreation = name;
            dialog.Topmost = true;
            dialog.DoModal();
            if (dialog.ExitState == DialogExitState.Ok)
            {
                // Unlike single-shape duplication, here the transaction is opened only after the
                // dialog returned Ok, and the chosen name is set on the duplicated size inside it.
                using (TransactionUnit transactionUnit = new TransactionUnit(TransactionId.ShapeListDuplicateShapeSize))
                {
                    shapingLineShape.ShapeSizeBusiness.DuplicateShapeSizeForLineShape(shapeSizeWrapperViewModel.ShapeSizeDataViewModel).Name = dialog.NameForCreation;
                }
            }
        }

        private void OnOpenKwShapePositioningDialogExecute(ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            // The positioning dialog is shown only with a line-shape shaping base. It receives
            // both the shape collection and the single pattern the command was invoked for.
            if (!(ApplicationService.ShapeService.ShapingBase is IShapingLineShape))
            {
                return;
            }

            IAssignKwShapesDialog view = DependencyInjectionFactory.GetInstance<IAssignKwShapesDialog>();
            view.Init(this.ShapeCollectionViewModel, singlePatternDataViewModel);
            view.DoModal(Application.Current.MainWindow, false);
        }

        private void OnImportShapeCommandExecute()
        {
            // Import is handed entirely to the shape service, together with this list's shape
            // collection.
            ApplicationService.ShapeService.ImportShape(this.ShapeCollectionViewModel);
        }

        private void OnImportShapeKwCommandExecute()
        {
            ApplicationService.ShapeService.ImportShapeKw(this.ShapeCollectionViewModel);
        }

        private void OnOpenSingleShapeEditorCommandExecute(SingleShapeWrapperViewModel singleShapeWrapperViewModel)
        {
            // This opens the line shape editor for the shape's single shape data, with the same
            // view parameter type used after creating a new shape.
            ApplicationService.ViewManagerService.OpenView(new OpenLineShapeViewParameter { SingleShapeData = singleShapeWrapperViewModel.SingleShapeDataViewModel.SingleShape });
        }

        private void OnOrderCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // For added orders the handler subscribes to each order's single pattern
                // collection and replays its current patterns as Add, which passes the
                // subscription down to the pending forms.
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (IOrderDataViewModel itm in e.NewItems.OfType<IOrderDataViewModel>())
                        {
                            itm.SinglePatternCollection.AddCollectionChanged(this.OnSinglePatternCollectionChanged);
                            this.OnSinglePatternCollectionChanged(default, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (IList)itm.SinglePatternCollection));
                        }
                    }

                    break;
                // For removed orders the Remove replay runs before detaching, so each pattern's
                // pending-form handler is detached while the pattern list is still at hand.
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (IOrderDataViewModel itm in e.OldItems.OfType<IOrderDataViewModel>())
                        {
                            this.OnSinglePatternCollectionChanged(default, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, (IList)itm.SinglePatternCollection));
                            itm.SinglePatternCollection.RemoveCollectionChanged(this.OnSinglePatternCollectionChanged);
                        }
                    }

                    break;
                // Other actions, such as Reset, Replace or Move, change no subscriptions, but
                // AnyOrder is still re-announced below.
                default:
                    break;
            }

            OnPropertyChanged(() => AnyOrder);
        }
        private static bool OnRemoveShapeSizeCommandCanExecute(ShapeSizeWrapperViewModel shapeSizeWrapperViewModel ) => shapeSizeWrapperViewModel.IsRenamingActive == false;

        private void OnRemoveShapeSizeCommandExecute(ShapeSizeWrapperViewModel shapeSizeWrapperViewModel)
        {
            var shapeSize = shapeSizeWrapperViewModel.ShapeSizeDataViewModel;
            // Confirmation is asked only if some shape of the size is referenced; answering No
            // cancels the whole removal.
            if (shapeSize.SingleShapeCollection.Any(itm => itm.MetaDataViewModel.IsReferenced))
            {
                var messageBoxText = this.Translation["ShapeList_MsgBox_ShapeSizeDeleteButPlacedRequest"].ToString();
                var caption = this.Translation["Warning"].ToString();
                var button = MessageBoxButton.YesNo;
                var icon = MessageBoxImage.Warning;
                var result = PhxMessageBox.Show(messageBoxText, caption, button, icon);
                if (result == MessageBoxResult.No)
                {
                    return;
                }
            }

            // Open editor views of every shape in the size are closed before the transaction
            // starts.
            foreach (var itm in shapeSize.SingleShapeCollection)
            {
                ApplicationService.ViewManagerService.CloseAllActiveViews(itm.SingleShape);
            }

            using (TransactionUnit transactionUnit = new TransactionUnit(TransactionId.ShapeListDeleteShapeSize))
            {
                // Each shape is unlinked from all single patterns, when the project has a pattern
                // collection, and removed as a fabric piece before the size itself is removed.
                // ToList takes a snapshot of the shapes because removing pieces may change
                // SingleShapeCollection.
                foreach (var itm in shapeSize.SingleShapeCollection.ToList())
                {
                    if (this.ShapeCollectionViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null)
                    {
                        ApplicationService.SinglePatternService.RemoveSingleShapeFromAllSinglePatterns(this.ShapeCollectionViewModel.PatternProjectDataViewModel.PatternCollectionViewModel, itm);
                    }

                    ApplicationService.ShapeService.ShapingBase.FabricPieceBusiness.RemoveFabricPiece(itm.FabricPieceViewModel);
                }

                ApplicationService.ShapeService.ShapingBase.ShapeSizeBusiness.RemoveShapeSize(shapeSize);
            }
        }

        private void OnRemoveSingleShapeCommandExecute(SingleShapeWrapperViewModel singleShapeWrapperViewModel)
        {
            // This is the same sequence as for a size, applied to one shape: confirm if
            // referenced, close its views, then unlink and remove it in one transaction.
            if (singleShapeWrapperViewModel.SingleShapeDataViewModel.MetaDataViewModel.IsReferenced)
            {
                var messageBoxText = this.Translation["ShapeList_MsgBox_ShapeDeleteButPlacedRequest"].ToString();
                var caption = this.Translation["Warning"].ToString();
                var button = MessageBoxButton.YesNo;
                var icon = MessageBoxImage.Warning;
                var result = PhxMessageBox.Show(messageBoxText, caption, button, icon);
                if (result == MessageBoxResult.No)
                {
                    return;
                }
            }

            ApplicationService.ViewManagerService.CloseAllActiveViews(singleShapeWrapperViewModel.SingleShapeDataViewModel.SingleShape);

            using (TransactionUnit transactionUnit = new TransactionUnit(TransactionId.ShapeListDeleteSingleShape))
            {
                if (this.ShapeCollectionViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null)
                {
                    ApplicationService.SinglePatternService.RemoveSingleShapeFromAllSinglePatterns(this.ShapeCollectionViewModel.PatternProjectDataViewModel.PatternCollectionViewModel, singleShapeWrapperViewModel.SingleShapeDataViewModel);
                }

                ApplicationService.ShapeService.ShapingBase.FabricPieceBusiness.RemoveFabricPiece(singleShapeWrapperViewModel.SingleShapeDataViewModel.FabricPieceViewModel);
            }
        }

        private void OnRemoveMultipleSingleShapeCommandExecute()
        {
            // shapesForDelete collects every selected shape across all sizes; the referenced ones
            // are also kept in shapesForDeleteReferenced so they can be listed in the warning.
            var shapesForDelete = new List<SingleShapeWrapperViewModel>();
            var shapesForDeleteReferenced = new List<SingleShapeWrapperViewModel>();

            var containsReferencedShapes = false;

            foreach (var sizes in this.ShapeSizeItems)
            {
                foreach (var shape in sizes.SingleShapeItems)
                {
                    if (shape.IsSelected)
                    {
                        shapesForDelete.Add(shape);

                        if (shape.SingleShapeDataViewModel.MetaDataViewModel.IsReferenced)
                        {
                            shapesForDeleteReferenced.Add(shape);
                            containsReferencedShapes = true;
                        }
                    }
                }
            }

            // The warning gets one extra line per referenced shape, a dash followed by the
            // wrapper's name; two referenced shapes add two lines. The box is shown only if at
            // least one shape is referenced. Otherwise result stays Yes, and the deletion goes
            // ahead without asking.
            var messageBoxText = this.Translation["ShapeList_MsgBox_MultipleShapeDeleteButPlacedRequest"].ToString();
            foreach (var shp in shapesForDeleteReferenced)
            {
                messageBoxText += Environment.NewLine + "-" + shp.Name;
            }

            var caption = this.Translation["Warning"].ToString();
            var button = MessageBoxButton.YesNo;
            var icon = MessageBoxImage.Warning;
            var result = MessageBoxResult.Yes;
            if (containsReferencedShapes)
            {
                result = PhxMessageBox.Show(messageBoxText, caption, button, icon);
            }

            if (result == MessageBoxResult.Yes)
            {
                // Unlike the single-shape command, editor views are closed here inside the
                // transaction, one shape at a time before that shape is unlinked and removed. With
                // no shape selected, the loop does nothing.
                using (TransactionUnit transactionUnit = new TransactionUnit(TransactionId.ShapeListDeleteSingleShape))
                {
                    foreach (var itm in shapesForDelete.ToList())
                    {
                        ApplicationService.ViewManagerService.CloseAllActiveViews(itm.SingleShapeDataViewModel.SingleShape);

                        if (this.ShapeCollectionViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null)
                        {
                            ApplicationService.SinglePatternService.RemoveSingleShapeFromAllSinglePatterns(this.ShapeCollectionViewModel.PatternProjectDataViewModel.PatternCollectionViewModel, itm.SingleShapeDataViewModel);
                        }

                        ApplicationService.ShapeService.ShapingBase.FabricPieceBusiness.RemoveFabricPiece(itm.SingleShapeDataViewModel.FabricPieceViewModel);
                    }
                }
            }
        }

        private static void OnRenameShapeSizeCommandExecute(ShapeSizeWrapperViewModel shapeSizeWrapperViewModel)
        {
            // This only switches the wrapper into rename mode. While the flag is set, the remove
            // and save predicates return false for this size.
            shapeSizeWrapperViewModel.IsRenamingActive = true;
        }

        private static void OnRenameSingleShapeCommandExecute(SingleShapeWrapperViewModel singleShapeWrapperViewModel)
        {
            singleShapeWrapperViewModel.IsRenamingActive = true;
        }

        private void OnSaveShapeSizeAsShapeCommandExecute(ShapeSizeWrapperViewModel shapeSize)
        {
            // Only this size is saved; a failure shows the same translated error box as the other
            // save handlers.
            var result = ApplicationService.ShapeService.SaveLocalizedShapeSizeAsNewFile(shapeSize.ShapeSizeDataViewModel);
            if (!result)
            {
                var messageBoxText = this.Translation["ComponentControls_MsgBox_ErrorSaveShapeFile"].ToString();
                var caption = this.Translation["Error"].ToString();
                var button = MessageBoxButton.OK;
                var icon = MessageBoxImage.Error;
                PhxMessageBox.Show(messageBoxText, caption, button, icon);
            }
        }

        private void OnSaveShapeSizeAsShapeKwCommandExecute(ShapeSizeWrapperViewModel shapeSize)
        {
            // This is the Kw variant of the size save, with the same error handling.
            var result = ApplicationService.ShapeService.SaveLocalizedShapeKwSizeAsNewFile(shapeSize.ShapeSizeDataViewModel);
            if (!result)
            {
                var messageBoxText = this.Translation["ComponentControls_MsgBox_ErrorSaveShapeFile"].ToString();
                var caption = this.Translation["Error"].ToString();
                var button = MessageBoxButton.OK;
                var icon = MessageBoxImage.Error;
                PhxMessageBox.Show(messageBoxText, caption, button, icon);
            }
        }

        private void OnSaveSingleShapeAsShapeCommandExecute(SingleShapeWrapperViewModel singleShapeWrapperViewModel)
        {
            // Only this single shape is saved; the error handling is the same as above.
            var result = ApplicationService.ShapeService.SaveLocalizedSingleShapeAsNewFile(singleShapeWrapperViewModel.SingleShapeDataViewModel);
            if (!result)
            {
                var messageBoxText = this.Translation["ComponentControls_MsgBox_ErrorSaveShapeFile"].ToString();
                var caption = this.Translation["Error"].ToString();
                var button = MessageBoxButton.OK;
                var icon = MessageBoxImage.Error;
                PhxMessageBox.Show(messageBoxText, caption, button, icon);
            }
        }

        private void OnSaveSingleShapeAsShapeKwCommandExecute(SingleShapeWrapperViewModel singleShapeWrapperViewModel)
        {
            // This is the Kw variant of the single-shape save, with the same error handling.
            var result = ApplicationService.ShapeService.SaveLocalizedSingleShapeKwAsNewFile(singleShapeWrapperViewModel.SingleShapeDataViewModel);
            if (!result)
            {
                var messageBoxText = this.Translation["ComponentControls_MsgBox_ErrorSaveShapeFile"].ToString();
                var caption = this.Translation["Error"].ToString();
                var button = MessageBoxButton.OK;
                var icon = MessageBoxImage.Error;
                PhxMessageBox.Show(messageBoxText, caption, button, icon);
            }
        }

        private void OnShapeSizeCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // Each added size data view model gets a wrapper that is given this view model,
                // and then IsOneSizeAvailable and IsMultiSizeAvailable are re-announced. For
                // example, going from one size to two flips them from true/false to false/true.
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (IShapeSizeDataViewModel shapeSizeViewModel in e.NewItems.OfType<IShapeSizeDataViewModel>())
                        {
                            var wrapperViewModel = new ShapeSizeWrapperViewModel(this, shapeSizeViewModel);
                            this.ShapeSizeItems.Add(wrapperViewModel);
                            this.OnPropertyChanged(() => this.IsOneSizeAvailable);
                            this.OnPropertyChanged(() => this.IsMultiSizeAvailable);
                        }
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (IShapeSizeDataViewModel shapeSizeViewModel in e.OldItems.OfType<IShapeSizeDataViewModel>())
                        {
                            // Wrappers are matched to the removed size data by reference, and
                            // items with no matching wrapper are skipped. A matched wrapper is
                            // taken out of the list before its Cleanup runs.
                            var itmRemove = this.ShapeSizeItems.FirstOrDefault(itm => itm.ShapeSizeDataViewModel == shapeSizeViewModel);
                            if (itmRemove != null)
                            {
                                this.ShapeSizeItems.Remove(itmRemove);
                                itmRemove.Cleanup();
                                this.OnPropertyChanged(() => this.IsOneSizeAvailable);
                                this.OnPropertyChanged(() => this.IsMultiSizeAvailable);
                            }
                        }
                    }

                    break;
                // Actions other than Add and Remove leave ShapeSizeItems unchanged.
                default:
                    break;
            }
        }

        private static void OnShowSingleShapeRasterFormPreviewCommandExecute(SingleShapeWrapperViewModel singleShapeWrapperViewModel)
        {
            // The raster preview is opened by the shape service for the shape's data view model.
            ApplicationService.ShapeService.OpenSingleShapeRasterFormPreview(singleShapeWrapperViewModel.SingleShapeDataViewModel);
        }

        private void OnSinglePatternCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // Added patterns get their pending form collections subscribed and replayed as
                // Add. Removed patterns are replayed as Remove before their handlers are detached,
                // in the same way as OnOrderCollectionChanged.
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (ISinglePatternDataViewModel itm in e.NewItems.OfType<ISinglePatternDataViewModel>())
                        {
                            itm.PendingFormCollection.AddCollectionChanged(this.OnPendingFormCollectionChanged);
                            this.OnPendingFormCollectionChanged(default, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (IList)itm.PendingFormCollection));
                        }
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (ISinglePatternDataViewModel itm in e.OldItems.OfType<ISinglePatternDataViewModel>())
                        {
                            this.OnPendingFormCollectionChanged(default, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, (IList)itm.PendingFormCollection));
                            itm.PendingFormCollection.RemoveCollectionChanged(this.OnPendingFormCollectionChanged);
                        }
                    }

                    break;
                default:
                    break;
            }

            // After any change, the three pattern-derived properties are re-announced and
            // CallPropertyChanged runs on every single shape wrapper.
            OnPropertyChanged(() => AllSinglePattern);
            OnPropertyChanged(() => AnySinglePattern);
            OnPropertyChanged(() => AnySinglePatternWithoutPendingForm);
            this.UpdateAllSingleShapes();
        }

        private void OnPendingFormCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Among this class's properties, a pending form change affects only
            // AnySinglePatternWithoutPendingForm; the shape wrappers are refreshed as well.
            OnPropertyChanged(() => AnySinglePatternWithoutPendingForm);
            this.UpdateAllSingleShapes();
        }

        /// <summary>
        /// Calls all SingleShapes propertyChanged event
        /// </summary>
        private void UpdateAllSingleShapes()
        {
            // Every shape in every size is refreshed on each pattern or pending form event, so the
            // cost grows with the number of shapes. This also runs during the constructor replays,
            // after ShapeSizeItems has been filled.
            foreach (var sizes in this.ShapeSizeItems)
            {
                foreach (var shape in sizes.SingleShapeItems)
                {
                    shape.CallPropertyChanged();
                }
            }
        }
        #endregion
    }
}
