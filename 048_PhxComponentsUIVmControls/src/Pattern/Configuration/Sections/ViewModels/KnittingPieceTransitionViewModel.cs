/*
 * Presents the knitting-piece transition settings of a pattern configuration for binding. It
 * offers two knitting-action selectors (single piece and two pieces), two filtered lists of global
 * Sintral function calls, and flags for visibility and editability. The constructor subscribes to
 * the project-wide configuration and to the global function-call table. Setting Configuration
 * rebuilds both selectors and subscribes to that configuration when it is not the global one.
 * Selector events write keys and the Dalranix-path flag back into the configuration, while
 * configuration Changed events refresh selectors and raise notifications, with blockDataUpdate
 * suppressing the echo of the folder handlers' own writes. Cleanup detaches every handler the
 * object registers.
 */
using System;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.GlobalSintralFunctionCallRef;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.Sections.ViewModels
{
    public class KnittingPieceTransitionViewModel : BindingBase, ICleanup
    {
        /// <summary>
        /// The configuration being shown, null until the Configuration setter runs. The selector
        /// refresh methods and IsDefinitionModule tolerate null, but the Sintral item properties
        /// and the folder handlers dereference it directly.
        /// </summary>
        private IConfigurationData configuration;
        /// <summary>
        /// Project-wide configuration taken from the pattern collection. Its CombUsage drives
        /// visibility and enablement, and it stays subscribed from the constructor until Cleanup.
        /// </summary>
        private IConfigurationData globalConfiguration;
        /// <summary>
        /// Backing lists filled by UpdateSintralFunctionItems. The same instances are cleared and
        /// refilled rather than replaced, so existing bindings keep pointing at live collections.
        /// </summary>
        private ObservableCollection<ITableItemGlobalSintralFunctionCallViewModel> itemsSintralFunctionTransition;
        private ObservableCollection<ITableItemGlobalSintralFunctionCallViewModel> itemsSintralFunctionTransition2Piece;
        private bool areKnittingPieceTransitionValuesVisible;
        /// <summary>
        /// True while a folder handler writes to the configuration, so OnConfigurationChanged drops
        /// the Changed events those writes cause instead of refreshing again.
        /// </summary>
        private bool blockDataUpdate;

        public KnittingPieceTransitionViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            // One independent selector per transition kind. Their event handlers are attached only
            // by the refresh methods, once a configuration exists.
            KnittingPieceTransitionKeSelectorVm = new KnittingActionSelectorViewModel(patternProjectDataViewModel);
            KnittingPieceTransition2PiecesKeSelectorVm = new KnittingActionSelectorViewModel(patternProjectDataViewModel);
            this.itemsSintralFunctionTransition = new ActiproSoftware.Windows.DeferrableObservableCollection<ITableItemGlobalSintralFunctionCallViewModel>();
            this.itemsSintralFunctionTransition2Piece = new ActiproSoftware.Windows.DeferrableObservableCollection<ITableItemGlobalSintralFunctionCallViewModel>();

            // The lists are filled once here and then kept in step with the table through the
            // collection-changed subscription below.
            TableGlobalSintralFunctionCallViewModel = patternProjectDataViewModel.TableGlobalSintralFunctionCallViewModel;
            UpdateSintralFunctionItems();
            TableGlobalSintralFunctionCallViewModel.Items.AddCollectionChanged(OnTableGlobalSintralFunctionCallItemsChanged);

            globalConfiguration = patternProjectDataViewModel.PatternCollectionViewModel.PatternCollection.PatternConfiguration;
            // Subscribed for the object's lifetime. The Configuration setter deliberately never
            // unsubscribes this instance, even when it is also the shown configuration.
            globalConfiguration.Changed += OnConfigurationChanged;

            // The effective test is CombUsage == KnittingPieceTransition at construction time;
            // later CombUsage changes are handled in OnConfigurationChanged.
            if (false /* other version: (globalConfiguration.CombUsage != CombUsage.AllCombs && patternProjectDataViewModel.PatternCollectionViewModel.PatternCollection.MachineData?.Attrib.Comb.TypeId == CombType.CTIP) (no such comb type here) */ ||
                globalConfiguration.CombUsage == CombUsage.KnittingPieceTransition)
            {
                AreKnittingPieceTransitionValuesVisible = true;
            }
        }

        public void Cleanup()
        {
            // Detaches from the shown configuration first; when it is the global instance, the
            // global unsubscribe below runs on the same object.
            if (configuration != null)
            {
                configuration.Changed -= OnConfigurationChanged;
                configuration = null;
            }

            // After this, CanModifyKnittingPieceTransitionValues evaluates null ==
            // KnittingPieceTransition and returns false.
            globalConfiguration.Changed -= OnConfigurationChanged;
            globalConfiguration = null;

            // The handlers are removed before the selectors are cleaned up, so nothing raised
            // during their cleanup reaches this object.
            KnittingPieceTransitionKeSelectorVm.SelectionChanged -= OnKnittingPieceTransitionKeChanged;
            KnittingPieceTransitionKeSelectorVm.FolderChanged -= OnKnittingPieceTransitionKeFolderChanged;
            KnittingPieceTransition2PiecesKeSelectorVm.SelectionChanged -= OnKnittingPieceTransition2PiecesKeChanged;
            KnittingPieceTransition2PiecesKeSelectorVm.FolderChanged -= OnKnittingPieceTransition2PiecesKeFolderChanged;

            KnittingPieceTransitionKeSelectorVm.Cleanup();
            KnittingPieceTransition2PiecesKeSelectorVm.Cleanup();

            TableGlobalSintralFunctionCallViewModel.Items.RemoveCollectionChanged(OnTableGlobalSintralFunctionCallItemsChanged);
        }

        public IConfigurationData Configuration
        {
            get => configuration;
            set
            {
                // Only a real change reconfigures; assigning the same instance again does nothing.
                if (configuration != value)
                {
                    // The global configuration's subscription belongs to the constructor and
                    // Cleanup, so it is left attached here even when it was the shown
                    // configuration.
                    if (configuration != null && configuration != globalConfiguration)
                    {
                        configuration.Changed -= OnConfigurationChanged;
                    }

                    configuration = value;
                    // The selectors are rebuilt before OnAllPropertiesChanged, so bindings
                    // refreshed by that call already see selectors matching the new configuration.
                    InitKeSelectionControls();
                    OnAllPropertiesChanged();

                    // Subscribing only when distinct from the global instance keeps
                    // OnConfigurationChanged registered once per source.
                    if (configuration != null && configuration != globalConfiguration)
                    {
                        configuration.Changed += OnConfigurationChanged;
                    }
                }
            }
        }

        public ITableGlobalSintralFunctionCallViewModel TableGlobalSintralFunctionCallViewModel { get; set; }

        public KnittingActionSelectorViewModel KnittingPieceTransitionKeSelectorVm { get; }

        public KnittingActionSelectorViewModel KnittingPieceTransition2PiecesKeSelectorVm { get; }

        public ObservableCollection<ITableItemGlobalSintralFunctionCallViewModel> ItemsSintralFunctionTransition
        {
            get => itemsSintralFunctionTransition;
            set
            {
                if (itemsSintralFunctionTransition != value)
                {
                    itemsSintralFunctionTransition = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Selected Sintral function for the single-piece transition, matched on the inner Key of
        /// each item's Key against the configuration's stored key. It returns null when no list
        /// item carries that key.
        /// </summary>
        public ITableItemGlobalSintralFunctionCallViewModel SintralFunctionTransitionItemVm
        {
            get
            {
                var item = ItemsSintralFunctionTransition.FirstOrDefault(m => m.Key.Key == configuration.SintralFunctionKnittingPieceTransition.Key);
                if (item == null && false /* other version: ApplicationSettings.ApplicationKind == ApplicationKind.IM3 (no such application kind here) */ && configuration.SintralFunctionKnittingPieceTransition.Key != 0)
                {
                    var selectedFunction = TableGlobalSintralFunctionCallViewModel.CreateItem();
                    selectedFunction.Description = Translation[TranslationKeys.SintralPage_Label_OwnFunction].ToString();
                    selectedFunction.Name = Translation[TranslationKeys.SintralPage_Label_OwnFunction].ToString();
                    selectedFunction.Key = configuration.SintralFunctionKnittingPieceTransition;
                    TableGlobalSintralFunctionCallViewModel.AddItem(selectedFunction);
                    item = ItemsSintralFunctionTransition.FirstOrDefault(m => m.Key.Key == configuration.SintralFunctionKnittingPieceTransition.Key);
                }
                return item;
            }
            set
            {
                // Writes happen only for single-pattern configurations, with a non-null value
                // whose key differs. For example, stored key 12 and chosen key 12 does nothing,
                // while chosen key 15 proceeds.
                if (!configuration.IsProjectConfiguration && value != null && configuration.SintralFunctionKnittingPieceTransition.Key != value.Key.Key)
                {
                    // The cast relies on a non-project configuration being an
                    // ISinglePatternConfigurationData.
                    var singlePattern = (ISinglePatternConfigurationData)configuration;
                    // The transaction groups the unload, the key change and the regeneration into
                    // one unit.
                    using (var transaction = new TransactionUnit(TransactionId.SintralFromConfiguration, true))
                    {
                        var sintralFunctionHandler = DependencyInjectionFactory.GetInstance<ISintralFunctions>();
                        // An empty stored key means no function was assigned, so there are no
                        // table keys to release.
                        if (configuration.SintralFunctionKnittingPieceTransition.Key != Key16.Empty.Key)
                        {
                            // The previous function is looked up in the project's table by the
                            // stored key; continuing the example, this finds the entry with key 12
                            // before 15 is stored.
                            var usedSintralFunctionPrevious = configuration.PatternProject.TableGlobalSintralFunctionCall.FirstOrDefault(c => c.Key.Key == configuration.SintralFunctionKnittingPieceTransition.Key);
                            sintralFunctionHandler.UnloadSintralUsedTableKeys(usedSintralFunctionPrevious);
                        }
                        // The new key is stored before UpdateGlobalFunction runs, so the
                        // regeneration sees function 15.
                        configuration.SintralFunctionKnittingPieceTransition = value.Key;
                        sintralFunctionHandler.UpdateGlobalFunction(configuration.IsProjectConfiguration ? configuration.PatternProject : singlePattern.SinglePattern.PatternProject);
                    }
                    // Raised after the transaction block has ended.
                    OnAutoPropertyChanged();
                }
            }
        }

        public ObservableCollection<ITableItemGlobalSintralFunctionCallViewModel> ItemsSintralFunctionTransition2Piece
        {
            get => itemsSintralFunctionTransition2Piece;
            set
            {
                if (itemsSintralFunctionTransition2Piece != value)
                {
                    itemsSintralFunctionTransition2Piece = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Two-piece counterpart of SintralFunctionTransitionItemVm, reading and writing
        /// SintralFunctionKnittingPieceTransition2Pieces and matching against the two-piece list.
        /// </summary>
        public ITableItemGlobalSintralFunctionCallViewModel SintralFunctionTransition2PieceItemVm
        {
            get
            {
                var item = ItemsSintralFunctionTransition2Piece.FirstOrDefault(m => m.Key.Key == configuration.SintralFunctionKnittingPieceTransition2Pieces.Key);
                if (item == null && false /* other version: ApplicationSettings.ApplicationKind == ApplicationKind.IM3 (no such application kind here) */ && configuration.SintralFunctionKnittingPieceTransition2Pieces.Key != 0)
                {
                    var selectedFunction = TableGlobalSintralFunctionCallViewModel.CreateItem();
                    selectedFunction.Description = Translation[TranslationKeys.SintralPage_Label_OwnFunction].ToString();
                    selectedFunction.Name = Translation[TranslationKeys.SintralPage_Label_OwnFunction].ToString();
                    selectedFunction.Key = configuration.SintralFunctionKnittingPieceTransition2Pieces;
                    TableGlobalSintralFunctionCallViewModel.AddItem(selectedFunction);
                    item = ItemsSintralFunctionTransition2Piece.FirstOrDefault(m => m.Key.Key == configuration.SintralFunctionKnittingPieceTransition2Pieces.Key);
                }
                return item;
            }
            set
            {
                // Same guards as the single-piece setter: project configurations, null values and
                // unchanged keys are ignored.
                if (!configuration.IsProjectConfiguration && value != null && configuration.SintralFunctionKnittingPieceTransition2Pieces.Key != value.Key.Key)
                {
                    var singlePattern = (ISinglePatternConfigurationData)configuration;
                    using (var transaction = new TransactionUnit(TransactionId.SintralFromConfiguration, true))
                    {
                        var sintralFunctionHandler = DependencyInjectionFactory.GetInstance<ISintralFunctions>();
                        // Releases the table keys of the previously assigned two-piece function,
                        // if any, before the key is replaced.
                        if (configuration.SintralFunctionKnittingPieceTransition2Pieces.Key != Key16.Empty.Key)
                        {
                            var usedSintralFunctionPrevious = configuration.PatternProject.TableGlobalSintralFunctionCall.FirstOrDefault(c => c.Key.Key == configuration.SintralFunctionKnittingPieceTransition2Pieces.Key);
                            sintralFunctionHandler.UnloadSintralUsedTableKeys(usedSintralFunctionPrevious);
                        }
                        configuration.SintralFunctionKnittingPieceTransition2Pieces = value.Key;
                        sintralFunctionHandler.UpdateGlobalFunction(configuration.IsProjectConfiguration ? configuration.PatternProject : singlePattern.SinglePattern.PatternProject);
                    }
                    OnAutoPropertyChanged();
                }
            }
        }
        public bool IsDefinitionModule
        {
            // Reports false when no configuration is shown, so bindings work before Configuration
            // is set.
            get => configuration?.IsKnittingPieceTransitionModule ?? false;
            set
            {
                // The setter delegates all data changes to UpdateTransitionDefinitionType and
                // notifies only when the flag actually differs.
                if (configuration != null && configuration.IsKnittingPieceTransitionModule != value)
                {
                    UpdateTransitionDefinitionType(value);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Editing is allowed only while the project-wide comb usage is KnittingPieceTransition,
        /// regardless of the shown configuration.
        /// </summary>
        public bool CanModifyKnittingPieceTransitionValues => globalConfiguration?.CombUsage == CombUsage.KnittingPieceTransition;

        /// <summary>
        /// Set by the constructor and by CombUsage changes in OnConfigurationChanged; the view only
        /// reads it.
        /// </summary>
        public bool AreKnittingPieceTransitionValuesVisible
        {
            get { return areKnittingPieceTransitionValuesVisible; }
            set
            {
                if (areKnittingPieceTransitionValuesVisible != value)
                {
                    areKnittingPieceTransitionValuesVisible = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Sintral functions apply only when a configuration is shown, its transition is not
        /// defined by a module, and the project-wide comb usage is KnittingPieceTransition.
        /// </summary>
        public bool AreSintralFunctionsEnabled => configuration != null && !configuration.IsKnittingPieceTransitionModule && globalConfiguration?.CombUsage == CombUsage.KnittingPieceTransition;

        private void InitKeSelectionControls()
        {
            RefreshKnittingPieceTransitionKeSelectionControls();
            RefreshKnittingPieceTransition2PiecesKeSelectionControls();
        }

        /// <summary>
        /// Handlers are detached first so that setting KeyOrId and the folder below does not write
        /// back into the configuration. They are re-attached once at the end, so repeated refreshes
        /// never stack subscriptions. With no configuration the selector is left detached.
        /// </summary>
        private void RefreshKnittingPieceTransitionKeSelectionControls()
        {
            KnittingPieceTransitionKeSelectorVm.SelectionChanged -= OnKnittingPieceTransitionKeChanged;
            KnittingPieceTransitionKeSelectorVm.FolderChanged -= OnKnittingPieceTransitionKeFolderChanged;
            if (configuration != null)
            {
                KnittingPieceTransitionKeSelectorVm.IsBreadcrumbVisible = true;
                KnittingPieceTransitionKeSelectorVm.ShowEmptyEntry = true;
                KnittingPieceTransitionKeSelectorVm.AllowedKnittingElementTypes = new List<ModuleTypes>() { /* other version: ModuleTypes.Knitting (no such module type here) */ };
                KnittingPieceTransitionKeSelectorVm.AllowedKnittingElementSubTypes = new List<ModuleSubTypes>() { /* other version: ModuleSubTypes.KnittingPieceTransition (no such sub type here) */ };
                KnittingPieceTransitionKeSelectorVm.VisibleRootId = ConstantId.RootKnittingPieceTransitionFolderId;
                // The Dalranix path opens the Dalranix folder, labels the empty entry as automatic
                // selection and shows only local elements. The user path opens the user folder
                // with an unlabeled empty entry and shows all elements.
                if (configuration.IsKnittingPieceTransitionKePathDalranix)
                {
                    KnittingPieceTransitionKeSelectorVm.SetFolderId(ConstantId.DalranixKnittingPieceTransitionFolderId, false, false);
                    KnittingPieceTransitionKeSelectorVm.EmptyEntryTextResource = TranslationKeys.ComponentControls_ConfigurationControl_TextCombThreadKeAutoSelect;
                    KnittingPieceTransitionKeSelectorVm.ShowOnlyLocalKnittingElements = true;
                }
                else
                {
                    KnittingPieceTransitionKeSelectorVm.SetFolderId(ConstantId.UserKnittingPieceTransitionFolderId, false, false);
                    KnittingPieceTransitionKeSelectorVm.EmptyEntryTextResource = string.Empty;
                    KnittingPieceTransitionKeSelectorVm.ShowOnlyLocalKnittingElements = false;
                }
                // The selection is loaded from the configuration after the folder is set and
                // before handlers return, so this assignment is not reported back.
                KnittingPieceTransitionKeSelectorVm.KeyOrId = configuration.KnittingPieceTransitionKe;
                KnittingPieceTransitionKeSelectorVm.SelectionChanged += OnKnittingPieceTransitionKeChanged;
                KnittingPieceTransitionKeSelectorVm.FolderChanged += OnKnittingPieceTransitionKeFolderChanged;
            }
        }

        /// <summary>
        /// Mirror of the single-piece refresh for the two-piece selector, reading
        /// IsKnittingPieceTransition2PiecesKePathDalranix and KnittingPieceTransitionKe2Pieces.
        /// </summary>
        private void RefreshKnittingPieceTransition2PiecesKeSelectionControls()
        {
            KnittingPieceTransition2PiecesKeSelectorVm.SelectionChanged -= OnKnittingPieceTransition2PiecesKeChanged;
            KnittingPieceTransition2PiecesKeSelectorVm.FolderChanged -= OnKnittingPieceTransition2PiecesKeFolderChanged;
            if (configuration != null)
            {
                KnittingPieceTransition2PiecesKeSelectorVm.IsBreadcrumbVisible = true;
                KnittingPieceTransition2PiecesKeSelectorVm.ShowEmptyEntry = true;
                KnittingPieceTransition2PiecesKeSelectorVm.AllowedKnittingElementTypes = new List<ModuleTypes>() { /* other version: ModuleTypes.Knitting (no such module type here) */ };
                KnittingPieceTransition2PiecesKeSelectorVm.AllowedKnittingElementSubTypes = new List<ModuleSubTypes>() { /* other version: ModuleSubTypes.KnittingPieceTransition2Pieces (no such sub type here) */ };
                KnittingPieceTransition2PiecesKeSelectorVm.VisibleRootId = ConstantId.RootKnittingPieceTransitionFolderId;
                if (configuration.IsKnittingPieceTransition2PiecesKePathDalranix)
                {
                    KnittingPieceTransition2PiecesKeSelectorVm.SetFolderId(ConstantId.DalranixKnittingPieceTransitionFolderId, false, false);
                    KnittingPieceTransition2PiecesKeSelectorVm.EmptyEntryTextResource = TranslationKeys.ComponentControls_ConfigurationControl_TextCombThreadKeAutoSelect;
                    KnittingPieceTransition2PiecesKeSelectorVm.ShowOnlyLocalKnittingElements = true;
                }
                else
                {
                    KnittingPieceTransition2PiecesKeSelectorVm.SetFolderId(ConstantId.UserKnittingPieceTransitionFolderId, false, false);
                    KnittingPieceTransition2PiecesKeSelectorVm.EmptyEntryTextResource = string.Empty;
                    KnittingPieceTransition2PiecesKeSelectorVm.ShowOnlyLocalKnittingElements = false;
                }
                KnittingPieceTransition2PiecesKeSelectorVm.KeyOrId = configuration.KnittingPieceTransitionKe2Pieces;
                KnittingPieceTransition2PiecesKeSelectorVm.SelectionChanged += OnKnittingPieceTransition2PiecesKeChanged;
                KnittingPieceTransition2PiecesKeSelectorVm.FolderChanged += OnKnittingPieceTransition2PiecesKeFolderChanged;
            }
        }

        private void UpdateTransitionDefinitionType(bool isTransitionDefinitionModule)
        {
            // Because the method only proceeds when the flag changes, the initial value captured
            // next is always the opposite of the new one.
            if (configuration != null && configuration.IsKnittingPieceTransitionModule != isTransitionDefinitionModule)
            {
                var isKnittingPieceTransitionModuleInitial = configuration.IsKnittingPieceTransitionModule;
                var sintralFunctionHandler = DependencyInjectionFactory.GetInstance<ISintralFunctions>();

                // The flag is written first; every later read of IsKnittingPieceTransitionModule
                // in this method sees the new value.
                configuration.IsKnittingPieceTransitionModule = isTransitionDefinitionModule;

                // Entering module mode releases the table keys of both assigned Sintral functions
                // for single patterns. The stored keys themselves stay in the configuration.
                if (configuration.IsKnittingPieceTransitionModule)
                {
                    if (configuration.SintralFunctionKnittingPieceTransition.Key != Key16.Empty.Key && !configuration.IsProjectConfiguration)
                    {
                        var oldSintralFunctionCallKnittingPieceTransition = TableGlobalSintralFunctionCallViewModel.DataTable.FirstOrDefault(c => c.Key.Key == configuration.SintralFunctionKnittingPieceTransition.Key);
                        sintralFunctionHandler.UnloadSintralUsedTableKeys(oldSintralFunctionCallKnittingPieceTransition);
                    }
                    if (configuration.SintralFunctionKnittingPieceTransition2Pieces.Key != Key16.Empty.Key && !configuration.IsProjectConfiguration)
                    {
                        var oldSintralFunctionCallKnittingPieceTransition2Pieces = TableGlobalSintralFunctionCallViewModel.DataTable.FirstOrDefault(c => c.Key.Key == configuration.SintralFunctionKnittingPieceTransition2Pieces.Key);
                        sintralFunctionHandler.UnloadSintralUsedTableKeys(oldSintralFunctionCallKnittingPieceTransition2Pieces);
                    }
                }

                // Since initial equals not-new, the condition reduces to a single-pattern
                // configuration leaving module mode. That case regenerates only the pattern's own
                // project.
                if (!configuration.IsProjectConfiguration && (isKnittingPieceTransitionModuleInitial || !configuration.IsKnittingPieceTransitionModule))
                {
                    var singlePattern = (ISinglePatternConfigurationData)configuration;
                    sintralFunctionHandler.UpdateGlobalFunction(singlePattern.SinglePattern.PatternProject);
                }
                else
                {
                    // Reached for project configurations and for single patterns entering module
                    // mode. The project is regenerated only if some single pattern is neither in
                    // module mode nor has a Sintral function key. For example, one module pattern
                    // plus one pattern with an empty key triggers the update.
                    var isProjectWithoutTransitionDefinitionModule = false;
                    // A missing pattern collection is treated as having no orders, so no update
                    // happens.
                    foreach (var order in configuration.PatternProject.PatternCollection?.Orders ?? new List<IOrderData>())
                    {
                        foreach (var singlePattern in order.SinglePatterns)
                        {
                            if (!singlePattern.Configuration.IsKnittingPieceTransitionModule && singlePattern.Configuration.SintralFunctionKnittingPieceTransition.Key == Key16.Empty.Key)
                            {
                                isProjectWithoutTransitionDefinitionModule = true;
                            }
                        }
                    }
                    if (isProjectWithoutTransitionDefinitionModule)
                    {
                        sintralFunctionHandler.UpdateGlobalFunction(configuration.PatternProject);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds both lists from the table's sub-items. Items with MainIndex 5 go to the
        /// single-piece list and items with MainIndex 6 go to the two-piece list. Items with
        /// MainIndex 550 are appended to both, so they always follow the specific ones.
        /// </summary>
        private void UpdateSintralFunctionItems()
        {
            itemsSintralFunctionTransition.Clear();
            itemsSintralFunctionTransition2Piece.Clear();

            TableGlobalSintralFunctionCallViewModel.Items.Where(m => m.IsSubItem && m.MainIndex == 5).ForEach(m => itemsSintralFunctionTransition.Add(m));
            TableGlobalSintralFunctionCallViewModel.Items.Where(m => m.IsSubItem && m.MainIndex == 6).ForEach(m => itemsSintralFunctionTransition2Piece.Add(m));

            TableGlobalSintralFunctionCallViewModel.Items.Where(m => m.IsSubItem && m.MainIndex == 550).ForEach(m => itemsSintralFunctionTransition.Add(m));
            TableGlobalSintralFunctionCallViewModel.Items.Where(m => m.IsSubItem && m.MainIndex == 550).ForEach(m => itemsSintralFunctionTransition2Piece.Add(m));

            // The selected-item properties are re-raised because the matching item instances may
            // have been replaced by the rebuild.
            OnPropertyChanged(() => SintralFunctionTransitionItemVm);
            OnPropertyChanged(() => SintralFunctionTransition2PieceItemVm);
        }

        /// <summary>
        /// Any change to the table, whatever its kind, triggers a full rebuild of both lists.
        /// </summary>
        private void OnTableGlobalSintralFunctionCallItemsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateSintralFunctionItems();
        }

        private void OnKnittingPieceTransitionKeChanged(object sender, UnionKeKeyOrId? e)
        {
            // A null selection is ignored, so clearing the selector never erases the stored
            // element. An unchanged value causes no write.
            if (configuration != null)
            {
                var oldKe = configuration.KnittingPieceTransitionKe;
                if (oldKe != e && e != null)
                {
                    configuration.KnittingPieceTransitionKe = e.Value;
                }
            }
        }

        private void OnKnittingPieceTransition2PiecesKeChanged(object sender, UnionKeKeyOrId? e)
        {
            // Two-piece counterpart: a null selection or an unchanged value leaves
            // KnittingPieceTransitionKe2Pieces untouched.
            if (configuration != null)
            {
                var oldKe = configuration.KnittingPieceTransitionKe2Pieces;
                if (oldKe != e && e != null)
                {
                    configuration.KnittingPieceTransitionKe2Pieces = e.Value;
                }
            }
        }

        private void OnKnittingPieceTransitionKeFolderChanged(object sender, EventArgs e)
        {
            // The path counts as Dalranix when the selector sits in the Dalranix transition
            // folder. It also counts when it returns to the root from the Dalranix comb-thread
            // folder.
            var isDalranixSelected = KnittingPieceTransitionKeSelectorVm.FolderId == ConstantId.DalranixKnittingPieceTransitionFolderId;
            // For example, FolderId equal to the root while CurrentFolderId is the Dalranix
            // comb-thread folder yields true. FolderId equal to the user transition folder yields
            // false.
            if (KnittingPieceTransitionKeSelectorVm.CurrentFolderId == ConstantId.DalranixCombThreadFolderId && KnittingPieceTransitionKeSelectorVm.FolderId == ConstantId.RootId)
            {
                isDalranixSelected = true;
            }

            // Set before the configuration write so its Changed event does not trigger a second
            // refresh; the explicit refresh below replaces it.
            blockDataUpdate = true;
            configuration.IsKnittingPieceTransitionKePathDalranix = isDalranixSelected;
            if (isDalranixSelected)
            {
                // The Dalranix path starts with the empty entry, which is shown as automatic
                // selection.
                KnittingPieceTransitionKeSelectorVm.KeyOrId = new UnionKeKeyOrId(Key16.Empty);
            }

            // Reconfigures folder, empty-entry text and local-only filter for the chosen path, and
            // reloads KeyOrId from the configuration.
            RefreshKnittingPieceTransitionKeSelectionControls();
            // Changed events raised while the flag was set are dropped, not queued, so this
            // refresh is the only update they get.
            blockDataUpdate = false;
        }

        private void OnKnittingPieceTransition2PiecesKeFolderChanged(object sender, EventArgs e)
        {
            // This uses the same Dalranix detection as the single-piece selector, applied to the
            // two-piece selector.
            var isDalranixSelected = KnittingPieceTransition2PiecesKeSelectorVm.FolderId == ConstantId.DalranixKnittingPieceTransitionFolderId;
            if (KnittingPieceTransition2PiecesKeSelectorVm.CurrentFolderId == ConstantId.DalranixCombThreadFolderId && KnittingPieceTransition2PiecesKeSelectorVm.FolderId == ConstantId.RootId)
            {
                isDalranixSelected = true;
            }

            // Shares the same blockDataUpdate flag as the single-piece handler, for the same
            // reason.
            blockDataUpdate = true;
            configuration.IsKnittingPieceTransition2PiecesKePathDalranix = isDalranixSelected;
            if (isDalranixSelected)
            {
                KnittingPieceTransition2PiecesKeSelectorVm.KeyOrId = new UnionKeKeyOrId(Key16.Empty);
            }

            // Rebuilds the two-piece selector for the new path and reloads its selection from
            // KnittingPieceTransitionKe2Pieces.
            RefreshKnittingPieceTransition2PiecesKeSelectionControls();
            blockDataUpdate = false;
        }

        /// <summary>
        /// Receives Changed events from both the global configuration and a distinct shown
        /// configuration, and routes each changed property to the matching refresh or notification.
        /// </summary>
        private void OnConfigurationChanged(object sender, EventArgs<ConfigurationProperties> e)
        {
            // check combthread value not modified by update of other vaules (otherwise infinity loop)
            if (blockDataUpdate)
                return;

            // if current thread is not ui thread, the change of properties should be executed via ui dispatcher
            if (!ApplicationSettings.UIDispatcher.CheckAccess())
            {
                // Re-posts the whole call to the UI dispatcher, where the blockDataUpdate check
                // runs again before any property is touched.
                ApplicationSettings.UIDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => OnConfigurationChanged(sender, e)));
                return;
            }
            switch (e.Argument)
            {
                case ConfigurationProperties.KnittingPieceTransitionKe:
                case ConfigurationProperties.IsKnittingPieceTransitionKePathDalranix:
                    // A new element or a new path only needs the single-piece selector rebuilt;
                    // the two-piece selector is unaffected.
                    RefreshKnittingPieceTransitionKeSelectionControls();
                    break;
                case ConfigurationProperties.KnittingPieceTransitionKe2Pieces:
                case ConfigurationProperties.IsKnittingPieceTransition2PiecesKePathDalranix:
                    RefreshKnittingPieceTransition2PiecesKeSelectionControls();
                    break;
                case ConfigurationProperties.SintralFunctionKnittingPieceTransition:
                case ConfigurationProperties.SintralFunctionKnittingPieceTransition2Pieces:
                    // Both selected-item notifications are raised for either key, since each
                    // getter re-reads the configuration.
                    OnPropertyChanged(() => SintralFunctionTransitionItemVm);
                    OnPropertyChanged(() => SintralFunctionTransition2PieceItemVm);
                    break;
                case ConfigurationProperties.IsKnittingPieceTransitionModule:
                case ConfigurationProperties.CombUsage:
                    OnPropertyChanged(() => IsDefinitionModule);
                    OnPropertyChanged(() => CanModifyKnittingPieceTransitionValues);
                    OnPropertyChanged(() => AreSintralFunctionsEnabled);
                    // CombUsage None leaves visibility as it was. Any other value sets it, for
                    // example AllCombs hides the values and KnittingPieceTransition shows them.
                    if (globalConfiguration != null && globalConfiguration.CombUsage != CombUsage.None)
                    {
                        AreKnittingPieceTransitionValuesVisible = globalConfiguration.CombUsage == CombUsage.KnittingPieceTransition;
                    }
                    break;
            }
        }
    }
}
