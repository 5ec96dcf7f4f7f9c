/*
 * Backs the tool window that lists a pattern project's local module arrangements and offers the
 * commands that act on them. OnElementsChanged mirrors the repository's local module arrangement
 * folder into an observable wrapper collection. The UI sees that collection through a
 * ListCollectionView that filters by visibility and sorts by name, edit time or user-defined sort
 * index. Display flags are read from InterProcessData in the constructor and written back on each
 * change. Commands work on the selected wrappers, open dialogs or call
 * ApplicationService.ModuleArrangementService, and GlobalStatus events mark the wrapper matching
 * the MA drawing attribute. Cleanup must be called to detach the folder and GlobalStatus handlers.
 */
using JetBrains.Annotations;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAPICodePack.Dialogs.Controls;
using Microsoft.WindowsAPICodePack.Shell;
using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Business.Localizing;
using Phx.Components.Business.Services;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;
using Phx.Components.ViewModelFactory.RepositoryCollection;
using Phx.Components.ViewModelFactory.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.RepositoryCollection.Folder;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.Common.ColorSelection;
using Phx.Components.UI.Dialogs.Common.UsedInformation;
using Phx.Components.UI.Dialogs.Common.UsedInformation.Helper;
using Phx.Components.UI.Dialogs.Pattern.ChangeNameBeforeCreation;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.KnittingElementList;
using Phx.Components.UI.ViewManager;
using Phx.Extensions;
using Phx.Translation;
using StartOptions = Phx.Components.UI.StartOptions;
using System;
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
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Common.MultipleRenaming;
using Phx.Components.UI.Dialogs.KnittingArrangeElement.KnittingArrangeElementProperties;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.ModuleArrangementList
{
    [HelpTopic(HelpTopicId.KaFenster)]
    public class ModuleArrangementListViewModel : KnittingElementListViewModelBase
    {
        #region Properties

        /// <summary>
        /// Only OnElementsChanged fills this list, one wrapper per module arrangement view model.
        /// Selection, sort-index and command logic all iterate this list rather than the view, so
        /// items hidden by the filter are still counted, selected and renumbered.
        /// </summary>
        public ObservableCollection<ModuleArrangementItemWrapperViewModel>
            KnittingElementItemWrapperViewModelsInPattern { get; }
                = new ObservableCollection<ModuleArrangementItemWrapperViewModel>();

        /// <summary>
        /// The view the UI binds to. It is created in the constructor over the wrapper collection,
        /// and the OrderBy methods replace its sort and live-sort settings.
        /// </summary>
        public sealed override ListCollectionView KnittingElementListCollectionView { get; }

        public ActionCommand<ModuleArrangementItemWrapperViewModel> ChangeColorCommand { get; }
        public ActionRibbonCommand CopyCommand { get; }
        public ActionRibbonCommand DeleteCommand { get; }
        public ActionRibbonCommand DuplicateCommand { get; }

        public ActionRibbonCommand OrderByNameCommand { get; }

        public ActionRibbonCommand OrderByEditTimeCommand { get; }

        public ActionRibbonCommand OrderByUserDefinedCommand { get; }

        public ActionCommand ImportKnittingElementFromFileCommand { get; }

        /// <summary>
        /// There is no backing field, so the setters of ShowNameInToolTip and ShowPreview raise the
        /// change notification for this property themselves.
        /// </summary>
        public bool IsToolTipVisible
        {
            get => ShowNameInToolTip || ShowPreview;
        }

        /// <summary>
        /// Notification is raised only when a different reference is assigned.
        /// </summary>
        public ModuleArrangementItemWrapperViewModel KnittingElementInGlobalStatus
        {
            get => knittingElementInGlobalStatus;
            set
            {
                if (KnittingElementInGlobalStatus != value)
                {
                    knittingElementInGlobalStatus = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public ActionRibbonCommand NewLocalModuleArrangementCommand { get; }
        public ActionCommand OpenNewKeCommand { get; }
        public ActionCommand OpenPropertyCommand { get; }
        public ActionRibbonCommand PasteCommand { get; }
        public ActionCommand RemoveNotUsedCommand { get; }
        public ActionCommand<ModuleArrangementItemWrapperViewModel> SaveCommand { get; }
        public ActionRibbonCommand SelectAllCommand { get; }

        /// <summary>
        /// Cleared by ClearSelection. ResetGlobalStatus switches off both renaming modes on this
        /// item. The field is also referenced inside the Property.NameOf expressions that build the
        /// sort property paths for the wrapper items.
        /// </summary>
        public ModuleArrangementItemWrapperViewModel SelectedKnittingElement
        {
            get => selectedKnittingElement;
            set
            {
                if (selectedKnittingElement != value)
                {
                    this.selectedKnittingElement = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public ActionRibbonCommand ShowInKnitExplorerCommand { get; }

        /// <summary>
        /// The new value is stored in InterProcessData before notifying, and IsToolTipVisible is
        /// notified as well because it depends on this flag.
        /// </summary>
        public bool ShowNameInToolTip
        {
            get => showNameInToolTip;
            set
            {
                if (ShowNameInToolTip != value)
                {
                    showNameInToolTip = value;
                    InterProcessData.SetModuleArrangementListToolTipShowName(value);
                    OnAutoPropertyChanged();
                    OnPropertyChanged(() => IsToolTipVisible);
                }
            }
        }

        /// <summary>
        /// Persisted and notified like ShowNameInToolTip, including the extra IsToolTipVisible
        /// notification.
        /// </summary>
        public bool ShowPreview
        {
            get => showPreview;
            set
            {
                if (ShowPreview != value)
                {
                    showPreview = value;
                    InterProcessData.SetModuleArrangementListToolTipShowPreview(value);
                    OnAutoPropertyChanged();
                    OnPropertyChanged(() => IsToolTipVisible);
                }
            }
        }

        public ActionRibbonCommand ShowPreviewCommand { get; }

        /// <summary>
        /// Set true by OnActivated and false by OnDeactivated. Unlike the other display flags it is
        /// not written to InterProcessData.
        /// </summary>
        public bool ShowSelection
        {
            get => showSelection;
            set
            {
                if (ShowSelection != value)
                {
                    showSelection = value;

                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Persisted through InterProcessData. OnStartRenameCommandExecute reads it to pick the
        /// small or the large renaming mode.
        /// </summary>
        public bool ShowSmallVariant
        {
            get => showSmallVariant;
            set
            {
                if (ShowSmallVariant != value)
                {
                    showSmallVariant = value;
                    InterProcessData.SetModuleArrangementListToolWindowIsSmallVariant(value);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Persisted through InterProcessData. The three OrderBy methods set it, and
        /// InsertOrDuplicateOfModuleArrangement reads it to decide whether a new element gets the
        /// next sort index.
        /// </summary>
        public bool UseUserDefinedSorting
        {
            get => useUserDefinedSorting;
            set
            {
                if (useUserDefinedSorting != value)
                {
                    useUserDefinedSorting = value;
                    InterProcessData.SetModuleArrangementListToolWindowUserDefinedSorting(value);
                    OnAutoPropertyChanged();
                }
            }
        }

        public ActionRibbonCommand ShowToolTipCommand { get; }

        public ActionRibbonCommand<ModuleArrangementItemWrapperViewModel> ShowUsagesCommand { get; }

        public ActionRibbonCommand<ModuleArrangementItemWrapperViewModel> StartRenameCommand { get; }

        public ActionRibbonCommand MultipleRenamingCommand { get; }

        /// <summary>
        /// Builds a new list on every read from all wrappers, filtered ones included. Callers get a
        /// snapshot that does not follow later selection changes.
        /// </summary>
        public IList<ModuleArrangementItemWrapperViewModel> SelectedItems
        {
            get => KnittingElementItemWrapperViewModelsInPattern.Where(x => x.IsSelected).ToList();
        }

        public ActionCommand SwitchViewCommand { get; }

        public ActionRibbonCommand UpdateCommand { get; }

        #endregion

        #region Fields

        private ModuleArrangementItemWrapperViewModel knittingElementInGlobalStatus;
        private ModuleArrangementItemWrapperViewModel selectedKnittingElement;
        private bool showNameInToolTip;
        private bool showPreview;
        private bool showSelection;
        private bool showSmallVariant;
        private bool useUserDefinedSorting;
        /// <summary>
        /// Passed to BindingOperations in the constructor and locked by OnElementsChanged, so WPF's
        /// reads of the wrapper collection and this class's changes take the same lock.
        /// </summary>
        private readonly object collectionLock = new object(); // Used for synchronization, not for comparison of instances

        #endregion

        #region Constructors

        /// <summary>
        /// The order matters here. Synchronization and the view are set up first, then the
        /// persisted sorting is applied, then commands are built, and only then are existing
        /// elements loaded and events subscribed. Wrappers added by InitKnittingElementGroups
        /// therefore already pass through the filter and sort.
        /// </summary>
        public ModuleArrangementListViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
            : base(patternProjectDataViewModel)
        {
            // Lets the wrapper collection be changed off the UI thread while it is bound, as long
            // as changes hold collectionLock.
            BindingOperations.EnableCollectionSynchronization(KnittingElementItemWrapperViewModelsInPattern,
                                                              collectionLock);

            // The fields are assigned directly rather than through the properties, so construction
            // neither writes the values straight back to InterProcessData nor raises change
            // notifications.
            showPreview = InterProcessData.GetModuleArrangementListToolTipShowPreview();
            showNameInToolTip = InterProcessData.GetModuleArrangementListToolTipShowName();
            showSmallVariant = InterProcessData.GetModuleArrangementListToolWindowIsSmallVariant();
            useUserDefinedSorting = InterProcessData.GetModuleArrangementListToolWindowUserDefinedSorting();

            KnittingElementListCollectionView = new ListCollectionView(KnittingElementItemWrapperViewModelsInPattern);
            // The initial name sort is replaced right away by one of the OrderBy methods below,
            // which clear SortDescriptions before adding their own.
            KnittingElementListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => selectedKnittingElement.ModuleArrangementViewModelBase.Name),
                                                                                     ListSortDirection.Ascending));

            // Live filtering re-runs CollectionViewFilter when a wrapper's IsVisible changes. If
            // the view cannot live-filter, no Filter is assigned at all and every wrapper is
            // shown.
            if (KnittingElementListCollectionView.CanChangeLiveFiltering)
            {
                // Only IsVisible is registered, so a change of the underlying IsHidden takes
                // effect when the view next re-filters.
                KnittingElementListCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => selectedKnittingElement.IsVisible));
                KnittingElementListCollectionView.Filter = CollectionViewFilter;
                KnittingElementListCollectionView.IsLiveFiltering = true;
            }

            // Restores the persisted order. Each method writes UseUserDefinedSorting again, but
            // with the value it already holds, so the setter does nothing.
            if (!UseUserDefinedSorting)
            {
                OnOrderByNameCommandExecute();
            }
            else
            {
                OnOrderByUserDefinedCommandExecute();
            }

            // The CanExecute handlers of the three OrderBy commands also report which order is
            // active through the ribbon's checkable parameter.
            OrderByNameCommand = new ActionRibbonCommand(OnOrderByNameCommandExecute, CanExecuteOnOrderByNameCommand)
                                 {
                                     LabelTranslationKey =
                                         "ComponentControls_RibbonButton_PatternElementsOrderByNameToolwinMenuItem"
                                 };
            OrderByEditTimeCommand =
                new ActionRibbonCommand(OnOrderByEditTimeCommandExecute, CanExecuteOnOrderByEditTimeCommand)
                {
                    LabelTranslationKey =
                        "ComponentControls_RibbonButton_PatternElementsOrderByLastEditToolwinMenuItem"
                };
            OrderByUserDefinedCommand = new ActionRibbonCommand(OnOrderByUserDefinedCommandExecute, CanExecuteOnOrderByUserDefinedCommand)
                                        {
                                            LabelTranslationKey = "KnitExplorer_CommandText_SortBySortIndex"
                                        };

            ShowPreviewCommand = new ActionRibbonCommand(OnShowPreviewCommandExecute)
                                 {
                                     LabelTranslationKey = "ShowPreviewViewsContextMenu",
                                     ScreenTipDescriptionTranslationKey = "ShowPreviewViewsContextMenuTooltip",
                                     ScreenTipHeaderTranslationKey = "ShowPreviewViewsContextMenuTooltipHeader"
                                 };
            // HandleHotKey runs this command without a CanExecute check.
            ShowToolTipCommand = new ActionRibbonCommand(OnShowToolTipCommandExecute)
                                 {
                                     LabelTranslationKey = "ShowTooltipViewsContextMenu",
                                     ScreenTipDescriptionTranslationKey = "ShowTooltipViewsContextMenuTooltip",
                                     ScreenTipHeaderTranslationKey = "ShowTooltipViewsContextMenuTooltipHeader",
                                     HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.ChangeKeToolTip,
                                                                                      typeof(IHotkeyConfigurationKnittingElementList))
                                 };

            ChangeColorCommand = new ActionCommand<ModuleArrangementItemWrapperViewModel>(OnChangeColorExecute);
            SwitchViewCommand = new ActionCommand(OnSwitchViewCommandExecute);
            RemoveNotUsedCommand = new ActionCommand(OnRemoveNotUsedCommandExecute, OnRemoveNotUsedCommandCanExecute);
            OpenNewKeCommand = new ActionCommand(OpenKnittingElement);

            NewLocalModuleArrangementCommand =
                new ActionRibbonCommand(OnNewLocalModuleArrangementCommandExecute)
                {
                    LabelTranslationKey = "ModuleArrangementElementListControl_NewLocalModuleArrangement"
                };

            ShowInKnitExplorerCommand = new ActionRibbonCommand(OnShowInKnitExplorerCommandExecute, OnShowInKnitExplorerCommandCanExecute)
                                        {
                                            LabelTranslationKey = "VmControls_ContextMenu_ToolWindowKeShowKeInKnitExplorer",
                                            ImageSourceSmallKey = "KnittingElementExplorerIcon"
                                        };

            ImportKnittingElementFromFileCommand =
                new ActionCommand(OnImportKnittingElementFromFileCommandExecute);
            CopyCommand =
                new ActionRibbonCommand(OnCopyCommandExecute)
                {
                    LabelTranslationKey = "CopyKeToolwinMenuItem",
                    HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.CopyKe, typeof(IHotkeyConfigurationKnittingElementList))
                };
            PasteCommand =
                new ActionRibbonCommand(OnPasteCommandExecute, OnPasteCommandCanExecute)
                {
                    LabelTranslationKey =
                        "ComponentControls_RibbonButton_KeNavigationBarContextMenuPaste",
                    HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.PasteKe, typeof(IHotkeyConfigurationKnittingElementList))
                };
            DuplicateCommand = new ActionRibbonCommand(OnDuplicateCommandExecute)
                               {
                                   LabelTranslationKey = "DuplicateKnittingElementOrPatternElement"
                               };
            DeleteCommand = new ActionRibbonCommand(OnDeleteCommandExecute, OnDeleteCommandCanExecute)
                            {
                                LabelTranslationKey = "ComponentControls_RibbonButton_KeNavigationBarContextMenuDelete",
                                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.DeleteKe, typeof(IHotkeyConfigurationKnittingElementList))
                            };

            SaveCommand = new ActionCommand<ModuleArrangementItemWrapperViewModel>(OnSaveCommandExecute);
            OpenPropertyCommand = new ActionCommand(OnOpenPropertyCommandExecute, OnOpenPropertyCommandCanExecute);
            // Its hotkey is looked up in the pattern element list configuration, unlike the other
            // commands here, which use the knitting element list configuration.
            StartRenameCommand = new ActionRibbonCommand<ModuleArrangementItemWrapperViewModel>(OnStartRenameCommandExecute, OnStartRenameCommandCanExecute)
            {
                LabelTranslationKey = "RenameKeToolwinMenuItem",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.RenamePe, typeof(IHotkeyConfigurationPatternElementList))
            };
            SelectAllCommand =
                new ActionRibbonCommand(OnSelectAllCommandExecute)
                {
                    LabelTranslationKey = "SelectAllKeToolwinMenuItem",
                    HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.SelectAll, typeof(IHotkeyConfigurationKnittingElementList))
                };

            UpdateCommand = new ActionRibbonCommand(OnUpdateCommandExecute, OnUpdateCommandCanExecute)
                            {
                                LabelTranslationKey = "UpdateKeToolwinMenuItem"
                            };

            ShowUsagesCommand = new ActionRibbonCommand<ModuleArrangementItemWrapperViewModel>(OnShowUsagesCommandExecute, OnShowUsagesCommandCanExecute)
            {
                LabelTranslationKey = "Open_ShowUsages_Dialog"
            };

            MultipleRenamingCommand = new ActionRibbonCommand(OnMultipleRenamingCommandExecute)
                                      {
                                          LabelTranslationKey = "Open_MultipleRenaming_Dialog"
                                      };

            // Subscribes to the local module arrangement folder and wraps the elements already
            // there. Cleanup removes this subscription.
            InitKnittingElementGroups();

            // Both handlers are removed again in Cleanup.
            GlobalStatus.DrawingAttributes.Changed += OnGlobalStatusDrawingAttributesChanged;
            GlobalStatus.ResetOccured += OnGlobalStatusOnResetOccured;

            // The filter flags are restored only when the base class provides the matching filter
            // view model.
            if (SinglePatternFilterSelectionViewModel != null)
            {
                IsFilterBySinglePatternActive = InterProcessData.GetModuleArrangementListToolWindowIsSinglePatternFilterActive();
            }

            if (GroupFilterSelectionViewModel != null)
            {
                IsFilterByGroupActive = InterProcessData.GetModuleArrangementListToolWindowIsGroupFilterActive();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Detaches the handlers attached by InitKnittingElementGroups and the constructor. Without
        /// this, the folder collection and GlobalStatus keep referencing this instance and keep
        /// updating its wrappers.
        /// </summary>
        public override void Cleanup()
        {
            PatternProjectDataViewModel.RepositoryCollectionViewModel.KnittingActionLocalFolderModuleArrangementViewModel.Elements.
                                        RemoveCollectionChanged(OnElementsChanged);
            GlobalStatus.DrawingAttributes.Changed -= OnGlobalStatusDrawingAttributesChanged;
            GlobalStatus.ResetOccured -= OnGlobalStatusOnResetOccured;

            base.Cleanup();
        }

        public static bool CheckForModuleArrangement(IModuleData moduleData)
        {
            return true;
        }

        /// <summary>
        /// Maps the key to a configured action. It returns true only when a command actually ran.
        /// Actions whose command cannot execute, Deselect and unknown actions all fall through to
        /// the base handler.
        /// </summary>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            var action = HotkeyConfiguration.GetHotKeyAction(this, e);

            switch (action)
            {
                case HotkeyActions.CopyKe:
                    if (CopyCommand.CanExecute())
                    {
                        CopyCommand.Execute();
                        return true;
                    }

                    break;
                case HotkeyActions.PasteKe:
                    if (PasteCommand.CanExecute())
                    {
                        PasteCommand.Execute();
                        return true;
                    }

                    break;

                 // The rename target is the single selected item. Otherwise it is the single item
                 // in global status, and otherwise nothing. For example, with two items selected
                 // and one of them in global status, that one is renamed.
                 case HotkeyActions.RenamePe:
                    ModuleArrangementItemWrapperViewModel moduleArrangementItemWrapperViewModel = null;
 
                    if (SelectedItems.Count == 1)
                    {
                        moduleArrangementItemWrapperViewModel = SelectedItems[0];
                    }
                    else
                    {
                        var knittingElementItemViewModels = KnittingElementItemWrapperViewModelsInPattern.Where(x => x.IsInGlobalStatus).ToList();

                        moduleArrangementItemWrapperViewModel = knittingElementItemViewModels.Count == 1 ? knittingElementItemViewModels[0] : null;
                    }

                    if (moduleArrangementItemWrapperViewModel != null && StartRenameCommand.CanExecute(moduleArrangementItemWrapperViewModel))
                    {
                        StartRenameCommand.Execute(moduleArrangementItemWrapperViewModel);
                        return true;
                    }

                    break;
                case HotkeyActions.SelectAll:
                    if (SelectAllCommand.CanExecute())
                    {
                        SelectAllCommand.Execute();
                        return true;
                    }

                    break;
                // Toggles ShowNameInToolTip and always reports the key as handled.
                case HotkeyActions.ChangeKeToolTip:

                    ShowToolTipCommand.Execute();
                    return true;

                case HotkeyActions.DeleteKe:
                    if (DeleteCommand.CanExecute())
                    {
                        DeleteCommand.Execute();
                        return true;
                    }

                    break;
                // Clears the selection and still passes the key on to the base handler.
                case HotkeyActions.Deselect:

                    ClearSelection();
                    break;
            }

            return base.HandleHotKey(e);
        }

        public override void OnActivated()
        {
            ShowSelection = true;
        }

        public override void OnDeactivated()
        {
            ShowSelection = false;
        }

        /// <summary>
        /// Handles only the left button. It opens every selected item, not only the one under the
        /// mouse, provided the clicked element's DataContext is a wrapper or a module arrangement
        /// view model.
        /// </summary>
        [UsedImplicitly]
        public void OnDoubleClickHandler(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            var keyPatternProject = false /* other version: PatternProjectDataViewModel.ProjectKind == PatternProjectKind.KeyPatternProject (no such project kind here) */;

            if (!keyPatternProject)
            {
                // OriginalSource is the innermost element hit, so a double click on empty list
                // space has a different DataContext and opens nothing.
                var element = e.OriginalSource as FrameworkElement;

                if (element?.DataContext is ModuleArrangementItemWrapperViewModel ||
                    element?.DataContext is IModuleArrangementViewModelBase)
                {
                    OpenKnittingElement();
                }
            }
        }

        /// <summary>
        /// The base runs first, then each wrapper refreshes its own language-dependent text.
        /// </summary>
        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();

            KnittingElementItemWrapperViewModelsInPattern.ForEach(itm => { itm.ChangeLanguage(); });
        }

        /// <summary>
        /// Setting the flag first is redundant with the command, which sets it again; the setter
        /// ignores the repeated value.
        /// </summary>
        internal void SortByUserDefined()
        {
            UseUserDefinedSorting = true;
            OnOrderByUserDefinedCommandExecute();
        }

        /// <summary>
        /// A left click inside a ListBox that does not land on a wrapper's content clears the
        /// selection. If OriginalSource is not a FrameworkElement, nothing happens.
        /// </summary>
        [UsedImplicitly]
        public void OnMouseDownHandler(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            if (sender is ListBox)
            {
                var element = e.OriginalSource as FrameworkElement;
                if (element != null && element.DataContext is not ModuleArrangementItemWrapperViewModel)
                {
                    ClearSelection();
                }
            }
        }

        /// <summary>
        /// If the PatternElement drawing attribute holds a transformated element, the method
        /// returns and leaves both renaming modes and GlobalStatus untouched. Otherwise it ends any
        /// renaming on SelectedKnittingElement and resets GlobalStatus.
        /// </summary>
        public void ResetGlobalStatus()
        {
            if (GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.PatternElement, out IDrawingAttributePatternElement currentAttribute)
                && currentAttribute.HasTransformatedElement)
            {
                return;
            }

            if (SelectedKnittingElement != null)
            {
                SelectedKnittingElement.IsSmallVariantRenamingMode = false;
                SelectedKnittingElement.IsLargeVariantRenamingMode = false;
            }

            GlobalStatus.Reset();
        }

        /// <summary>
        /// A row is shown only for a wrapper whose IsVisible is true and whose underlying module
        /// arrangement is not IsHidden. Any other object is filtered out.
        /// </summary>
        protected static bool CollectionViewFilter(object o)
        {
            var itemWrapperViewModel = o as ModuleArrangementItemWrapperViewModel;
            return itemWrapperViewModel != null && (itemWrapperViewModel.IsVisible && !itemWrapperViewModel.ModuleArrangementViewModelBase.IsHidden);
        }

        /// <summary>
        /// Subscribed to GlobalStatus.ResetOccured in the constructor and removed in Cleanup.
        /// </summary>
        internal void OnGlobalStatusOnResetOccured(object sender, EventArgs eventArgs)
        {
            ClearGlobalStatus();
        }

        /// <summary>
        /// Only items that are selected also lose their global status. An unselected item in global
        /// status keeps it.
        /// </summary>
        private void ClearSelection()
        {
            SelectedKnittingElement = null;

            foreach (var itm in KnittingElementItemWrapperViewModelsInPattern)
            {
                if (itm.IsSelected)
                {
                    itm.IsSelected = false;
                    itm.IsInGlobalStatus = false;
                }
            }
        }

        /// <summary>
        /// Appends " (n)" with the lowest n that is free among the wrapper names, using exact
        /// string comparison. With "MA1" and "MA1 (1)" already listed, source "MA1" gives "MA1
        /// (2)". The counter is appended to the source, so duplicating "MA1 (1)" yields "MA1 (1)
        /// (1)".
        /// </summary>
        private string DetermineNewModuleArrangementName(string sourceModuleArrangementName, string postfix = "")
        {
            var knittingElementsInPattern = KnittingElementItemWrapperViewModelsInPattern.Select(itm => itm.Name).ToList();
            var desiredNewKnittingElementName = sourceModuleArrangementName + postfix;
            var counter = 0;

            if (knittingElementsInPattern.Contains(desiredNewKnittingElementName))
            {
                do
                {
                    counter++;
                    desiredNewKnittingElementName = sourceModuleArrangementName + postfix + " (" + counter + ")";
                }
                while (knittingElementsInPattern.Contains(desiredNewKnittingElementName));
            }

            return desiredNewKnittingElementName;
        }

        /// <summary>
        /// Subscribes first and then replays the folder's current content as one Add event.
        /// OnElementsChanged skips view models that are already wrapped, so an element seen both
        /// ways is wrapped once.
        /// </summary>
        private void InitKnittingElementGroups()
        {
            var localViewModelCollection = PatternProjectDataViewModel.RepositoryCollectionViewModel.KnittingActionLocalFolderModuleArrangementViewModel;
            localViewModelCollection.Elements.AddCollectionChanged(OnElementsChanged);
            OnElementsChanged(localViewModelCollection, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, localViewModelCollection.Elements));
        }

        /// <summary>
        /// If a wrapper with the same Id is already listed, a copy is added. Otherwise the given
        /// object itself is added, which is the paste and import case. The element reaches the
        /// project through LocalizeModuleArrangement at the end.
        /// </summary>
        private void InsertOrDuplicateOfModuleArrangement([NotNull] IModuleArrangementData originalMa)
        {
            IModuleArrangementData newMa;

            if (KnittingElementItemWrapperViewModelsInPattern.Any(x => x.ModuleArrangementViewModelBase.ModuleArrangementData.Id == originalMa.Id)) // original inside pattern, should duplicate
            {
                if (false /* other version: originalMa.PatternProject.ProjectKind == PatternProjectKind.KnitExplorerProject (no such project kind here) */)
                {
                    DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeModuleArrangement(originalMa, PatternProjectDataViewModel.ModuleArrangementCollectionViewModel.ModuleArrangementCollection, out newMa);
                }
                else
                {
                    // The copy then gets a new identity, a name unique among the listed items and
                    // a file path equal to that name.
                    newMa = originalMa.PhxClone();
                }

                newMa.ChangeIdentity();
                newMa.MetaData.Name = DetermineNewModuleArrangementName(originalMa.MetaData.Name);
                newMa.MetaData.FilePath = newMa.MetaData.Name;
            }
            else
            {
                // No copy is made; the same pasted or loaded object is added to the project.
                newMa = originalMa; // import ma
            }

            // Add to the end of the list to fix the sorting issue
            if (PatternProjectDataViewModel.ModuleArrangementCollectionViewModel.Collection.Any() && UseUserDefinedSorting)
            {
                // Under user-defined sorting the new element goes after the current maximum: with
                // indexes 1, 2 and 5 it gets 6. If the maximum is 65535, the cast wraps the result
                // to 0 under default unchecked arithmetic.
                newMa.MetaData.SortIndexForToolWindowsInProject = (ushort)(PatternProjectDataViewModel.ModuleArrangementCollectionViewModel.Collection.Max(x => x.MetaDataViewModel.SortIndexForToolWindowsInProject) + 1);
            }

            ApplicationService.ModuleArrangementService.LocalizeModuleArrangement(newMa,PatternProjectDataViewModel.ModuleArrangementCollectionViewModel.ModuleArrangementCollection);
        }

        /// <summary>
        /// The dialog opens preset with the item's current colour. Only an OK exit writes the
        /// chosen colour into the data's MetaData, and the dialog is cleaned up either way.
        /// </summary>
        private void OnChangeColorExecute(ModuleArrangementItemWrapperViewModel item)
        {
            IColorSelectionDialog dialog = DependencyInjectionFactory.GetInstance<IColorSelectionDialog>();
            dialog.SelectedColor = item.ModuleArrangementViewModelBase.DataColor.Color;
            dialog.DoModal(Application.Current.MainWindow);
            if (dialog.ExitState == DialogExitState.OK)
            {
                item.ModuleArrangementViewModelBase.ModuleArrangementData.MetaData.Color = new DataColor(dialog.SelectedColor);
            }

            ((ICleanup) dialog).Cleanup();
        }

        /// <summary>
        /// Always executable. When called with a checkable ribbon parameter, it marks this order as
        /// checked if a sort description uses the name path. The OrderBy methods clear before
        /// adding, so only one of the three is checked.
        /// </summary>
        private bool CanExecuteOnOrderByNameCommand(object obj)
        {
            var parameter = obj as ICheckableCommandParameter;
            if (parameter != null)
            {
                parameter.IsChecked = KnittingElementListCollectionView.SortDescriptions.Any(itm => itm.PropertyName == Property.NameOf(() => selectedKnittingElement.ModuleArrangementViewModelBase.Name));
                parameter.Handled = true;
            }

            return true;
        }

        /// <summary>
        /// Same check-state logic as the name order, but for the LastModifyDateTime path.
        /// </summary>
        private bool CanExecuteOnOrderByEditTimeCommand(object obj)
        {
            var parameter = obj as ICheckableCommandParameter;
            if (parameter != null)
            {
                parameter.IsChecked = KnittingElementListCollectionView.SortDescriptions.Any(itm => itm.PropertyName == Property.NameOf(() => selectedKnittingElement.LastModifyDateTime));
                parameter.Handled = true;
            }

            return true;
        }

        /// <summary>
        /// Same check-state logic, for the sort index path under ModuleArrangementLocalViewModel.
        /// </summary>
        private bool CanExecuteOnOrderByUserDefinedCommand(object obj)
        {
            var parameter = obj as ICheckableCommandParameter;
            if (parameter != null)
            {
                parameter.IsChecked = KnittingElementListCollectionView.SortDescriptions.Any(itm => itm.PropertyName == Property.NameOf(() => selectedKnittingElement.ModuleArrangementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject));
                parameter.Handled = true;
            }

            return true;
        }

        /// <summary>
        /// Replaces sorting with ascending name. When supported, it also makes name the only
        /// live-sorting property, so renamed items move without a refresh. It stores false for
        /// user-defined sorting.
        /// </summary>
        private void OnOrderByNameCommandExecute()
        {
            KnittingElementListCollectionView.SortDescriptions.Clear();
            KnittingElementListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => selectedKnittingElement.ModuleArrangementViewModelBase.Name),
                                                                                     ListSortDirection.Ascending));
            if (KnittingElementListCollectionView.CanChangeLiveSorting)
            {
                KnittingElementListCollectionView.LiveSortingProperties.Clear();
                KnittingElementListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => selectedKnittingElement.ModuleArrangementViewModelBase.Name));
                KnittingElementListCollectionView.IsLiveSorting = true;
            }

            UseUserDefinedSorting = false;
        }

        /// <summary>
        /// Ascending by LastModifyDateTime puts the oldest edit first. Live sorting follows that
        /// property, and user-defined sorting is switched off.
        /// </summary>
        private void OnOrderByEditTimeCommandExecute()
        {
            KnittingElementListCollectionView.SortDescriptions.Clear();
            KnittingElementListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => selectedKnittingElement.LastModifyDateTime),
                                                                                     ListSortDirection.Ascending));

            if (KnittingElementListCollectionView.CanChangeLiveSorting)
            {
                KnittingElementListCollectionView.LiveSortingProperties.Clear();
                KnittingElementListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => selectedKnittingElement.LastModifyDateTime));
                KnittingElementListCollectionView.IsLiveSorting = true;
            }

            UseUserDefinedSorting = false;
        }

        /// <summary>
        /// Sorts by SortIndexForToolWindowsInProject. OnElementsChanged and
        /// InsertOrDuplicateOfModuleArrangement maintain this index, and live sorting follows it.
        /// </summary>
        private void OnOrderByUserDefinedCommandExecute()
        {
            KnittingElementListCollectionView.SortDescriptions.Clear();
            KnittingElementListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => selectedKnittingElement.ModuleArrangementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject),
                                                                                     ListSortDirection.Ascending));

            if (KnittingElementListCollectionView.CanChangeLiveSorting)
            {
                KnittingElementListCollectionView.LiveSortingProperties.Clear();
                KnittingElementListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => selectedKnittingElement.ModuleArrangementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject));
                KnittingElementListCollectionView.IsLiveSorting = true;
            }

            UseUserDefinedSorting = true;
        }

        /// <summary>
        /// Does nothing if nothing is selected. Each selected element is exported and saved with
        /// the latest schema. One element goes to the "ModuleArrangeElement" format as an XML
        /// string. Several go to "ModuleArrangeElementCollection" as a list of strings, which
        /// OnPasteCommandExecute reads back.
        /// </summary>
        private void OnCopyCommandExecute()
        {
            var knittingElementsWrapper = KnittingElementItemWrapperViewModelsInPattern.Where(itm => itm.IsSelected).ToList();

            if (knittingElementsWrapper.Count == 0)
            {
                return;
            }

            IDelocalizer exporter = DependencyInjectionFactory.GetInstance<IDelocalizer>();
            IStorageSchema schema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            schema.LoadLatestSchema();

            if (knittingElementsWrapper.Count == 1)
            {
                var knittingElementWrapper = knittingElementsWrapper[0];
                exporter.ExportModuleArrangement(knittingElementWrapper.ModuleArrangementViewModelBase.ModuleArrangementData, out var noLocalNumber);
                YElement data = noLocalNumber.PatternProject.Save(schema, new YElement("ModuleArrangeElement"));

                if (data != null)
                {
                    // Clipboard.SetData replaces the clipboard content, so only one of the two
                    // formats is present after a copy.
                    Clipboard.SetData("ModuleArrangeElement", data.ToString());
                }
            }
            else
            {
                List<string> collection = new List<string>();

                foreach (var knittingElementWrapper in knittingElementsWrapper)
                {
                    exporter.ExportModuleArrangement(knittingElementWrapper.ModuleArrangementViewModelBase.ModuleArrangementData, out var noLocalNumber);
                    YElement data = noLocalNumber.PatternProject.Save(schema, new YElement("ModuleArrangeElementCollection"));

                    if (data != null)
                    {
                        collection.Add(data.ToString());
                    }
                }

                // Elements whose save returned null are left out, so the list may be shorter than
                // the selection, or even empty.
                Clipboard.SetData("ModuleArrangeElementCollection", collection);
            }
        }

        /// <summary>
        /// True if any selected item is unreferenced, not open in a raster view and not being
        /// renamed. Execute removes exactly the items matching this predicate.
        /// </summary>
        private bool OnDeleteCommandCanExecute(object param)
        {
            return KnittingElementItemWrapperViewModelsInPattern.
                      Any(itm => itm.IsSelected && !itm.GetIsReferenced() && !itm.ModuleArrangementViewModelBase.IsOpenInRasterView && !itm.IsSmallVariantRenamingMode && !itm.IsLargeVariantRenamingMode);
        }

        private void OnDeleteCommandExecute()
        {
            // All removals run inside one delete transaction. ToList takes a snapshot first, so
            // removals that change the wrapper collection do not disturb the loop. Selected items
            // failing the predicate stay in place.
            using (new TransactionUnit(TransactionId.KnitExplorer_KeInKeItemsDelete))
            {
                foreach (var knittingElementItemWrapper in
                    KnittingElementItemWrapperViewModelsInPattern.
                        Where(itm => itm.IsSelected && !itm.GetIsReferenced() && !itm.ModuleArrangementViewModelBase.IsOpenInRasterView && !itm.IsLargeVariantRenamingMode && !itm.IsSmallVariantRenamingMode).
                        ToList())
                {
                    RemoveKnittingElement(knittingElementItemWrapper);
                }
            }
        }

        /// <summary>
        /// Every selected element is already listed by Id, so InsertOrDuplicateOfModuleArrangement
        /// always takes its copy branch here. The selection is captured before the transaction
        /// starts.
        /// </summary>
        private void OnDuplicateCommandExecute()
        {
            var knittingElementsWrapper = KnittingElementItemWrapperViewModelsInPattern.Where(itm => itm.IsSelected).ToList();

            using (new TransactionUnit(TransactionId.KnitExplorer_KeInKeItemsDuplicate))
            {
                foreach (var knittingElementWrapper in knittingElementsWrapper)
                {
                    InsertOrDuplicateOfModuleArrangement(knittingElementWrapper.ModuleArrangementViewModelBase.ModuleArrangementData);
                }
            }
        }

        /// <summary>
        /// Keeps the wrapper collection in step with the folder under collectionLock. Add and
        /// Remove are handled; other actions change nothing.
        /// </summary>
        private void OnElementsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            lock (collectionLock)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        if (e.NewItems == null)
                        {
                            break;
                        }

                        foreach (var newItem in e.NewItems.OfType<IModuleArrangementViewModelBase>())
                        {
                            // View models are compared by reference, which stops the replay in
                            // InitKnittingElementGroups from wrapping an element twice.
                            if (KnittingElementItemWrapperViewModelsInPattern.All(itm => itm.ModuleArrangementViewModelBase != newItem))
                            {
                                var element = new ModuleArrangementItemWrapperViewModel(this, newItem);

                                // Set sort index when import from MA collection or when duplicate (use 0)
                                if (element.ModuleArrangementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject == 0
                                    && KnittingElementItemWrapperViewModelsInPattern.Any())
                                {
                                    ushort maxSortIndex = KnittingElementItemWrapperViewModelsInPattern.Max(x => x.ModuleArrangementViewModelBase.ModuleArrangementData.MetaData.SortIndexForToolWindowsInProject);
                                    element.ModuleArrangementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject = ++maxSortIndex;
                                }
                                else if (!KnittingElementItemWrapperViewModelsInPattern.Any())
                                {
                                    element.ModuleArrangementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject = 1;
                                }

                                KnittingElementItemWrapperViewModelsInPattern.Add(element);
                            }
                        }

                        break;

                    // Removes and cleans up each wrapper whose view model left the folder. It then
                    // renumbers all remaining wrappers, even when OldItems was null.
                    case NotifyCollectionChangedAction.Remove:

                        if (e.OldItems != null)
                        {
                            foreach (var item in e.OldItems.OfType<IModuleArrangementViewModelBase>())
                            {
                                var knittingElementItemViewModel =
                                    KnittingElementItemWrapperViewModelsInPattern.FirstOrDefault(
                                        itm => itm != null && itm.ModuleArrangementViewModelBase == item);

                                if (knittingElementItemViewModel != null)
                                {
                                    KnittingElementItemWrapperViewModelsInPattern.Remove(knittingElementItemViewModel);
                                    knittingElementItemViewModel.Cleanup();
                                }
                            }
                        }

                        // Renumbers from 1 in current index order, so 1, 3 and 4 left after a
                        // removal become 1, 2 and 3. OrderBy buffers and sorts before yielding, so
                        // changing the keys inside the loop does not affect the order, and equal
                        // keys keep list order.
                        var items = KnittingElementItemWrapperViewModelsInPattern.OrderBy(itm => itm.ModuleArrangementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject);
                        ushort index = 1;
                        foreach (var item in items)
                        {
                            item.ModuleArrangementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject = index++;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Reacts only to changes of the MA attribute. Global status is always cleared first, then
        /// set on the wrapper whose KeyOrId.Key equals the control data key. If no wrapper matches,
        /// none is marked.
        /// </summary>
        private void OnGlobalStatusDrawingAttributesChanged(object sender, EventArgs<DrawingAttributeKind> e)
        {
            if (e.Argument != DrawingAttributeKind.MA)
            {
                return;
            }

            ClearGlobalStatus();

            if (!GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.MA, out object data))
            {
                // nothing to do in this case (e.g. switching to alpha view tabe, no element available) 
                return;
            }

            if (!(data is IControlDataMa cdMa) || !cdMa.Key.HasValue)
            {
                // nothing to do in this case, otherwise the ClearGlobalStatus() is obsolete 
                return;
            }

            var displayElementItemWrapperViewModel = KnittingElementItemWrapperViewModelsInPattern.FirstOrDefault(itm => itm.ModuleArrangementViewModelBase.KeyOrId.Key.Equals(cdMa.Key.Value));

            displayElementItemWrapperViewModel?.SetGlobalStatus(true);
        }

        /// <summary>
        /// Also called from OnGlobalStatusOnResetOccured.
        /// </summary>
        private void ClearGlobalStatus()
        {
            KnittingElementItemWrapperViewModelsInPattern.ForEach(itm => { itm.IsInGlobalStatus = false; });
        }

        /// <summary>
        /// Shows a single-file open dialog for .smaf files. It starts in the last import directory
        /// and adds the MyKnittingElementsDirectory as a place when that folder exists.
        /// </summary>
        private void OnImportKnittingElementFromFileCommandExecute()
        {
            var fileDialog = new CommonOpenFileDialog
                             {
                                 EnsureFileExists = true,
                                 EnsurePathExists = true,
                                 EnsureValidNames = true,
                                 Multiselect = false
                             };

            if (Directory.Exists(ApplicationSettings.Directories.MyKnittingElementsDirectory))
            {
                ShellContainer locationKnittingElements = ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyKnittingElementsDirectory);
                fileDialog.AddPlace(locationKnittingElements, FileDialogAddPlaceLocation.Top);
            }

            fileDialog.Filters.Add(new CommonFileDialogFilter(TranslationManager.Translation["MainWindow_CommonSaveFileDialog_WindowKnittingArrangeElementTextKnittingArrangeElement"].ToString(), "*.smaf"));
            fileDialog.DefaultExtension = ".smaf";
            fileDialog.InitialDirectory = InterProcessData.GetLastDirectoryForImportModuleArrangements();

            // Only Cancel stops the import here.
            if (fileDialog.ShowDialog() == CommonFileDialogResult.Cancel)
            {
                return;
            }

            // Removes any literal "*." left in the returned name before loading.
            var localFileName = fileDialog.FileName.Replace("*.", String.Empty);
            var ma = DependencyInjectionFactory.GetInstance<IModuleArrangementData>();
            // On a load failure an error message is published and the new instance is cleaned up,
            // so nothing reaches the project.
            if (!ma.LoadFile(localFileName))
            {
                EventAggregator.Publish(new MessageBoxMessage { Title = TranslationManager.Translation["Error"].ToString(), Text = TranslationManager.Translation["MainWindow_TaskDialog_TextKnittingElementLoadError"].ToString(), Image = MessageBoxMessageImage.Error }, false, nameof(OnImportKnittingElementFromFileCommandExecute));
                ((ICleanup) ma).Cleanup();
                return;
            }

            // The file path is stored, the directory is remembered for the next import, and the
            // element is added to the project collection directly, without the duplicate check of
            // InsertOrDuplicateOfModuleArrangement.
            ma.MetaData.FilePath = localFileName;

            InterProcessData.SetLastDirectoryForImportModuleArrangements(System.IO.Path.GetDirectoryName(localFileName) ?? "");
            ApplicationService.ModuleArrangementService.LocalizeModuleArrangement(ma, PatternProjectDataViewModel.ModuleArrangementCollectionViewModel.ModuleArrangementCollection);
        }

        private void OnNewLocalModuleArrangementCommandExecute()
        {
            // Get a Name for the new MA
            var newMaName = "MA";
            // The proposal comes only from the item count, for example "MA4" with three items
            // listed, and is not checked against existing names. The user can change it in the
            // dialog.
            newMaName += KnittingElementItemWrapperViewModelsInPattern.Count + 1;

            var nameChangeDlg = DependencyInjectionFactory.GetInstance<IChangeNameBeforeCreationDialog>();
            nameChangeDlg.DialogHeader = Translation["ModuleArrangementElementListControl_NewLocalModuleArrangement"].ToString();
            nameChangeDlg.NameForCreation = newMaName;
            nameChangeDlg.Topmost = true;

            nameChangeDlg.DoModal(Application.Current.MainWindow);
            // Creation and naming happen inside one transaction only when the dialog ends with OK.
            // The new element's view is opened after the transaction has closed, and only if
            // creation returned an element.
            if (nameChangeDlg.ExitState == DialogExitState.OK)
            {
                IModuleArrangementData newMa;
                using (new TransactionUnit(TransactionId.KnitExplorer_KeInKeItemsDuplicate))
                {
                    // The new arrangement is made from the plain default element (the design and
                    // control fabric types of another version are not here).
                    newMa = DependencyInjectionFactory.GetInstance<IApplicationService>().ModuleArrangementService.CreateNewLocalModuleArrangement(PatternProjectDataViewModel.PatternProjectData, default(FabricType) /* other version: PatternProjectDataViewModel.ProjectKind==PatternProjectKind.ConstructionPatternProject?FabricType.Design:FabricType.Control (no such project kind, no such fabric types here) */);
                    if (newMa != null)
                    {
                        newMa.MetaData.Name = nameChangeDlg.NameForCreation;
                    }
                }

                if (newMa != null)
                {
                    ApplicationService.ModuleArrangementService.OpenViewForModuleArrangementElement(PatternProjectDataViewModel.PatternProjectData, newMa.Key, null);
                }
            }
        }

        /// <summary>
        /// True if at least one selected item is not open in a raster view. Execute opens the
        /// properties dialog for each such item whose data is not null.
        /// </summary>
        private bool OnOpenPropertyCommandCanExecute(object param)
        {
            return KnittingElementItemWrapperViewModelsInPattern.Any(itm => itm.IsSelected) && (KnittingElementItemWrapperViewModelsInPattern.Where(itm => itm.IsSelected).Any(itm => !itm.ModuleArrangementViewModelBase.IsOpenInRasterView));
        }

        private void OnOpenPropertyCommandExecute()
        {
            foreach (var mafViewModel in KnittingElementItemWrapperViewModelsInPattern.Where(itm => itm.IsSelected).Select(itm => itm.ModuleArrangementViewModelBase).Where(itm => itm != null).ToList().Where(itm => !itm.IsOpenInRasterView).ToList())
            {
                var mafData = mafViewModel.ModuleArrangementData;
                if (mafData != null)
                {
                    ApplicationService.DialogContainerService.ModuleArrangementPropertiesDialogService.OpenDialog(mafData);
                }
            }
        }

        /// <summary>
        /// Paste is offered whenever either format written by OnCopyCommandExecute is on the
        /// clipboard.
        /// </summary>
        private bool OnPasteCommandCanExecute(object obj)
        {
            return Clipboard.ContainsData("ModuleArrangeElement") || Clipboard.ContainsData("ModuleArrangeElementCollection");
        }

        /// <summary>
        /// The single format is checked first. Each entry is loaded into a new instance and passed
        /// to InsertOrDuplicateOfModuleArrangement, so an Id already listed is duplicated and any
        /// other is inserted. Wrong data types or failed loads set the error flag, but the other
        /// entries are still pasted, and one message is shown at the end.
        /// </summary>
        private void OnPasteCommandExecute()
        {
            bool error = false;

            if (Clipboard.ContainsData("ModuleArrangeElement"))
            {
                if (Clipboard.GetData("ModuleArrangeElement") is string dataString)
                {
                    var data = YElement.Parse(dataString);
                    var ma = DependencyInjectionFactory.GetInstance<IModuleArrangementData>();
                   
                    if (!ma.PatternProject.Load(data))
                    {
                        error = true;
                    }
                    else
                    {
                        InsertOrDuplicateOfModuleArrangement(ma);
                    }
                }
                else
                {
                    error = true;
                }
            }
            else
            {
                if (Clipboard.GetData("ModuleArrangeElementCollection") is List<string> collection)
                {
                    foreach (var data in collection.Select(YElement.Parse))
                    {
                        var ma = DependencyInjectionFactory.GetInstance<IModuleArrangementData>();
                        if (!ma.PatternProject.Load(data))
                        {
                            error = true;
                        }
                        else
                        {
                            InsertOrDuplicateOfModuleArrangement(ma);
                        }
                    }
                }
                else
                {
                    error = true;
                }
            }

            if (error)
            {
                PhxMessageBox.Show(Translation["ComponentControls_MsgBox_ErrorPasteKnittingElement"].ToString(), Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Executable whenever the list has any item, even if none of them is unused.
        /// </summary>
        private bool OnRemoveNotUsedCommandCanExecute(object obj) => KnittingElementItemWrapperViewModelsInPattern.Count > 0;

        /// <summary>
        /// Removes items that are not used, then skips any that are referenced or open in a raster
        /// view. All removals share one delete transaction.
        /// </summary>
        private void OnRemoveNotUsedCommandExecute()
        {
            var knittingElements = KnittingElementItemWrapperViewModelsInPattern.Where(itm => !itm.IsUsed).ToList();

            using (new TransactionUnit(TransactionId.KnitExplorer_KeInKeItemsDelete))
            {
                foreach (var element in knittingElements)
                {
                    if (!element.GetIsReferenced() && !element.ModuleArrangementViewModelBase.IsOpenInRasterView)
                    {
                        RemoveKnittingElement(element);
                    }
                }
            }
        }

        /// <summary>
        /// Exports one element to a .smaf file. The default name is the element's name made
        /// file-system compatible, and the last directory used is preselected. A combo box lists
        /// the storage schemas newest first.
        /// </summary>
        private void OnSaveCommandExecute(ModuleArrangementItemWrapperViewModel knittingElement)
        {
            IModuleArrangementData projectKnittingElement = knittingElement.ModuleArrangementViewModelBase.ModuleArrangementData;

            var saveFileDialog = new CommonSaveFileDialog();
            saveFileDialog.Filters.Add(new CommonFileDialogFilter(TranslationManager.Translation["ComponentControls_CommonSaveFileDialog_KeNavigationBarTextKnittingElement"].ToString(), "*.smaf"));
            saveFileDialog.DefaultExtension = ".smaf";
            saveFileDialog.DefaultFileName = projectKnittingElement.MetaData.Name.MakeWindowsFileSystemCompatibleFilename();
            saveFileDialog.DefaultDirectory = InterProcessData.GetLastDirectory();

            // The schemas are ordered by numeric version and reversed, so index 0, which is
            // preselected, is the newest. The combo box items are added in the same order, so
            // SelectedIndex maps straight back into this list.
            var schemas = DependencyInjectionFactory.GetInstance<IStorageSchema>().GetPossibleSchemas().OrderBy(itm => itm.SchemaVersionNumeric).Reverse().ToList();

            var versionFileGroup = new CommonFileDialogGroupBox("grp", Translation["CommonDialogs_FileVersion"].ToString());
            var versionComboBox = new CommonFileDialogComboBox("cb1");

            foreach (var itm in schemas)
            {
                versionComboBox.Items.Add(String.IsNullOrEmpty(itm.SchemaTitle)
                                              ? new CommonFileDialogComboBoxItem(itm.SchemaVersion)
                                              : new CommonFileDialogComboBoxItem(itm.SchemaVersion + " (" + itm.SchemaTitle + ")"));
            }

            versionComboBox.SelectedIndex = 0;
            versionFileGroup.Items.Add(versionComboBox);
            saveFileDialog.Controls.Add(versionFileGroup);

            if (saveFileDialog.ShowDialog() == CommonFileDialogResult.Cancel)
            {
                return;
            }

            string localFileName = saveFileDialog.FileName.Replace("*.", String.Empty);

            // The suffix is added only when the whole string equals its extensionless file name,
            // meaning it has neither directory nor extension: "Foo" becomes "Foo.smaf".
            if (localFileName == Path.GetFileNameWithoutExtension(localFileName))
            {
                localFileName += ".smaf";
            }

            IStorageSchema activStorageSchema = schemas[versionComboBox.SelectedIndex];

            InterProcessData.SetLastDirectory(Path.GetDirectoryName(localFileName) ?? "");

            // The name and file path are set on the instance returned by ExportModuleArrangement,
            // which is then saved with the chosen schema.
            DependencyInjectionFactory.GetInstance<IDelocalizer>().ExportModuleArrangement(projectKnittingElement, out IModuleArrangementData exportMaData);
            exportMaData.MetaData.Name = Path.GetFileNameWithoutExtension(localFileName);
            exportMaData.MetaData.FilePath = localFileName;
            exportMaData.SaveFile(localFileName, activStorageSchema);
        }

        /// <summary>
        /// Selects every wrapper, including those the filter currently hides.
        /// </summary>
        private void OnSelectAllCommandExecute()
        {
            KnittingElementItemWrapperViewModelsInPattern.ForEach(itm => { itm.IsSelected = true; });
        }

        /// <summary>
        /// Needs exactly one selected item. It is enabled when that element comes from the database
        /// or the repository holds an item for its Id.
        /// </summary>
        private bool OnShowInKnitExplorerCommandCanExecute(object obj)
        {
            if (KnittingElementItemWrapperViewModelsInPattern.Count(itm => itm.IsSelected) != 1)
            {
                return false;
            }

            var item = KnittingElementItemWrapperViewModelsInPattern.FirstOrDefault(itm => itm.IsSelected);

            if (item == null)
            {
                return false;
            }

            if (item.ModuleArrangementViewModelBase.ModuleArrangementData.MetaData.IsFromDb)
            {
                return true;
            }

            return PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(item.ModuleArrangementViewModelBase.ModuleArrangementData.Id) != null;
        }

        /// <summary>
        /// Repeats the CanExecute checks, then starts the explorer with the project kind as text
        /// and passes the element's Id as the selection through InterProcessData.
        /// </summary>
        private void OnShowInKnitExplorerCommandExecute()
        {
            var item = KnittingElementItemWrapperViewModelsInPattern.FirstOrDefault(itm => itm.IsSelected);

            if (item == null)
            {
                return;
            }

            if (!item.ModuleArrangementViewModelBase.ModuleArrangementData.MetaData.IsFromDb &&
                PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(item.ModuleArrangementViewModelBase.ModuleArrangementData.Id) == null)
            {
                return;
            }

            ProcessStarter.OpenKeExplorer(PatternProjectDataViewModel.PatternProjectData.ProjectKind.ToString());
            InterProcessData?.SetSelectionInKnitExplorer(item.ModuleArrangementViewModelBase.ModuleArrangementData.Id);
        }

        private void OnShowPreviewCommandExecute()
        {
            ShowPreview = !ShowPreview;
        }

        private void OnShowToolTipCommandExecute()
        {
            ShowNameInToolTip = !ShowNameInToolTip;
        }

        /// <summary>
        /// Usages are offered only for a non-null wrapper whose module arrangement is referenced.
        /// </summary>
        private bool OnShowUsagesCommandCanExecute(ModuleArrangementItemWrapperViewModel itemWrapper)
        {
            return itemWrapper != null && itemWrapper.ModuleArrangementViewModelBase.IsReferenced;
        }

        /// <summary>
        /// Only local module arrangement view models get the dialog. It shows one entry, labelled
        /// with the element's name and colour, mapped to its used references.
        /// </summary>
        private void OnShowUsagesCommandExecute(ModuleArrangementItemWrapperViewModel parameter)
        {
            if (parameter.ModuleArrangementViewModelBase is IModuleArrangementLocalViewModel localMaViewModel)
            {
                var dialogHelper = new UsedInformationDialogHelper { Description = localMaViewModel.Name, IndicatorColor = localMaViewModel.DataColor.Color, IconResource = "KaCdSubContextRowBar16" };

                var models = PatternProjectDataViewModel.StatusViewModel.UsedInformationViewModel.GetUsedReferences(localMaViewModel);

                var data = new Dictionary<UsedInformationDialogHelper, IEnumerable<IRepositoryBindingBase>> { { dialogHelper, models } };

                var dialog = DependencyInjectionFactory.GetInstance<IUsedInformationDialog>();
                dialog.Init(data);
                dialog.DoModal(Application.Current.MainWindow);
            }
        }

        /// <summary>
        /// Renaming needs a non-null wrapper whose CanBeRenamed is true.
        /// </summary>
        private bool OnStartRenameCommandCanExecute(ModuleArrangementItemWrapperViewModel knittingElementItemWrapperViewModel)
        {
            return knittingElementItemWrapperViewModel != null && knittingElementItemWrapperViewModel.CanBeRenamed;
        }

        /// <summary>
        /// Switches on the renaming mode that matches the current layout. Delete, ResetGlobalStatus
        /// and HandleHotKey all respect these flags.
        /// </summary>
        private void OnStartRenameCommandExecute(ModuleArrangementItemWrapperViewModel knittingElementItemWrapperViewModel)
        {
            if (ShowSmallVariant)
            {
                knittingElementItemWrapperViewModel.IsSmallVariantRenamingMode = true;
            }
            else
            {
                knittingElementItemWrapperViewModel.IsLargeVariantRenamingMode = true;
            }
        }

        private void OnSwitchViewCommandExecute()
        {
            ShowSmallVariant = !ShowSmallVariant;
        }

        /// <summary>
        /// Enabled when at least one selected item is out of date. Execute updates exactly those
        /// items.
        /// </summary>
        private bool OnUpdateCommandCanExecute(object o)
        {
            return KnittingElementItemWrapperViewModelsInPattern.Any(itm => itm.IsSelected && itm.IsOutOfDate);
        }

        /// <summary>
        /// Updates run in one transaction and stop at the first failure. Items after it are not
        /// tried, earlier updates are not undone by this code, and only the failing item's name is
        /// reported.
        /// </summary>
        private void OnUpdateCommandExecute()
        {
            var itemsNotUpdated = string.Empty;

            using (new TransactionUnit(TransactionId.KnitExplorer_Update))
            {
                foreach (var item in KnittingElementItemWrapperViewModelsInPattern.Where(itm => itm.IsSelected && itm.IsOutOfDate).ToList())
                {
                    var success = ApplicationService.ModuleArrangementService.UpdateModuleArrangement(item.ModuleArrangementViewModelBase.ModuleArrangementData, PatternProjectDataViewModel);
                    if (!success)
                    {
                        itemsNotUpdated = item.ModuleArrangementViewModelBase.Name;
                        break;
                    }
                }
            }

            if (!string.IsNullOrEmpty(itemsNotUpdated))
            {
                var title = Translation["MsgBox_KeUpdate_Title"].ToString();
                PhxMessageBox.Show(String.Format(Translation["MsgBox_KeUpdate_ErrorText"].ToString(), itemsNotUpdated), title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Handles every selected item. Its properties dialog is closed first. A database element
        /// of local knitting arrange kind is opened in a new application process with the argument
        /// "-&lt;KnittingActionKey&gt;:&lt;Id&gt;"; any other element opens a view in this project.
        /// Global status is reset afterwards.
        /// </summary>
        private void OpenKnittingElement()
        {
            foreach (var item in KnittingElementItemWrapperViewModelsInPattern.Where(itm => itm.IsSelected))
            {
                var ma = item.ModuleArrangementViewModelBase.ModuleArrangementData;
                ApplicationService.DialogContainerService.ModuleArrangementPropertiesDialogService.CloseDialog(ma);
                if (item.ModuleArrangementViewModelBase.ModuleArrangementData.MetaData.IsFromDb && item.ModuleArrangementViewModelBase.KnittingActionKind == KnittingActionKind.LocalKnittingArrangeElement)
                {
                    ProcessStarter.StartPhxApp("-" + StartOptions.KnittingActionKey + ":" + item.ModuleArrangementViewModelBase.ModuleArrangementData.Id);
                }
                else
                {
                    ApplicationService.ModuleArrangementService.OpenViewForModuleArrangementElement(PatternProjectDataViewModel.PatternProjectData, item.ModuleArrangementViewModelBase.ModuleArrangementData.Key, null);
                }
            }

            ResetGlobalStatus();
        }

        /// <summary>
        /// Removes the element from the project collection and closes all views on its state data.
        /// Any MA drawing attribute holding IControlDataMa is then removed, whichever element it
        /// refers to.
        /// </summary>
        private void RemoveKnittingElement(ModuleArrangementItemWrapperViewModel item)
        {
            PatternProjectDataViewModel.PatternProjectData.ModuleArrangementCollection.RemoveModuleArrangement(item.ModuleArrangementViewModelBase.ModuleArrangementData);
            ApplicationService.ViewManagerService?.CloseAllActiveViews(item.ModuleArrangementViewModelBase.ModuleArrangementData.StateData);

            if (GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.MA, out object data) && data is IControlDataMa)
            {
                GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKind.MA); // reset
            }
        }

        /// <summary>
        /// The dialog receives a snapshot of the selected wrappers, taken when the command runs.
        /// </summary>
        private void OnMultipleRenamingCommandExecute()
        {
            IMultipleRenamingDialog dialog = DependencyInjectionFactory.GetInstance<IMultipleRenamingDialog>();

            dialog.Init(SelectedItems);
            dialog.DoModal(Application.Current.MainWindow);
        }
        #endregion
    }
}
