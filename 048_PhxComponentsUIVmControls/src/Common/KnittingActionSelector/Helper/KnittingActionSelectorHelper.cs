/*
 * Backs a selector list of knitting actions: it fills one sorted, filtered list with fixed entries
 * (empty, default, change directory), a not-found entry, folder headers, and the needle actions,
 * knitting elements, pattern elements and color arrangements of one repository folder plus the
 * local folders. KeyOrId holds the selection; setting it can move FolderId, and
 * UpdateKnittingActions then rebuilds the list and refreshes the default entry, the selected item
 * and visibility. Collection-changed handlers on the local folders and the current folder keep the
 * list current, either per item or by a full rebuild. Drops and the change-directory dialog end in
 * SetKeyOrId or SetKeyOrIdAfterDrop, and the latter raises SelectedKnittingElementChanged. List
 * changes are guarded by one lock that is also registered with WPF collection synchronization, and
 * Cleanup removes every subscription the constructor made.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using GongSolutions.Wpf.DragDrop;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Business.DataObject.ExtensionMethods;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using static Phx.Components.Data.PatternData.FileReport;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Helpers.Disposer.Helpers;
using Phx.Components.UI.Dialogs;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Common.KnittingElementSelector;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.DragDrop;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;
using Phx.Components.ViewModelFactory.StaticRepositories.KnittingElementSubTypes;
using Phx.Components.ViewModelFactory.StaticRepositories.ModuleTypes;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper
{
    /// <summary>
    ///     A helper class to use the <see cref="KnittingActionSelectorViewModel" /> usercontrol.
    ///     Create an instance of this class and pass it to the
    ///     <see cref="KnittingActionSelectorViewModel.Helper" />
    ///     within the xaml file
    /// </summary>
    public class KnittingActionSelectorHelper : ViewModelBase, IDropKnittingActionHandler
    {
        #region Private Fields

        /// <summary>
        /// Null leaves each knitting element item with its own setting; a value is pushed into each
        /// knitting element item when AddKnittingElement creates it, so changing it does not touch
        /// items already in the list.
        /// </summary>
        private bool? canSelectKnittingTechnologyForced;

        /// <summary>
        /// Starts as a fixed Id; the setter below stores a new value without raising a property
        /// change.
        /// </summary>
        private UnionKeKeyOrId changeDirectoryKeyOrId = new UnionKeKeyOrId(Guid.Parse("10000000-0000-0000-0000-000000000000"));

        /// <summary>
        /// Holds the knitting element or needle action default; the DefaultKeyOrId setter resets
        /// defaultPattternElementKeyOrId, so only one of the two defaults is set at a time.
        /// </summary>
        private UnionKeKeyOrId defaultKeyOrId;

        /// <summary>
        /// The pattern element default; the setter of DefaultPatternElementKeyOrId resets
        /// defaultKeyOrId, the counterpart of the field above.
        /// </summary>
        private UnionKeKeyOrId defaultPattternElementKeyOrId;

        private string? emptyEntryTextResource;

        /// <summary>
        /// Set while the change-directory dialog is shown, so a second request during the modal
        /// DoModal call does not open another dialog.
        /// </summary>
        private bool isDialogOpened;

        /// <summary>
        /// Backing list of KnittingActionView; its display order comes from the view's CustomSort,
        /// not from the order in which items are added.
        /// </summary>
        [NotNull]
        private readonly ObservableCollection<KnittingActionSelectionItemViewModel> knittingActionItems = new ObservableCollection<KnittingActionSelectionItemViewModel>();

        /// <summary>
        /// The same object is registered with BindingOperations in the constructor, so WPF reads
        /// the list under this lock while the rebuild and the Add and Remove paths hold it.
        /// </summary>
        private readonly object knittingElementItemsLockObject = new object();

        private bool showDefaultEntry;

        private bool showEmptyEntry;

        private bool showOnlyLocalKnittingElements;

        /// <summary>
        /// Holds the subscribers of SelectedKnittingElementChanged;
        /// ClearSelectedKnittingElementChangedEventHandlers empties it.
        /// </summary>
        private readonly UiWeakEvent selectedKnittingElementChangedUiWeakEvent = new UiWeakEvent();

        /// <summary>
        /// Starts with every ModuleSubTypes value, so IsAllowedSubTypesAllTypes is true until the
        /// setter gets a smaller list.
        /// </summary>
        private IList<ModuleSubTypes> allowedKnittingElementSubTypes = Enum.GetValues(typeof(ModuleSubTypes)).Cast<ModuleSubTypes>().ToList();

        /// <summary>
        /// Starts with every ModuleTypes value, Undefined included, which also lets a needle action
        /// dropped from the repository be selected in DropElements.
        /// </summary>
        private IList<ModuleTypes> allowedKnittingElementTypes = Enum.GetValues(typeof(ModuleTypes)).Cast<ModuleTypes>().ToList();

        /// <summary>
        /// Null until AllowedKnittingElementSubTypes is first assigned; then empty when all
        /// subtypes are allowed, otherwise the matching subtype view models.
        /// </summary>
        private IEnumerable<IModuleSubTypesItemViewModel>? allowedModuleSubTypeViewModels;

        private IEnumerable<IModuleTypesItemViewModel>? allowedKnittingElementTypeViewModels;

        /// <summary>
        /// The repository folder whose elements are listed; its setter moves the element and
        /// property subscriptions from the old folder to the new one.
        /// </summary>
        private IKnittingActionFolderViewModel? currentFolder;

        /// <summary>
        /// When no folder in RepositoryCollectionViewModel.Folders has this Id,
        /// UpdateKnittingActions falls back to the folder of the selected or default element.
        /// </summary>
        private Guid folderId = Guid.Empty;

        /// <summary>
        /// Together with isColorArrangementSelected, tells which kind of element a Key selection
        /// refers to; the KeyOrId setter, SelectedKnittingAction and the dialog read both flags.
        /// </summary>
        private bool isPatternElementSelected;

        private bool isColorArrangementSelected;

        /// <summary>
        /// The current selection; null means nothing is selected. SelectedKnittingAction and the Id
        /// handler write this field directly to avoid the folder switching and rebuild done by the
        /// KeyOrId setter.
        /// </summary>
        private UnionKeKeyOrId? keyOrId;

        private bool showColorArrangements = false;

        private bool showLocalElements;

        private bool showPatternElements = false;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="KnittingActionSelectorHelper" /> class.
        /// </summary>
        /// <param name="patternProjectDataViewModel">The pattern project data view model.</param>
        public KnittingActionSelectorHelper([NotNull] IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            // Registered before the ListCollectionView is created, so the view reads the
            // collection and its change notifications under knittingElementItemsLockObject.
            BindingOperations.EnableCollectionSynchronization(knittingActionItems, knittingElementItemsLockObject);

            // The comparer decides the order in the view, so fixed entries, headers and elements
            // need no particular insertion order in UpdateKnittingActions.
            KnittingActionView = new ListCollectionView(knittingActionItems)
            {
                CustomSort = new Common.SearchAndReplace.Common.Comparer.KnittingElementCustomComparer()
            };

            // KnittingElementFilter decides membership from each item's IsVisible, plus IsUsed for
            // local knitting elements when DoFilterLocalKnittingElementsByUsed is set.
            KnittingActionView.Filter = KnittingElementFilter;
            // With live filtering on IsVisible, an item that changes its IsVisible is shown or
            // hidden at once, without a Refresh of the whole view.
            if (KnittingActionView.CanChangeLiveFiltering)
            {
                KnittingActionSelectionItemViewModel? dummyItem = null;
                // dummyItem stays null; the lambda only gives the expression a typed target from
                // which the IsVisible name is taken.
                KnittingActionView.LiveFilteringProperties.Add(Property.NameOf(() => (dummyItem!).IsVisible));
                KnittingActionView.IsLiveFiltering = true;
            }

            PatternProjectDataViewModel = patternProjectDataViewModel;

            RepositoryCollectionViewModel = PatternProjectDataViewModel.RepositoryCollectionViewModel;

            // The constructor subscriptions are removed again in Cleanup, in the same pairs.
            RepositoryCollectionViewModel.KnittingElementTypeChanged += OnKnittingElementTypeChanged;

            LocalFolder.Elements.AddCollectionChanged(OnLocalKnittingElementsChanged);

            // The pattern element collection can be null; then no pattern element changes are
            // tracked and Cleanup's matching removal is skipped as well.
            PatternProjectDataViewModel.PatternElementCollectionViewModel?.Collection.AddCollectionChanged(OnLocalPatternElementChanged);

            LocalFolderColorArrangement.Elements.AddCollectionChanged(OnLocalColorArrangementChanged);

            // Runs after the subscriptions while the item list is still empty, so the
            // ShowEmptyEntry and ShowDefaultEntry setters only store the value and notify; they
            // add or remove no entries.
            SetDefaultConfiguration();
        }

        #endregion Public Constructors

        #region Public Properties

        public UnionKeKeyOrId ChangeDirectoryKeyOrId
        {
            get => changeDirectoryKeyOrId;
            // Stores the value without raising a property change.
            set
            {
                if (ChangeDirectoryKeyOrId != value)
                {
                    changeDirectoryKeyOrId = value;
                }
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether the <see cref="DataModelEx.KeyOrId" /> should updated after the
        ///     <see cref="DataModelEx.DefaultKeyOrId" /> changed.
        /// </summary>
        public bool SetDefaultVariant { get; set; }

        public KnittingTechnology DefaultKnittingTechnology { get; set; }

        public MirrorKind DefaultMirrorKind { get; set; }

        /// <summary>
        /// Changing this only notifies; pattern elements from the project are listed or left out on
        /// the next UpdateKnittingActions.
        /// </summary>
        public bool ShowPatternElements
        {
            get => showPatternElements;
            set
            {
                if (ShowPatternElements != value)
                {
                    showPatternElements = value;
                    OnAutoPropertyChanged(nameof(ShowPatternElements));
                }
            }
        }

        /// <summary>
        /// When false, dropped elements are selected by their repository Id instead of being
        /// localized, and file drops are refused in DropElements.
        /// </summary>
        public bool CanLocalizeElements { get; set; }

        public bool SupportDrop { get; set; }

        /// <summary>
        /// Stored and announced only; UpdateKnittingActions adds the local folders whatever this
        /// says, and the dialog is always opened with local elements hidden.
        /// </summary>
        public bool ShowLocalElements
        {
            get => showLocalElements;
            set
            {
                if (ShowLocalElements != value)
                {
                    showLocalElements = value;
                    OnAutoPropertyChanged(nameof(ShowLocalElements));
                }
            }
        }

        /// <summary>
        /// Like ShowPatternElements, only the next rebuild reads this to add the project's color
        /// arrangements.
        /// </summary>
        public bool ShowColorArrangements
        {
            get => showColorArrangements;
            set
            {
                if (ShowColorArrangements != value)
                {
                    showColorArrangements = value;

                    OnAutoPropertyChanged(nameof(ShowColorArrangements));
                }
            }
        }

        public IList<ModuleSubTypes> AllowedKnittingElementSubTypes
        {
            get => allowedKnittingElementSubTypes;
            // Assigning a new list first lets every item recompute its visibility, then rebuilds
            // the subtype view models shown to the user.
            set
            {
                allowedKnittingElementSubTypes = value;
                UpdateVisibility();
                // An empty sequence means no restriction to show. The Where is deferred, so it
                // filters against the list held here each time it is enumerated.
                AllowedModuleSubTypeViewModels = IsAllowedSubTypesAllTypes()
                    ? Enumerable.Empty<IModuleSubTypesItemViewModel>()
                    : ViewModel.Factory.GetModuleSubTypesViewModel().Items.Where(itm => AllowedKnittingElementSubTypes.Contains(itm.Value));
            }
        }

        public IList<ModuleTypes> AllowedKnittingElementTypes
        {
            get => allowedKnittingElementTypes;
            // As for the subtypes, visibility is refreshed before the type view models are
            // rebuilt.
            set
            {
                allowedKnittingElementTypes = value;
                UpdateVisibility();
                if (IsAllowedTypesAllTypes())
                {
                    // This branch writes the field directly, so no property change is raised,
                    // unlike the else branch, which goes through the private setter.
                    allowedKnittingElementTypeViewModels = Enumerable.Empty<IModuleTypesItemViewModel>();
                }
                else
                {
                    // Undefined is dropped before matching, so it never shows as a type view model
                    // even when it is in the allowed list.
                    IEnumerable<ModuleTypes> knittingElementTypes = AllowedKnittingElementTypes.Where(itm => itm != ModuleTypes.Undefined);
                    AllowedKnittingElementTypeViewModels = ViewModel.Factory.GetModuleTypesViewModel().Items.Where(itm => knittingElementTypes.Contains(itm.Value));
                }
            }
        }

        public bool ShowChangeDirectoryEntry { get; set; }

        public bool ShowDataBaseFolder { get; set; } = true;

        public bool ShowDefaultEntry
        {
            get => showDefaultEntry;
            set
            {
                if (ShowDefaultEntry != value)
                {
                    showDefaultEntry = value;
                    OnAutoPropertyChanged(nameof(ShowDefaultEntry));
                    // Before the first rebuild the list is empty and only the flag is stored. A
                    // rebuild adds a default item whatever this flag says, so the flag only
                    // matters for the list currently shown.
                    if (knittingActionItems.Any())
                    {
                        KnittingActionSelectionItemViewModel? defaultItem = knittingActionItems.FirstOrDefault(itm => itm.Type == KnittingActionSelectionItemType.Default);
                        if (value)
                        {
                            if (defaultItem == null)
                            {
                                // CreateDefaultItem fills the new item from DefaultKeyOrId at
                                // once.
                                knittingActionItems.Add(CreateDefaultItem());
                            }
                        }
                        else
                        {
                            if (defaultItem != null)
                            {
                                knittingActionItems.Remove(defaultItem);
                            }
                        }
                    }
                }
            }
        }

        public bool ShowEmptyEntry
        {
            get => showEmptyEntry;
            set
            {
                // Compares against the field; the getter reads the same value.
                if (showEmptyEntry != value)
                {
                    showEmptyEntry = value;
                    OnAutoPropertyChanged(nameof(ShowEmptyEntry));
                    if (knittingActionItems.Any())
                    {
                        // Visibility is refreshed before the empty entry is added or removed, so
                        // the other items already reflect the new flag.
                        UpdateVisibility();
                        KnittingActionSelectionItemViewModel? emptyItem = knittingActionItems.FirstOrDefault(itm => itm.Type == KnittingActionSelectionItemType.Empty);
                        if (value)
                        {
                            if (emptyItem == null)
                            {
                                knittingActionItems.Add(CreateEmptyItem());
                            }
                        }
                        else
                        {
                            if (emptyItem != null)
                            {
                                knittingActionItems.Remove(emptyItem);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True hides the current folder's header and elements in the rebuild; only the local
        /// folders and project items stay.
        /// </summary>
        public bool ShowOnlyLocalKnittingElements
        {
            get => showOnlyLocalKnittingElements;
            set
            {
                if (showOnlyLocalKnittingElements != value)
                {
                    showOnlyLocalKnittingElements = value;
                    // Rebuilds before announcing the change, so listeners read the new list.
                    UpdateKnittingActions();
                    OnAutoPropertyChanged(nameof(ShowOnlyLocalKnittingElements));
                }
            }
        }

        /// <summary>
        /// Passed to the dialog as its visible root; Guid.Empty skips both that and the replacement
        /// of an empty-entry key in ShowChangeDirectoryDialog.
        /// </summary>
        public Guid ChangeDirectoryVisibleRootId { get; set; } = ConstantId.RootId;

        public IEnumerable<IModuleTypesItemViewModel>? AllowedKnittingElementTypeViewModels
        {
            get => allowedKnittingElementTypeViewModels;
            private set
            {
                // Equals on sequences compares references, so each newly built Where counts as a
                // change and is announced.
                if (Equals(value, allowedKnittingElementTypeViewModels))
                {
                    return;
                }

                allowedKnittingElementTypeViewModels = value;
                OnAutoPropertyChanged(nameof(AllowedKnittingElementTypeViewModels));
            }
        }

        public IEnumerable<IModuleSubTypesItemViewModel>? AllowedModuleSubTypeViewModels
        {
            get => allowedModuleSubTypeViewModels;
            private set
            {
                // Same reference comparison as AllowedKnittingElementTypeViewModels; a new query
                // is always announced.
                if (Equals(value, allowedModuleSubTypeViewModels))
                {
                    return;
                }

                allowedModuleSubTypeViewModels = value;
                OnPropertyChanged(() => AllowedModuleSubTypeViewModels);
            }
        }

        /// <summary>
        ///     Gets or sets the element that should show as default entry.
        /// </summary>
        /// <value>
        ///     The default value.
        /// </value>
        public UnionKeKeyOrId DefaultKeyOrId
        {
            get => defaultKeyOrId;
            set
            {
                // A changed value clears the pattern element default and rebuilds the default
                // entry's inner item through UpdateDefault.
                if (DefaultKeyOrId != value)
                {
                    defaultKeyOrId = value;
                    defaultPattternElementKeyOrId = default;
                    UpdateDefault();
                }
            }
        }

        /// <summary>
        ///     Gets or sets the element that should show as default entry.
        /// </summary>
        /// <value>
        ///     The default value.
        /// </value>
        public UnionKeKeyOrId DefaultPatternElementKeyOrId
        {
            get => defaultPattternElementKeyOrId;
            set
            {
                // A changed value clears the knitting element default before
                // UpdateDefaultPatternElement fills the default entry with the pattern element.
                if (DefaultPatternElementKeyOrId != value)
                {
                    defaultPattternElementKeyOrId = value;
                    defaultKeyOrId = default;
                    UpdateDefaultPatternElement();
                }
            }
        }

        /// <summary>
        /// The value stored as the selection when the user picks the default entry; DefaultKeyOrId
        /// only decides what that entry shows.
        /// </summary>
        public UnionKeKeyOrId? DefaultKeyOrIdValue { get; set; }

        /// <summary>
        ///     Gets or sets the KeyOrId which is showed on the empty entry,
        ///     If set a <see cref="KnittingActionSelectionItemType.Default" /> is created.
        /// </summary>
        /// <value>
        ///     The default KeyOrId if empty.
        /// </value>
        public UnionKeKeyOrId? EmptyEntryKeyOrId { get; set; }

        /// <summary>
        ///     Gets or sets the empty entry text resource.
        /// </summary>
        /// <value>
        ///     The empty entry text resource.
        /// </value>
        public string? EmptyEntryTextResource
        {
            get => emptyEntryTextResource;
            set
            {
                // Only an empty item already in the list is asked to update its text here.
                if (emptyEntryTextResource != value)
                {
                    emptyEntryTextResource = value;
                    OnAutoPropertyChanged(nameof(EmptyEntryTextResource));
                    if (knittingActionItems.Any())
                    {
                        EmptySelectionItemViewModel? emptyItem = knittingActionItems.FirstOrDefault(itm => itm.Type == KnittingActionSelectionItemType.Empty) as EmptySelectionItemViewModel;
                        emptyItem?.UpdateText();
                    }
                }
            }
        }

        /// <summary>
        /// Forwarded to the change-directory dialog; nothing else in this class reads it.
        /// </summary>
        public bool IsAutomaticAllowed { get; set; }

        /// <summary>
        /// When true, KnittingElementFilter also hides local knitting elements whose IsUsed is
        /// false. The setter does not refresh the view; the next Refresh or live filter pass
        /// applies it.
        /// </summary>
        public bool DoFilterLocalKnittingElementsByUsed { get; set; }

        #endregion Public Properties

        #region Internal Methods

        /// <summary>
        /// True when each ModuleSubTypes value is in the allowed list; duplicates and order do not
        /// matter. For values A and B, the list {B, A, B} gives true and {A} gives false.
        /// </summary>
        internal bool IsAllowedSubTypesAllTypes()
        {
            return Enum.GetValues(typeof(ModuleSubTypes)).Cast<ModuleSubTypes>().ToList().All(itm => AllowedKnittingElementSubTypes.Contains(itm));
        }

        /// <summary>
        /// Same test for ModuleTypes, so removing Undefined alone already makes this false.
        /// </summary>
        internal bool IsAllowedTypesAllTypes()
        {
            return Enum.GetValues(typeof(ModuleTypes)).Cast<ModuleTypes>().ToList().All(itm => AllowedKnittingElementTypes.Contains(itm));
        }

        #endregion Internal Methods

        #region Private Methods

        /// <summary>
        /// Called once by the constructor; the list is still empty, so no setter here adds or
        /// removes entries.
        /// </summary>
        private void SetDefaultConfiguration()
        {
            IsAutomaticAllowed = true;
            ShowChangeDirectoryEntry = false;
            ShowEmptyEntry = true;
            ShowLocalElements = true;
            ShowPatternElements = false;
            ShowColorArrangements = false;
            EmptyEntryTextResource = string.Empty;
            EmptyEntryKeyOrId = new UnionKeKeyOrId(Guid.Empty);
            DoFilterLocalKnittingElementsByUsed = false;
            SetDefaultVariant = false;
            CanLocalizeElements = true;
            SupportDrop = true;
        }

        #endregion Private Methods

        #region Public Properties

        /// <summary>
        /// Only knitting element items created after a change receive the new value, through
        /// AddKnittingElement.
        /// </summary>
        public bool? CanSelectKnittingTechnologyForced
        {
            get => canSelectKnittingTechnologyForced;
            set
            {
                if (canSelectKnittingTechnologyForced != value)
                {
                    canSelectKnittingTechnologyForced = value;
                    OnAutoPropertyChanged(nameof(CanSelectKnittingTechnologyForced));
                }
            }
        }

        public bool IsPatternElementSelected { get => isPatternElementSelected; }

        public bool IsColorArrangementSelected { get => isColorArrangementSelected; }

        /// <summary>
        /// Carries the selection as text plus three flags: whether a selection exists, and the
        /// pattern element and color arrangement markers.
        /// </summary>
        public Tuple<string, bool, bool, bool> CopyPasteWrapper
        {
            get
            {
                // Without a selection Item1 is empty and Item2 false; the setter treats Item2
                // false as a cleared selection.
                if (KeyOrId.HasValue)
                {
                    return new Tuple<string, bool, bool, bool>(KeyOrId.Value.ToString(), true, isPatternElementSelected, isColorArrangementSelected);
                }

                return new Tuple<string, bool, bool, bool>(string.Empty, false, isPatternElementSelected, isColorArrangementSelected);
            }
            set
            {
                // Both branches go through the KeyOrId setter, so folder switching and rebuilds
                // happen as for any other selection.
                if (value.Item2)
                {
                    UnionKeKeyOrId parsedKeyOrId = UnionKeKeyOrId.Parse(value.Item1);
                    // An Id selection keeps the current pattern element and color arrangement
                    // flags. Only a Key selection takes them from the copied tuple.
                    if (parsedKeyOrId.IsId)
                    {
                        KeyOrId = parsedKeyOrId;
                    }
                    else
                    {
                        isPatternElementSelected = value.Item3;
                        isColorArrangementSelected = value.Item4;

                        KeyOrId = parsedKeyOrId;
                    }
                }
                else
                {
                    KeyOrId = null;
                }

                // Raised even when the pasted value equals the current selection.
                OnSelectedKnittingElementChanged();
            }
        }

        #endregion Public Properties

        #region Private Properties

        public IKnittingActionFolderViewModel? CurrentFolder
        {
            get => currentFolder;
            // The old folder's handlers are removed before the field changes, so element changes
            // in a folder that is no longer listed do not rebuild the list. Cleanup sets this to
            // null to detach both handlers.
            private set
            {
                if (CurrentFolder != value)
                {
                    if (currentFolder != null)
                    {
                        currentFolder.FolderPropertiesChanged -= OnFolderPropertiesChanged;
                    }

                    currentFolder?.Elements.RemoveCollectionChanged(OnCurrentFolderElementsChanged);
                    currentFolder = value;
                    currentFolder?.Elements.AddCollectionChanged(OnCurrentFolderElementsChanged);
                    if (currentFolder != null)
                    {
                        currentFolder.FolderPropertiesChanged += OnFolderPropertiesChanged;
                    }
                }
            }
        }

        public Guid FolderId
        {
            get => folderId;
            set
            {
                // Each change rebuilds the list for the new folder. The KeyOrId setter can set
                // this before it stores the new selection, so that rebuild still sees the previous
                // keyOrId.
                if (FolderId != value)
                {
                    folderId = value;
                    UpdateKnittingActions();
                }
            }
        }

        /// <summary>
        /// Sets the id or key of the knitting element
        /// Used by drag and drop
        /// </summary>
        public void SetKeyOrId(UnionKeKeyOrId? keKeyOrId = null, bool isPatternElement = false, bool isColorArrangement = false)
        {
            // The flags are set before KeyOrId because the KeyOrId setter reads them to choose the
            // pattern element or color arrangement lookup. No SelectedKnittingElementChanged is
            // raised here; ShowChangeDirectoryDialog raises it after calling this.
            isPatternElementSelected = isPatternElement;
            isColorArrangementSelected = isColorArrangement;
            KeyOrId = keKeyOrId;
        }

        internal void UpdateAfterKnittingElementContentExchange()
        {
            // Recomputes enabled state and visibility of the listed items without rebuilding the
            // list.
            UpdateSelectAbleKnittingElements();
            UpdateVisibility();
        }

        /// <summary>
        /// Sets the id or key of the knitting element
        /// </summary>
        public void SetKeyOrIdAfterDrop(UnionKeKeyOrId keKeyOrId, bool isPatternElement = false, bool isColorArrangement = false)
        {
            // Unlike SetKeyOrId, this also raises SelectedKnittingElementChanged, even when the
            // key equals the current selection.
            isPatternElementSelected = isPatternElement;
            isColorArrangementSelected = isColorArrangement;
            KeyOrId = keKeyOrId;
            OnSelectedKnittingElementChanged();
        }

        /// <summary>
        /// Sets the id or key of the references pattern element
        /// </summary>
        public void SetKeyOrId(UnionKeyOrId? keKeyOrId)
        {
            // only used for DataModelEx
            isPatternElementSelected = true;
            // isColorArrangementSelected keeps its previous value; only the pattern element flag
            // is set.
            if (keKeyOrId != null)
            {
                KeyOrId = UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(keKeyOrId.Value);
            }
            else
            {
                KeyOrId = null;
            }
        }

        public UnionKeKeyOrId? KeyOrId
        {
            get => keyOrId;
            private set
            {
                // valueParameter always ends up equal to value; the branches only differ in that
                // an Id that names a repository folder first switches FolderId to that folder.
                UnionKeKeyOrId? valueParameter = value;
                if (value?.IsKey == true)
                {
                    valueParameter = value;
                }
                else if (RepositoryCollectionViewModel.Folders.Any(itm => itm.Id == value?.Id))
                {
                    FolderId = value!.Value.Id;
                }

                // Everything below runs only for a real change; setting the same value does not
                // rebuild or notify.
                if (keyOrId != valueParameter)
                {
                    keyOrId = valueParameter;
                    // Id selection: the element is searched in all repository elements. If it lies
                    // in a non-local folder, FolderId moves there, which rebuilds when the folder
                    // differs. If it exists nowhere, the rebuild keeps the folder and, because the
                    // Id is not in it, adds a not-found entry.
                    if (keyOrId != null && !keyOrId.Value.IsKey && keyOrId.Value.IsId)
                    {
                        IKnittingActionViewModelBase? selectedElement = GetKnittingElement(KeyOrId);
                        if (selectedElement != null)
                        {
                            if (!selectedElement.ParentFolder.IsLocalFolder)
                            {
                                FolderId = selectedElement.ParentFolder.Id;
                            }
                        }
                        else
                        {
                            UpdateKnittingActions();
                        }
                    }
                    else if (keyOrId?.IsKey == true)
                    {
                        IKnittingActionViewModelBase? requestedElement;
                        requestedElement = GetKnittingElement(KeyOrId);
                        if (isPatternElementSelected)
                        {
                            requestedElement = GetPatternElement(KeyOrId);
                        }
                        if (isColorArrangementSelected)
                        {
                            requestedElement = GetColorArrangement(KeyOrId);
                        }
                        if (requestedElement is IModuleViewModelBase moduleViewModelBase)
                        {
                            // For a firmware element, the Id in its module data is looked up among
                            // repository elements and FolderId follows that element's folder.
                            if (requestedElement.IsFirmware)
                            {
                                IKnittingActionViewModelBase? firmwareKnittingElement =
                                    GetKnittingElement(new UnionKeKeyOrId(((IKnittingElementBaseData)moduleViewModelBase.ModuleData).Id));
                                if (firmwareKnittingElement != null)
                                {
                                    FolderId = firmwareKnittingElement.ParentFolder.Id;
                                }
                            }
                        }
                        else
                        {
                            if (requestedElement is IPatternElementViewModelBase patternElementViewModelBase)
                            {
                                // A firmware pattern element is located through the Id part of its
                                // own KeyOrId, searched as a repository element.
                                if (patternElementViewModelBase.IsFirmware)
                                {
                                    UnionKeKeyOrId firmwareKeyOrId = patternElementViewModelBase.KeyOrId;
                                    IKnittingActionViewModelBase? firmwarePatternElement =
                                        GetKnittingElement(new UnionKeKeyOrId(firmwareKeyOrId.Id));
                                    if (firmwarePatternElement != null)
                                    {
                                        FolderId = firmwarePatternElement.ParentFolder.Id;
                                    }
                                }
                            }
                            else
                            {
                                if (requestedElement is IColorArrangementViewModelBase colorArrangementViewModelBase)
                                {
                                    // Color arrangements are resolved with GetColorArrangement
                                    // instead of GetKnittingElement, but otherwise follow the same
                                    // folder rule.
                                    if (colorArrangementViewModelBase.IsFirmware)
                                    {
                                        UnionKeKeyOrId firmwareKeyOrId = colorArrangementViewModelBase.KeyOrId;
                                        IColorArrangementViewModelBase? firmwarePatternElement =
                                            GetColorArrangement(new UnionKeKeyOrId(firmwareKeyOrId.Id));
                                        if (firmwarePatternElement != null)
                                        {
                                            FolderId = firmwarePatternElement.ParentFolder.Id;
                                        }
                                    }
                                }
                            }
                        }

                        // Rebuilds only when no listed item wraps the requested element, for
                        // example a freshly localized element not yet in the list. A null
                        // requestedElement passes this test unless some item wraps null, so an
                        // unknown key also rebuilds.
                        if (knittingActionItems.OfType<NeedleActionSelectionItemViewModel>().All(itm => itm.NeedleActionRepositoryViewModel != requestedElement) &&
                            knittingActionItems.OfType<KnittingElementSelectionItemViewModel>().All(itm => itm.ModuleViewModelBase != requestedElement) &&
                            knittingActionItems.OfType<PatternElementSelectionItemViewModel>().All(itm => itm.PatternElementViewModelBase != requestedElement) &&
                            knittingActionItems.OfType<ColorArrangementSelectionItemViewModel>().All(itm => itm.ColorArrangementViewModelBase != requestedElement))
                        {
                            UpdateKnittingActions();
                        }
                    }
                    else if (keyOrId == null)
                    {
                        UpdateKnittingActions();
                    }

                    // Runs after any folder switch or rebuild, so the default entry, the selected
                    // item's key and visibility match the final list before SelectedKnittingAction
                    // is announced. SelectedKnittingElementChanged is not raised here.
                    UpdateDefault();
                    UpdateDefaultPatternElement();
                    UpdateSelectedKnittingElement();
                    UpdateVisibility();
                    OnPropertyChanged(() => SelectedKnittingAction);
                }
            }
        }

        /// <summary>
        /// Exposes the backing list in insertion order; the sorted and filtered order lives only in
        /// KnittingActionView.
        /// </summary>
        public IEnumerable<KnittingActionSelectionItemViewModel> KnittingActionItems => knittingActionItems;

        public ListCollectionView KnittingActionView { get; }

        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        public IRepositoryCollectionViewModel RepositoryCollectionViewModel { get; }

        /// <summary>
        /// An Id matches any listed item by Id. A Key is matched only against the item type named
        /// by the flags, so a pattern element and a knitting element that share a key are told
        /// apart. A null or empty selection returns an item whose KeyOrId equals it.
        /// </summary>
        public KnittingActionSelectionItemViewModel? SelectedKnittingAction
        {
            get
            {
                KnittingActionSelectionItemViewModel? selectedKnittingElementViewModel = null;

                if (KeyOrId != null && KeyOrId.Value.IsEmpty == false)
                {
                    if (KeyOrId.Value.IsId)
                    {
                        selectedKnittingElementViewModel = knittingActionItems.FirstOrDefault(itm => itm.KeyOrId?.Id == KeyOrId.Value.Id);
                    }

                    // If a value reports both IsId and IsKey, this lookup runs second and its
                    // result replaces the Id match.
                    if (KeyOrId.Value.IsKey)
                    {
                        if (isPatternElementSelected)
                        {
                            selectedKnittingElementViewModel = knittingActionItems.OfType<PatternElementSelectionItemViewModel>().FirstOrDefault(itm => itm.KeyOrId?.Key.Key == KeyOrId.Value.Key.Key);
                        }
                        else if (isColorArrangementSelected)
                        {
                            selectedKnittingElementViewModel = knittingActionItems.OfType<ColorArrangementSelectionItemViewModel>().FirstOrDefault(itm => itm.KeyOrId?.Key.Key == KeyOrId.Value.Key.Key);
                        }
                        else
                        {
                            selectedKnittingElementViewModel = knittingActionItems.OfType<KnittingElementSelectionItemViewModel>().FirstOrDefault(itm => itm.KeyOrId?.Key.Key == KeyOrId.Value.Key.Key);
                        }
                    }
                }
                else
                {
                    selectedKnittingElementViewModel = knittingActionItems.FirstOrDefault(itm => itm.KeyOrId == keyOrId);
                }

                return selectedKnittingElementViewModel;
            }
            set
            {
                if (value != null)
                {
                    UnionKeKeyOrId? unionKeKeyOrId = null;
                    // Maps the picked item to the value to store: the default entry yields
                    // DefaultKeyOrIdValue and the empty entry EmptyEntryKeyOrId. Item types not
                    // listed here leave unionKeKeyOrId null, so picking them clears the selection.
                    switch (value.Type)
                    {
                        case KnittingActionSelectionItemType.Default:
                            unionKeKeyOrId = DefaultKeyOrIdValue;
                            break;
                        case KnittingActionSelectionItemType.Empty:
                            unionKeKeyOrId = EmptyEntryKeyOrId;
                            break;
                        case KnittingActionSelectionItemType.ChangeDirectory:
                            // Picking the change-directory entry only opens the dialog; the
                            // selection changes only if the dialog ends with Ok.
                            ShowChangeDirectoryDialog();
                            return;
                        case KnittingActionSelectionItemType.KnittingElement:
                        case KnittingActionSelectionItemType.NeedleAction:
                            unionKeKeyOrId = value.KeyOrId;
                            break;
                        case KnittingActionSelectionItemType.PatternElement:
                            unionKeKeyOrId = value.KeyOrId;
                            break;
                        case KnittingActionSelectionItemType.ColorArrangement:
                            unionKeKeyOrId = value.KeyOrId;
                            break;
                    }

                    // The comparison uses the old selection, since keyOrId is written afterwards.
                    if (SelectedKnittingAction != value)
                    {
                        // Writes the field directly, skipping the KeyOrId setter, so picking an
                        // item from the list neither changes folders nor rebuilds the list.
                        keyOrId = unionKeKeyOrId;
                        isPatternElementSelected = value.Type == KnittingActionSelectionItemType.PatternElement;
                        isColorArrangementSelected = value.Type == KnittingActionSelectionItemType.ColorArrangement;
                        OnSelectedKnittingElementChanged();
                        OnAutoPropertyChanged(nameof(SelectedKnittingAction));
                    }
                }
            }
        }

        /// <summary>
        /// A new command object is created on each read.
        /// </summary>
        public ActionCommand ShowChangeDirectoryCommand => new ActionCommand(ShowChangeDirectoryDialog);

        private IKnittingActionFolderViewModel LocalFolder => RepositoryCollectionViewModel.KnittingActionLocalFolderModuleViewModel;

        private IKnittingActionFolderViewModel LocalFolderColorArrangement => RepositoryCollectionViewModel.KnittingActionLocalFolderColorArrangementViewModel;

        private IKnittingActionFolderViewModel LocalFolderPatternElement => RepositoryCollectionViewModel.KnittingActionLocalFolderPatternElementViewModel;
        #endregion Private Properties

        #region Private Methods

        private void OnFolderPropertiesChanged(object? sender, EventArgs e)
        {
            // Re-sorts and re-filters the view when the current folder reports changed properties;
            // the item list itself stays as it is.
            KnittingActionView.Refresh();
        }
        private bool KnittingElementFilter(object obj)
        {
            // hint: if more Knitting Elements that can be selected should be filterable out
            // do it here
            if (obj is KnittingActionSelectionItemViewModel actionSelectionItemViewModel)
            {
                // When filtering by use is off, every item is decided by its IsVisible alone.
                if (DoFilterLocalKnittingElementsByUsed == false)
                {
                    return actionSelectionItemViewModel.IsVisible;
                }

                if (actionSelectionItemViewModel is KnittingElementSelectionItemViewModel knittintElementSelectionItemViewModel)
                {
                    if (knittintElementSelectionItemViewModel.ModuleViewModelBase is IModuleLocalViewModel moduleLocalViewModel)
                    {
                        // Only local knitting elements are also tested for IsUsed; repository
                        // elements and other item kinds fall through to IsVisible.
                        return actionSelectionItemViewModel.IsVisible && moduleLocalViewModel.IsUsed;
                    }
                }

                return actionSelectionItemViewModel.IsVisible;
            }

            // Objects that are not selection items are never shown.
            return false;
        }

        #endregion Private Methods

        #region Public Events

        public event EventHandler SelectedKnittingElementChanged
        {
            add
            {
                selectedKnittingElementChangedUiWeakEvent.Add(value);
            }
            remove
            {
                selectedKnittingElementChangedUiWeakEvent.Remove(value);
            }
        }

        #endregion Public Events

        #region Public Methods

        /// <summary>
        /// KeyOrIdChanged is detached before the items are cleaned up and cleared, mirroring the
        /// subscription in AddKnittingElement. Setting CurrentFolder to null removes the folder
        /// handlers through its setter.
        /// </summary>
        public override void Cleanup()
        {
            knittingActionItems.OfType<KnittingElementSelectionItemViewModel>().ForEach(itm => itm.KeyOrIdChanged -= OnKeyOrIdChanged);
            knittingActionItems.ForEach(itm => itm.Cleanup());
            knittingActionItems.Clear();
            PatternProjectDataViewModel.PatternElementCollectionViewModel?.Collection.RemoveCollectionChanged(OnLocalPatternElementChanged);
            RepositoryCollectionViewModel.KnittingElementTypeChanged -= OnKnittingElementTypeChanged;
            LocalFolder.Elements.RemoveCollectionChanged(OnLocalKnittingElementsChanged);
            LocalFolderColorArrangement.Elements.RemoveCollectionChanged(OnLocalColorArrangementChanged);
            CurrentFolder = null;
            base.Cleanup();
        }

        public override void OnLanguageChanged()
        {
            // Each item updates its own texts before the base class handles the language change.
            KnittingActionItems.ForEach(itm => itm.ChangeLanguage());
            base.OnLanguageChanged();
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Rebuilds the whole list: resolves the folder, clears the old items, adds fixed entries,
        /// folder contents, local folders and project items, then refreshes defaults, selection and
        /// the view.
        /// </summary>
        private void UpdateKnittingActions()
        {
            // Assigning CurrentFolder moves the folder subscriptions even when the rebuild below
            // is then skipped.
            CurrentFolder = RepositoryCollectionViewModel.Folders.FirstOrDefault(itm => itm.Id == FolderId);

            bool isSelectedKnittingElementVisible = false;

            // No folder has FolderId: fall back to the selected element's folder, then let the
            // default element's folder override it. With the selection in folder A and
            // DefaultKeyOrId in folder B, the list shows folder B.
            if (CurrentFolder == null)
            {
                IKnittingActionViewModelBase? selectedKnittingElement = GetKnittingElement(KeyOrId);
                if (selectedKnittingElement != null)
                {
                    CurrentFolder = selectedKnittingElement.ParentFolder;
                    isSelectedKnittingElementVisible = true;
                }

                if (DefaultKeyOrId.IsEmpty == false)
                {
                    IKnittingActionViewModelBase? defaultKnittingElement = GetKnittingElement(DefaultKeyOrId);
                    if (defaultKnittingElement != null)
                    {
                        CurrentFolder = defaultKnittingElement.ParentFolder;
                        isSelectedKnittingElementVisible = true;
                    }
                }
            }
            else
            {
                // With a folder, a null or non-empty selection counts as visible only if the
                // folder contains it; an empty selection always counts as visible.
                if (KeyOrId == null || KeyOrId.Value.IsEmpty == false)
                {
                    isSelectedKnittingElementVisible = GetKnittingElement(keyOrId, CurrentFolder) != null;
                }
                else
                {
                    isSelectedKnittingElementVisible = true;
                }
            }

            // If no folder could be resolved, the previous items are kept unchanged.
            if (CurrentFolder != null)
            {
                // Monitor locks are reentrant, so the Add helpers can take the same lock again
                // inside this block.
                lock (knittingElementItemsLockObject)
                {
                    knittingActionItems.OfType<KnittingElementSelectionItemViewModel>().ForEach(itm => itm.KeyOrIdChanged -= OnKeyOrIdChanged);
                    knittingActionItems.ForEach(itm => itm.Cleanup());
                    knittingActionItems.Clear();
                    // A not-found entry is added only for an Id; a Key that is not in the folder
                    // gets none.
                    if (isSelectedKnittingElementVisible == false)
                    {
                        if (KeyOrId != null)
                        {
                            if (KeyOrId.Value.IsId)
                            {
                                knittingActionItems.Add(CreateNotFoundEntry(KeyOrId.Value));
                            }
                        }
                    }

                    // The empty, default and change-directory entries are added on every rebuild;
                    // their own UpdateVisibility and the filter decide whether they show.
                    knittingActionItems.Add(CreateEmptyItem());
                    knittingActionItems.Add(CreateDefaultItem());
                    knittingActionItems.Add(CreateChangeDirectoryItem());
                    // CountOfPossibleKnittingElements counts every element type in the folder, so
                    // any element at all lets the header and the contents in.
                    if (CountOfPossibleKnittingElements(CurrentFolder.Elements) > 0 && ShowOnlyLocalKnittingElements == false)
                    {
                        knittingActionItems.Add(CreateFolderItem(CurrentFolder));
                        foreach (INeedleActionRepositoryViewModel needleActionRepositoryViewModel in CurrentFolder.Elements.OfType<INeedleActionRepositoryViewModel>())
                        {
                            AddNeedleAction(needleActionRepositoryViewModel);
                        }

                        foreach (IModuleRepositoryViewModel moduleViewModelBase in CurrentFolder.Elements.OfType<IModuleRepositoryViewModel>())
                        {
                            AddKnittingElement(moduleViewModelBase);
                        }
                        foreach (IPatternElementRepositoryViewModel moduleViewModelBase in CurrentFolder.Elements.OfType<IPatternElementRepositoryViewModel>())
                        {
                            AddPatternElement(moduleViewModelBase);
                        }
                        foreach (IColorArrangementRepositoryViewModel moduleViewModelBase in CurrentFolder.Elements.OfType<IColorArrangementRepositoryViewModel>())
                        {
                            AddColorArrangement(moduleViewModelBase);
                        }
                    }

                    // The local knitting element folder and its elements are listed on every
                    // rebuild, even when ShowOnlyLocalKnittingElements is true.
                    knittingActionItems.Add(CreateLocalFolderItem(LocalFolder));
                    foreach (IModuleLocalViewModel moduleViewModelBase in LocalFolder.Elements.OfType<IModuleLocalViewModel>())
                    {
                        AddKnittingElement(moduleViewModelBase);
                    }

                    knittingActionItems.Add(CreateLocalFolderItem(LocalFolderColorArrangement));
                    foreach (IColorArrangementLocalViewModel colorArrangementLocalViewModels in LocalFolderColorArrangement.Elements.OfType<IColorArrangementLocalViewModel>())
                    {
                        AddColorArrangement(colorArrangementLocalViewModels);
                    }

                    if (ShowPatternElements && PatternProjectDataViewModel.PatternElementCollectionViewModel != null)
                    {
                        foreach (IPatternElementLocalViewModel patternElement in PatternProjectDataViewModel.PatternElementCollectionViewModel.Collection)
                        {
                            AddPatternElement(patternElement);
                        }
                    }

                    // Project color arrangements whose IsLocalElement is true are left out; the
                    // others are added after the local color arrangement folder.
                    if (ShowColorArrangements && PatternProjectDataViewModel.ColorArrangementCollectionViewModel != null)
                    {
                        foreach (IColorArrangementLocalViewModel colorArrangement in PatternProjectDataViewModel.ColorArrangementCollectionViewModel.Collection)
                        {
                            if (colorArrangement.IsLocalElement == false)
                            {
                                AddColorArrangement(colorArrangement);
                            }
                        }
                    }

                    // Visibility is computed before enabled state; the default entry is new, so
                    // both defaults are filled again before the selected item gets the current key
                    // and the view is refreshed.
                    UpdateVisibility();
                    UpdateSelectAbleKnittingElements();
                    UpdateDefault();
                    UpdateDefaultPatternElement();
                    UpdateSelectedKnittingElement();
                    KnittingActionView.Refresh();
                    OnPropertyChanged(() => KnittingActionItems);
                    OnPropertyChanged(() => SelectedKnittingAction);
                }
            }

            // Runs outside the lock as well, also when no folder was found and the old list
            // stayed.
            UpdateVisibility();
        }

        /// <summary>
        /// Disables each repository knitting element or color arrangement that also exists as a
        /// local copy in the list. A repository item with Id X is disabled when a local item's data
        /// Id is X, and enabled again once no such local item remains; items without KeyOrId keep
        /// their state.
        /// </summary>
        private void UpdateSelectAbleKnittingElements()
        {
            foreach (KnittingActionSelectionItemViewModel knittingActionSelectionItemViewModel in knittingActionItems)
            {
                switch (knittingActionSelectionItemViewModel.Type)
                {
                    case KnittingActionSelectionItemType.KnittingElement:
                        if (knittingActionSelectionItemViewModel is KnittingElementSelectionItemViewModel knittingElementSelectionItemViewModel)
                        {
                            if (knittingElementSelectionItemViewModel.ModuleViewModelBase is IModuleRepositoryViewModel)
                            {
                                if (knittingActionSelectionItemViewModel.KeyOrId != null)
                                {
                                    bool isInModuleCollection = false;
                                    foreach (KnittingElementSelectionItemViewModel itm in knittingActionItems.OfType<KnittingElementSelectionItemViewModel>())
                                    {
                                        if (itm.ModuleViewModelBase is IModuleLocalViewModel moduleLocalViewModel)
                                        {
                                            if (moduleLocalViewModel.ModuleData.Id == knittingActionSelectionItemViewModel.KeyOrId?.Id)
                                            {
                                                isInModuleCollection = true;
                                                break;
                                            }
                                        }
                                    }

                                    // Writes true as well as false, so this must run after every
                                    // change to the local items for the enabled state to stay
                                    // current.
                                    knittingActionSelectionItemViewModel.IsEnable = !isInModuleCollection;
                                }
                            }
                        }

                        break;
                    case KnittingActionSelectionItemType.ColorArrangement:
                        if (knittingActionSelectionItemViewModel is ColorArrangementSelectionItemViewModel colorArrangementSelectionItemViewModel)
                        {
                            if (colorArrangementSelectionItemViewModel.ColorArrangementViewModelBase is IColorArrangementRepositoryViewModel)
                            {
                                if (knittingActionSelectionItemViewModel.KeyOrId != null)
                                {
                                    bool isInModuleCollection = false;
                                    foreach (ColorArrangementSelectionItemViewModel itm in knittingActionItems.OfType<ColorArrangementSelectionItemViewModel>())
                                    {
                                        if (itm.ColorArrangementViewModelBase is IColorArrangementLocalViewModel colorArrangementLocalViewModel)
                                        {
                                            if (colorArrangementLocalViewModel.ColorArrangementData.Id == knittingActionSelectionItemViewModel.KeyOrId?.Id)
                                            {
                                                isInModuleCollection = true;
                                                break;
                                            }
                                        }
                                    }

                                    knittingActionSelectionItemViewModel.IsEnable = !isInModuleCollection;
                                }
                            }
                        }

                        break;
                    default:
                        break;
                }
            }
        }

        private void AddNeedleAction(INeedleActionRepositoryViewModel needleActionRepositoryViewModel)
        {
            lock (knittingElementItemsLockObject)
            {
                // Each item gets this helper as its owner.
                NeedleActionSelectionItemViewModel needleActionSelectionItemViewModel = new NeedleActionSelectionItemViewModel(this, needleActionRepositoryViewModel);
                knittingActionItems.Add(needleActionSelectionItemViewModel);
            }
        }

        private void AddPatternElement(IPatternElementViewModelBase patternElementViewModelBase)
        {
            lock (knittingElementItemsLockObject)
            {
                PatternElementSelectionItemViewModel patternElementSelectionItemViewModel = new PatternElementSelectionItemViewModel(this, patternElementViewModelBase);
                knittingActionItems.Add(patternElementSelectionItemViewModel);
            }
        }

        private void AddColorArrangement(IColorArrangementViewModelBase colorArrangementViewModelBase)
        {
            lock (knittingElementItemsLockObject)
            {
                ColorArrangementSelectionItemViewModel colorArrangementSelectionItemViewModel = new ColorArrangementSelectionItemViewModel(this, colorArrangementViewModelBase);
                knittingActionItems.Add(colorArrangementSelectionItemViewModel);
            }
        }

        private void AddKnittingElement(IModuleViewModelBase moduleViewModelBase)
        {
            lock (knittingElementItemsLockObject)
            {
                KnittingElementSelectionItemViewModel knittingElementSelectionItemViewModel = new KnittingElementSelectionItemViewModel(this, moduleViewModelBase);
                // Detached again in UpdateKnittingActions and Cleanup before the items are cleaned
                // up.
                knittingElementSelectionItemViewModel.KeyOrIdChanged += OnKeyOrIdChanged;
                // Applied before the item enters the list, so it is already visible with the
                // forced setting.
                if (canSelectKnittingTechnologyForced.HasValue)
                {
                    knittingElementSelectionItemViewModel.SetCanSelectKnittingTechnologyForced(canSelectKnittingTechnologyForced.Value);
                }
                knittingActionItems.Add(knittingElementSelectionItemViewModel);
            }
        }

        /// <summary>
        /// Returns the plain element count, so every element kind counts.
        /// </summary>
        private static int CountOfPossibleKnittingElements(ReadOnlyObservableCollection<IKnittingActionViewModelBase> source)
        {
            return source.Count;
        }

        private ChangeDirectorySelectionItemViewModel CreateChangeDirectoryItem()
        {
            return new ChangeDirectorySelectionItemViewModel(this);
        }

        private DefaultSelectionItemViewModel CreateDefaultItem()
        {
            // The new item is filled from DefaultKeyOrId before it enters the list.
            DefaultSelectionItemViewModel defaultSelectionItem = new DefaultSelectionItemViewModel(this);
            UpdateDefault(defaultSelectionItem);

            return defaultSelectionItem;
        }

        private EmptySelectionItemViewModel CreateEmptyItem()
        {
            return new EmptySelectionItemViewModel(this);
        }

        private FolderInformationSelectionItemViewModel CreateFolderItem(IKnittingActionFolderViewModel knittingActionFolderViewModel)
        {
            return new FolderInformationSelectionItemViewModel(this, knittingActionFolderViewModel);
        }

        /// <summary>
        /// Builds the same item type as CreateFolderItem; the two differ only in the folder they
        /// are given.
        /// </summary>
        private FolderInformationSelectionItemViewModel CreateLocalFolderItem(IKnittingActionFolderViewModel knittingActionFolderViewModel)
        {
            return new FolderInformationSelectionItemViewModel(this, knittingActionFolderViewModel);
        }

        private KnittingActionNotFoundSelectionItemViewModel CreateNotFoundEntry(UnionKeKeyOrId notFoundKeyOrId)
        {
            // Carries the unresolved Id so the list can show an entry for it.
            return new KnittingActionNotFoundSelectionItemViewModel(this)
            {
                KeyOrId = notFoundKeyOrId
            };
        }

        /// <summary>
        /// Searches all repository elements, or only the given folder. An Id match wins over a Key
        /// match because it returns first; null, empty, or neither Id nor Key give null.
        /// </summary>
        private IPatternElementViewModelBase? GetPatternElement(UnionKeKeyOrId? unionKeyOrId, IKnittingActionFolderViewModel? knittingActionFolderViewModel = null)
        {
            IEnumerable<IPatternElementViewModelBase> source = RepositoryCollectionViewModel.Elements.OfType<IPatternElementViewModelBase>();
            if (knittingActionFolderViewModel != null)
            {
                source = knittingActionFolderViewModel.Elements.OfType<IPatternElementViewModelBase>();
            }

            if (unionKeyOrId != null)
            {
                if (unionKeyOrId.Value.IsEmpty == false)
                {
                    if (unionKeyOrId.Value.IsId)
                    {
                        return source.FirstOrDefault(ele => ele.KeyOrId.Id == unionKeyOrId.Value.Id);
                    }

                    if (unionKeyOrId.Value.IsKey)
                    {
                        return source.FirstOrDefault(ele => ele.KeyOrId.Key.Key == unionKeyOrId.Value.Key.Key);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same lookup rules as GetPatternElement, for color arrangements.
        /// </summary>
        private IColorArrangementViewModelBase? GetColorArrangement(UnionKeKeyOrId? unionKeyOrId, IKnittingActionFolderViewModel? knittingActionFolderViewModel = null)
        {
            IEnumerable<IColorArrangementViewModelBase> source = RepositoryCollectionViewModel.Elements.OfType<IColorArrangementViewModelBase>();
            if (knittingActionFolderViewModel != null)
            {
                source = knittingActionFolderViewModel.Elements.OfType<IColorArrangementViewModelBase>();
            }

            if (unionKeyOrId != null)
            {
                if (unionKeyOrId.Value.IsEmpty == false)
                {
                    if (unionKeyOrId.Value.IsId)
                    {
                        return source.FirstOrDefault(ele => ele.KeyOrId.Id == unionKeyOrId.Value.Id);
                    }

                    if (unionKeyOrId.Value.IsKey)
                    {
                        return source.FirstOrDefault(ele => ele.KeyOrId.Key.Key == unionKeyOrId.Value.Key.Key);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same lookup rules over every repository element kind; the folder overload is what
        /// UpdateKnittingActions uses to test whether the selection lies in the current folder.
        /// </summary>
        private IKnittingActionViewModelBase? GetKnittingElement(UnionKeKeyOrId? unionKeyOrId, IKnittingActionFolderViewModel? knittingActionFolderViewModel = null)
        {
            ReadOnlyObservableCollection<IKnittingActionViewModelBase> source = RepositoryCollectionViewModel.Elements;
            if (knittingActionFolderViewModel != null)
            {
                source = knittingActionFolderViewModel.Elements;
            }

            if (unionKeyOrId != null)
            {
                if (unionKeyOrId.Value.IsEmpty == false)
                {
                    if (unionKeyOrId.Value.IsId)
                    {
                        return source.FirstOrDefault(ele => ele.KeyOrId.Id == unionKeyOrId.Value.Id);
                    }

                    if (unionKeyOrId.Value.IsKey)
                    {
                        return source.FirstOrDefault(ele => ele.KeyOrId.Key.Key == unionKeyOrId.Value.Key.Key);
                    }
                }
            }

            return null;
        }

        // from updateSelectedKnittingElement method extracted to improve readability and document where this can be returned
        private KnittingActionSelectionItemViewModel? GetSelectedKnittingElement()
        {
            // Unlike SelectedKnittingAction, a Key is matched against every item type. A failed Id
            // or Key match returns null and does not fall back to the empty entry.
            if (keyOrId != null)
            {
                if (keyOrId.Value.IsEmpty == false)
                {
                    if (keyOrId.Value.IsId)
                    {
                        return knittingActionItems.FirstOrDefault(ele => ele?.KeyOrId != null && ele.KeyOrId.Value.Id == keyOrId.Value.Id);
                    }

                    if (keyOrId.Value.IsKey)
                    {
                        return knittingActionItems.FirstOrDefault(ele => ele?.KeyOrId != null && ele.KeyOrId.Value.Key.Key == keyOrId.Value.Key.Key);
                    }
                }
            }

            // The empty entry is returned only for a null or empty selection, or one that is
            // neither an Id nor a Key, and only while ShowEmptyEntry is set.
            if (ShowEmptyEntry)
            {
                return knittingActionItems.FirstOrDefault(ele => ele?.KeyOrId != null && ele.KeyOrId == EmptyEntryKeyOrId);
            }

            return null;
        }

        private void OnCurrentFolderElementsChanged(object? sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // Additions and removals in the listed folder rebuild the whole list; Replace, Move
            // and Reset are ignored.
            switch (notifyCollectionChangedEventArgs.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    UpdateKnittingActions();
                    break;

                case NotifyCollectionChangedAction.Remove:
                    UpdateKnittingActions();
                    break;
            }
        }

        private void OnKeyOrIdChanged(object? sender, EventArgs e)
        {
            // When a listed knitting element item changes its KeyOrId and still has the
            // selection's Id and Key, the item's full value becomes the selection.
            if (sender is KnittingActionSelectionItemViewModel knittingActionSelectionItemViewModel)
            {
                if (knittingActionSelectionItemViewModel.KeyOrId != null)
                {
                    if (KeyOrId != null)
                    {
                        if (KeyOrId.Value.Id == knittingActionSelectionItemViewModel.KeyOrId.Value.Id)
                        {
                            UnionKeKeyOrId unionKeKeyOrId = knittingActionSelectionItemViewModel.KeyOrId.Value;
                            if (KeyOrId.Value.Key.Equals(unionKeKeyOrId.Key))
                            {
                                // Written to the field, not through KeyOrId, so no rebuild or
                                // folder switch follows; only subscribers are told.
                                keyOrId = knittingActionSelectionItemViewModel.KeyOrId;
                                OnSelectedKnittingElementChanged();
                            }
                        }
                    }
                }
            }
        }

        private void OnKnittingElementTypeChanged(object? sender, IModuleLocalViewModel e)
        {
            // Enabled state is recomputed only if the changed local element is listed; visibility
            // is refreshed in every case.
            if (knittingActionItems.OfType<KnittingElementSelectionItemViewModel>().Any(itm => itm.ModuleViewModelBase == e))
            {
                UpdateSelectAbleKnittingElements();
            }

            UpdateVisibility();
        }

        private void UpdateVisibility()
        {
            // Knitting element items are updated first, then needle actions, then every item that
            // is not a knitting element; the view is refreshed at the end.
            foreach (KnittingActionSelectionItemViewModel knittingActionSelectionItemViewModel in knittingActionItems.Where(itm => itm.Type == KnittingActionSelectionItemType.KnittingElement))
            {
                knittingActionSelectionItemViewModel.UpdateVisibility();
            }

            foreach (KnittingActionSelectionItemViewModel knittingActionSelectionItemViewModel in knittingActionItems.Where(itm => itm.Type == KnittingActionSelectionItemType.NeedleAction))
            {
                knittingActionSelectionItemViewModel.UpdateVisibility();
            }

            foreach (KnittingActionSelectionItemViewModel knittingActionSelectionItemViewModel in knittingActionItems.Where(itm => itm.Type != KnittingActionSelectionItemType.KnittingElement))
            {
                knittingActionSelectionItemViewModel.UpdateVisibility();
            }

            KnittingActionView.Refresh();
        }

        private void OnLocalPatternElementChanged(object? sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // Mirrors additions and removals of project pattern elements into the list without a
            // full rebuild; other actions only refresh visibility.
            switch (notifyCollectionChangedEventArgs.Action)
            {
                case NotifyCollectionChangedAction.Add:
                {
                    if (notifyCollectionChangedEventArgs.NewItems != null)
                    {
                        // ReSharper disable once PossibleMultipleEnumeration
                        foreach (IPatternElementLocalViewModel newItem in notifyCollectionChangedEventArgs.NewItems.OfType<IPatternElementLocalViewModel>())
                        {
                            // Added whether or not ShowPatternElements is set.
                            AddPatternElement(newItem);
                        }
                    }
                }
                    break;

                case NotifyCollectionChangedAction.Remove:
                {
                    if (notifyCollectionChangedEventArgs.OldItems != null)
                    {
                        // ReSharper disable once PossibleMultipleEnumeration
                        foreach (IPatternElementLocalViewModel oldItem in notifyCollectionChangedEventArgs.OldItems.OfType<IPatternElementLocalViewModel>())
                        {
                            // The item to remove is found by the Key part of its KeyOrId.
                            PatternElementSelectionItemViewModel? toRemoveViewModel = knittingActionItems.OfType<PatternElementSelectionItemViewModel>().FirstOrDefault(itm => itm.KeyOrId?.Key.Key == oldItem.KeyOrId.Key.Key);
                            if (toRemoveViewModel != null)
                            {
                                lock (knittingElementItemsLockObject)
                                {
                                    toRemoveViewModel.Cleanup();
                                    knittingActionItems.Remove(toRemoveViewModel);
                                }
                            }
                        }
                    }
                }
                    break;
            }

            UpdateVisibility();
        }

        private void OnLocalColorArrangementChanged(object? sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // Same per-item mirroring for local color arrangements.
            switch (notifyCollectionChangedEventArgs.Action)
            {
                case NotifyCollectionChangedAction.Add:
                {
                    if (notifyCollectionChangedEventArgs.NewItems != null)
                    {
                        // ReSharper disable once PossibleMultipleEnumeration
                        foreach (IColorArrangementLocalViewModel newItem in notifyCollectionChangedEventArgs.NewItems.OfType<IColorArrangementLocalViewModel>())
                        {
                            AddColorArrangement(newItem);
                        }
                    }
                }
                    break;

                case NotifyCollectionChangedAction.Remove:
                {
                    if (notifyCollectionChangedEventArgs.OldItems != null)
                    {
                        // ReSharper disable once PossibleMultipleEnumeration
                        foreach (IColorArrangementLocalViewModel oldItem in notifyCollectionChangedEventArgs.OldItems.OfType<IColorArrangementLocalViewModel>())
                        {
                            ColorArrangementSelectionItemViewModel? toRemoveViewModel = knittingActionItems.OfType<ColorArrangementSelectionItemViewModel>().FirstOrDefault(itm => itm.KeyOrId?.Key.Key == oldItem.KeyOrId.Key.Key);
                            if (toRemoveViewModel != null)
                            {
                                lock (knittingElementItemsLockObject)
                                {
                                    toRemoveViewModel.Cleanup();
                                    knittingActionItems.Remove(toRemoveViewModel);
                                }
                            }
                        }
                    }
                }
                    break;
            }

            // Enabled state is recomputed because adding or removing a local copy changes which
            // repository color arrangements are disabled.
            UpdateSelectAbleKnittingElements();
            UpdateVisibility();
        }

        private void OnLocalKnittingElementsChanged(object? sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // Same per-item mirroring for local knitting elements.
            switch (notifyCollectionChangedEventArgs.Action)
            {
                case NotifyCollectionChangedAction.Add:
                {
                    if (notifyCollectionChangedEventArgs.NewItems != null)
                    {
                        // ReSharper disable once PossibleMultipleEnumeration
                        foreach (IModuleLocalViewModel newItem in notifyCollectionChangedEventArgs.NewItems.OfType<IModuleLocalViewModel>())
                        {
                            AddKnittingElement(newItem);
                        }
                    }
                }
                    break;

                case NotifyCollectionChangedAction.Remove:
                {
                    if (notifyCollectionChangedEventArgs.OldItems != null)
                    {
                        // ReSharper disable once PossibleMultipleEnumeration
                        foreach (IModuleLocalViewModel oldItem in notifyCollectionChangedEventArgs.OldItems.OfType<IModuleLocalViewModel>())
                        {
                            // Searches every item type, so the first item of any kind with the
                            // same Key is removed.
                            KnittingActionSelectionItemViewModel? knittingElementSelectionItemViewModel = knittingActionItems.OfType<KnittingActionSelectionItemViewModel>().FirstOrDefault(itm => itm.KeyOrId?.Key.Key == oldItem.KeyOrId.Key.Key);
                            if (knittingElementSelectionItemViewModel != null)
                            {
                                lock (knittingElementItemsLockObject)
                                {
                                    knittingElementSelectionItemViewModel.Cleanup();
                                    knittingActionItems.Remove(knittingElementSelectionItemViewModel);
                                }
                            }
                        }
                    }
                }
                    break;
            }
            // A removed local element may re-enable its repository counterpart, and a new one
            // disables it.
            UpdateSelectAbleKnittingElements();
            UpdateVisibility();
        }

        private void OnSelectedKnittingElementChanged()
        {
           selectedKnittingElementChangedUiWeakEvent.FireEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Opens the modal selector initialized from this helper's settings; only an Ok result
        /// changes the selection.
        /// </summary>
        private void ShowChangeDirectoryDialog()
        {
            if (isDialogOpened == false)
            {
                isDialogOpened = true;
                IKnittingElementSelectorDialog dialog = DependencyInjectionFactory.GetInstance<IKnittingElementSelectorDialog>();
                dialog.Init(PatternProjectDataViewModel);
                dialog.ShowEmptyEntry = ShowEmptyEntry;
                dialog.ShowPatternElements = ShowPatternElements;
                dialog.ShowColorArrangements = ShowColorArrangements;
                dialog.AllowedKnittingElementTypes = AllowedKnittingElementTypes;
                dialog.AllowedKnittingElementSubTypes = AllowedKnittingElementSubTypes;
                dialog.IsAutomaticAllowed = IsAutomaticAllowed;

                // The dialog starts in the local pattern element or local color arrangement folder
                // when such an element is selected, otherwise in the current repository folder.
                dialog.ShowLocalElements = false;
                if (IsPatternElementSelected)
                {
                    dialog.FolderId = LocalFolderPatternElement.Id;
                }
                else if (IsColorArrangementSelected)
                {
                    dialog.FolderId = LocalFolderColorArrangement.Id;
                }
                else
                {
                    dialog.FolderId = FolderId;
                }

                dialog.IsColorArrangementSelectedInitially = IsColorArrangementSelected;
                dialog.IsPatternElementSelectedInitially = IsPatternElementSelected;
                // A null or empty selection leaves the dialog's own KeyOrId as it is.
                if (KeyOrId != null)
                {
                    if (KeyOrId.Value.IsEmpty == false)
                    {
                        dialog.KeyOrId = KeyOrId.Value;
                    }
                }

                if (ChangeDirectoryVisibleRootId != Guid.Empty)
                {
                    dialog.VisibleRootId = ChangeDirectoryVisibleRootId;

                    // When the dialog would open on the empty entry's key, the first item in
                    // insertion order with another key is preselected; this list order is not the
                    // sorted view order.
                    if (dialog.KeyOrId == EmptyEntryKeyOrId)
                    {
                        KnittingActionSelectionItemViewModel? firstItem = KnittingActionItems.FirstOrDefault(itm => itm.KeyOrId != EmptyEntryKeyOrId);
                        if (firstItem != null)
                        {
                            dialog.KeyOrId = firstItem.KeyOrId;
                        }
                    }
                }

                dialog.DoModal();
                if (dialog.ExitState == DialogExitState.Ok)
                {
                    // SetKeyOrId does not raise the event itself, so it is raised right after.
                    SetKeyOrId(dialog.KeyOrId, dialog.IsPatternElementSelected, dialog.IsColorArrangementSelected);
                    OnSelectedKnittingElementChanged();
                }

                // The guard is reset only after the dialog is cleaned up.
                dialog.Cleanup();
                isDialogOpened = false;
            }
        }

        private void UpdateDefault()
        {
            // Without a default item in the list nothing happens.
            DefaultSelectionItemViewModel? defaultItem = knittingActionItems.OfType<DefaultSelectionItemViewModel>().FirstOrDefault();
            if (defaultItem != null)
            {
                UpdateDefault(defaultItem);
            }
        }

        private void UpdateDefaultPatternElement()
        {
            DefaultSelectionItemViewModel? defaultItem = knittingActionItems.OfType<DefaultSelectionItemViewModel>().FirstOrDefault();
            if (defaultItem != null)
            {
                UpdateDefaultPatternElement(defaultItem);
            }
        }

        /// <summary>
        /// An empty DefaultKeyOrId clears the inner item; otherwise a knitting element or needle
        /// action item is built for it. Any other kind leaves the inner item null, but the entry
        /// still receives the key.
        /// </summary>
        private void UpdateDefault(DefaultSelectionItemViewModel defaultItem)
        {
            if (DefaultKeyOrId.IsEmpty)
            {
                defaultItem.DefaultItemViewModel?.Cleanup();
                defaultItem.DefaultItemViewModel = null;
            }
            else
            {
                IKnittingActionViewModelBase? actionViewModelBase = GetKnittingElement(DefaultKeyOrId);
                KnittingActionSelectionItemViewModel? selectionItem = null;

                if (actionViewModelBase is IModuleViewModelBase moduleViewModelBase)
                {
                    selectionItem = new KnittingElementSelectionItemViewModel(this, moduleViewModelBase);
                }
                else if (actionViewModelBase is INeedleActionRepositoryViewModel needleActionRepositoryViewModel)
                {
                    selectionItem = new NeedleActionSelectionItemViewModel(this, needleActionRepositoryViewModel);
                }

                defaultItem.DefaultItemViewModel = selectionItem;
                defaultItem.UpdateDefault(DefaultKeyOrId);
            }
        }

        /// <summary>
        /// With no pattern element default, the inner item is cleared only if DefaultKeyOrId is
        /// empty too, so a knitting element default set by UpdateDefault survives. The callers
        /// therefore run UpdateDefault first.
        /// </summary>
        private void UpdateDefaultPatternElement(DefaultSelectionItemViewModel defaultItem)
        {
            if (DefaultPatternElementKeyOrId.IsEmpty)
            {
                if (DefaultKeyOrId.IsEmpty)
                {
                    defaultItem.DefaultItemViewModel?.Cleanup();
                    defaultItem.DefaultItemViewModel = null;
                }
            }
            else
            {
                // Searched among all repository elements, without a folder restriction.
                IPatternElementViewModelBase? actionViewModelBase = GetPatternElement(DefaultPatternElementKeyOrId);
                KnittingActionSelectionItemViewModel? selectionItem = null;

                if (actionViewModelBase is IPatternElementViewModelBase)
                {
                    selectionItem = new PatternElementSelectionItemViewModel(this, actionViewModelBase);
                }

                defaultItem.DefaultItemViewModel = selectionItem;
                defaultItem.UpdateDefault(DefaultPatternElementKeyOrId);
            }
        }

        /// <summary>
        /// Pushes the full current key into the matching knitting element item; other item types
        /// are not updated.
        /// </summary>
        private void UpdateSelectedKnittingElement()
        {
            if (KeyOrId != null)
            {
                // ReSharper disable once RedundantAssignment
                if (GetSelectedKnittingElement() is KnittingElementSelectionItemViewModel selectedItem)
                {
                    selectedItem.UpdateKeyOrId(keyOrId);
                }
            }
        }

        public void ClearSelectedKnittingElementChangedEventHandlers()
        {
            // Removes every subscriber, including ones added by other owners.
            selectedKnittingElementChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// Interface IKnittingActionCtrl
        /// </summary>
        /// <returns></returns>
        public IList<ModuleTypes> GetAllowedKnittingElementTypes()
        {
            // Returns the field itself, so the caller holds the same list instance.
            return allowedKnittingElementTypes;
        }
        /// <summary>
        /// Interface IKnittingActionCtrl
        /// </summary>
        public bool GetCanLocalizeElements()
        {
            return CanLocalizeElements;
        }

        /// <summary>
        /// Interface IKnittingActionCtrl
        /// </summary>
        public bool GetShowColorArrangements()
        {
            return showColorArrangements;
        }

        /// <summary>
        /// Interface IKnittingActionCtrl
        /// </summary>
        public bool GetShowPatternElements()
        {
            return showPatternElements;
        }

        /// <summary>
        /// Interface IKnittingActionCtrl
        /// </summary>
        public bool GetSupportDrop()
        {
            return SupportDrop;
        }

        /// <summary>
        /// Resolved again from the container on each access.
        /// </summary>
        internal IApplicationService ApplicationService
        {
            get
            {
                return DependencyInjectionFactory.GetInstance<IApplicationService>();
            }
        }

        /// <summary>
        /// Rejects types and subtypes outside the allowed lists with an error message. Without
        /// localization the repository Id is selected; otherwise the module is localized into the
        /// project's module collection and its Key is selected, and a null result gives false.
        /// </summary>
        private bool HandleDropKnittingElement(IModuleData moduleData)
        {
            if (AllowedKnittingElementTypes.Contains(moduleData.ModuleType) == false)
            {
                PhxMessageBox.Show(Translation["KnittingElementDrop_unallowed_KnittingElementType"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            if (AllowedKnittingElementSubTypes.Contains(moduleData.ModuleSubType) == false)
            {
                PhxMessageBox.Show(Translation["KnittingElementDrop_unallowed_KnittingElementSubType"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            if (CanLocalizeElements == false)
            {
                SetKeyOrIdAfterDrop(new UnionKeKeyOrId(moduleData.Id));
                return true;
            }

            if (false /* moduleData.ModuleType == ModuleTypes.AutomaticModule: other version, no such module type here */)
            {
                SetKeyOrIdAfterDrop(new UnionKeKeyOrId(moduleData.Id));
                return true;
            }

            moduleData = ApplicationService.ModuleService.LocalizeModule(moduleData, PatternProjectDataViewModel.ModuleCollectionViewModel.ModuleCollection);

            if (moduleData == null)
            {
                return false;
            }

            SetKeyOrIdAfterDrop(new UnionKeKeyOrId(moduleData.Key));
            return true;
        }

        /// <summary>
        /// No type or subtype checks apply to pattern elements. The localization runs inside a
        /// transaction unit that the using declaration disposes when the method returns.
        /// </summary>
        private bool HandleDropPatternElement(IPatternElementData patternElementData)
        {
            if (CanLocalizeElements == false)
            {
                SetKeyOrIdAfterDrop(new UnionKeKeyOrId(patternElementData.Id), true, false);
                return true;
            }

            using WeakTransactionUnit transaction = new WeakTransactionUnit(TransactionId.DataModelExDialog_ApplyPatternElementChanges, new Guid());
            // The localized copy's Key becomes the selection, marked as a pattern element.
            patternElementData = ApplicationService.PatternElementService.LocalizePatternElement(patternElementData, PatternProjectDataViewModel.PatternElementCollectionViewModel.PatternElementCollection);

            if (patternElementData != null)
            {
                SetKeyOrIdAfterDrop(new UnionKeKeyOrId(patternElementData.Key), true, false);
            }

            return patternElementData != null;
        }

        private bool HandleDropColorArrangement(IColorArrangementData colorArrangementData)
        {
            if (CanLocalizeElements == false)
            {
                SetKeyOrIdAfterDrop(new UnionKeKeyOrId(colorArrangementData.Id), false, false);
                return true;
            }
            // The localized copy's Key is selected with the color arrangement flag, so the Key
            // lookups search color arrangements.
            colorArrangementData = ApplicationService
                .ColorArrangementService.LocalizeColorArrangement(
                    colorArrangementData, PatternProjectDataViewModel.ColorArrangementCollectionViewModel.ColorArrangementCollection, false);

            if (colorArrangementData == null)
            {
                return false;
            }
            SetKeyOrIdAfterDrop(new UnionKeKeyOrId(colorArrangementData.Key), false, true);
            return true;
        }
        /// <summary>
        /// Interface IDropKnittingActionHandler
        /// </summary>
        public bool DropElements(DragEventArgs dragEventArgs)
        {
            // Formats are checked in the order the data object reports them; the first handled
            // format decides the result.
            string[] formats = dragEventArgs.Data.GetFormats();

            foreach (string format in formats)
            {
                if (format == DataFormats.FileDrop)
                {
                    // Files are always imported into the project, so file drops are refused when
                    // localizing is off.
                    if (CanLocalizeElements == false)
                    {
                        return false;
                    }
                    string[]? st = (string[])dragEventArgs.Data.GetData(DataFormats.FileDrop);
                    if (st == null)
                    {
                        return false;
                    }

                    // Only a single dropped file is accepted; two files give false.
                    if (st.Length != 1)
                    {
                        return false;
                    }

                    string fileName = st[0];

                    // The suffix decides the import: ".spef" imports a pattern element, ".scaf" a
                    // color arrangement, any other name a knitting element. The test is
                    // case-sensitive, so "x.SPEF" takes the knitting element path.
                    if (fileName.EndsWith(".spef"))
                    {
                        IPatternElementData? patternElementData = ApplicationService
                            .PatternElementService.ImportPatternElementFile(
                                fileName, PatternProjectDataViewModel.PatternElementCollectionViewModel.PatternElementCollection);

                        if (patternElementData == null)
                        {
                            return false;
                        }

                        SetKeyOrIdAfterDrop(new UnionKeKeyOrId(patternElementData.Key), true, false);
                        return true;
                    }
                    if (fileName.EndsWith(".scaf"))
                    {
                        IColorArrangementData? colorArrangementData = ApplicationService
                            .ColorArrangementService.ImportColorArrangementElementFile(
                                fileName, PatternProjectDataViewModel.ColorArrangementCollectionViewModel.ColorArrangementCollection);

                        if (colorArrangementData == null)
                        {
                            return false;
                        }

                        // The color arrangement flag is set on this import path.
                        SetKeyOrIdAfterDrop(new UnionKeKeyOrId(colorArrangementData.Key), false, true);
                        return true;
                    }
                    else
                    {
                        IModuleData? moduleData = ApplicationService
                            .ModuleService.ImportModuleFile(
                                fileName, PatternProjectDataViewModel.ModuleCollectionViewModel.ModuleCollection);

                        if (moduleData == null)
                        {
                            return false;
                        }

                        SetKeyOrIdAfterDrop(new UnionKeKeyOrId(moduleData.Key), false, false);
                        return true;
                    }
                }

                // A pattern project group is accepted only if it holds exactly one descriptor.
                if (format == IPatternProjectGroupDescriptorExtensions.FormatTypeString)
                {
                    IPatternProjectGroupDescriptor? patternProjectGroupDescriptor = dragEventArgs.Data.GetPatterProjectGroupData(true);

                    if (patternProjectGroupDescriptor != null && patternProjectGroupDescriptor.Descriptors.Count() == 1)
                    {
                        // Process Knitting Elements
                        patternProjectGroupDescriptor.GetKnittingElements(
                            out IEnumerable<(string FileName, IModuleData ModuleData, IEnumerable<ErrorItem> Errors)> knittingElements);
                        // Knitting elements are tried first, then pattern elements, then color
                        // arrangements; the first entry with data is handled and its result
                        // returned, and entries without data only report their errors.
                        foreach ((string FileName, IModuleData ModuleData, IEnumerable<ErrorItem> Errors) knittingElement in knittingElements)
                        {
                            IModuleData? moduleData = knittingElement.ModuleData;
                            if (moduleData == null)
                            {
                                if (knittingElement.Errors != null)
                                {
                                    DragDropUtils.ShowFileError(knittingElement.FileName, knittingElement.Errors, false);
                                }
                            }
                            else
                            {
                                return HandleDropKnittingElement(moduleData);
                            }
                        }
                        // Process Pattern Elements
                        patternProjectGroupDescriptor.GetPatternElements(
                            out IEnumerable<(string FileName, IPatternElementData? IPatternElementData, IEnumerable<ErrorItem> Errors)> patternElements);
                        foreach ((string FileName, IPatternElementData? IPatternElementData, IEnumerable<ErrorItem> Errors) patternElement in patternElements)
                        {
                            IPatternElementData? patternElementData = patternElement.IPatternElementData;
                            if (patternElementData == null)
                            {
                                if (patternElement.Errors != null)
                                {
                                    DragDropUtils.ShowFileError(patternElement.FileName, patternElement.Errors, true);
                                }
                            }
                            else
                            {
                                return HandleDropPatternElement(patternElementData);
                            }
                        }
                        // Process Farbgestricke
                        patternProjectGroupDescriptor.GetColorArrangeElements(
                            out IEnumerable<(string FileName, IColorArrangementData? IColorArrangementData, IEnumerable<ErrorItem> Errors)> colorArrangeElements);
                        foreach ((string FileName, IColorArrangementData? IColorArrangementData, IEnumerable<ErrorItem> Errors) colorArrangeElement in colorArrangeElements)
                        {
                            IColorArrangementData? IColorArrangementData = colorArrangeElement.IColorArrangementData;
                            if (IColorArrangementData == null)
                            {
                                // Unlike the two loops above, the error display runs without
                                // checking Errors for null.
                                DragDropUtils.ShowFileError(colorArrangeElement.FileName, colorArrangeElement.Errors, false);
                            }
                            else
                            {
                                return HandleDropColorArrangement(IColorArrangementData);
                            }
                        }
                    }
                }
            }

            // A repository drag carries exactly two formats, the Id and the item type; any extra
            // format skips this branch.
            if (formats.Length == 2 && formats.Contains("RepositoryId") && formats.Contains("RepositoryType"))
            {
                // The as casts give null when the stored data has another type, and the check
                // below then returns false.
                Guid? repositoryId = dragEventArgs.Data.GetDataEx("RepositoryId") as Guid?;
                RepositoryItemType? repositoryType = dragEventArgs.Data.GetDataEx("RepositoryType") as RepositoryItemType?;

                if (repositoryId == null || repositoryType == null)
                {
                    return false;
                }
                // A link is resolved to its real action, which is passed to the same handlers as a
                // direct drop of that kind.
                if (repositoryType == RepositoryItemType.Link)
                {
                    IKnittingActionRepositoryLinkViewModel? repositoryLink = PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionRepositoryLinkViewModel(new UnionKeKeyOrId(repositoryId.Value));

                    if (repositoryLink?.RealAction == null)
                    {
                        return false;
                    }

                    switch (repositoryLink.RealAction.RepositoryType)
                    {
                        case RepositoryItemType.KnittingElement:
                            if (repositoryLink.RealAction is IModuleRepositoryViewModel moduleRepositoryViewModel)
                            {
                                IModuleData? moduleData = moduleRepositoryViewModel.ModuleData;
                                if (moduleData != null)
                                {
                                    return HandleDropKnittingElement(moduleData);
                                }
                            }

                            break;

                        case RepositoryItemType.ColorArrangement:
                            if (repositoryLink.RealAction is IColorArrangementViewModelBase colorArrangementViewModelBase)
                            {
                                IColorArrangementData? colorArrangementData = colorArrangementViewModelBase.ColorArrangementData;
                                if (colorArrangementData != null)
                                {
                                    return HandleDropColorArrangement(colorArrangementData);
                                }
                            }

                            break;

                        case RepositoryItemType.PatternElement:
                            if (repositoryLink.RealAction is IPatternElementViewModelBase patternElementViewModelBase)
                            {
                                IPatternElementData? patternElementData = patternElementViewModelBase.PatternElementData;
                                if (patternElementData != null)
                                {
                                    return HandleDropPatternElement(patternElementData);
                                }
                            }

                            break;

                        case RepositoryItemType.NeedleAction:
                            // A linked needle action is selected by the dragged Id without the
                            // type check done for a direct needle action.
                            SetKeyOrIdAfterDrop(new UnionKeKeyOrId(repositoryId.Value));
                            break;
                    }
                }
                // A direct needle action needs Undefined among the allowed types; the initial list
                // holds every ModuleTypes value, so it is accepted until Undefined is removed.
                if (repositoryType == RepositoryItemType.NeedleAction)
                {
                    if (AllowedKnittingElementTypes.Contains(ModuleTypes.Undefined))
                    {
                        SetKeyOrIdAfterDrop(new UnionKeKeyOrId(repositoryId.Value));
                        return true;
                    }
                }
            }
            // Reached when no format was handled.
            return false;
        }
        #endregion Private Methods
    }
}
