/*
 * Runs a tool window that lists a pattern project's local knitting elements and groups them by
 * module type. InitializeGroups builds one group per module-type folder and a final all-elements
 * group. InitKnittingElementGroups then wraps each module found in those folders in one
 * KnittingElementItemWrapperViewModel and attaches OnElementsChanged to every folder, so later
 * adds and removes keep the wrapper list in step. Choosing a group sets each wrapper's IsVisible,
 * which the live-filtered list view uses. Copy, paste, duplicate, delete, update, open and rename
 * act on wrappers whose IsSelected is set. Removals also clear matching entries in the shared
 * GlobalStatus drawing attributes.
 */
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
using JetBrains.Annotations;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.ProjectProviderServices;
using Phx.Components.UI;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.ApplicationService.Services.ElementDrawingService.PreviewTimeCounterOutput;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.ExceptionControl;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Mvvm;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Common.ColorSelection;
using Phx.Components.UI.Dialogs.Common.MultipleRenaming;
using Phx.Components.UI.Dialogs.Common.PatternProgram;
using Phx.Components.UI.Dialogs.Common.UsedInformation;
using Phx.Components.UI.Dialogs.Common.UsedInformation.Helper;
using Phx.Components.UI.Dialogs.Common.UsedInformation.ProcessingMegaPatternMsgBox;
using Phx.Components.UI.Dialogs.Common.UsedInformation.ProcessingMegaPatternMsgBox.UsageAsKeyMsgBoxService;
using Phx.Components.UI.Dialogs.KnittingElement.JackardBatch;
using Phx.Components.UI.Dialogs.KnittingElement.KnittingElementProperties;
using Phx.Components.UI.Dialogs.KnittingElement.NewJacquardModule;
using Phx.Components.UI.Dialogs.KnittingElement.NewKnittingElement;
using static Phx.Components.UI.HelpSystem;
using Phx.Components.UI.KeCreationLock;
using Phx.Components.UI.MainWindow.ViewModel.KnittingElementDesigns.InOutInfos;
using Phx.Components.UI.MainWindow.ViewModel.KnittingElementDesigns.Models;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.PatternElementList;
using Phx.Components.UI.ViewModels.StartElements;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;
using Phx.Extensions;
using Phx.Translation;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.KnittingElementList
{
    /// <summary>
    /// Implements IKnittingElementListInterface. The members grouped in the region of that name
    /// below are the interface surface, and the rest are private command handlers and group
    /// bookkeeping.
    /// </summary>
    [HelpTopic(HelpTopicId.MainWindow_Knittingelement_Toolwindow)]
    public class KnittingElementListViewModel : KnittingElementListViewModelBase, IKnittingElementListInterface
    {
        /// <summary>
        /// The order of these steps matters. The collections come from property initializers, so
        /// they already exist here. The saved display options are read before any setter could
        /// write them back. Both views are built before the groups. The groups must exist before
        /// InitKnittingElementGroups walks their folders. The saved filter flags are applied last.
        /// </summary>
        public KnittingElementListViewModel(KnittingElementOverViewModel knittingElementOverViewModel, IPatternProjectDataViewModel patternProjectDataViewModel)
            : base(patternProjectDataViewModel)
        {
            KnittingElementOverViewModel = knittingElementOverViewModel;
            // Registering collectionLock lets WPF bindings take the same lock that
            // OnElementsChanged holds while it adds and removes wrappers. The collection can then
            // be changed off the UI thread while the view reads it.
            BindingOperations.EnableCollectionSynchronization(KnittingElementItemWrapperViewModelsInPattern, collectionLock);

            // The three display options saved by their setters are read back through
            // InterProcessData. Writing the fields directly bypasses the setters, which would
            // otherwise save the same values straight back.
            showTooltipPreview = InterProcessData.GetKnittingElementListToolTipShowPreview();
            showNameInToolTip = InterProcessData.GetKnittingElementListToolTipShowName();
            showSmallVariant = InterProcessData.GetKnittingElementToolWindowIsSmallVariant();

            // Wrappers are sorted by module name, ascending. The filter is attached only when the
            // view supports live filtering. CollectionViewFilter then re-runs whenever a wrapper's
            // IsVisible changes, so group switches show and hide rows without a Refresh. Without
            // live filtering support no filter is set at all, and every wrapper is listed.
            KnittingElementListCollectionView = new ListCollectionView(KnittingElementItemWrapperViewModelsInPattern);
            // selectedKnittingElement is still null here and only gives Property.NameOf a typed
            // expression from which to take the property path.
            KnittingElementListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => selectedKnittingElement.ModuleViewModelBase.Name), ListSortDirection.Ascending));
            if (KnittingElementListCollectionView.CanChangeLiveFiltering)
            {
                KnittingElementListCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => selectedKnittingElement.IsVisible));
                KnittingElementListCollectionView.Filter = CollectionViewFilter;
                KnittingElementListCollectionView.IsLiveFiltering = true;
            }

            // The group dropdown view sorts by SortIndex, which InitializeGroups assigns from the
            // insertion position.
            KnittingElementGroupView = new ListCollectionView(KnittingElementGroupItems);
            SetupSortDescriptionForGroups();

            ShowPreviewCommand = new ActionRibbonCommand(OnShowTooltipPreviewCommandExecute)
            {
                LabelTranslationKey = "ShowPreviewViewsContextMenu",
                ScreenTipDescriptionTranslationKey = "ShowPreviewViewsContextMenuTooltip",
                ScreenTipHeaderTranslationKey = "ShowPreviewViewsContextMenuTooltipHeader"
            };
            ShowToolTipCommand = new ActionRibbonCommand(OnShowToolTipCommandExecute)
            {
                LabelTranslationKey = "ShowTooltipViewsContextMenu",
                ScreenTipDescriptionTranslationKey = "ShowTooltipViewsContextMenuTooltip",
                ScreenTipHeaderTranslationKey = "ShowTooltipViewsContextMenuTooltipHeader",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.ShowTooltipFromKnittingElementList, typeof(IHotkeyConfigurationKnittingElementList))
            };
            ShowKnittingElementFabricThumbnailCommand = new ActionRibbonCommand(OnShowKnittingElementFabricThumbnailCommandExecute)
            {
                LabelTranslationKey = "OptionsDlgProjectPage_Label_ModuleDisplayOption_ShowFabricImage"
            };
            ChangeColorCommand = new ActionCommand<KnittingElementItemWrapperViewModel>(OnChangeColorExecute);
            SwitchViewCommand = new ActionCommand(OnSwitchViewCommandExecute, null, true);
            // The command is enabled whenever the list holds at least one wrapper. Which elements
            // are unused is decided only when it executes.
            RemoveNotUsedCommand = new ActionCommand(OnRemoveNotUsedCommandExecute, OnRemoveNotUsedCommandCanExecute, true);
            // Opens every selected element. A left double click on an item runs the same action.
            OpenNewKeCommand = new ActionCommand(OpenKnittingElement, null, true);
            ShowInKnitExplorerCommand = new ActionRibbonCommand(OnShowInKnitExplorerCommandExecute, OnShowInKnitExplorerCommandCanExecute, true)
            {
                LabelTranslationKey = "VmControls_ContextMenu_ToolWindowKeShowKeInKnitExplorer",
                ImageSourceSmallKey = "KnittingElementExplorerIcon"
            };
            ImportKnittingElementFromFileCommand = new ActionCommand(OnImportKnittingElementFromFileCommandExecute, null, true);
            NewLocalKnittingElementCommand = new ActionCommand(OnNewLocalKnittingElementCommandExecute, null, true);
            NewLocalJacquardModuleCommand = new ActionCommand(OnNewLocalJacquardModuleCommandExecute, null, true);
            CopyCommand = new ActionRibbonCommand(OnCopyCommandExecute)
            {
                LabelTranslationKey = "CopyKeToolwinMenuItem",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.CopyKnittingElement, typeof(IHotkeyConfigurationKnittingElementList))
            };
            PasteCommand = new ActionRibbonCommand(OnPasteCommandExecute, OnPasteCommandCanExecute, true)
            {
                LabelTranslationKey = "ComponentControls_RibbonButton_KeNavigationBarContextMenuPaste",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.PasteKnittingElement, typeof(IHotkeyConfigurationKnittingElementList))
            };
            DuplicateCommand = new ActionRibbonCommand(OnDuplicateCommandExecute)
            {
                LabelTranslationKey = "DuplicateKnittingElementOrPatternElement"
            };
            DeleteCommand = new ActionRibbonCommand(OnDeleteCommandExecute, OnDeleteCommandCanExecute, true)
            {
                LabelTranslationKey = "ComponentControls_RibbonButton_KeNavigationBarContextMenuDelete",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.DeleteKnittingElementOrElement, typeof(IHotkeyConfigurationKnittingElementList))
            };
            SaveCommand = new ActionCommand<KnittingElementItemWrapperViewModel>(OnSaveCommandExecute);
            OpenPropertyCommand = new ActionCommand(OnOpenPropertyCommandExecute, OnOpenPropertyCommandCanExecute, true);
            // StartRenameCommand and ShowUsagesCommand take the wrapper as their parameter, so
            // CanExecute is judged for that one item rather than for the whole selection.
            StartRenameCommand = new ActionRibbonCommand<KnittingElementItemWrapperViewModel>(OnStartRenameCommandExecute, OnStartRenameCommandCanExecute, true)
            {
                LabelTranslationKey = "RenameKeToolwinMenuItem",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.RenameKnittingElement, typeof(IHotkeyConfigurationPatternElementList))
            };
            SelectAllCommand = new ActionRibbonCommand(OnSelectAllCommandExecute)
            {
                LabelTranslationKey = "SelectAllKeToolwinMenuItem",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.SelectAll, typeof(IHotkeyConfigurationKnittingElementList))
            };
            UpdateCommand = new ActionRibbonCommand(OnUpdateCommandExecute, OnUpdateCommandCanExecute, true)
            {
                LabelTranslationKey = "UpdateKeToolwinMenuItem"
            };
            ShowUsagesCommand = new ActionRibbonCommand<KnittingElementItemWrapperViewModel>(OnShowUsagesCommandExecute, OnShowUsagesCommandCanExecute, true)
            {
                LabelTranslationKey = "Open_ShowUsages_Dialog"
            };
            MultipleRenamingCommand = new ActionRibbonCommand(OnMultipleRenamingCommandExecute)
            {
                LabelTranslationKey = "Open_MultipleRenaming_Dialog"
            };

            // InitializeGroups puts selectedGroup on the all-elements group without raising a
            // change, so OnGroupChanged is called explicitly. The second call, after
            // InitKnittingElementGroups, is the one that sets visibility on the newly built
            // wrappers.
            InitializeGroups();
            OnGroupChanged();
            InitKnittingElementGroups();
            OnGroupChanged();

            // The handler receives this instance after the groups and wrappers exist and before
            // the saved filter flags are restored.
            GlobalStatusHandler = new KnittingElementListGlobalStatusHandler(this);

            // Each saved filter state is restored only when the base class supplies the matching
            // filter selection view model.
            if (SinglePatternFilterSelectionViewModel != null)
            {
                IsFilterBySinglePatternActive = InterProcessData.GetKnittingElementListToolWindowIsSinglePatternFilterActive();
            }

            if (GroupFilterSelectionViewModel != null)
            {
                IsFilterByGroupActive = InterProcessData.GetKnittingElementListToolWindowIsGroupFilterActive();
            }
        }

        /// <summary>
        /// Returns true only for PatternProjectKind.Design. Every other project kind yields false.
        /// </summary>
        public bool IsCpsDesign
        {
            get
            {
                if (PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Design)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// This is the inverse of IsCpsDesign. Creating new elements is refused only in Design
        /// projects.
        /// </summary>
        public bool CanCreateNewKnittingElement
        {
            get
            {
                PatternProjectKind kind = PatternProjectDataViewModel.ProjectKind;
                if (/* other version: kind == PatternProjectKind.Module || (no such project kind here) */ kind == PatternProjectKind.Design)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Lock object registered with WPF for the wrapper collection. OnElementsChanged holds it
        /// while it edits that collection.
        /// </summary>
        private readonly Object collectionLock = new Object();
        /// <summary>
        /// Backing field of KnittingElementInGlobalStatus. The setter raises a change only when the
        /// reference differs.
        /// </summary>
        private KnittingElementItemWrapperViewModel knittingElementInGlobalStatus;
        /// <summary>
        /// Backing field of SelectedGroup. InitializeGroups writes it directly to the all-elements
        /// group, and SwitchSelectedGroup reads it for its early exit.
        /// </summary>
        private KnittingElementGroupViewModel selectedGroup;
        /// <summary>
        /// Backing field of SelectedKnittingElement. It also serves as the typed target in the
        /// Property.NameOf expressions that name the sort and filter properties.
        /// </summary>
        private KnittingElementItemWrapperViewModel selectedKnittingElement;

        /// <summary>
        /// Tooltip name flag, saved through InterProcessData by its setter.
        /// </summary>
        private bool showNameInToolTip;

        /// <summary>
        /// Tooltip preview flag, saved in the same way. The showSelection field below is not saved;
        /// it follows activation of the window.
        /// </summary>
        private bool showTooltipPreview;
        private bool showSelection;

        /// <summary>
        /// Compact layout flag. It is saved, and it decides which renaming mode
        /// OnStartRenameCommandExecute turns on.
        /// </summary>
        private bool showSmallVariant;

        /// <summary>
        /// Created once in the constructor with this view model. Cleanup cleans it before the base
        /// cleanup runs.
        /// </summary>
        internal KnittingElementListGlobalStatusHandler GlobalStatusHandler
        {
            get;
        }

        #region IKnittingElementListInterface

        public ActionCommand<KnittingElementItemWrapperViewModel> ChangeColorCommand
        {
            get;
        }

        public ActionRibbonCommand CopyCommand
        {
            get;
        }

        public ActionRibbonCommand DeleteCommand
        {
            get;
        }

        public ActionRibbonCommand DuplicateCommand
        {
            get;
        }

        public ActionCommand ImportKnittingElementFromFileCommand
        {
            get;
        }

        /// <summary>
        /// Derived from the two tooltip flags. Both setters raise a change for it, so bindings see
        /// it update.
        /// </summary>
        public bool IsToolTipVisible => ShowNameInToolTip || ShowTooltipPreview;

        public KnittingElementItemWrapperViewModel KnittingElementInGlobalStatus
        {
            get
            {
                return knittingElementInGlobalStatus;
            }
            set
            {
                // The equality check keeps the change notification from firing when the same
                // wrapper is assigned again.
                if (KnittingElementInGlobalStatus != value)
                {
                    knittingElementInGlobalStatus = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public ActionCommand NewLocalKnittingElementCommand
        {
            get;
        }
        public ActionCommand NewLocalJacquardModuleCommand
        {
            get;
        }

        public ActionCommand OpenNewKeCommand
        {
            get;
        }

        public ActionCommand OpenPropertyCommand
        {
            get;
        }

        public KnittingElementOverViewModel KnittingElementOverViewModel
        {
            get;
        }

        public ActionRibbonCommand PasteCommand
        {
            get;
        }

        public ActionCommand RemoveNotUsedCommand
        {
            get;
        }

        public ActionCommand<KnittingElementItemWrapperViewModel> SaveCommand
        {
            get;
        }

        public ActionRibbonCommand SelectAllCommand
        {
            get;
        }

        public KnittingElementGroupViewModel SelectedGroup
        {
            get { return selectedGroup; }
            // There is no equality check here. Every assignment, even of the same group or of
            // null, reruns OnGroupChanged and raises the change, which recomputes visibility and
            // drops the selection on hidden items.
            set
            {
                selectedGroup = value;

                OnGroupChanged();
                OnAutoPropertyChanged();
            }
        }

        public KnittingElementItemWrapperViewModel SelectedKnittingElement
        {
            get
            {
                return selectedKnittingElement;
            }
            set
            {
                // Only a different reference raises a change. UpdateGlobalState and ClearSelection
                // are the writers in this class.
                if (selectedKnittingElement != value)
                {
                    selectedKnittingElement = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public ActionRibbonCommand ShowInKnitExplorerCommand
        {
            get;
        }

        public bool ShowNameInToolTip
        {
            get
            {
                return showNameInToolTip;
            }
            set
            {
                // The new value is saved through InterProcessData before the notification.
                // IsToolTipVisible is raised as well because it depends on this flag.
                if (ShowNameInToolTip != value)
                {
                    showNameInToolTip = value;
                    InterProcessData.SetKnittingElementListToolTipShowName(value);

                    OnAutoPropertyChanged();
                    OnPropertyChanged(() => IsToolTipVisible);
                }
            }
        }

        public bool ShowTooltipPreview
        {
            get
            {
                return showTooltipPreview;
            }
            set
            {
                // Follows the same order as ShowNameInToolTip: save, notify, then refresh the
                // derived IsToolTipVisible.
                if (ShowTooltipPreview != value)
                {
                    showTooltipPreview = value;
                    InterProcessData.SetKnittingElementListToolTipShowPreview(value);

                    OnAutoPropertyChanged();
                    OnPropertyChanged(() => IsToolTipVisible);
                }
            }
        }

        public ActionRibbonCommand ShowPreviewCommand
        {
            get;
        }

        public bool ShowSelection

        {
            get
            {
                return showSelection;
            }
            set
            {
                // Set to true by OnActivated and to false by OnDeactivated. Unlike the other
                // display flags it is not saved.
                if (ShowSelection != value)
                {
                    showSelection = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool ShowSmallVariant

        {
            get
            {
                return showSmallVariant;
            }
            set
            {
                // Saved so the next session opens in the same layout. SwitchViewCommand toggles
                // it.
                if (ShowSmallVariant != value)
                {
                    showSmallVariant = value;
                    InterProcessData.SetKnittingElementToolWindowIsSmallVariant(value);
                    OnAutoPropertyChanged();
                }
            }
        }

        public ActionRibbonCommand ShowToolTipCommand
        {
            get;
        }

        public ActionRibbonCommand ShowKnittingElementFabricThumbnailCommand
        {
            get;
        }

        public ActionRibbonCommand<KnittingElementItemWrapperViewModel> ShowUsagesCommand
        {
            get;
        }

        public ActionRibbonCommand<KnittingElementItemWrapperViewModel> StartRenameCommand
        {
            get;
        }

        public ActionRibbonCommand MultipleRenamingCommand
        {
            get;
        }

        public IList<KnittingElementItemWrapperViewModel> SelectedItems
        {
            get
            {
                // Builds a new list on every read from all wrappers with IsSelected, in collection
                // order, whether or not they pass the view filter. A caller that reads it twice
                // gets two separate lists.
                return KnittingElementItemWrapperViewModelsInPattern.Where(x => x.IsSelected).ToList();
            }
        }

        public ActionCommand SwitchViewCommand
        {
            get;
        }

        public ActionRibbonCommand UpdateCommand
        {
            get;
        }

        public override void Cleanup()
        {
            // Undoes the constructor's wiring in order. Groups are cleaned first, then
            // OnElementsChanged is detached from every folder InitKnittingElementGroups attached
            // it to, then the status handler is cleaned, and only then the base.
            KnittingElementGroupItems.ForEach(itm => itm.Cleanup());
            KnittingElementGroupItems.ForEach(itm => itm.KnittingActionFolderViewModel.Elements.RemoveCollectionChanged(OnElementsChanged));

            GlobalStatusHandler.Cleanup();
            base.Cleanup();
        }

        public override bool HandleHotKey(KeyEventArgs e)
        {
            // Maps the key event to a configured action. Each handled case runs its command only
            // when CanExecute allows it and returns true to mark the key as consumed. Otherwise
            // the break passes the event on to the base handler.
            HotkeyActions action = HotkeyConfiguration.GetHotKeyAction(this, e);
            switch (action)
            {
                case HotkeyActions.CopyKnittingElement:
                    if (CopyCommand.CanExecute())
                    {
                        CopyCommand.Execute();
                        return true;
                    }
                    break;
                case HotkeyActions.PasteKnittingElement:
                    if (PasteCommand.CanExecute())
                    {
                        PasteCommand.Execute();
                        return true;
                    }
                    break;
                case HotkeyActions.RenameKnittingElement:
                    {
                        // The rename target is the single selected wrapper, or failing that the
                        // single wrapper in global status. For example, with nothing selected and
                        // exactly one wrapper in global status, that wrapper is renamed. With two
                        // selected and two in global status, no rename starts.
                        KnittingElementItemWrapperViewModel keToStartRenameCommandWith;
                        if (SelectedItems.Count == 1)
                        {
                            keToStartRenameCommandWith = SelectedItems[0];
                        }
                        else
                        {
                            List<KnittingElementItemWrapperViewModel> selectedItemsInG = KnittingElementItemWrapperViewModelsInPattern.Where(x => x.IsInGlobalStatus).ToList();
                            keToStartRenameCommandWith = selectedItemsInG.Count == 1 ? selectedItemsInG[0] : null;
                        }


                        if (keToStartRenameCommandWith != null)
                        {
                            if (StartRenameCommand.CanExecute(keToStartRenameCommandWith))
                            {
                                StartRenameCommand.Execute(keToStartRenameCommandWith);
                                return true;
                            }
                        }
                    }
                    break;
                case HotkeyActions.SelectAll:
                    if (SelectAllCommand.CanExecute())
                    {
                        SelectAllCommand.Execute();
                        return true;
                    }
                    break;
                // The tooltip toggle has no CanExecute check and always consumes the key.
                case HotkeyActions.ShowTooltipFromKnittingElementList:
                    ShowToolTipCommand.Execute();
                    return true;
                case HotkeyActions.DeleteKnittingElementOrElement:
                    if (DeleteCommand.CanExecute())
                    {
                        DeleteCommand.Execute();
                        return true;
                    }
                    break;
                // After clearing, the event still reaches the base handler, because this case
                // breaks instead of returning.
                case HotkeyActions.ClearSelection:
                    ClearSelection();
                    break;
            }

            return base.HandleHotKey(e);
        }

        /// <summary>
        ///     Clear all selections made in the list
        /// </summary>
        private void ClearSelection()
        {
            // The single selection is reset first, then each selected wrapper is unset. Setting
            // IsSelected changes the items, not the collection being enumerated.
            SelectedKnittingElement = null;
            foreach (KnittingElementItemWrapperViewModel itm in KnittingElementItemWrapperViewModelsInPattern.Where(d => d.IsSelected))
            {
                itm.IsSelected = false;
            }
        }

        public override void OnActivated()
        {
            // The selection highlight is shown only while the tool window is the active one.
            ShowSelection = true;
        }

        public override void OnDeactivated()
        {
            ShowSelection = false;
        }
        [UsedImplicitly]
        public void OnDoubleClickHandler(object sender, MouseButtonEventArgs e)
        {
            // Double clicks act only for the left button and only when the click hit an element
            // whose DataContext is a wrapper or a module view model. The open then covers every
            // selected wrapper, not only the clicked one.
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            if (e.OriginalSource is not FrameworkElement { DataContext: KnittingElementItemWrapperViewModel or IModuleViewModelBase })
            {
                return;
            }

            OpenKnittingElement();
        }

        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            // The base handles its own texts first, then ChangeLanguage is called on each wrapper.
            KnittingElementItemWrapperViewModelsInPattern.ForEach(itm => itm.ChangeLanguage());
        }

        [UsedImplicitly]
        public void OnMouseDownHandler(object sender, MouseButtonEventArgs e)
        {
            // A left click on the ListBox itself clears the selection when the hit element is not
            // bound to a wrapper, for example the empty area below the rows. Clicks on items are
            // left to the list's own selection handling.
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            if (sender is not ListBox)
            {
                return;
            }

            if (e.OriginalSource is not FrameworkElement originalSource)
            {
                return;
            }

            if (originalSource.DataContext is KnittingElementWrapperViewModelBase)
            {
                return;
            }
            ClearSelection();
        }

        /// <summary>
        ///     Set/Reset drawing attributes where form param can change
        /// </summary>
        public void ResetGlobalStatus()
        {
            // While the form parameter attribute holds a transformed element, the whole reset is
            // skipped. That includes leaving any renaming mode.
            // other version: no FormParameter drawing attribute here
            // if (GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.FormParameter, out IDrawingAttributePatternElement localFormUsedDrawingAttribute))
            // {
                // if (localFormUsedDrawingAttribute.HasTransformatedElement)
                // {
                    // return;
                // }
            // }

            if (SelectedKnittingElement != null)
            {
                // Both renaming modes are turned off before the reset, so the selected item does
                // not stay in a renaming mode once the global status is cleared.
                SelectedKnittingElement.IsSmallVariantRenamingMode = false;
                SelectedKnittingElement.IsLargeVariantRenamingMode = false;
            }

            GlobalStatus.Reset();
        }

        /// <summary>
        ///     Updates the state of the global element.
        /// </summary>
        public void UpdateGlobalState()
        {
            // Counts the selected wrappers. Exactly one becomes SelectedKnittingElement, while
            // zero or two or more give null. For example, with A and B selected the result is
            // null; with only A selected it is A.
            SelectedKnittingElement = KnittingElementItemWrapperViewModelsInPattern.Count(d => d.IsSelected)
                                      == 1
                ? KnittingElementItemWrapperViewModelsInPattern.First(d => d.IsSelected)
                : null;
        }

        /// <summary>
        ///     Switches the selected group by the type of the <paramref name="knittingElementType" />
        /// </summary>
        /// <param name="knittingElementType">
        ///     The knitting element type.
        /// </param>
        public void SwitchSelectedGroup(IKnittingElementViewModelBase knittingElementType)
        {
            // Only local module view models carry a ModuleType here. Any other element type leaves
            // the group unchanged.
            if (knittingElementType is IModuleLocalViewModel localModule)
            {
                SwitchSelectedGroup(localModule.ModuleType);
            }
        }

        public KnittingElementWrapperViewModelBase GetKnittingElementForKeData(IRegionizedModuleData elementData)
        {
            // A linear search by module Id over all wrappers. It returns the first match, or null
            // when no wrapper holds that Id.
            KnittingElementItemWrapperViewModel foundItem = null;
            foreach (KnittingElementItemWrapperViewModel knittingElementItemWrapperViewModel in KnittingElementItemWrapperViewModelsInPattern)
            {
                if (knittingElementItemWrapperViewModel.ModuleViewModelBase.ModuleData.Id == elementData.Id)
                {
                    foundItem = knittingElementItemWrapperViewModel;
                    break;
                }
            }

            return foundItem;
        }

        /// <summary>
        /// Returns the live wrapper collection rather than a snapshot, so callers see later adds
        /// and removes.
        /// </summary>
        public IEnumerable<KnittingElementWrapperViewModelBase> GetKnittingElementWrapperViewModelItems() => KnittingElementItemWrapperViewModelsInPattern;

        #endregion

        /// <summary>
        /// Nothing changes for ModuleTypes.Undefined, when no group is selected, or when the current
        /// group already has this type. Only in the remaining case does the group change.
        /// </summary>
        internal void SwitchSelectedGroup(ModuleTypes moduleType)
        {
            if (moduleType == ModuleTypes.Undefined)
            {
                return;
            }

            if (SelectedGroup == null)
            {
                return;
            }

            if (moduleType == GetKnittingElementTypeOfKeNavigationItem(selectedGroup))
            {
                return;
            }

            // Takes the first group whose folder has the requested type. When no group has it,
            // FirstOrDefault yields null and SelectedGroup becomes null.
            IEnumerable<KnittingElementGroupViewModel> groupItem =
                KnittingElementGroupItems.Where(group => GetKnittingElementTypeOfKeNavigationItem(group) == moduleType);

            SelectedGroup = groupItem.FirstOrDefault();
        }

        protected override void DeactivateFiltering()
        {
            // After the base deactivation, the live filter on IsVisible is attached again with
            // CollectionViewFilter, as in the constructor, so group visibility keeps filtering the
            // list.
            base.DeactivateFiltering();
            if (KnittingElementListCollectionView.CanChangeLiveFiltering)
            {
                KnittingElementListCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => selectedKnittingElement.IsVisible));
                KnittingElementListCollectionView.Filter = CollectionViewFilter;
                KnittingElementListCollectionView.IsLiveFiltering = true;
            }
        }

        /// <summary>
        /// Groups are rebuilt from scratch. SortIndex is the count at insertion time, so the groups
        /// keep this order: DrawingModule = 0, JacquardElement = 1, TechnicModule = 2, Start = 3, then
        /// the all-elements group = 4 (the shape and transfer module groups are another version's).
        /// </summary>
        private void InitializeGroups()
        {

            // The clear matters only on a repeated call. On the constructor's call the collection
            // is still empty.
            if (KnittingElementGroupItems.Any())
            {
                KnittingElementGroupItems.Clear();
            }

            // Each typed group wraps the project's local folder for one ModuleTypes value.
            // GetKnittingElementTypeOfKeNavigationItem later reads the type back from that folder.
            IKnittingActionLocalFolderModuleTypeViewModel modul02Folder = PatternProjectDataViewModel.RepositoryCollectionViewModel.GetLocalModuleTypeFolder(ModuleTypes.DrawingModule);
            KnittingElementGroupItems.Add(new KnittingElementGroupViewModel(modul02Folder, KnittingElementGroupItems.Count)
            {
                IconResource = "DrawingModule16",
                IsAlwaysVisible = false
            });


            IKnittingActionLocalFolderModuleTypeViewModel jacquardFolder = PatternProjectDataViewModel.RepositoryCollectionViewModel.GetLocalModuleTypeFolder(ModuleTypes.JacquardElement);
            KnittingElementGroupItems.Add(new KnittingElementGroupViewModel(jacquardFolder, KnittingElementGroupItems.Count)
            {
                IconResource = "JacquardModule16"
            });


            // other version: no module type ShapeRoundShape here
            // IKnittingActionLocalFolderModuleTypeViewModel shapeFolder = PatternProjectDataViewModel.RepositoryCollectionViewModel.GetLocalModuleTypeFolder(ModuleTypes.ShapeRoundShape);
            // KnittingElementGroupItems.Add(new KnittingElementGroupViewModel(shapeFolder, KnittingElementGroupItems.Count)
            // {
                // IconResource = "Shape16"
            // });

            // other version: no module type ShapeFreeForm here
            // IKnittingActionLocalFolderModuleTypeViewModel shapeFolder2 = PatternProjectDataViewModel.RepositoryCollectionViewModel.GetLocalModuleTypeFolder(ModuleTypes.ShapeFreeForm);
            // KnittingElementGroupItems.Add(new KnittingElementGroupViewModel(shapeFolder2, KnittingElementGroupItems.Count)
            // {
                // IconResource = "Shape16"
            // });

            // other version: no module type ShapeSplitHole here
            // IKnittingActionLocalFolderModuleTypeViewModel shapeFolder3 = PatternProjectDataViewModel.RepositoryCollectionViewModel.GetLocalModuleTypeFolder(ModuleTypes.ShapeSplitHole);
            // KnittingElementGroupItems.Add(new KnittingElementGroupViewModel(shapeFolder3, KnittingElementGroupItems.Count)
            // {
                // IconResource = "Shape16"
            // });

            // other version: no module type ShapeSplitMove here
            // IKnittingActionLocalFolderModuleTypeViewModel shapeFolder4 = PatternProjectDataViewModel.RepositoryCollectionViewModel.GetLocalModuleTypeFolder(ModuleTypes.ShapeSplitMove);
            // KnittingElementGroupItems.Add(new KnittingElementGroupViewModel(shapeFolder4, KnittingElementGroupItems.Count)
            // {
                // IconResource = "Shape16"
            // });

            // other version: no module type ShapeSplitSplit here
            // IKnittingActionLocalFolderModuleTypeViewModel shapeFolder5 = PatternProjectDataViewModel.RepositoryCollectionViewModel.GetLocalModuleTypeFolder(ModuleTypes.ShapeSplitSplit);
            // KnittingElementGroupItems.Add(new KnittingElementGroupViewModel(shapeFolder5, KnittingElementGroupItems.Count)
            // {
                // IconResource = "Shape16"
            // });

            // other version: no module type ShapeSplitMerge here
            // IKnittingActionLocalFolderModuleTypeViewModel shapeFolder6 = PatternProjectDataViewModel.RepositoryCollectionViewModel.GetLocalModuleTypeFolder(ModuleTypes.ShapeSplitMerge);
            // KnittingElementGroupItems.Add(new KnittingElementGroupViewModel(shapeFolder6, KnittingElementGroupItems.Count)
            // {
                // IconResource = "Shape16"
            // });

            IKnittingActionLocalFolderModuleTypeViewModel techFolder = PatternProjectDataViewModel.RepositoryCollectionViewModel.GetLocalModuleTypeFolder(ModuleTypes.TechnicModule);
            KnittingElementGroupItems.Add(new KnittingElementGroupViewModel(techFolder, KnittingElementGroupItems.Count)
            {
                IconResource = "TechnicModule16"
            });

            // other version: no module type TransferModul here
            // IKnittingActionLocalFolderModuleTypeViewModel teModuleFolder = PatternProjectDataViewModel.RepositoryCollectionViewModel.GetLocalModuleTypeFolder(ModuleTypes.TransferModul);
            // KnittingElementGroupItems.Add(new KnittingElementGroupViewModel(teModuleFolder, KnittingElementGroupItems.Count)
            // {
                // IconResource = "TechnicModule16"
            // });

            IKnittingActionLocalFolderModuleTypeViewModel teStartFolder = PatternProjectDataViewModel.RepositoryCollectionViewModel.GetLocalModuleTypeFolder(ModuleTypes.StartElement);
            KnittingElementGroupItems.Add(new KnittingElementGroupViewModel(teStartFolder, KnittingElementGroupItems.Count)
            {
                IconResource = "StartElement16"
            });

            // The all-elements folder is not a module-type folder, so its type is ModuleTypes.Undefined
            // and selecting it shows every element. It must stay last: both this method and
            // RemoveNotUsedInGroup find it with Last().
            IKnittingActionLocalFolderKnittingElementTypeViewModel moduleFolder = PatternProjectDataViewModel.RepositoryCollectionViewModel.KnittingActionLocalFolderModuleViewModel;
            KnittingElementGroupItems.Add(new KnittingElementGroupViewModel(moduleFolder, KnittingElementGroupItems.Count)
            {
                IconResource = "AllElements16",
                IsSelected = true,
                IsAllItemsFolder = true
            });
            // The field is set rather than the property, so neither OnGroupChanged nor a change
            // notification runs here.
            selectedGroup = KnittingElementGroupItems.Last();
        }

        private void OnGroupChanged()
        {
            // With no group, every wrapper keeps its current visibility and selection.
            if (selectedGroup == null)
            {
                return;
            }

            // For example, with the TechnicModule group selected, a wrapper is visible only if its
            // module view model is in that folder's Elements. With the all-elements group, whose
            // type is Undefined, every wrapper is visible.
            if (GetKnittingElementTypeOfKeNavigationItem(SelectedGroup) == ModuleTypes.Undefined)
            {
                KnittingElementItemWrapperViewModelsInPattern.ForEach(itm => itm.IsVisible = true);
            }
            else
            {
                foreach (KnittingElementItemWrapperViewModel keItem in KnittingElementItemWrapperViewModelsInPattern)
                {
                    keItem.IsVisible = SelectedGroup.KnittingActionFolderViewModel.Elements.Contains(keItem.ModuleViewModelBase);
                }
            }

            // Hidden wrappers lose their selection, so commands that act on IsSelected never touch
            // items the current group hides.
            KnittingElementItemWrapperViewModelsInPattern.Where(itm => !itm.IsVisible).ForEach(itm => itm.IsSelected = false);
        }

        private static bool CollectionViewFilter(object o)
        {
            // A row shows only for a wrapper that is visible in the current group and whose module
            // is not IsHidden. Any other object is rejected.
            var item = o as KnittingElementItemWrapperViewModel;
            return item != null && (item.IsVisible && !item.ModuleViewModelBase.IsHidden && true /* other version: item.ModuleViewModelBase.ModuleType != ModuleTypes.ModuleLocal05 (no such module type here) */);
        }

        /// <summary>
        /// Returns the module type of a typed local folder, and ModuleTypes.Undefined for any other
        /// folder, such as the all-elements folder.
        /// </summary>
        private static ModuleTypes GetKnittingElementTypeOfKeNavigationItem(KnittingElementGroupViewModel item)
        {
            if (item.KnittingActionFolderViewModel is IKnittingActionLocalFolderModuleTypeViewModel kefolder)
            {
                return kefolder.ModuleType;
            }

            return ModuleTypes.Undefined;
        }

        private void InitKnittingElementGroups()
        {
            // Old wrappers are cleaned up before the list is emptied.
            KnittingElementItemWrapperViewModelsInPattern.ForEach(itm => itm.Cleanup());
            KnittingElementItemWrapperViewModelsInPattern.Clear();
            foreach (KnittingElementGroupViewModel knittingElementGroupItem in KnittingElementGroupItems)
            {
                // OnElementsChanged is attached to every group's folder, which matches the detach
                // in Cleanup.
                knittingElementGroupItem.KnittingActionFolderViewModel.Elements.AddCollectionChanged(OnElementsChanged);
                foreach (IModuleLocalViewModel knittingElementItemViewModel in knittingElementGroupItem.KnittingActionFolderViewModel.Elements.OfType<IModuleLocalViewModel>())
                {
                    // A module reachable through more than one folder gets only one wrapper. The
                    // check compares module view models by reference.
                    if (KnittingElementItemWrapperViewModelsInPattern.All(itm => itm.ModuleViewModelBase != knittingElementItemViewModel))
                    {
                        var keItem = new KnittingElementItemWrapperViewModel(this, knittingElementItemViewModel);
                        KnittingElementItemWrapperViewModelsInPattern.Add(keItem);
                    }
                }
            }

            // Here a typed group shows the wrappers whose ParentFolder is that group's folder.
            // OnGroupChanged tests folder membership instead, and the constructor runs it right
            // after this method.
            if (GetKnittingElementTypeOfKeNavigationItem(SelectedGroup) == ModuleTypes.Undefined)
            {
                KnittingElementItemWrapperViewModelsInPattern.ForEach(itm => itm.IsVisible = true);
            }
            else
            {
                foreach (KnittingElementItemWrapperViewModel itm in KnittingElementItemWrapperViewModelsInPattern)
                {
                    itm.IsVisible = itm.ModuleViewModelBase.ParentFolder == SelectedGroup.KnittingActionFolderViewModel;
                }
            }

            // Raises a change for the list view so bindings read it again after the rebuild.
            OnPropertyChanged(() => KnittingElementListCollectionView);
        }

        private void InsertOrDuplicateOfKnittingElement([NotNull] IModuleData originalKeElement)
        {
            IModuleData copiedKe;
            // An Id already present in the list means a duplicate. The data is cloned and gets a
            // new identity and a new name, so it does not collide with the original. Data with an
            // unknown Id is inserted unchanged.
            if (KnittingElementItemWrapperViewModelsInPattern.Any(x => x.ModuleViewModelBase.ModuleData.Id == originalKeElement.Id))
            {
                if (false /* other version: originalKeElement.PatternProject.ProjectKind == PatternProjectKind.Motif (no such project kind here) */)
                {
                    DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(originalKeElement, PatternProjectDataViewModel.ModuleCollectionViewModel.ModuleCollection, out copiedKe);
                }
                else
                {
                    copiedKe = originalKeElement.PhxClone();
                }

                copiedKe.ChangeIdentity();
                // A minimized start copy is named after its repository original plus a translated
                // suffix, when that original is found. Its link to the original is then cleared
                // and it is no longer marked out of date.
                if (copiedKe is IStartModuleData copiedStart && copiedStart.IsMinimizedStart)
                {
                    if (DependencyInjectionFactory.GetInstance<IRepositoryProvider>().GetItem(copiedStart.MinimizedStartOriginalId) is IRepositoryModule repModule && repModule.ModuleData != null)
                    {
                        copiedStart.MetaData.Name = $"{repModule.ModuleData.MetaData.Name} {TranslationManager.Translation["MinimizedKe_ChangedName"]}";
                    }

                    copiedStart.SetMinimizedStartOriginalInformation(Guid.Empty, 0, Array.Empty<Key16>());
                    copiedStart.MetaData.IsOutOfDate = false;
                }
                else
                {
                    // For example, duplicating "Rib" while "Rib" and "Rib (1)" exist gives "Rib
                    // (2)".
                    copiedKe.MetaData.Name = DetermineNewKnittingElementName(originalKeElement.MetaData.Name);
                }

                // The file path is set to the bare element name, not a path on disk.
                copiedKe.MetaData.FilePath = copiedKe.MetaData.Name;
            }
            else
            {
                copiedKe = originalKeElement;
            }

            // LocalizeModule receives the data and the project's module collection. A null result
            // leaves the group as it is; otherwise the list switches to the group of the returned
            // data's type.
            IModuleData localizedKeData = ApplicationService.ModuleService.LocalizeModule(copiedKe, PatternProjectDataViewModel.ModuleCollectionViewModel.ModuleCollection);
            if (localizedKeData != null)
            {
                SwitchSelectedGroup(localizedKeData.ModuleType);
            }
        }

        #region Command handling methods

        private void OnChangeColorExecute(KnittingElementItemWrapperViewModel item)
        {
            // The dialog opens with the element's current display colour. The new colour is
            // applied only when the dialog closes with OK, and the dialog is cleaned up on both
            // paths.
            IColorSelectionDialog colorSelectionDialog = DependencyInjectionFactory.GetInstance<IColorSelectionDialog>();
            colorSelectionDialog.SelectedColor = item.ModuleViewModelBase.DataColor.Color;


            colorSelectionDialog.DoModal(Application.Current.MainWindow);
            if (colorSelectionDialog.ExitState == DialogExitState.OK)
            {
                var knittingElementData = item.ModuleViewModelBase.ModuleData;
                // For a drawing module the colour belongs to the region of the active region kind. If
                // no region matches, nothing changes. All other types store the colour in the
                // metadata.
                if (knittingElementData.ModuleType == ModuleTypes.DrawingModule)
                {
                    IModuleRegionData data = knittingElementData.StateData.Regions.FirstOrDefault(d => d.RegionKind == knittingElementData.MetaData.ActiveRegionKind);
                    if (data != null)
                    {
                        data.Color = new DataColor(colorSelectionDialog.SelectedColor);
                    }
                }
                else
                {
                    knittingElementData.MetaData.Color = new DataColor(colorSelectionDialog.SelectedColor);
                }
            }

            colorSelectionDialog.Cleanup();
        }

        private void OnCopyCommandExecute()
        {
            IDelocalizer delocalizer = DependencyInjectionFactory.GetInstance<IDelocalizer>();
            IStorageSchema schema = DependencyInjectionFactory.GetInstance<IStorageSchema>();

            // The newest schema is loaded before saving, so the clipboard XML is written with it.
            // This happens even when nothing is selected.
            schema.LoadLatestSchema();
            List<KnittingElementItemWrapperViewModel> selectedKeItems = KnittingElementItemWrapperViewModelsInPattern.Where(d => d.IsSelected).ToList();
            if (selectedKeItems.Count == 0)
            {
                return;
            }

            // A single selection goes to the clipboard as one string under the "KnittingElement"
            // format, exported from the module's region host. Several selections go as a
            // List<string> under "KnittingElementCollection", each exported from its module data.
            // OnPasteCommandExecute reads back exactly these two formats.
            if (selectedKeItems.Count == 1)
            {
                KnittingElementItemWrapperViewModel keItem = selectedKeItems[0];
                delocalizer.ExportKnittingElement(keItem.ModuleViewModelBase.ModuleRegionHost, out IModuleData copyKeData);
                YElement ke = copyKeData.PatternProject.Save(schema, new YElement("KnittingElement"));
                Clipboard.SetData("KnittingElement", ke.ToString());
            }
            else
            {
                var xmlStringArray = new List<string>();
                foreach (KnittingElementItemWrapperViewModel keItem in selectedKeItems)
                {
                    delocalizer.ExportKnittingElement(keItem.ModuleViewModelBase.ModuleData, out IModuleData copiedKeData);
                    YElement ke = copiedKeData.PatternProject.Save(schema, new YElement("KnittingElementCollection"));
                    xmlStringArray.Add(ke.ToString());
                }

                Clipboard.SetData("KnittingElementCollection", xmlStringArray);
            }
        }

        private bool OnDeleteCommandCanExecute(object param)
        {
            // An item can be deleted when it is selected, not referenced, not open in a raster
            // view and in neither renaming mode. One such item is enough to enable the command,
            // even if other selected items fail the test.
            return KnittingElementItemWrapperViewModelsInPattern.Any(
                itm =>
                    itm.IsSelected && !itm.GetIsReferenced() && !itm.ModuleViewModelBase.IsOpenInRasterView && !itm.IsSmallVariantRenamingMode &&
                    !itm.IsLargeVariantRenamingMode);
        }
        private void OnDeleteCommandExecute()
        {
            // All deletions share one TransactionUnit, which is disposed when the method ends. The
            // same test as CanExecute picks the items, and ToList fixes that set before any
            // removal can change the wrapper list.
            using var transactionUnit0 = new TransactionUnit(TransactionId.MainWindow_KnittingElement_DeleteKnittingElement);
            foreach (KnittingElementItemWrapperViewModel itm in KnittingElementItemWrapperViewModelsInPattern.Where(itm => itm.IsSelected && !itm.GetIsReferenced() && !itm.ModuleViewModelBase.IsOpenInRasterView
                                                                                                                                           && !itm.IsLargeVariantRenamingMode && !itm.IsSmallVariantRenamingMode).ToList())
            {
                RemoveKnittingElement(itm);
            }
        }

        /// <summary>
        ///     Determines and returns a name for the knitting element.
        /// </summary>
        /// <param name="sourceKnittingElementName">
        ///     Name of the source knitting element.
        /// </param>
        /// <returns>
        ///     Name der suplizierten Strickbild.
        /// </returns>
        private string DetermineNewKnittingElementName(string sourceKnittingElementName, string postfix = "")
        {
            // Candidate names are compared case-sensitively, and only against the names of the
            // current wrappers.
            List<string> names = KnittingElementItemWrapperViewModelsInPattern.Select(itm => itm.Name).ToList();

            string newName = sourceKnittingElementName + postfix;
            // Prüfen ob es bereits ein Strickbild mit diesem Namen gibt
            if (names.Contains(newName))
            {
                // The counter starts at 1 and rises until a free name is found. Any postfix stays
                // between the name and the counter, as in "Name" + postfix + " (1)".
                int nameIndex = 0;
                do
                {
                    nameIndex++;
                    newName = sourceKnittingElementName + postfix + " (" + nameIndex + ")";
                } while (names.Contains(newName));
            }

            return newName;
        }

        private void OnDuplicateCommandExecute()
        {
            // The selection is captured before the loop. Each selected item is already in the
            // list, so InsertOrDuplicateOfKnittingElement always takes its clone path here.
            List<KnittingElementItemWrapperViewModel> selectedKeItems = KnittingElementItemWrapperViewModelsInPattern.Where(d => d.IsSelected).ToList();
            using var transactionUnit0 = new TransactionUnit(TransactionId.MainWindow_KnittingElement_DuplicateKnittingelement);
            foreach (KnittingElementItemWrapperViewModel keItem in selectedKeItems)
            {
                InsertOrDuplicateOfKnittingElement(keItem.ModuleViewModelBase.ModuleData);
            }
        }

        private void OnElementsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The whole update, including the final OnGroupChanged, runs under collectionLock, the
            // lock registered with WPF for this collection.
            lock (collectionLock)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Remove:
                        // A removed module drops its wrapper, which is then cleaned up. This
                        // handler is attached to several folders, so a second removal event for
                        // the same module finds no wrapper and does nothing.
                        if (e.OldItems != null)
                        {
                            foreach (IModuleLocalViewModel item in e.OldItems.OfType<IModuleLocalViewModel>())
                            {
                                KnittingElementItemWrapperViewModel itemViewModel =
                                    KnittingElementItemWrapperViewModelsInPattern.FirstOrDefault(itm => itm != null && itm.ModuleViewModelBase == item);
                                if (itemViewModel != null)
                                {
                                    KnittingElementItemWrapperViewModelsInPattern.Remove(itemViewModel);
                                    itemViewModel.Cleanup();
                                }
                            }
                        }

                        break;
                    case NotifyCollectionChangedAction.Add:
                        if (e.NewItems != null)
                        {
                            foreach (IModuleLocalViewModel newItem in e.NewItems.OfType<IModuleLocalViewModel>())
                            {
                                // A module that already has a wrapper, for example one reported by
                                // a second folder, is skipped. A new wrapper takes its global
                                // status flag, and the list switches to the first group matching
                                // its type, or to null when no group matches.
                                if (KnittingElementItemWrapperViewModelsInPattern.All(itm => itm.ModuleViewModelBase != newItem))
                                {
                                    var item = new KnittingElementItemWrapperViewModel(this, newItem);
                                    KnittingElementItemWrapperViewModelsInPattern.Add(item);
                                    item.SetGlobalStatus(IsKnittingElementInGlobalStatus(newItem));

                                    IEnumerable<KnittingElementGroupViewModel> groupItem =
                                        KnittingElementGroupItems.Where(group => GetKnittingElementTypeOfKeNavigationItem(group) == newItem.ModuleType);
                                    SelectedGroup = groupItem.FirstOrDefault();
                                }
                            }
                        }

                        break;
                }

                // Other actions such as Reset, Replace or Move change no wrappers, but visibility
                // is still recomputed for all of them.
                OnGroupChanged();
            }
        }

        private bool IsKnittingElementInGlobalStatus(IModuleLocalViewModel moduleLocalViewModel)
        {
            // Later attributes win: Jacquard overrides KnittingElement, and a shape attribute
            // overrides both. For example, with the KnittingElement attribute on A and Jacquard on
            // B, only B counts as in global status.
            Guid? knittingElementId = null;

            if (GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.KnittingElement, out IDrawingAttributeKnittingElement knittingElement))
            {
                IRegionizedModuleData ke = knittingElement?.ModuleRegionHost?.GetActiveRegionizedModule();
                if (ke != null)
                {
                    knittingElementId = ke.Id;
                }
            }


            if (GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.Jacquard, out IDrawingAttributeJacquard jacquard))
            {
                IRegionizedModuleData jac = jacquard?.ModuleRegionHost?.GetActiveRegionizedModule();
                if (jac != null)
                {
                    knittingElementId = jac.Id;
                }
            }

            // The shape attribute is read as an object and then type-tested, so any other type
            // stored under that key is ignored.
            GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.ShapeAttribute, out object formNeedleDataDrawingAttribute);

            if (formNeedleDataDrawingAttribute is IDrawingAttributeFormNeedleData formNeedleData)
            {
                IRegionizedModuleData ke = formNeedleData.ModuleRegionHost?.GetActiveRegionizedModule();
                if (ke != null)
                {
                    knittingElementId = ke.Id;
                }
            }

            // When no attribute yields a module, the Id stays null and the result is false.
            if (knittingElementId != null && knittingElementId.Value == moduleLocalViewModel.Id)
            {
                return true;
            }

            return false;
        }

        private void OnImportKnittingElementFromFileCommandExecute()
        {
            // Only a single file can be picked, and its name, folder and file must all exist.
            var dlg = new CommonOpenFileDialog
            {
                EnsureFileExists = true,
                EnsurePathExists = true,
                EnsureValidNames = true,
                Multiselect = false
            };
            // The user's element folder is offered at the top of the places list only when it
            // exists on disk.
            if (Directory.Exists(ApplicationSettings.Directories.MyKnittingElementsDirectory))
            {
                Microsoft.WindowsAPICodePack.Shell.ShellContainer myElementsFiolder =
                    Microsoft.WindowsAPICodePack.Shell.ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyKnittingElementsDirectory);
                dlg.AddPlace(myElementsFiolder, Microsoft.WindowsAPICodePack.Shell.FileDialogAddPlaceLocation.Top);
            }

            dlg.Filters.Add(new CommonFileDialogFilter(TranslationManager.Translation["ImportFileDialog_ImportKnittingModule"].ToString(), "*.smf"));
            dlg.DefaultExtension = ".smf";
            // The dialog starts in the folder of the last import, which is kept separately from
            // the folder used for saving.
            dlg.InitialDirectory = InterProcessData.GetLastDirectoryForImportKnittingElements();

            if (dlg.ShowDialog() == CommonFileDialogResult.Cancel)
            {
                return;
            }

            // Any "*." left over from the filter pattern is stripped. The chosen file's folder is
            // stored for the next import, or an empty string when there is none.
            string sourceFileName = dlg.FileName.Replace("*.", string.Empty);
            InterProcessData.SetLastDirectoryForImportKnittingElements(Path.GetDirectoryName(sourceFileName) ?? string.Empty);

            // ImportModuleFile receives the path and the project's module collection. A null
            // result switches nothing; otherwise the list jumps to the group of the imported type.
            IModuleData keOnDiskData = ApplicationService.ModuleService.ImportModuleFile(sourceFileName, PatternProjectDataViewModel.ModuleCollectionViewModel.ModuleCollection);
            if (keOnDiskData != null)
            {
                SwitchSelectedGroup(keOnDiskData.ModuleType);
            }
        }

        /// <summary>
        ///     Handles the New Knitting Element Dialog's Closed event.
        /// </summary>
        /// <param name="sender">
        ///     The event sender.
        /// </param>
        /// <param name="eventArgs">
        ///     The event args.
        /// </param>
        private void OnNewKnittingElementDialogClosed(object sender, EventArgs eventArgs)
        {
            var dialog = (INewKnittingElementDialog)sender;
            // Only an OK exit creates or opens anything.
            if (dialog.ExitState != DialogExitState.OK)
            {
                return;
            }

            switch (dialog.SelectedKnittingElementType)
            {
                case KnittingElementTypes.Module:
                    // Undefined and unlisted module types do nothing. For the listed types the
                    // data gets ValidOfVersion 1 and is passed to LocalizeModule. On success its
                    // group is selected and its view opened.
                    switch (dialog.SelectedModuleType)
                    {
                        case ModuleTypes.Undefined:
                            break;
                        case ModuleTypes.DrawingModule:
                        case ModuleTypes.JacquardElement:
                        // case ModuleTypes.ShapeRoundShape: (other version)
                        // case ModuleTypes.ShapeFreeForm: (other version)
                        // case ModuleTypes.ShapeSplitHole: (other version)
                        // case ModuleTypes.ShapeSplitMove: (other version)
                        // case ModuleTypes.ShapeSplitSplit: (other version)
                        // case ModuleTypes.ShapeSplitMerge: (other version)
                        case ModuleTypes.TechnicModule:
                        // case ModuleTypes.TransferModul: (other version)
                        case ModuleTypes.StartElement:
                            {
                                IModuleData newElem = dialog.ModuleData;
                                newElem.MetaData.ValidOfVersion = 1;
                                newElem = ApplicationService.ModuleService.LocalizeModule(newElem, PatternProjectDataViewModel.ModuleCollectionViewModel.ModuleCollection);
                                if (newElem != null)
                                {
                                    SwitchSelectedGroup(newElem.ModuleType);
                                    ApplicationService.ModuleService.OpenViewForModule(PatternProjectDataViewModel.PatternProjectData, newElem.Key.UnFlaggedKey);
                                }
                            }
                            break;
                        default:
                            break;
                    }

                    break;
                case KnittingElementTypes.ColorArrangement:
                    {
                        // A colour arrangement's name is made unique against the knitting element
                        // names in this list. Its view and the colour arrangement tool window are
                        // then shown.
                        IColorArrangementData colorArrangement = dialog.ColorArrangementData;
                        colorArrangement.MetaData.Name = DetermineNewKnittingElementName(colorArrangement.MetaData.Name);
                        ApplicationService.ColorArrangementService.OpenViewForColorArrangementElement(
                            PatternProjectDataViewModel.PatternProjectData,
                            colorArrangement.Key);
                        ApplicationService.ToolWindowManagerService.ToolWindowCaViewModel.Show();
                    }
                    break;
                case KnittingElementTypes.ModuleArrangement:
                    {
                        // Module arrangements and pattern elements keep the names given in the
                        // dialog. Their views and matching tool windows are opened.
                        IModuleArrangementData modulArrangement = dialog.ModuleArrangementData;
                        ApplicationService.ModuleArrangementService.OpenViewForModuleArrangementElement(
                            PatternProjectDataViewModel.PatternProjectData,
                            modulArrangement.Key);
                        ApplicationService.ToolWindowManagerService.ToolWindowMaViewModel.Show();
                    }
                    break;
                case KnittingElementTypes.PatternElement:
                    {
                        IPatternElementData patternElement = dialog.PatternElementData;
                        ApplicationService.PatternElementService.OpenViewForPatternElement(PatternProjectDataViewModel.PatternProjectData, patternElement.Key);
                        ApplicationService.ToolWindowManagerService.ToolWindowPatternElementViewModel.Show();
                    }
                    break;
            }

            // The handler detaches itself so the dialog's event no longer refers back to this view
            // model, and then the dialog is cleaned up.
            dialog.Closed -= OnNewKnittingElementDialogClosed;
            dialog.Cleanup();
        }

        private void OnNewJacquardModuleDialogClosed(object sender, EventArgs eventArgs)
        {
            var dialog = (INewJacquardModuleDialog)sender;

            // Follows the same steps as the module branch of OnNewKnittingElementDialogClosed:
            // version 1, localize, switch group, open view.
            if (dialog.ExitState == DialogExitState.OK)
            {
                IModuleData newElem = dialog.ModuleData;
                newElem.MetaData.ValidOfVersion = 1;
                newElem = ApplicationService.ModuleService.LocalizeModule(newElem, PatternProjectDataViewModel.ModuleCollectionViewModel.ModuleCollection);
                if (newElem != null)
                {
                    SwitchSelectedGroup(newElem.ModuleType);
                    ApplicationService.ModuleService.OpenViewForModule(PatternProjectDataViewModel.PatternProjectData, newElem.Key.UnFlaggedKey);
                }

                dialog.Closed -= OnNewJacquardModuleDialogClosed;
                dialog.Cleanup();
            }
        }

        private void OnNewLocalKnittingElementCommandExecute()
        {
            INewKnittingElementDialog newKeDialog = DependencyInjectionFactory.GetInstance<INewKnittingElementDialog>();
            // The dialog is preset to a drawing module.
            newKeDialog.InitForLocalUsage(PatternProjectDataViewModel, ModuleTypes.DrawingModule);
            // The Closed handler is attached before DoModal, so it sees the result when the modal
            // dialog closes.
            newKeDialog.Closed += OnNewKnittingElementDialogClosed;
            newKeDialog.DoModal(Application.Current.MainWindow);
        }

        private void OnNewLocalJacquardModuleCommandExecute()
        {
            // Jacquard creation uses its own dialog, which takes no preset module type.
            INewJacquardModuleDialog newJacquardModuleDialog = DependencyInjectionFactory.GetInstance<INewJacquardModuleDialog>();
            newJacquardModuleDialog.InitForLocalUsage(PatternProjectDataViewModel);
            newJacquardModuleDialog.Closed += OnNewJacquardModuleDialogClosed;
            newJacquardModuleDialog.DoModal(Application.Current.MainWindow);
        }

        private bool OnOpenPropertyCommandCanExecute(object param)
        {
            // Enabled while at least one selected element is not open in a raster view. Open ones
            // are skipped when the command executes.
            return KnittingElementItemWrapperViewModelsInPattern.Any(itm => itm.IsSelected)
                   && KnittingElementItemWrapperViewModelsInPattern.Where(itm => itm.IsSelected).Any(itm => !itm.ModuleViewModelBase.IsOpenInRasterView);
        }

        private void OnOpenPropertyCommandExecute()
        {
            // Opens a properties dialog for each selected module that is not open in a raster view
            // and has module data.
            foreach (IModuleLocalViewModel moduleLocalViewModel in KnittingElementItemWrapperViewModelsInPattern.Where(itm => itm.IsSelected && itm.ModuleViewModelBase != null).Select(itm => itm.ModuleViewModelBase).ToList()
                         .Where(itm => !itm.IsOpenInRasterView).ToList())
            {
                IModuleData keData = moduleLocalViewModel.ModuleData;
                if (keData != null)
                {
                    ApplicationService.DialogContainerService.KnittingElementPropertiesDialogService.OpenDialog(keData);
                }
            }
        }

        private bool OnPasteCommandCanExecute(object obj)
        {
            // Checks the same two formats that OnCopyCommandExecute writes.
            return Clipboard.ContainsData("KnittingElement") || Clipboard.ContainsData("KnittingElementCollection");
        }

        private void OnPasteCommandExecute()
        {
            // Failures are collected so that a single error box is shown after the paste, not one
            // per element.
            bool dataCorrupted = false;
            if (Clipboard.ContainsData("KnittingElement"))
            {
                string xmlString = Clipboard.GetData("KnittingElement") as string;
                if (xmlString != null)
                {
                    var ke = YElement.Parse(xmlString);
                    IModuleData moduleData = DependencyInjectionFactory.GetInstance<IModuleData>();
                    // A fresh IModuleData from the factory loads the parsed XML. A false result
                    // marks the clipboard data as corrupted.
                    if (!moduleData.PatternProject.Load(ke))
                    {
                        dataCorrupted = true;
                    }
                    else
                    {
                        // A start element with row range marks is discarded without a message, and
                        // the method returns at once.
                        if (DragDropUtils.IsStartWithRowRangeMarks(moduleData))
                        {
                            moduleData.Cleanup();
                            return;
                        }

                        InsertOrDuplicateOfKnittingElement(moduleData);
                    }
                }
                else
                {
                    dataCorrupted = true;
                }
            }
            else
            {
                // Each string is handled on its own. A failed load marks the data as corrupted but
                // the loop continues. A start with row range marks ends the whole paste at that
                // point, skipping the remaining strings and the error box.
                if (Clipboard.GetData("KnittingElementCollection") is List<string> moduleStringCollection)
                {
                    foreach (string xmlString in moduleStringCollection)
                    {
                        var element = YElement.Parse(xmlString);
                        IModuleData moduleDataCollection = DependencyInjectionFactory.GetInstance<IModuleData>();
                        if (!moduleDataCollection.PatternProject.Load(element))
                        {
                            dataCorrupted = true;
                        }
                        else
                        {
                            if (DragDropUtils.IsStartWithRowRangeMarks(moduleDataCollection))
                            {
                                moduleDataCollection.Cleanup();
                                return;
                            }

                            InsertOrDuplicateOfKnittingElement(moduleDataCollection);
                        }
                    }
                }
                else
                {
                    // Clipboard content that is not a list of strings counts as corrupted.
                    dataCorrupted = true;
                }
            }

            if (dataCorrupted)
            {
                PhxMessageBox.Show(Translation["ComponentControls_MsgBox_ErrorPasteKnittingElement"].ToString(), Translation["Error"].ToString(), MessageBoxButton.OK,
                                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        ///     Check if the command can be executed
        /// </summary>
        /// <param name="obj">
        ///     Command handler
        /// </param>
        /// <returns>
        ///     true if the command can be executed, otherwise false
        /// </returns>
        private bool OnRemoveNotUsedCommandCanExecute(object obj)
        {
            // Only checks that the list is not empty. Whether anything is actually unused is
            // decided on execute.
            return KnittingElementItemWrapperViewModelsInPattern.Count > 0;
        }

        private void OnRemoveNotUsedCommandExecute()
        {
            // A typed group limits removal to that group. The all-elements group, or no group,
            // removes across the project, unless a pattern or group filter is active, in which
            // case the filtered removal runs instead.
            if (SelectedGroup is { IsAllItemsFolder: false })
            {
                RemoveNotUsedInGroup();
            }
            else
            {
                if (IsFilterByGroupActive || IsFilterBySinglePatternActive)
                {
                    RemoveNotUsedItemsUsingFilter();
                    return;
                }

                // Candidates are wrappers whose module is not used. Among them, referenced
                // elements and those open in a raster view are kept.
                List<KnittingElementItemWrapperViewModel> notUsedKeItems =  KnittingElementItemWrapperViewModelsInPattern.Where(itm => !itm.ModuleViewModelBase.IsUsed).ToList();

                using var transactionUnit0 = new TransactionUnit(TransactionId.MainWindow_KnittingElement_DeleteKnittingElement);
                foreach (KnittingElementItemWrapperViewModel itm in notUsedKeItems)
                {
                    if (!itm.GetIsReferenced() && !itm.ModuleViewModelBase.IsOpenInRasterView)
                    {
                        RemoveKnittingElement(itm);
                    }
                }
            }
        }

        private void RemoveNotUsedInGroup()
        {
            // An active filter takes precedence over the group.
            if (IsFilterBySinglePatternActive || IsFilterByGroupActive)
            {
                RemoveNotUsedItemsUsingFilter();
                return;
            }
            // Usage is checked twice, through IsUsed on the view model and through the project's
            // UsedInformation by module key. Both must report unused, and the module must not be
            // open in a raster view.
            var notUsedKeItems = SelectedGroup.KnittingActionFolderViewModel.Elements.OfType<IModuleViewModelBase>().Where(itm => !itm.IsUsed).ToList();

            using (var transactionUnit0 = new TransactionUnit(TransactionId.MainWindow_KnittingElement_DeleteKnittingElement))
            {
                foreach (IModuleViewModelBase itm in notUsedKeItems)
                {
                    if (!itm.IsUsed && PatternProjectDataViewModel.PatternProjectData.UsedInformation.IsModuleUsed(itm.ModuleData.Key) == false && !itm.IsOpenInRasterView)
                    {
                        RemoveKnittingElement(itm);
                    }
                }
            }

            // When the group's folder ends up empty, the selection moves to the last group, which
            // is the all-elements group that InitializeGroups adds last.
            if (!SelectedGroup.KnittingActionFolderViewModel.Elements.Any())
            {
                KnittingElementGroupViewModel lastGroup = KnittingElementGroupItems.Last();
                SelectedGroup = lastGroup;
            }
        }

        private void RemoveNotUsedItemsUsingFilter()
        {
            // Candidates are wrappers shown by both the active filter and the current group. Among
            // them only GetIsReferenced and the raster view check decide; IsUsed is not consulted.
            var itemsToRemove = KnittingElementItemWrapperViewModelsInPattern.Where(x => x.IsVisibleByFilter && x.IsVisible).ToList();

            using var transactionUnit0 = new TransactionUnit(TransactionId.MainWindow_KnittingElement_DeleteKnittingElement);

            foreach (KnittingElementItemWrapperViewModel keItem in itemsToRemove)
            {
                if (!keItem.GetIsReferenced() && !keItem.ModuleViewModelBase.IsOpenInRasterView)
                {
                    RemoveKnittingElement(keItem);
                }
            }
        }
        private void OnSaveCommandExecute(KnittingElementItemWrapperViewModel knittingElement)
        {

            // The file name defaults to the element name made valid for the Windows file system,
            // and the dialog starts in the last save folder.
            IModuleData moduleData = knittingElement.ModuleViewModelBase.ModuleData;
            var dlg = new CommonSaveFileDialog
            {
                Filters = { new CommonFileDialogFilter(TranslationManager.Translation["ComponentControls_CommonSaveFileDialog_KeNavigationBarTextKnittingElement"].ToString(), "*.smf") }, 
                DefaultExtension = ".smf",
                DefaultFileName = moduleData.MetaData.Name.MakeWindowsFileSystemCompatibleFilename(),
                DefaultDirectory = InterProcessData.GetLastDirectory()
            };
            // Schemas are ordered newest first by numeric version. The combo lists them in the
            // same order and starts at index 0, so the newest schema is the default and
            // SelectedIndex indexes schemas directly.
            List<IStorageSchema> schemas = DependencyInjectionFactory.GetInstance<IStorageSchema>().GetPossibleSchemas().OrderBy(d => d.SchemaVersionNumeric).Reverse().ToList();

            var groupBox = new Microsoft.WindowsAPICodePack.Dialogs.Controls.CommonFileDialogGroupBox("grp", Translation["CommonDialogs_FileVersion"].ToString());
            var combo = new Microsoft.WindowsAPICodePack.Dialogs.Controls.CommonFileDialogComboBox("cb1");
            foreach (IStorageSchema schema in schemas)
            {
                // An item shows the version alone, or the version followed by the title in
                // parentheses when the schema has a title.
                combo.Items.Add(string.IsNullOrEmpty(schema.SchemaTitle) ? new Microsoft.WindowsAPICodePack.Dialogs.Controls.CommonFileDialogComboBoxItem(schema.SchemaVersion) : new Microsoft.WindowsAPICodePack.Dialogs.Controls.CommonFileDialogComboBoxItem(schema.SchemaVersion + " (" + schema.SchemaTitle + ")"));
            }

            combo.SelectedIndex = 0;
            groupBox.Items.Add(combo);
            dlg.Controls.Add(groupBox);

            // Open the Save As Dialog if requested
            if (dlg.ShowDialog() == CommonFileDialogResult.Cancel)
            {
                return;
            }
            // Any "*." left over from the filter pattern is removed from the chosen name.
            string fileNameToSave = dlg.FileName.Replace("*.", string.Empty);
            if (fileNameToSave == Path.GetFileNameWithoutExtension(fileNameToSave))
            {
                fileNameToSave += ".smf";
            }

            IStorageSchema schema1 = schemas[combo.SelectedIndex];
            // The file's folder is stored as the last save folder, or an empty string when there
            // is none.
            InterProcessData.SetLastDirectory(Path.GetDirectoryName(fileNameToSave) ?? string.Empty);

            // The exported data receives the file name without extension as its name and the full
            // path as FilePath before it is written with the chosen schema.
            DependencyInjectionFactory.GetInstance<IDelocalizer>().ExportKnittingElement(moduleData, out IModuleData exportData);
            exportData.MetaData.Name = Path.GetFileNameWithoutExtension(fileNameToSave);
            exportData.MetaData.FilePath = fileNameToSave;

            exportData.SaveFile(fileNameToSave, schema1, true);
        }

        private void OnSelectAllCommandExecute()
        {
            // Only wrappers visible in the current group are selected. The others stay as they
            // are.
            KnittingElementItemWrapperViewModelsInPattern.Where(itm => itm.IsVisible).ForEach(itm => itm.IsSelected = true);
        }

        private bool OnShowInKnitExplorerCommandCanExecute(object obj)
        {
            // Enabled for exactly one selected element that comes from the database, or is a local
            // start element passing the start flag test, or has an item with its Id in the
            // repository collection.
            if (KnittingElementItemWrapperViewModelsInPattern.Count(d => d.IsSelected) == 1)
            {
                KnittingElementItemWrapperViewModel selectedKeItem = KnittingElementItemWrapperViewModelsInPattern.FirstOrDefault(d => d.IsSelected);
                if (selectedKeItem != null)
                {
                    if (selectedKeItem.ModuleViewModelBase.ModuleData.MetaData.IsFromDb)
                    {
                        return true;
                    }

                    if (selectedKeItem.ModuleViewModelBase.IsLocalElement && selectedKeItem.ModuleViewModelBase.ModuleType == ModuleTypes.StartElement
                        && selectedKeItem.ModuleViewModelBase.IsDalranixDbStart)
                    {
                        return true;
                    }

                    var knittingElementOnDisk = PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(
                        selectedKeItem.ModuleViewModelBase.ModuleData.Id);

                    return knittingElementOnDisk != null;
                }
            }

            return false;
        }

        private void OnShowInKnitExplorerCommandExecute()
        {
            // Takes the first selected element. A start element whose minimized-start original is
            // found in the repository opens the explorer on that original. Otherwise the element's
            // own Id is selected, but only when the repository collection knows it; if not, the
            // explorer opens with no selection.
            KnittingElementItemWrapperViewModel selectedKeItem = KnittingElementItemWrapperViewModelsInPattern.FirstOrDefault(d => d.IsSelected);
            if (selectedKeItem != null)
            {
                if (selectedKeItem.ModuleViewModelBase.ModuleType == ModuleTypes.StartElement)
                {
                    var result = selectedKeItem?.ModuleViewModelBase?.ModuleRegionHost?.Module as IStartModuleData;
                    if (result != null)
                    {
                        IRepositoryItemBase startOriginal = DependencyInjectionFactory.GetInstance<IRepositoryProvider>().GetItem(result.MinimizedStartOriginalId);
                        if (startOriginal != null)
                        {
                            ProcessStarter.OpenKeExplorer(PatternProjectDataViewModel.PatternProjectData.ProjectKind.ToString());
                            InterProcessData?.SetSelectionInKnitExplorer(startOriginal.ItemId);
                            return;
                        }
                    }
                }

                var knittingElementOnDisk = PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(
                    selectedKeItem.ModuleViewModelBase.ModuleData.Id);
                if (knittingElementOnDisk == null)
                {
                    ProcessStarter.OpenKeExplorer(PatternProjectDataViewModel.PatternProjectData.ProjectKind.ToString());
                    return;
                }

                ProcessStarter.OpenKeExplorer(PatternProjectDataViewModel.PatternProjectData.ProjectKind.ToString());
                InterProcessData?.SetSelectionInKnitExplorer(selectedKeItem.ModuleViewModelBase.ModuleData.Id);
            }
        }

        private void OnShowTooltipPreviewCommandExecute()
        {
            // Toggles the flag. The setter saves the new value and refreshes IsToolTipVisible.
            ShowTooltipPreview = !ShowTooltipPreview;
        }

        private void OnShowToolTipCommandExecute()
        {
            ShowNameInToolTip = !ShowNameInToolTip;
        }

        private void OnShowKnittingElementFabricThumbnailCommandExecute()
        {
            // Flips a general option on GeneralOptionViewModel rather than a setting kept by this
            // list.
            GeneralOptionViewModel.ShowKnittingElementFabricThumbnail = !GeneralOptionViewModel.ShowKnittingElementFabricThumbnail;
        }

        private bool OnShowUsagesCommandCanExecute(KnittingElementItemWrapperViewModel knittingElementItem)
        {
            // Enabled only for a given wrapper whose module is referenced.
            return knittingElementItem != null && knittingElementItem.ModuleViewModelBase.IsReferenced;
        }

        private void OnShowUsagesCommandExecute(KnittingElementItemWrapperViewModel parameter)
        {
            // The dialog receives one entry: a header built from the element's name and colour,
            // paired with the references that UsedInformationViewModel finds for it.
            var dialogParameter = new UsedInformationDialogHelper
            {
                Description = parameter.Name,
                IndicatorColor = parameter.ModuleViewModelBase.DataColor.Color,
                IconResource = "Module16"
            };
            IEnumerable<IRepositoryBindingBase> data = PatternProjectDataViewModel.StatusViewModel.UsedInformationViewModel.GetUsedReferences(parameter.ModuleViewModelBase);
            var dictionaryData = new Dictionary<UsedInformationDialogHelper, IEnumerable<IRepositoryBindingBase>>
            {
                { dialogParameter, data }
            };

            IUsedInformationDialog usedInformationDialog = DependencyInjectionFactory.GetInstance<IUsedInformationDialog>();
            usedInformationDialog.Init(dictionaryData);
            usedInformationDialog.DoModal(Application.Current.MainWindow);
        }

        private bool OnStartRenameCommandCanExecute(KnittingElementItemWrapperViewModel knittingElementItemWrapperViewModel)
        {
            // Checked per item: a null wrapper, or one whose CanBeRenamed is false, cannot be
            // renamed.
            return knittingElementItemWrapperViewModel != null && knittingElementItemWrapperViewModel.CanBeRenamed;
        }

        private void OnStartRenameCommandExecute(KnittingElementItemWrapperViewModel knittingElementItemWrapperViewModel)
        {
            // The renaming mode matches the layout in use. ResetGlobalStatus and the delete checks
            // look at both modes.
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

        private bool OnUpdateCommandCanExecute(object o)
        {
            // Enabled when any selected element is out of date.
            return KnittingElementItemWrapperViewModelsInPattern.Any(itm => itm.IsSelected && itm.IsOutOfDate);
        }

        private void OnUpdateCommandExecute()
        {
            string keName = string.Empty;
            // Updates run inside one TransactionUnit. The first failed UpdateModule stops the loop
            // and its element name is kept, and the error box appears only after the unit is
            // disposed.
            using (var transactionUnit0 = new TransactionUnit(TransactionId.MainWindow_KnittingElement_Modify))
            {
                foreach (KnittingElementItemWrapperViewModel itm in KnittingElementItemWrapperViewModelsInPattern.Where(itm => itm.IsSelected && itm.IsOutOfDate).ToList())
                {
                    if (!ApplicationService.ModuleService.UpdateModule(itm.ModuleViewModelBase.ModuleData, PatternProjectDataViewModel))
                    {
                        keName = itm.ModuleViewModelBase.Name;
                        break;
                    }
                }
            }

            if (!string.IsNullOrEmpty(keName))
            {
                string caption = Translation["MsgBox_KeUpdate_Title"].ToString();
                string msgText = Translation["MsgBox_KeUpdate_ErrorText"].ToString();
                // The name of the element that failed is formatted into the translated error text.
                PhxMessageBox.Show(string.Format(msgText, keName), caption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void OpenKnittingElement()
        {
            bool onOpenViewInvoked = false;

            // Any open properties dialog for each selected element is closed before that element
            // is opened.
            foreach (IModuleViewModelBase knittingElementItemViewModel in KnittingElementItemWrapperViewModelsInPattern.Where(itm => itm.IsSelected).Select(itm => itm.ModuleViewModelBase))
            {
                IModuleData keData = knittingElementItemViewModel.ModuleData;
                ApplicationService.DialogContainerService.KnittingElementPropertiesDialogService.CloseDialog(keData);
                // A local knitting element that comes from the database is opened in a new
                // application process, started with the ShowKnittingElement option and its Id.
                // Everything else opens a document view in this process.
                if (knittingElementItemViewModel.ModuleData.MetaData.IsFromDb && knittingElementItemViewModel.KnittingActionKind == KnittingActionKind.LocalKnittingElement)
                {
                    ProcessStarter.StartPhxApp($"-{StartOptions.ShowKnittingElement}:{knittingElementItemViewModel.ModuleData.Id}");
                    onOpenViewInvoked = true;
                }
                else
                {
                    IDocumentWindowViewModelBase viewModel = ApplicationService.ModuleService.OpenViewForModule(PatternProjectDataViewModel.PatternProjectData, knittingElementItemViewModel.ModuleData.Key.UnFlaggedKey);
                    // The |= keeps the flag set once any view has opened.
                    onOpenViewInvoked |= viewModel != null;
                }
            }

            // The global status is reset only when something was actually opened.
            if (onOpenViewInvoked)
            {
                ResetGlobalStatus();
            }
        }

        /// <summary>
        /// Removes the module from the project and closes its open views, then drops each global
        /// status attribute that still points at it. For example, deleting the element held by the
        /// Jacquard attribute removes that attribute but keeps a KnittingElement attribute that
        /// belongs to another element.
        /// </summary>
        private void RemoveKnittingElement(KnittingElementItemWrapperViewModel item)
        {
            PatternProjectDataViewModel.PatternProjectData.ModuleCollection.RemoveModule(item.ModuleViewModelBase.ModuleData);
            ApplicationService.ViewManagerService?.CloseAllActiveViews(item.ModuleViewModelBase.ModuleData.StateData);

            // Global status aufheben
            if (GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.KnittingElement, out object knittingElement))
            {
                if (knittingElement is IDrawingAttributeKnittingElement ke && ke.ModuleRegionHost.Id == item.ModuleViewModelBase.ModuleData.Id)
                {
                    GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKind.KnittingElement);
                }
            }

            if (GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.Jacquard, out IDrawingAttributeJacquard jacquard))
            {
                if (jacquard.ModuleRegionHost.Id == item.ModuleViewModelBase.ModuleData.Id)
                {
                    GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKind.Jacquard);
                }
            }

            // The MA attribute is removed whenever it holds an IControlDataMa, whichever element
            // is being deleted.
            if (GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.MA, out object controlData))
            {
                if (controlData is IControlDataMa)
                {
                    GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKind.MA);
                }
            }

            if (GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.ShapeAttribute, out object form))
            {
                if (form is IDrawingAttributeFormNeedleData ke)
                {
                    if (ke.ModuleRegionHost?.Id == item.ModuleViewModelBase.ModuleData?.Id)
                    {
                        GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKind.ShapeAttribute);
                    }
                }
            }
        }

        /// <summary>
        /// Performs the same steps as the wrapper overload, keyed on a module view model.
        /// RemoveNotUsedInGroup uses it because it works on folder elements rather than wrappers,
        /// so a change to one overload belongs in the other too.
        /// </summary>
        private void RemoveKnittingElement(IModuleViewModelBase item)
        {
            PatternProjectDataViewModel.PatternProjectData.ModuleCollection.RemoveModule(item.ModuleData);
            ApplicationService.ViewManagerService?.CloseAllActiveViews(item.ModuleData.StateData);

            // Global status aufheben
            if (GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.KnittingElement, out object knittingElement))
            {
                if (knittingElement is IDrawingAttributeKnittingElement ke && ke.ModuleRegionHost.Id == item.ModuleData.Id)
                {
                    GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKind.KnittingElement);
                }
            }

            if (GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.Jacquard, out IDrawingAttributeJacquard jacquard))
            {
                if (jacquard.ModuleRegionHost.Id == item.ModuleData.Id)
                {
                    GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKind.Jacquard);
                }
            }

            if (GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.MA, out object controlData))
            {
                if (controlData is IControlDataMa)
                {
                    GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKind.MA);
                }
            }

            if (GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.ShapeAttribute, out object form))
            {
                if (form is IDrawingAttributeFormNeedleData ke)
                {
                    if (ke.ModuleRegionHost?.Id == item.ModuleData?.Id)
                    {
                        GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKind.ShapeAttribute);
                    }
                }
            }
        }

        private void SetupSortDescriptionForGroups()
        {
            // Stays null and only gives Property.NameOf a typed expression from which to take
            // SortIndex.
            KnittingElementGroupViewModel dummyGroupItem = null;
            KnittingElementGroupView.SortDescriptions.Add(new SortDescription
                (Property.NameOf(() => dummyGroupItem.SortIndex), ListSortDirection.Ascending));

            // With live sorting, a change to a group's SortIndex reorders the dropdown without a
            // refresh.
            if (KnittingElementGroupView.CanChangeLiveSorting)
            {
                KnittingElementGroupView.LiveSortingProperties.Add(Property.NameOf(() => dummyGroupItem.SortIndex));
                KnittingElementGroupView.IsLiveSorting = true;
            }
        }

        private void OnMultipleRenamingCommandExecute()
        {
            IMultipleRenamingDialog keMultipleRenamingDialog = DependencyInjectionFactory.GetInstance<IMultipleRenamingDialog>();
            // The dialog receives the selection as a fresh list built at this call.
            keMultipleRenamingDialog.Init(SelectedItems);
            keMultipleRenamingDialog.DoModal(Application.Current.MainWindow);
        }

        /// <summary>
        ///     The collection of the Knitting element groups for the navigation
        /// </summary>
        public ObservableCollection<KnittingElementGroupViewModel> KnittingElementGroupItems { get; } = new ObservableCollection<KnittingElementGroupViewModel>();

        /// <summary>
        ///     The collection of all knitting elements in the pattern project
        /// </summary>
        public ObservableCollection<KnittingElementItemWrapperViewModel> KnittingElementItemWrapperViewModelsInPattern { get; } = new ObservableCollection<KnittingElementItemWrapperViewModel>();

        /// <summary>
        ///     The collection view of for the dropdown list in the navigation bar
        /// </summary>
        public ListCollectionView KnittingElementGroupView { get; }

        /// <summary>
        ///     The collection view of the knittingelements in the pattern project
        /// </summary>
        public sealed override ListCollectionView KnittingElementListCollectionView { get; }

        #endregion
    }
}
