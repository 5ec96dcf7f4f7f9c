/*
 * Backs a tool-window list of the color arrangements in one pattern project. The constructor wraps
 * each color-arrangement view model from the repository collection's local folder in a
 * ColorArrangementItemWrapperViewModel. OnElementsChanged then keeps that wrapper collection in
 * step, and a sorted ListCollectionView exposes it to the view. Most commands act on the wrappers
 * whose IsSelected is set: clipboard copy and paste as XML, duplicate and mirror, delete, .scaf
 * save and import, update, rename and property dialogs. Display and sort choices are read from and
 * written back to InterProcessData. GlobalStatus handlers mark the wrapper that matches the
 * current CA drawing attribute, and Cleanup detaches every handler the constructor attached.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using JetBrains.Annotations;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAPICodePack.Dialogs.Controls;
using Microsoft.WindowsAPICodePack.Shell;
using Phx.Components.Business;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Common.ColorSelection;
using Phx.Components.UI.Dialogs.Common.MultipleRenaming;
using Phx.Components.UI.Dialogs.Common.UsedInformation;
using Phx.Components.UI.Dialogs.Common.UsedInformation.Helper;
using Phx.Components.UI.Dialogs.Pattern.ChangeNameBeforeCreation;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Extensions;
using Phx.Translation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Linq;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.ColorArrangementList {
    [HelpTopic(HelpTopicId.KnittingElementExplorer)]
    public class ColorArrangementListViewModel : KnittingElementListViewModelBase {
        /// <summary>
        /// The WPF binding system and OnElementsChanged both take this lock, so adding or removing
        /// wrappers does not race with a bound view reading the collection.
        /// </summary>
        private readonly object collectionLock = new object();

        private ColorArrangementItemWrapperViewModel knittingElementInGlobalStatus;
        private ColorArrangementItemWrapperViewModel selectedKnittingElement;
        private bool showNameInToolTip;
        private bool showPreview;
        private bool showSelection;
        private bool showSmallVariant;
        private bool useUserDefinedSorting;
        /// <summary>
        /// OnElementsChanged adds a wrapper only when no wrapper already holds the same view model
        /// by reference, so each color-arrangement view model appears at most once.
        /// </summary>
        public ObservableCollection<ColorArrangementItemWrapperViewModel> ColorArrangementItemWrapperViewModels { get; } = new ObservableCollection<ColorArrangementItemWrapperViewModel>();

        public ColorArrangementListViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
            : base(patternProjectDataViewModel) {
            // Registers collectionLock with WPF before anything binds or fills the collection.
            // Bound views then read the collection under the same lock that OnElementsChanged
            // holds while it changes it.
            BindingOperations.EnableCollectionSynchronization(ColorArrangementItemWrapperViewModels, collectionLock);

            // The two tooltip flags start as true and are not read from InterProcessData, although
            // their setters write changes back. showSelection stays false until OnActivated runs.
            showPreview = true;
            showNameInToolTip = true;
            showSmallVariant = InterProcessData.GetColorArrangementListToolWindowIsSmallVariant();
            useUserDefinedSorting = InterProcessData.GetColorArrangementListToolWindowUserDefinedSorting();

            // This name sort is only a starting value. The branch below replaces it with the
            // persisted sort choice and also sets up live sorting.
            KnittingElementListCollectionView = new ListCollectionView(ColorArrangementItemWrapperViewModels) { SortDescriptions = { new SortDescription((Property.NameOf(() => selectedKnittingElement.ColorArrangementViewModelBase.Name)), ListSortDirection.Ascending) } };
            ShowPreviewCommand = new ActionRibbonCommand(OnShowPreviewCommandExecute) { LabelTranslationKey = "ShowPreviewViewsContextMenu", ScreenTipDescriptionTranslationKey = "ShowPreviewViewsContextMenuTooltip", ScreenTipHeaderTranslationKey = "ShowPreviewViewsContextMenuTooltipHeader" };
            ShowToolTipCommand = new ActionRibbonCommand(OnShowToolTipCommandExecute) { LabelTranslationKey = "ShowTooltipViewsContextMenu", ScreenTipDescriptionTranslationKey = "ShowTooltipViewsContextMenuTooltip", ScreenTipHeaderTranslationKey = "ShowTooltipViewsContextMenuTooltipHeader", HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.ShowKeInToolTip, typeof(IHotkeyConfigurationKnittingElementList)) };

            ChangeColorCommand = new ActionCommand<ColorArrangementItemWrapperViewModel>(OnChangeColorExecute);
            SwitchViewCommand = new ActionCommand(OnSwitchViewCommandExecute);
            RemoveNotUsedCommand = new ActionCommand(OnRemoveNotUsedCommandExecute, OnRemoveNotUsedCommandCanExecute);
            OpenNewKeCommand = new ActionCommand(OpenKnittingElement);
            NewLocalColorArrangementCommand = new ActionRibbonCommand(OnNewLocalColorArrangementCommandExecute) { LabelTranslationKey = "ColorArrangementElementListControl_NewLocalColorArrangement" };

            //Sorting
            if (!UseUserDefinedSorting) {
                // Runs before the Order... command objects exist, since it only touches the view.
                // The method writes UseUserDefinedSorting back with the value that was just read,
                // so the setter sees no change and does not persist it again.
                OnOrderByNameCommandExecute();
            }
            else {
                OnOrderByUserDefinedCommandExecute();
            }

            OrderByNameCommand = new ActionRibbonCommand(OnOrderByNameCommandExecute, CanExecuteOnOrderByNameCommand) { LabelTranslationKey = "ComponentControls_RibbonButton_PatternElementsOrderByNameToolwinMenuItem" };
            OrderByEditTimeCommand = new ActionRibbonCommand(OnOrderByEditTimeCommandExecute, CanExecuteOnOrderByEditTimeCommand) { LabelTranslationKey = "ComponentControls_RibbonButton_PatternElementsOrderByLastEditToolwinMenuItem" };
            OrderByUserDefinedCommand = new ActionRibbonCommand(OnOrderByUserDefinedCommandExecute, CanExecuteOnOrderByUserDefinedCommand) { LabelTranslationKey = "KnitExplorer_CommandText_SortBySortIndex" };

            ShowInKnitExplorerCommand = new ActionRibbonCommand(OnShowInKnitExplorerCommandExecute, OnShowInKnitExplorerCommandCanExecute) { LabelTranslationKey = "VmControls_ContextMenu_ToolWindowKeShowKeInKnitExplorer", ImageSourceSmallKey = "KnittingElementExplorerIcon" };
            ImportKnittingElementFromFileCommand = new ActionCommand(OnImportKnittingElementFromFileCommandExecute);

            CopyCommand = new ActionRibbonCommand(OnCopyCommandExecute) { LabelTranslationKey = "CopyKeToolwinMenuItem", HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.CopyKnittingElement, typeof(IHotkeyConfigurationKnittingElementList)) };
            PasteCommand = new ActionRibbonCommand(OnPasteCommandExecute, OnPasteCommandCanExecute) { LabelTranslationKey = "ComponentControls_RibbonButton_KeNavigationBarContextMenuPaste", HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.PasteKnittingElement, typeof(IHotkeyConfigurationKnittingElementList)) };
            DuplicateCommand = new ActionRibbonCommand(OnDuplicateCommandExecute) { LabelTranslationKey = "DuplicateKnittingElementOrPatternElement" };
            DuplicateAndMirrorOnVerticalAxisCommand = new ActionRibbonCommand(OnDuplicateAndMirrorOnVerticalAxisCommandExecute, OnDuplicateAndMirrorOnVerticalAxisCommandCanExecute) { LabelTranslationKey = "DuplicateAndMirrorOnVerticalAxisCommand" };
            DuplicateAndMirrorNeedleBedSideCommand = new ActionRibbonCommand(OnDuplicateAndMirrorNeedleBedSideCommandExecute, OnDuplicateAndMirrorNeedleBedSideCommandCanExecute) { LabelTranslationKey = "DuplicateAndMirrorNeedleBedSideCommand" };

            DeleteCommand = new ActionRibbonCommand(OnDeleteCommandExecute, OnDeleteCommandCanExecute) { LabelTranslationKey = "ComponentControls_RibbonButton_KeNavigationBarContextMenuDelete", HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.DeleteKnittingElementOrPatternElement, typeof(IHotkeyConfigurationKnittingElementList)) };
            SaveCommand = new ActionCommand<ColorArrangementItemWrapperViewModel>(OnSaveCommandExecute);
            OpenPropertyCommand = new ActionCommand(OnOpenPropertyCommandExecute, OnOpenPropertyCommandCanExecute);
            StartRenameCommand = new ActionRibbonCommand<ColorArrangementItemWrapperViewModel>(OnStartRenameCommandExecute, OnStartRenameCommandCanExecute) { LabelTranslationKey = "RenameKeToolwinMenuItem", HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.RenameKeInKnittingElementList, typeof(IHotkeyConfigurationPatternElementList)) };
            SelectAllCommand = new ActionRibbonCommand(OnSelectAllCommandExecute) { LabelTranslationKey = "SelectAllKeToolwinMenuItem", HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.SelectAllKnittingElements, typeof(IHotkeyConfigurationKnittingElementList)) };

            UpdateCommand = new ActionRibbonCommand(OnUpdateCommandExecute, OnUpdateCommandCanExecute) { LabelTranslationKey = "UpdateKeToolwinMenuItem" };
            ShowUsagesCommand = new ActionRibbonCommand<ColorArrangementItemWrapperViewModel>(OnShowUsagesCommandExecute, OnShowUsagesCommandCanExecute) { LabelTranslationKey = "Open_ShowUsages_Dialog" };

            MultipleRenamingCommand = new ActionRibbonCommand(OnMultipleRenamingCommandExecute) { LabelTranslationKey = "Open_MultipleRenaming_Dialog" };

            // Attaches the handler first and then feeds every current element through it as one
            // synthetic Add. The list is filled now, and later changes arrive by the same path. An
            // element that is reported twice is skipped, because OnElementsChanged checks for an
            // existing wrapper. The cast requires Elements to implement IList.
            var ca = patternProjectDataViewModel.RepositoryCollectionViewModel.KnittingActionLocalFolderColorArrangementViewModel;
            ca.Elements.AddCollectionChanged(OnElementsChanged);
            OnElementsChanged(ca, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (IList)ca.Elements));

            GlobalStatus.DrawingAttributes.Changed += OnGlobalStatusDrawingAttributesChanged;
            GlobalStatus.ResetOccured += OnGlobalStatusOnResetOccured;

            // A persisted filter flag is restored only when the matching filter selection view
            // model exists. Otherwise the flag keeps the base class default.
            if (SinglePatternFilterSelectionViewModel != null) {
                IsFilterBySinglePatternActive = InterProcessData.GetColorArrangementListToolWindowIsSinglePatternFilterActive();
            }
            if (GroupFilterSelectionViewModel != null) {
                IsFilterByGroupActive = InterProcessData.GetColorArrangementListToolWindowIsGroupFilterActive();
            }
        }

        public ActionCommand<ColorArrangementItemWrapperViewModel> ChangeColorCommand { get; }

        public override sealed ListCollectionView KnittingElementListCollectionView { get; }
        public ActionRibbonCommand CopyCommand { get; }

        public ActionRibbonCommand DeleteCommand { get; }

        public ActionRibbonCommand OrderByNameCommand { get; }

        public ActionRibbonCommand OrderByEditTimeCommand { get; }

        public ActionRibbonCommand OrderByUserDefinedCommand { get; }
        public ActionRibbonCommand DuplicateAndMirrorNeedleBedSideCommand { get; }

        public ActionRibbonCommand DuplicateAndMirrorOnVerticalAxisCommand { get; }
        public ActionRibbonCommand DuplicateCommand { get; }

        public ActionCommand ImportKnittingElementFromFileCommand { get; }

        /// <summary>
        /// Derived from the two tooltip flags. Both setters raise a change for this property, so
        /// the tooltip hides only when neither the name nor the preview is shown.
        /// </summary>
        public bool IsToolTipVisible {
            get { return ShowNameInToolTip || ShowPreview; }
        }

        public ColorArrangementItemWrapperViewModel KnittingElementInGlobalStatus {
            get { return knittingElementInGlobalStatus; }
            set {
                if (KnittingElementInGlobalStatus != value) {
                    knittingElementInGlobalStatus = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public ActionRibbonCommand NewLocalColorArrangementCommand { get; }

        public ActionCommand OpenNewKeCommand { get; }

        public ActionCommand OpenPropertyCommand { get; }

        public ActionRibbonCommand PasteCommand { get; }

        public ActionCommand RemoveNotUsedCommand { get; }

        public ActionCommand<ColorArrangementItemWrapperViewModel> SaveCommand { get; }

        public ActionRibbonCommand SelectAllCommand { get; }

        /// <summary>
        /// Holds one wrapper, and ClearSelection sets it to null. The commands do not use it; they
        /// read IsSelected on the wrappers. ResetGlobalStatus uses it only to leave rename mode.
        /// </summary>
        public ColorArrangementItemWrapperViewModel SelectedKnittingElement {
            get { return selectedKnittingElement; }
            set {
                if (selectedKnittingElement != value) {
                    selectedKnittingElement = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public ActionRibbonCommand ShowInKnitExplorerCommand { get; }

        public bool ShowNameInToolTip {
            get { return showNameInToolTip; }
            set {
                if (ShowNameInToolTip != value) {
                    showNameInToolTip = value;
                    // The new value goes to InterProcessData before the notifications are raised,
                    // so a handler that reacts to the change already sees the persisted value.
                    InterProcessData.SetKnittingElementListToolTipShowName(value);
                    OnAutoPropertyChanged();
                    OnPropertyChanged(() => IsToolTipVisible);
                }
            }
        }

        public bool ShowPreview {
            get { return showPreview; }
            set {
                if (ShowPreview != value) {
                    showPreview = value;
                    InterProcessData.SetKnittingElementListToolTipShowPreview(value);
                    OnAutoPropertyChanged();
                    OnPropertyChanged(() => IsToolTipVisible);
                }
            }
        }

        public ActionRibbonCommand ShowPreviewCommand { get; }

        /// <summary>
        /// Not persisted. OnActivated and OnDeactivated toggle it, so selection is shown only while
        /// the tool window is active.
        /// </summary>
        public bool ShowSelection {
            get { return showSelection; }
            set {
                if (ShowSelection != value) {
                    showSelection = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool ShowSmallVariant {
            get { return showSmallVariant; }
            set {
                if (ShowSmallVariant != value) {
                    showSmallVariant = value;
                    InterProcessData.SetColorArrangementListToolWindowIsSmallVariant(value);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Persisted on each change. The three OnOrderBy... methods set it, so it records whether
        /// the sort index or another key is the active sort.
        /// </summary>
        public bool UseUserDefinedSorting {
            get { return useUserDefinedSorting; }
            set {
                if (useUserDefinedSorting != value) {
                    useUserDefinedSorting = value;
                    InterProcessData.SetColorArrangementListToolWindowUserDefinedSorting(value);
                    OnAutoPropertyChanged();
                }
            }
        }
        public ActionRibbonCommand ShowToolTipCommand { get; }

        public ActionRibbonCommand<ColorArrangementItemWrapperViewModel> ShowUsagesCommand { get; }

        public ActionRibbonCommand MultipleRenamingCommand { get; }

        public ActionRibbonCommand<ColorArrangementItemWrapperViewModel> StartRenameCommand { get; }

        public ActionCommand SwitchViewCommand { get; }

        public ActionRibbonCommand UpdateCommand { get; }
        /// <summary>
        /// Builds a new list on every read. The result is a snapshot of the selected wrappers, and
        /// two reads in a row enumerate the collection twice.
        /// </summary>
        public IList<ColorArrangementItemWrapperViewModel> SelectedItems {
            get { return ColorArrangementItemWrapperViewModels.Where(x => x.IsSelected).ToList(); }
        }

        public bool IsCpsDesign {
            get {
                if (false /* other version: PatternProjectDataViewModel.ProjectKind == PatternProjectKind.CpsDesign (no such project kind here) */) {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Detaches the collection handler and both GlobalStatus handlers attached in the
        /// constructor before running the base cleanup. Without this, the repository collection and
        /// GlobalStatus would keep calling into a discarded instance.
        /// </summary>
        public override void Cleanup() {
            PatternProjectDataViewModel.RepositoryCollectionViewModel.KnittingActionLocalFolderColorArrangementViewModel.Elements.RemoveCollectionChanged(OnElementsChanged);
            GlobalStatus.DrawingAttributes.Changed -= OnGlobalStatusDrawingAttributesChanged;
            GlobalStatus.ResetOccured -= OnGlobalStatusOnResetOccured;

            base.Cleanup();
        }

        /// <summary>
        /// Each mapped action runs its command only if CanExecute allows it, and then returns true
        /// to mark the key as handled. Any other outcome falls through to the base handler.
        /// ShowKeInToolTip toggles the name tooltip every time and returns true. The cancel action
        /// clears the selection but still passes the key on to the base.
        /// </summary>
        public override bool HandleHotKey(KeyEventArgs e) {
            HotkeyActions hotKeyAction = HotkeyConfiguration.GetHotKeyAction(this, e);

            switch (hotKeyAction) {
                case HotkeyActions.CopyKnittingElement: {
                    if (CopyCommand.CanExecute()) {
                        CopyCommand.Execute();
                        return true;
                    }
                    break;
                }
                case HotkeyActions.PasteKnittingElement: {
                    if (PasteCommand.CanExecute()) {
                        PasteCommand.Execute();
                        return true;
                    }
                    break;
                }
                case HotkeyActions.RenameKeInKnittingElementList: {
                    // Rename if only one is selected or hide selection and only one item is in global status.
                    ColorArrangementItemWrapperViewModel selected = null;
                    // Example: with two wrappers selected and exactly one of them in the global
                    // status, that one is renamed. With no selection and two wrappers in the
                    // global status, nothing is chosen and the key goes on to the base.
                    if (SelectedItems.Count == 1) {
                        selected = SelectedItems[0];
                    }
                    else {
                        var globalStatusItems = ColorArrangementItemWrapperViewModels.Where(x => x.IsInGlobalStatus).ToList();
                        selected = globalStatusItems.Count == 1 ? globalStatusItems[0] : null;
                    }

                    if (selected != null && StartRenameCommand.CanExecute(selected)) {
                        StartRenameCommand.Execute(selected);
                        return true;
                    }
                    break;
                }
                case HotkeyActions.SelectAllKnittingElements: {
                    if (SelectAllCommand.CanExecute()) {
                        SelectAllCommand.Execute();
                        return true;
                    }
                    break;
                }
                case HotkeyActions.ShowKeInToolTip: {
                    ShowToolTipCommand.Execute();
                    return true;
                }
                case HotkeyActions.DeleteKnittingElementOrPatternElement: {
                    if (DeleteCommand.CanExecute()) {
                        DeleteCommand.Execute();
                        return true;
                    }
                    break;
                }
                case HotkeyActions.CancelKeInKnittingElementList: {
                    ClearSelection();
                    break;
                }
            }

            return base.HandleHotKey(e);
        }

        public override void OnActivated() {
            ShowSelection = true;
        }

        public override void OnDeactivated() {
            ShowSelection = false;
        }

        [UsedImplicitly]
        public void OnDoubleClickHandler(object sender, MouseButtonEventArgs e) {
            // Reacts only to the left button, and only when the clicked element's DataContext is a
            // wrapper or a color-arrangement view model. OpenKnittingElement then opens every
            // selected wrapper, not just the one under the pointer.
            if (e.ChangedButton != MouseButton.Left) { return; }

            if (true /* other version: PatternProjectDataViewModel.ProjectKind != PatternProjectKind.CpsDesign (no such project kind here) */) {
                var srcElement = e.OriginalSource as FrameworkElement;
                if (srcElement?.DataContext is ColorArrangementItemWrapperViewModel ||
                    srcElement?.DataContext is IColorArrangementViewModelBase) {
                    OpenKnittingElement();
                }
            }
        }

        public override void OnLanguageChanged() {
            base.OnLanguageChanged();

            // After the base handler, each wrapper gets ChangeLanguage so that its texts follow
            // the new language.
            ColorArrangementItemWrapperViewModels.ForEach(itm => itm.ChangeLanguage());
        }

        [UsedImplicitly]
        public void OnMouseDownHandler(object sender, MouseButtonEventArgs e) {
            if (e.ChangedButton != MouseButton.Left) { return; }

            //Clear selection if clicked at free area.
            if (sender is ListBox) {
                // A left click on the ListBox whose source element is not bound to a wrapper
                // counts as a click on free space and clears the selection. If the source is not a
                // FrameworkElement, nothing happens.
                if (e.OriginalSource is FrameworkElement srcElement && !(srcElement.DataContext is ColorArrangementItemWrapperViewModel)) {
                    ClearSelection();
                }
            }
        }

        /// <summary>
        /// Takes the selected element out of both rename modes before resetting the global status.
        /// Wrappers other than SelectedKnittingElement keep their rename modes.
        /// </summary>
        public void ResetGlobalStatus() {
            if (SelectedKnittingElement != null) {
                SelectedKnittingElement.IsSmallVariantRenamingMode = false;
                SelectedKnittingElement.IsLargeVariantRenamingMode = false;
            }

            GlobalStatus.Reset();
        }

        internal void OnGlobalStatusOnResetOccured(object sender, EventArgs eventArgs) {
            ClearGlobalStatus();
        }

        /// <summary>
        /// Sets the flag and then applies the sort-index ordering. The method sets the flag again,
        /// but the value is already true, so the setter does nothing more.
        /// </summary>
        internal void SortByUserDefined() {
            UseUserDefinedSorting = true;
            OnOrderByUserDefinedCommandExecute();
        }

        /// <summary>
        /// Clears the global-status mark on every wrapper. The handlers then mark at most one
        /// wrapper again.
        /// </summary>
        private void ClearGlobalStatus() {
            foreach (var itm in ColorArrangementItemWrapperViewModels) {
                itm.IsInGlobalStatus = false;
            }
        }

        private void ClearSelection() {
            SelectedKnittingElement = null;
            foreach (ColorArrangementItemWrapperViewModel itm in ColorArrangementItemWrapperViewModels.Where(itm => itm.IsSelected)) {
                itm.IsSelected = false;
            }
        }

        /// <summary>
        /// Returns the first name not held by a wrapper, comparing with ordinal, case-sensitive
        /// string equality. Example: with names "A" and "A (1)", source "A" and no postfix, "A" and
        /// "A (1)" are taken, so the result is "A (2)". With postfix " &lt;&gt;" the result is "A
        /// &lt;&gt;" unless that name is taken, in which case it is "A &lt;&gt; (1)".
        /// </summary>
        private string DetermineNewColorArrangementName(string sourceName, string postfix = "") {
            List<String> names = ColorArrangementItemWrapperViewModels.Select(itm => itm.Name).ToList();

            String sourceNamePlusPostfix = sourceName + postfix;
            if (names.Contains(sourceNamePlusPostfix)) {
                int count = 0;
                do {
                    count++;
                    sourceNamePlusPostfix = sourceName + postfix + " (" + count + ")";
                } while (names.Contains(sourceNamePlusPostfix));
            }

            return sourceNamePlusPostfix;
        }

        /// <summary>
        /// If a wrapper already holds an arrangement with the same Id, this works on a clone;
        /// otherwise it inserts the given object itself. In both cases the result is passed to
        /// LocalizeColorArrangement, and that return value is what callers receive. Callers treat a
        /// null result as "nothing added".
        /// </summary>
        private IColorArrangementData InsertOrDuplicateOfColorArrangement([JetBrains.Annotations.NotNull] IColorArrangementData originalCa) {
            IColorArrangementData newCa;
            // Identity is compared by Id. Pasting an arrangement copied from this same project
            // therefore produces a renamed copy, while one with an unknown Id is inserted
            // unchanged.
            if (ColorArrangementItemWrapperViewModels.Any(x => x.ColorArrangementViewModelBase.ColorArrangementData.Id == originalCa.Id)) {
                // It's a duplicate! Copy it, change its identity and give it a new name.

                if (false /* other version: originalCa.PatternProject.ProjectKind == PatternProjectKind.FabricDesign (no such project kind here) */) {
                    var localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();
                    localizer.LocalizeColorArrangement(originalCa,
                        PatternProjectDataViewModel.ColorArrangementCollectionViewModel.ColorArrangementCollection, out newCa, false);
                }
                else {
                    newCa = originalCa.PhxClone();
                }

                // The identity changes before the rename so the copy no longer shares the
                // original's Id. FilePath is set to the new name, so the copy does not point at
                // the original's file.
                newCa.ChangeIdentity();
                newCa.MetaData.Name = DetermineNewColorArrangementName(originalCa.MetaData.Name);
                newCa.MetaData.FilePath = newCa.MetaData.Name;
            }
            else {
                newCa = originalCa;
            }

            // The new one has to get to the top...
            if (PatternProjectDataViewModel.ColorArrangementCollectionViewModel.Collection.Any() && UseUserDefinedSorting) {
                newCa.MetaData.SortIndexForToolWindowsInProject = PatternProjectDataViewModel.ColorArrangementCollectionViewModel.Collection
                    .Max(x =>
                        x.MetaDataViewModel.SortIndexForToolWindowsInProject);
                newCa.MetaData.SortIndexForToolWindowsInProject++;
            }
            return this.ApplicationService.ColorArrangementService.LocalizeColorArrangement(newCa, PatternProjectDataViewModel.ColorArrangementCollectionViewModel.ColorArrangementCollection, true);
        }

        /// <summary>
        /// True when at least one wrapper is both selected and valid. The two mirroring commands
        /// use it to enable themselves.
        /// </summary>
        private bool IsSelectedAndIsCaAndIsValid() {
            return
                ColorArrangementItemWrapperViewModels.Where(itm => itm.IsSelected && itm.IsValid)
                    .ToList()
                    .Any();
        }

        /// <summary>
        /// The dialog starts with the item's current color. The data's color changes only when the
        /// dialog ends with Ok, and the dialog is cleaned up for every exit state.
        /// </summary>
        private void OnChangeColorExecute(ColorArrangementItemWrapperViewModel item) {

            IColorSelectionDialog dialog = DependencyInjectionFactory.GetInstance<IColorSelectionDialog>();
            dialog.SelectedColor = item.ColorArrangementViewModelBase.DataColor.Color;
            dialog.DoModal(Application.Current.MainWindow, true);
            if (dialog.ExitState == DialogExitState.Ok) {
                item.ColorArrangementViewModelBase.ColorArrangementData.MetaData.Color = new DataColor(dialog.SelectedColor);
            }
            ((ICleanup)dialog).Cleanup();
        }

        /// <summary>
        /// Always enabled. For a checkable parameter, it shows this entry as checked when the
        /// current sort descriptions contain the name path, so the menu reflects the active sort.
        /// The two methods below work the same way for edit time and sort index.
        /// </summary>
        private bool CanExecuteOnOrderByNameCommand(object commandParameter) {
            if (commandParameter is ICheckableCommandParameter cmd) {
                cmd.IsChecked = KnittingElementListCollectionView.SortDescriptions.Any(itm => itm.PropertyName == (Property.NameOf(() => selectedKnittingElement.ColorArrangementViewModelBase.Name)));
                cmd.Handled = true;
            }
            return true;
        }

        private bool CanExecuteOnOrderByEditTimeCommand(object commandParameter) {
            if (commandParameter is ICheckableCommandParameter cmd) {
                cmd.IsChecked = KnittingElementListCollectionView.SortDescriptions.Any(itm => itm.PropertyName == (Property.NameOf(() => selectedKnittingElement.LastModifyDateTime)));
                cmd.Handled = true;
            }
            return true;
        }

        private bool CanExecuteOnOrderByUserDefinedCommand(object commandParameter) {
            if (commandParameter is ICheckableCommandParameter cmd) {
                cmd.IsChecked = KnittingElementListCollectionView.SortDescriptions.Any(itm => itm.PropertyName == (Property.NameOf(() => selectedKnittingElement.ColorArrangementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject)));
                cmd.Handled = true;
            }
            return true;
        }

        /// <summary>
        /// Clearing first leaves exactly one sort key. Live sorting on the same path re-sorts an
        /// item whose name changes. The method then persists that user-defined sorting is off.
        /// </summary>
        private void OnOrderByNameCommandExecute() {
            // Than sort
            KnittingElementListCollectionView.SortDescriptions.Clear();
            KnittingElementListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => selectedKnittingElement.ColorArrangementViewModelBase.Name), ListSortDirection.Ascending));

            // Add live sorting for name
            if (KnittingElementListCollectionView.CanChangeLiveSorting) {
                KnittingElementListCollectionView.LiveSortingProperties.Clear();
                KnittingElementListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => selectedKnittingElement.ColorArrangementViewModelBase.Name));
                KnittingElementListCollectionView.IsLiveSorting = true;
            }

            UseUserDefinedSorting = false;
        }

        /// <summary>
        /// Same pattern as the name sort, keyed on LastModifyDateTime in ascending order, so the
        /// least recently modified items come first. It also persists that user-defined sorting is
        /// off.
        /// </summary>
        private void OnOrderByEditTimeCommandExecute() {
            // Than sort
            KnittingElementListCollectionView.SortDescriptions.Clear();
            KnittingElementListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => selectedKnittingElement.LastModifyDateTime), ListSortDirection.Ascending));

            // Add live sorting for edit time
            if (KnittingElementListCollectionView.CanChangeLiveSorting) {
                KnittingElementListCollectionView.LiveSortingProperties.Clear();
                KnittingElementListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => selectedKnittingElement.LastModifyDateTime));
                KnittingElementListCollectionView.IsLiveSorting = true;
            }

            UseUserDefinedSorting = false;
        }

        /// <summary>
        /// Sorts ascending by the per-project sort index. OnElementsChanged and
        /// InsertOrDuplicateOfColorArrangement maintain that index. The method persists that
        /// user-defined sorting is on.
        /// </summary>
        private void OnOrderByUserDefinedCommandExecute() {
            // Than sort
            KnittingElementListCollectionView.SortDescriptions.Clear();
            KnittingElementListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => selectedKnittingElement.ColorArrangementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject), ListSortDirection.Ascending));

            // Add live sorting for sort index
            if (KnittingElementListCollectionView.CanChangeLiveSorting) {
                KnittingElementListCollectionView.LiveSortingProperties.Clear();
                KnittingElementListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => selectedKnittingElement.ColorArrangementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject));
                KnittingElementListCollectionView.IsLiveSorting = true;
            }

            UseUserDefinedSorting = true;
        }

        /// <summary>
        /// Each selected arrangement is exported by the delocalizer, and the exported project is
        /// saved with the latest schema. One selected item goes to the clipboard under
        /// "ColorArrangeElement" as a single XML string. Several go under
        /// "ColorArrangeElementCollection" as a List&lt;string&gt;, and any item whose Save returns
        /// null is left out. OnPasteCommandExecute reads these same two formats.
        /// </summary>
        private void OnCopyCommandExecute() {
            var delocalizer = DependencyInjectionFactory.GetInstance<IDelocalizer>();
            var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            storageSchema.LoadLatestSchema();

            var selectedItems = ColorArrangementItemWrapperViewModels.Where(itm => itm.IsSelected).ToList();

            if (selectedItems.Count == 0) { return; }
            if (selectedItems.Count == 1) {

                var selectedItem = selectedItems[0];
                delocalizer.ExportColorArrangement(selectedItem.ColorArrangementViewModelBase.ColorArrangementData, out var ca);
                var xml = ca.PatternProject.Save(storageSchema, new YElement("ColorArrangeElement"));
                if (xml != null) {
                    Clipboard.SetData("ColorArrangeElement", xml.ToString());
                }
            }
            else {
                var xmlList = new List<string>();
                foreach (var selectedItem in selectedItems) {
                    delocalizer.ExportColorArrangement(selectedItem.ColorArrangementViewModelBase.ColorArrangementData, out var ca);
                    var xml = ca.PatternProject.Save(storageSchema, new YElement("ColorArrangeElementCollection"));
                    if (xml != null) {
                        xmlList.Add(xml.ToString());
                    }
                }

                Clipboard.SetData("ColorArrangeElementCollection", xmlList);
            }
        }

        /// <summary>
        /// Enabled when at least one selected wrapper is unreferenced, not open in a raster view
        /// and in neither rename mode. The execute method uses the same filter, so in a mixed
        /// selection only the eligible items are deleted.
        /// </summary>
        private bool OnDeleteCommandCanExecute(object param) {
            return
                ColorArrangementItemWrapperViewModels.Any(
                    itm =>
                        itm.IsSelected && !itm.GetIsReferenced() &&
                        !itm.ColorArrangementViewModelBase.IsOpenInRasterView &&
                        !itm.IsSmallVariantRenamingMode && !itm.IsLargeVariantRenamingMode);
        }

        private void OnDeleteCommandExecute() {
            using (new TransactionUnit(TransactionId.DeleteKeInKnittingElementList)) {
                // The filtered wrappers are copied to a list before any removal, so the loop does
                // not run over the live collection while removals may change it. The
                // TransactionUnit groups all the deletions into one unit.
                foreach (ColorArrangementItemWrapperViewModel itm in ColorArrangementItemWrapperViewModels.Where(itm => itm.IsSelected && !itm.GetIsReferenced() && !itm.ColorArrangementViewModelBase.IsOpenInRasterView && !itm.IsLargeVariantRenamingMode && !itm.IsSmallVariantRenamingMode).ToList()) {
                    RemoveKnittingElement(itm);
                }
            }
        }

        private bool OnDuplicateAndMirrorNeedleBedSideCommandCanExecute(object obj) {
            return IsSelectedAndIsCaAndIsValid();
        }

        /// <summary>
        /// For each selected valid arrangement, gets a duplicate (or an inserted arrangement),
        /// mirrors it across the needle bed side and renames it with the " ^v" postfix. Example:
        /// "Stripe" first becomes "Stripe (1)" from the duplication and is then renamed "Stripe
        /// ^v", or "Stripe ^v (1)" if that name is taken. A null result from the insert step is
        /// skipped.
        /// </summary>
        private void OnDuplicateAndMirrorNeedleBedSideCommandExecute() {
            var originalCaList = ColorArrangementItemWrapperViewModels.Where(itm => itm.IsSelected && itm.IsValid).ToList().Select(itm => itm.ColorArrangementViewModelBase.ColorArrangementData).ToList();

            if (!originalCaList.Any()) {
                return;
            }

            // Needed to ensure that all item changes are done in the same business unit, otherwise only the last change will be undoable.
            var mirroring = DependencyInjectionFactory.GetInstance<ICAMirroring>();
            using (new TransactionUnit(TransactionId.DuplicateKe)) {
                foreach (var originalCa in originalCaList) {
                    var newCa = InsertOrDuplicateOfColorArrangement(originalCa);
                    if (newCa == null) {
                        continue;
                    }

                    mirroring.MirrorNeedleBedSide(newCa);

                    var oldName = originalCa.MetaData.Name;
                    var newName = DetermineNewColorArrangementName(oldName, " ^v");
                    newCa.MetaData.Name = newName;
                    newCa.MetaData.FilePath = newCa.MetaData.Name;
                }
            }
        }

        private bool OnDuplicateAndMirrorOnVerticalAxisCommandCanExecute(object obj) {
            return IsSelectedAndIsCaAndIsValid();
        }

        /// <summary>
        /// Works like the needle-bed variant above, but mirrors over the vertical axis and uses the
        /// " &lt;&gt;" postfix. Example: "Stripe" becomes "Stripe &lt;&gt;".
        /// </summary>
        private void OnDuplicateAndMirrorOnVerticalAxisCommandExecute() {
            var originalCaList = ColorArrangementItemWrapperViewModels.Where(itm => itm.IsSelected && itm.IsValid).ToList().Select(itm => itm.ColorArrangementViewModelBase.ColorArrangementData).ToList();

            if (!originalCaList.Any()) {
                return;
            }

            // Needed to ensure that all item changes are done in the same business unit, otherwise only the last change will be undoable.
            var mirroring = DependencyInjectionFactory.GetInstance<ICAMirroring>();
            using (new TransactionUnit(TransactionId.DuplicateKe)) {
                foreach (var originalCa in originalCaList) {
                    var newCa = InsertOrDuplicateOfColorArrangement(originalCa);
                    if (newCa == null) {
                        continue;
                    }

                    mirroring.MirrorOverVerticalAxis(newCa);

                    var oldName = originalCa.MetaData.Name;
                    var newName = DetermineNewColorArrangementName(oldName, " <>");
                    newCa.MetaData.Name = newName;
                    newCa.MetaData.FilePath = newCa.MetaData.Name;
                }
            }
        }

        /// <summary>
        /// Unlike the mirroring commands, this does not filter on IsValid. Every selected wrapper's
        /// data goes through the duplicate path inside one transaction.
        /// </summary>
        private void OnDuplicateCommandExecute() {
            var items = ColorArrangementItemWrapperViewModels.Where(itm => itm.IsSelected).ToList();

            using (new TransactionUnit(TransactionId.DuplicateKe)) {
                foreach (var item in items) {
                    InsertOrDuplicateOfColorArrangement(item.ColorArrangementViewModelBase.ColorArrangementData);
                }
            }
        }

        /// <summary>
        /// Handles only Add and Remove; Replace, Move and Reset change nothing. On Add, a new
        /// wrapper whose sort index is 0 gets the highest existing index plus one, or 1 when the
        /// list is empty. Example: indices 1, 2 and 5 give 6. On Remove, the matching wrapper is
        /// removed and cleaned up. All wrappers are then renumbered 1..n in their current order, so
        /// 1, 3 and 6 become 1, 2 and 3.
        /// </summary>
        private void OnElementsChanged(object sender, NotifyCollectionChangedEventArgs e) {
            lock (collectionLock) {
                switch (e.Action) {
                    case NotifyCollectionChangedAction.Add: {
                        if (e.NewItems != null) {
                            foreach (var newItem in e.NewItems.OfType<IColorArrangementViewModelBase>()) {
                                if (ColorArrangementItemWrapperViewModels.All(itm => itm.ColorArrangementViewModelBase != newItem)) {

                                    var itm = new ColorArrangementItemWrapperViewModel(this, newItem);
                                    if (itm.ColorArrangementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject == 0) {
                                        if (itm.ColorArrangementLocalViewModel != null && ColorArrangementItemWrapperViewModels.Any()) {
                                            var maxSortIndex = ColorArrangementItemWrapperViewModels
                                                .Max(x =>
                                                    x.ColorArrangementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject);
                                            itm.ColorArrangementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject = ++maxSortIndex;
                                        }
                                        else if (!ColorArrangementItemWrapperViewModels.Any()) {
                                            itm.ColorArrangementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject = 1;
                                        }
                                    }

                                    ColorArrangementItemWrapperViewModels.Add(itm);
                                }
                            }
                        }
                        break;
                    }
                    case NotifyCollectionChangedAction.Remove: {
                        if (e.OldItems != null) {
                            foreach (var item in e.OldItems.OfType<IColorArrangementViewModelBase>()) {
                                var knittingElementItem = ColorArrangementItemWrapperViewModels.FirstOrDefault(itm => (itm != null) && itm.ColorArrangementViewModelBase == item);
                                if (knittingElementItem != null) {
                                    ColorArrangementItemWrapperViewModels.Remove(knittingElementItem);
                                    knittingElementItem.Cleanup();
                                }
                            }
                        }
                        // Runs after the removals, even when OldItems is null. This keeps the sort
                        // indices contiguous for the next Add, which uses the maximum.
                        var list = ColorArrangementItemWrapperViewModels.OrderBy(itm => itm.ColorArrangementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject);
                        UInt16 count = 1;
                        foreach (var x in list) {
                            x.ColorArrangementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject = count++;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Ignores every attribute kind except CA. It clears all marks and then marks the wrapper
        /// whose key equals the key of the CA control data. When that data has no key or no wrapper
        /// matches, no wrapper stays marked.
        /// </summary>
        private void OnGlobalStatusDrawingAttributesChanged(object sender, EventArgs<DrawingAttributeKind> e) {
            if (e.Argument != DrawingAttributeKind.CA) { return; }
            ClearGlobalStatus();

            if (GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.CA, out object value)) {
                var cdCa = value as IControlDataCA;
                if (cdCa != null && cdCa.Key.HasValue) {
                    ColorArrangementItemWrapperViewModels.FirstOrDefault(itm => itm.ColorArrangementViewModelBase.KeyOrId.Key.Equals(cdCa.Key.Value))?.SetGlobalStatus(true);
                }
            }
        }

        /// <summary>
        /// Lets the user pick one existing .scaf file. The user's knitting elements folder is added
        /// as a place if it exists, and the dialog starts in the last import directory. On a load
        /// failure it publishes an error message and cleans up the new data object. On success it
        /// stores the file path, remembers the directory and localizes the arrangement into the
        /// project's collection.
        /// </summary>
        private void OnImportKnittingElementFromFileCommandExecute() {
            // Open a file selection dialog and load mk from such a file.
            CommonOpenFileDialog dialog = new CommonOpenFileDialog { EnsureFileExists = true, EnsurePathExists = true, EnsureValidNames = true, Multiselect = false };

            if (Directory.Exists(ApplicationSettings.Directories.MyKnittingElementsDirectory)) {
                ShellContainer place = ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyKnittingElementsDirectory);
                dialog.AddPlace(place, FileDialogAddPlaceLocation.Top);
            }

            dialog.Filters.Add(new CommonFileDialogFilter((TranslationManager.Translation["MainWindow_CommonSaveFileDialog_WindowColorArrangeElementTextColorArrangeElement"].ToString()), "*.scaf"));

            dialog.DefaultExtension = ".scaf";

            dialog.InitialDirectory = InterProcessData.GetLastDirectoryForImportColorArrangements();
            if (dialog.ShowDialog() == CommonFileDialogResult.Cancel) { return; }

            // Removes any "*." left from the filter pattern in the returned name before loading.
            var fileName = dialog.FileName.Replace("*.", string.Empty);
            var ca = DependencyInjectionFactory.GetInstance<IColorArrangementData>();
            if (!ca.LoadFile(fileName)) {
                EventAggregator.Publish(new MessageBoxMessage { Title = TranslationManager.Translation["Error"].ToString(), Text = TranslationManager.Translation["MainWindow_TaskDialog_TextKnittingElementLoadError"].ToString(), Image = MessageBoxMessageImage.Error }, false, "OnImportKnittingElementFromFileCommandExecute");
                ((ICleanup)ca).Cleanup();
                return;
            }

            ca.MetaData.FilePath = fileName;
            InterProcessData.SetLastDirectoryForImportColorArrangements(System.IO.Path.GetDirectoryName(fileName) ?? String.Empty);
            ApplicationService.ColorArrangementService.LocalizeColorArrangement(ca, PatternProjectDataViewModel.ColorArrangementCollectionViewModel.ColorArrangementCollection, true);
        }

        /// <summary>
        /// Proposes "CA" followed by the wrapper count plus one; with three items, that gives
        /// "CA4". The name is not checked against existing names, and the user can change it in the
        /// dialog.
        /// </summary>
        private void OnNewLocalColorArrangementCommandExecute() {
            var name = "CA";
            name += (ColorArrangementItemWrapperViewModels.Count + 1).ToString();

            IChangeNameBeforeCreationDialog dialog = DependencyInjectionFactory.GetInstance<IChangeNameBeforeCreationDialog>();
            dialog.DialogHeader = Translation["ColorArrangementElementListControl_NewLocalColorArrangement"].ToString();
            dialog.NameForCreation = name;
            dialog.Topmost = true;
            dialog.DoModal(null, true);
            if (dialog.ExitState == DialogExitState.Ok) {
                IColorArrangementData ca;
                // Creating and naming happen in one transaction. Opening the view for the new key
                // happens after the transaction is disposed, and only if creation returned an
                // arrangement.
                using (new TransactionUnit(TransactionId.DuplicateKe)) {
#pragma warning disable CS0618 // Type or member is obsolete
                    // The new arrangement is made from the plain default element (the editor fabric
                    // types of another version are not here).
                    ca = DependencyInjectionFactory.GetInstance<IApplicationService>().ColorArrangementService.CreateNewLocalColorArrangement(PatternProjectDataViewModel.PatternProjectData, default(FabricType) /* other version: PatternProjectDataViewModel.ProjectKind == PatternProjectKind.CpsConfDesign ? FabricType.CpsConfDesignEditor : FabricType.FabricDesignEditor (no such project kind, no such fabric types here) */);
#pragma warning restore CS0618 // Type or member is obsolete

                    if (ca != null) {
                        ca.MetaData.Name = dialog.NameForCreation;
                    }
                }

                if (ca != null) {
                    ApplicationService.ColorArrangementService.OpenViewForColorArrangementElement(PatternProjectDataViewModel.PatternProjectData, ca.Key);
                }
            }
        }

        /// <summary>
        /// Enabled when some selected wrapper is not open in a raster view. The execute method
        /// opens a properties dialog for each such wrapper with non-null data.
        /// </summary>
        private bool OnOpenPropertyCommandCanExecute(object param) {
            if (ColorArrangementItemWrapperViewModels.Any(itm => itm.IsSelected)) {
                return ColorArrangementItemWrapperViewModels.Where(itm => itm.IsSelected).Any(itm => !itm.ColorArrangementViewModelBase.IsOpenInRasterView);
            }
            return false;
        }

        private void OnOpenPropertyCommandExecute() {
            foreach (var ceViewModel in ColorArrangementItemWrapperViewModels.Where(itm => itm.IsSelected && itm.ColorArrangementViewModelBase != null).Select(itm => itm.ColorArrangementViewModelBase).ToList().Where(itm => !itm.IsOpenInRasterView).ToList()) {
                IColorArrangementData ca = ceViewModel.ColorArrangementData;
                if (ca != null) {
                    ApplicationService.DialogContainerService.ColorArrangementPropertiesDialogService.OpenDialog(ca);
                }
            }
        }

        private bool OnPasteCommandCanExecute(object obj) {
            return
                Clipboard.ContainsData("ColorArrangeElement") ||
                Clipboard.ContainsData("ColorArrangeElementCollection");
        }

        /// <summary>
        /// Prefers the single-element format when both clipboard formats are present. In the
        /// collection case, items that load are still inserted even if others fail, and one error
        /// box covers all failures. Each pasted arrangement goes through
        /// InsertOrDuplicateOfColorArrangement, so one with an Id already in the list arrives as a
        /// renamed copy.
        /// </summary>
        private void OnPasteCommandExecute() {
            var failed = false;
            //Paste the data and add it to the collection.
            if (Clipboard.ContainsData("ColorArrangeElement")) {
                if (Clipboard.GetData("ColorArrangeElement") is string xmlAsString) {
                    var xml = YElement.Parse(xmlAsString);
                    var ca = DependencyInjectionFactory.GetInstance<IColorArrangementData>();
                    if (!ca.PatternProject.Load(xml)) {
                        failed = true;
                    }
                    else {
                        InsertOrDuplicateOfColorArrangement(ca);
                    }
                }
                else {
                    failed = true;
                }
            }
            else {
                if (Clipboard.GetData("ColorArrangeElementCollection") is List<String> xmlDataList) {
                    foreach (var xmlAsString in xmlDataList) {
                        var xml = YElement.Parse(xmlAsString);
                        var ca = DependencyInjectionFactory.GetInstance<IColorArrangementData>();
                        if (!ca.PatternProject.Load(xml)) {
                            failed = true;
                        }
                        else {
                            InsertOrDuplicateOfColorArrangement(ca);
                        }
                    }
                }
                else {
                    failed = true;
                }
            }
            if (failed) {
                PhxMessageBox.Show(Translation["ComponentControls_MsgBox_ErrorPasteKnittingElement"].ToString(), Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Enabled whenever the list is not empty, even if nothing would be removed.
        /// </summary>
        private bool OnRemoveNotUsedCommandCanExecute(object obj) {
            return ColorArrangementItemWrapperViewModels.Count > 0;
        }

        private void OnRemoveNotUsedCommandExecute() {
            // Takes a snapshot of the wrappers whose IsUsed is false. Inside one transaction, it
            // skips the referenced ones and those open in a raster view, and removes the rest.
            IEnumerable<ColorArrangementItemWrapperViewModel> colorArrangement = ColorArrangementItemWrapperViewModels.Where(itm => !itm.IsUsed).ToList();

            using (new TransactionUnit(TransactionId.DeleteKeInKnittingElementList)) {
                foreach (var element in colorArrangement) {
                    if (element.GetIsReferenced()) { continue; }
                    if (element.ColorArrangementViewModelBase.IsOpenInRasterView) { continue; }
                    RemoveKnittingElement(element);
                }
            }
        }

        /// <summary>
        /// Saves an exported copy of the arrangement, so the project's own data keeps its name and
        /// path. The copy's name becomes the chosen file name without extension.
        /// </summary>
        private void OnSaveCommandExecute(ColorArrangementItemWrapperViewModel knittingElement) {
            var ca = knittingElement.ColorArrangementViewModelBase.ColorArrangementData;

            var dlg = new CommonSaveFileDialog();
            dlg.Filters.Add(new CommonFileDialogFilter(TranslationManager.Translation["MainWindow_CommonSaveFileDialog_WindowColorArrangeElementTextColorArrangeElement"].ToString(), "*.scaf"));
            dlg.DefaultExtension = ".scaf";
            dlg.DefaultFileName = StringExtensions.MakeWindowsFileSystemCompatibleFilename(ca.MetaData.Name);
            dlg.DefaultDirectory = InterProcessData.GetLastDirectory();

            // Newest schema first, so preselected index 0 is the newest version. The combo box
            // items are added in this same order, so SelectedIndex maps straight into this list.
            var schemas =
                DependencyInjectionFactory.GetInstance<IStorageSchema>()
                    .GetPossibleSchemas()
                    .OrderBy(itm => itm.SchemaVersionNumeric)
                    .Reverse()
                    .ToList();

            var group = new CommonFileDialogGroupBox("grp", Translation["CommonDialogs_FileVersion"].ToString());
            var combobox = new CommonFileDialogComboBox("cb1");
            foreach (var schema in schemas) {
                combobox.Items.Add(string.IsNullOrEmpty(schema.SchemaTitle) ? new CommonFileDialogComboBoxItem(schema.SchemaVersion) : new CommonFileDialogComboBoxItem(schema.SchemaVersion + " (" + schema.SchemaTitle + ")"));
            }
            combobox.SelectedIndex = 0;
            group.Items.Add(combobox);
            dlg.Controls.Add(group);

            if (dlg.ShowDialog() == CommonFileDialogResult.Cancel) { return; }

            var fileName = dlg.FileName.Replace("*.", string.Empty);
            if (fileName == System.IO.Path.GetFileNameWithoutExtension(fileName)) {
                fileName += ".scaf";
            }

            var storageSchema = schemas[combobox.SelectedIndex];

            InterProcessData.SetLastDirectory(System.IO.Path.GetDirectoryName(fileName) ?? string.Empty);
            DependencyInjectionFactory.GetInstance<IDelocalizer>().ExportColorArrangement(ca, out var exportedCa);
            exportedCa.MetaData.Name = System.IO.Path.GetFileNameWithoutExtension(fileName);
            exportedCa.MetaData.FilePath = fileName;
            exportedCa.SaveFile(fileName, storageSchema, true);
        }

        private void OnSelectAllCommandExecute() {
            ColorArrangementItemWrapperViewModels.ForEach(itm => itm.IsSelected = true);
        }

        /// <summary>
        /// Enabled only when exactly one wrapper is selected and its data either comes from the
        /// database or has a repository item for its Id. The execute method repeats this check
        /// before it opens the explorer and passes the Id as the selection.
        /// </summary>
        private bool OnShowInKnitExplorerCommandCanExecute(object obj) {
            var ce = ColorArrangementItemWrapperViewModels.Count(itm => itm.IsSelected);
            if (ce != 1) {
                return false;
            }

            var colorArrangementItemWrapperViewModel = ColorArrangementItemWrapperViewModels.FirstOrDefault(itm => itm.IsSelected);
            if (colorArrangementItemWrapperViewModel == null) {
                // Kann eigentlich nicht passieren
                return false;
            }

            if (colorArrangementItemWrapperViewModel.ColorArrangementViewModelBase.ColorArrangementData.MetaData.IsFromDb) {
                return true;
            }

            return PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(colorArrangementItemWrapperViewModel.ColorArrangementViewModelBase.ColorArrangementData.Id) != null;
        }

        private void OnShowInKnitExplorerCommandExecute() {
            var colorArrangementItemWrapperViewModel = ColorArrangementItemWrapperViewModels.FirstOrDefault(itm => itm.IsSelected);
            if (colorArrangementItemWrapperViewModel == null) { return; }

            if (!colorArrangementItemWrapperViewModel.ColorArrangementViewModelBase.ColorArrangementData.MetaData.IsFromDb && PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(colorArrangementItemWrapperViewModel.ColorArrangementViewModelBase.ColorArrangementData.Id) == null) { return; }

            ProcessStarter.OpenKeExplorer(PatternProjectDataViewModel.PatternProjectData.ProjectKind.ToString());
            InterProcessData?.SetSelectionInKnitExplorer(colorArrangementItemWrapperViewModel.ColorArrangementViewModelBase.ColorArrangementData.Id);
        }

        private void OnShowPreviewCommandExecute() {
            ShowPreview = !ShowPreview;
        }

        private void OnShowToolTipCommandExecute() {
            ShowNameInToolTip = !ShowNameInToolTip;
        }

        /// <summary>
        /// Requires a wrapper whose view model is referenced. The execute method shows usages only
        /// for local color-arrangement view models, as a dialog with a single entry.
        /// </summary>
        private bool OnShowUsagesCommandCanExecute(ColorArrangementItemWrapperViewModel colorArrangementItem) {
            return colorArrangementItem != null && colorArrangementItem.ColorArrangementViewModelBase.IsReferenced;
        }

        private void OnShowUsagesCommandExecute(ColorArrangementItemWrapperViewModel parameter) {
            if (parameter.ColorArrangementViewModelBase is IColorArrangementLocalViewModel vm) {
                var helper = new UsedInformationDialogHelper { Description = vm.Name, IndicatorColor = vm.DataColor.Color, IconResource = "CaCdSubContextRowBar16" };
                var usages = PatternProjectDataViewModel.StatusViewModel.UsedInformationViewModel.GetUsedReferences(vm);

                var dictionary = new Dictionary<UsedInformationDialogHelper, IEnumerable<IRepositoryBindingBase>> { { helper, usages } };

                var dialog = DependencyInjectionFactory.GetInstance<IUsedInformationDialog>();
                dialog.Init(dictionary);
                dialog.DoModal(Application.Current.MainWindow, true);
            }
        }

        /// <summary>
        /// Passes a snapshot of the selected wrappers to the renaming dialog.
        /// </summary>
        private void OnMultipleRenamingCommandExecute() {
            var dialog = DependencyInjectionFactory.GetInstance<IMultipleRenamingDialog>();
            dialog.Init(SelectedItems);
            dialog.DoModal(Application.Current.MainWindow, true);

        }

        private bool OnStartRenameCommandCanExecute(ColorArrangementItemWrapperViewModel knittingElementItemWrapperViewModel) {
            return knittingElementItemWrapperViewModel != null && knittingElementItemWrapperViewModel.CanBeRenamed;
        }

        /// <summary>
        /// Switches on the rename mode that matches the current list variant, small or large.
        /// ResetGlobalStatus turns both modes off.
        /// </summary>
        private void OnStartRenameCommandExecute(ColorArrangementItemWrapperViewModel knittingElementItemWrapperViewModel) {
            if (ShowSmallVariant) {
                knittingElementItemWrapperViewModel.IsSmallVariantRenamingMode = true;
            }
            else {
                knittingElementItemWrapperViewModel.IsLargeVariantRenamingMode = true;
            }
        }

        private void OnSwitchViewCommandExecute() {
            ShowSmallVariant = !ShowSmallVariant;
        }

        private bool OnUpdateCommandCanExecute(object o) {
            return ColorArrangementItemWrapperViewModels.Any(itm => (itm.IsSelected && itm.IsOutOfDate));
        }

        /// <summary>
        /// Updates the selected out-of-date arrangements in one transaction. The loop stops at the
        /// first update that returns false, and arrangements after it are not attempted. That
        /// arrangement's name is filled into the translated error text.
        /// </summary>
        private void OnUpdateCommandExecute() {
            string caName = string.Empty;
            using (new TransactionUnit(TransactionId.UpdateKnittingElement)) {
                foreach (var ca in ColorArrangementItemWrapperViewModels.Where(itm => (itm.IsSelected && itm.IsOutOfDate)).ToList()) {
                    if (!(ApplicationService.ColorArrangementService.UpdateColorArrangement(ca.ColorArrangementViewModelBase.ColorArrangementData, PatternProjectDataViewModel))) {
                        caName = ca.ColorArrangementViewModelBase.Name;
                        break;
                    }
                }
            }

            if (!string.IsNullOrEmpty(caName)) {
                var title = Translation["MsgBox_KeUpdate_Title"].ToString();
                var message = string.Format(Translation["MsgBox_KeUpdate_ErrorText"].ToString(), caName);
                PhxMessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// For each selected wrapper, closes its properties dialog before opening its view. The
        /// global status is reset afterwards.
        /// </summary>
        private void OpenKnittingElement() {
            foreach (var ce in ColorArrangementItemWrapperViewModels.Where(itm => itm.IsSelected)) {
                IColorArrangementData item = ce.ColorArrangementViewModelBase.ColorArrangementData;
                ApplicationService.DialogContainerService.ColorArrangementPropertiesDialogService.CloseDialog(item);
                ApplicationService.ColorArrangementService.OpenViewForColorArrangementElement(PatternProjectDataViewModel.PatternProjectData, ce.ColorArrangementViewModelBase.ColorArrangementData.Key);
            }

            ResetGlobalStatus();
        }

        /// <summary>
        /// Removes the data from the project collection and closes the views bound to its state
        /// data; the closing is skipped when no view manager is present. The CA drawing attribute
        /// is dropped whenever it holds an IControlDataCA, without comparing its key to the removed
        /// item.
        /// </summary>
        private void RemoveKnittingElement(ColorArrangementItemWrapperViewModel item) {
            // Remove from ke collection
            PatternProjectDataViewModel.PatternProjectData.ColorArrangementCollection.RemoveColorArrangement(item.ColorArrangementViewModelBase.ColorArrangementData);

            // Close All Views
            ApplicationService.ViewManagerService?.CloseAllActiveViews(item.ColorArrangementViewModelBase.ColorArrangementData.StateData);

            // Remove from global status if it is in it.
            if (GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.CA, out object value)) {
                if (value is IControlDataCA) {
                    GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKind.CA);
                }
            }
        }
    }
}
