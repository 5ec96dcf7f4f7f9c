/*
 * Binds the comb thread section of a configuration screen to an IConfigurationData. Two knitting
 * action selectors edit the one-part and two-part comb thread elements, and two lists offer
 * Sintral functions for the same two cases. The constructor wires the selectors, fills the
 * function lists from the project's global Sintral function call table, and subscribes to that
 * table and to the pattern collection's global configuration. The Configuration setter then
 * attaches the edited configuration, which may be that same global one. Selector events write into
 * the configuration, and configuration Changed events, run on the UI dispatcher, refresh the
 * selectors or raise property notifications, while blockDataUpdate mutes those events during
 * folder handling.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using ActiproSoftware.Windows;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.GlobalSintralFunctionCallRef;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector;
using Phx.Components.ViewModelFactory;
using Phx.Extensions;
using Phx.Components.UI.VmControls.CompleteDragControl.ViewModels;
using Phx.Components.Infrastructure.Messaging;
using System.Windows.Controls;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementDefinitionsBase;
using Phx.Components.ViewModelFactory.Messages;
using Phx.Components.Data.HardwareData.ClampForm;
using Phx.Components.Data.HardwareData.Banding;
using Phx.Components.UI.VmControls.DriverGatheringPart.ViewModels;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementsLib;
using Phx.Components.Data.HardwareData;
using Phx.Components.UI.VmControls.DraggableKnittingElements.ViewModels.ValueModels;
using Phx.Components.UI.VmControls.DragMachinePart.ViewModels;
using Phx.Components.UI.VmControls.DragMachinePart.ViewModels.MachineParts;
using Phx.Components.UI.VmControls.Steering.ViewModels.Consumption;
using Phx.Components.UI.VmControls.Steering.ViewModels.Threads.Black;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.Sections.ViewModels
{
    /// <summary>
    /// View model for one comb thread section. It must receive a Configuration before its
    /// configuration-dependent getters are read, and Cleanup must run before it is dropped so that
    /// the table, configuration and selector subscriptions are released.
    /// </summary>
    public class CombThreadViewModel : BindingBase, Infrastructure.ICleanup
    {
        #region Private fields

        
        /// <summary>
        /// The configuration currently edited; null until the Configuration setter runs and set to
        /// null again by Cleanup. It can be the same instance as globalConfiguration.
        /// </summary>
        private IConfigurationData configuration;
        /// <summary>
        /// The pattern collection's own configuration. It is subscribed for the whole lifetime, so
        /// CombUsage changes there reach OnConfigurationChanged even while another configuration is
        /// edited.
        /// </summary>
        private IConfigurationData globalConfiguration;
        /// <summary>
        /// Backing field for AreCombThreadValuesVisible; set true in the constructor and later
        /// driven by the global CombUsage.
        /// </summary>
        private bool areCombThreadValuesVisible;
        /// <summary>
        /// True while a folder handler writes path flags and keys into the configuration, so
        /// OnConfigurationChanged ignores the resulting events instead of refreshing the selector
        /// that is mid-update.
        /// </summary>
        private bool blockDataUpdate;
        #endregion


        #region Constructor
        /// <summary>
        /// Both selectors are built before any configuration exists. Their SelectionChanged and
        /// FolderChanged handlers are attached only later by the refresh methods that Configuration
        /// triggers.
        /// </summary>
        public CombThreadViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            // Selector for the one-part comb thread element. With the constant false condition,
            // the visible root resolves to RootCombThreadKwFolderId.
            CombThreadKeSelectorVm = new KnittingActionSelectorViewModel(patternProjectDataViewModel)
            {
                IsBreadcrumbVisible = true,
                ShowEmptyEntry = true,
                AllowedKnittingElementTypes = new List<ModuleTypes> { /* other version: ModuleTypes.Module (no such module type here) */ },
                AllowedKnittingElementSubTypes = new List<ModuleSubTypes> { /* other version: ModuleSubTypes.Module_CombThread (no such sub type here) */ },
                VisibleRootId = false /* other version: patternProjectDataViewModel.ProjectKind == PatternProjectKind.Pp (no such project kind here) */
                                    ? ConstantId.RootCombThreadFolderId
                                    : ConstantId.RootCombThreadKwFolderId
            };
            
            // Selector for the two-part comb thread element, configured like the one-part selector
            // and rooted at the same folder.
            CombThread2PiecesKeSelectorVm = new KnittingActionSelectorViewModel(patternProjectDataViewModel)
            {
                IsBreadcrumbVisible = true,
                ShowEmptyEntry = true,
                AllowedKnittingElementTypes = new List<ModuleTypes> { /* other version: ModuleTypes.Module (no such module type here) */ },
                AllowedKnittingElementSubTypes = new List<ModuleSubTypes> { /* other version: ModuleSubTypes.Module_CombThreadForTwoPieces (no such sub type here) */ },
                VisibleRootId = false /* other version: patternProjectDataViewModel.ProjectKind == PatternProjectKind.Pp (no such project kind here) */
                                    ? ConstantId.RootCombThreadFolderId
                                    : ConstantId.RootCombThreadKwFolderId
            };

            // Both lists must exist before UpdateSintralFunctionItems runs below, because that
            // method clears and refills them.
            ItemsSintralFunctionCombThead2Piece = new DeferrableObservableCollection<ITableItemGlobalSintralFunctionCallViewModel>();
            ItemsSintralFunctionCombThead       = new DeferrableObservableCollection<ITableItemGlobalSintralFunctionCallViewModel>();

            // The table is taken from the project view model. Its Items feed both function lists,
            // and it is also used to add items and to reach the underlying DataTable.
            TableGlobalSintralFunctionCallViewModel = patternProjectDataViewModel.TableGlobalSintralFunctionCallViewModel;
            // Initial fill of the function lists. Later fills come from the CollectionChanged
            // handler attached on the next line.
            UpdateSintralFunctionItems();

            // Any add, remove or reset in the global function table rebuilds both lists through
            // OnTableGlobalSintralFunctionCallItemsChanged.
            TableGlobalSintralFunctionCallViewModel.Items.AddCollectionChanged(OnTableGlobalSintralFunctionCallItemsChanged);

            // Taken from the pattern collection, so every section built for the same collection
            // listens to the same global configuration instance.
            globalConfiguration =  patternProjectDataViewModel.PatternCollectionViewModel.PatternCollection.PatternConfiguration;

            // Attached here once. The Configuration setter skips attaching or detaching when the
            // edited configuration is this instance, so the handler is never registered twice for
            // it.
            globalConfiguration.Changed += OnConfigurationChanged;
            
            // Values start visible. The UsedCombThreadType and CombUsage branch of
            // OnConfigurationChanged later sets visibility from the global CombUsage.
            if (true /* other version: globalConfiguration.CombUsage != CombUsage.UseAlwaysMatrixAbove &&
                patternProjectDataViewModel.PatternCollectionViewModel.PatternCollection.MachineData.Attrib.Comb.TypeId != CombType.RundBCR (no such comb usage and comb type here) */)
            {
                AreCombThreadValuesVisible = true;
            }
        }

        #endregion
        
        #region ICleanup implementation
        /// <summary>
        /// Releases the subscriptions in reverse of how they were made: edited configuration,
        /// global configuration, selector events, selector cleanup, then the table's collection
        /// handler. Afterwards both configuration fields are null.
        /// </summary>
        public void Cleanup()
        {
            if (configuration != null)
            {   
                // When the edited configuration is the global one, this removal and the one below
                // both target the same event on the same instance.
                configuration.Changed -= OnConfigurationChanged;
                configuration = null;
            }
            
            globalConfiguration.Changed -= OnConfigurationChanged;
            globalConfiguration = null;

            // These handlers were attached by the refresh methods. They are removed here before
            // the selectors' own Cleanup runs.
            CombThreadKeSelectorVm.SelectionChanged -= OnCombThreadKeChanged;
            CombThreadKeSelectorVm.FolderChanged -= OnCombThreadKeFolderChanged;

            CombThread2PiecesKeSelectorVm.SelectionChanged -= OnCombThreadKe2PiecesKeChanged;
            CombThread2PiecesKeSelectorVm.FolderChanged -= OnCombThread2PiecesKeFolderChanged;

            CombThreadKeSelectorVm.Cleanup();
            CombThread2PiecesKeSelectorVm.Cleanup();
            
            // Without this removal, the shared global function table would keep calling back into
            // this instance after cleanup.
            TableGlobalSintralFunctionCallViewModel.Items.RemoveCollectionChanged(OnTableGlobalSintralFunctionCallItemsChanged);
        }

        #endregion
        
        #region Public Properties

        /// <summary>
        /// The setter runs only on a real change. It detaches the old configuration's handler,
        /// stores the new one, re-initialises both selectors, raises change notifications for all
        /// properties, and only then attaches the new handler. The global configuration is skipped
        /// on both ends because it stays subscribed from the constructor. For example, switching
        /// from a single-pattern configuration A to the global configuration G detaches A and
        /// attaches nothing.
        /// </summary>
        public IConfigurationData Configuration
        {
            get => configuration;
            set
            {
                if (configuration != value)
                {
                    if (configuration != null && configuration != globalConfiguration)
                        configuration.Changed -= OnConfigurationChanged;
                    
                    configuration = value;
                   
                    // Pushes the stored element keys and folder paths into the selectors. It must
                    // run after the field is assigned, because the refresh methods read
                    // configuration.
                    InitKeSelectionControls();
                    
                    OnAllPropertiesChanged();
                    
                    if (configuration != null && configuration != globalConfiguration)
                        configuration.Changed += OnConfigurationChanged;
                }
            }
        }
        
        /// <summary>
        /// Source of both function lists and the target for AddItem. It is read again in Cleanup to
        /// detach the collection handler.
        /// </summary>
        public ITableGlobalSintralFunctionCallViewModel TableGlobalSintralFunctionCallViewModel { get; set; }

        public KnittingActionSelectorViewModel CombThreadKeSelectorVm { get; set; }
        
        public KnittingActionSelectorViewModel CombThread2PiecesKeSelectorVm { get; set; }
        
        /// <summary>
        /// Sub-items of the global function table whose MainIndex is 2 or 550, rebuilt by
        /// UpdateSintralFunctionItems.
        /// </summary>
        public ObservableCollection<ITableItemGlobalSintralFunctionCallViewModel> ItemsSintralFunctionCombThead { get; }
        
        /// <summary>
        /// Selected one-part Sintral function, matched by the numeric part of the stored
        /// SintralFunctionCombTheadKey. The getter dereferences configuration, so it relies on
        /// Configuration having been set.
        /// </summary>
        public ITableItemGlobalSintralFunctionCallViewModel SintralFunctionCombTheadItemVm
        {
            get
            {
                // Returns null when no list entry carries the stored key, for example when the
                // stored key is empty or its table item is not a MainIndex 2 or 550 sub-item.
                ITableItemGlobalSintralFunctionCallViewModel result =
                        ItemsSintralFunctionCombThead
                            .FirstOrDefault(m => m.Key.Key == configuration.SintralFunctionCombTheadKey.Key);

                if (result == null && false /* other version: ApplicationSettings.ApplicationKind == ApplicationKind.JcadServer (no such application kind here) */ && configuration.SintralFunctionCombTheadKey.Key != 0)
                {
                    var newTableItem = TableGlobalSintralFunctionCallViewModel.CreateItem();
                    newTableItem.Description = this.Translation["SintralPage_Label_OwnFunction"].ToString();
                    newTableItem.Name = this.Translation["SintralPage_Label_OwnFunction"].ToString();
                    newTableItem.Key = configuration.SintralFunctionCombTheadKey;

                    TableGlobalSintralFunctionCallViewModel.AddItem(newTableItem);
                    
                    result = 
                            ItemsSintralFunctionCombThead
                                .FirstOrDefault(m => m.Key.Key == configuration.SintralFunctionCombTheadKey.Key);
                }
                
                return result;
            }
            set
            {
                // A null value and a value whose key equals the stored one are ignored, so
                // re-selecting the same entry does not reload any Sintral functions.
                if (value != null && configuration.SintralFunctionCombTheadKey.Key != value.Key.Key)
                {
                    var singlePatternConfiguration = (ISinglePatternConfigurationData)configuration;
                        
                    // The using declaration keeps the transaction open until the end of the setter
                    // block, so the unload, the key change and the global function update all run
                    // inside it.
                    using var trans = new TransactionUnit(TransactionId.SintralProcessModification);
                    var sintralFunctions = DependencyInjectionFactory.GetInstance<ISintralFunctions>();
                    // The previously chosen function's table keys are unloaded only when a key was
                    // actually stored. With an empty key there is nothing to release.
                    if (configuration.SintralFunctionCombTheadKey.Key != Key16.Empty.Key)
                    {
                        // The lookup goes through the project's data table rather than the view
                        // model list, matching the same numeric key.
                        var tableItemRef = configuration.PatternProject.TableGlobalSintralFunctionCall.FirstOrDefault(c => c.Key.Key == configuration.SintralFunctionCombTheadKey.Key);
                        sintralFunctions.UnloadSintralUsedTableKeys(tableItemRef);
                    }
                    // The new key is stored before UpdateGlobalFunction runs, so the update sees
                    // the new selection.
                    configuration.SintralFunctionCombTheadKey = value.Key;
                    // A per-pattern configuration updates its single pattern's project; a project
                    // configuration updates its own PatternProject.
                    sintralFunctions.UpdateGlobalFunction(
                                                          !configuration.IsProjectConfiguration ? singlePatternConfiguration.SinglePattern.PatternProject : configuration.PatternProject);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Sub-items of the global function table whose MainIndex is 3 or 550, rebuilt by
        /// UpdateSintralFunctionItems.
        /// </summary>
        public ObservableCollection<ITableItemGlobalSintralFunctionCallViewModel> ItemsSintralFunctionCombThead2Piece { get; }

        /// <summary>
        /// Selected two-part Sintral function, matched by the numeric part of
        /// SintralFunctionCombThead2PieceKey against the two-part list.
        /// </summary>
        public ITableItemGlobalSintralFunctionCallViewModel SintralFunctionCombThead2PieceItemVm
        {
            get
            {
                // Returns null when no two-part list entry has the stored key.
                ITableItemGlobalSintralFunctionCallViewModel result =
                        ItemsSintralFunctionCombThead2Piece
                            .FirstOrDefault(m => m.Key.Key == configuration.SintralFunctionCombThead2PieceKey.Key);

                if (result == null && false /* other version: ApplicationSettings.ApplicationKind == ApplicationKind.JcadServer (no such application kind here) */ && configuration.SintralFunctionCombThead2PieceKey.Key != 0)
                {
                    var newTableItem = TableGlobalSintralFunctionCallViewModel.CreateItem();
                    newTableItem.Description = this.Translation["SintralPage_Label_OwnFunction"].ToString();
                    newTableItem.Name = this.Translation["SintralPage_Label_OwnFunction"].ToString();
                    newTableItem.Key = configuration.SintralFunctionCombThead2PieceKey;

                    TableGlobalSintralFunctionCallViewModel.AddItem(newTableItem);
                    
                    result = 
                            ItemsSintralFunctionCombThead
                                .FirstOrDefault(m => m.Key.Key == configuration.SintralFunctionCombThead2PieceKey.Key);
                }
                
                return result;
            }
            set
            {
                // Same flow as the one-part setter: ignore null or unchanged input, unload the old
                // key's table keys, store the new key, update global functions, then notify. All
                // of it runs inside one SintralProcessModification transaction.
                if (value != null && configuration.SintralFunctionCombThead2PieceKey.Key != value.Key.Key)
                {
                    var singlePatternConfiguration = (ISinglePatternConfigurationData)configuration;
                        
                    using var trans = new TransactionUnit(TransactionId.SintralProcessModification);
                    var sintralFunctions = DependencyInjectionFactory.GetInstance<ISintralFunctions>();
                    // Only a non-empty stored key has table keys to unload.
                    if (configuration.SintralFunctionCombThead2PieceKey.Key != Key16.Empty.Key)
                    {
                        var tableItemRef = configuration.PatternProject.TableGlobalSintralFunctionCall.FirstOrDefault(c => c.Key.Key == configuration.SintralFunctionCombThead2PieceKey.Key);
                        sintralFunctions.UnloadSintralUsedTableKeys(tableItemRef);
                    }
                    // Written before the update so UpdateGlobalFunction works with the new
                    // two-part key.
                    configuration.SintralFunctionCombThead2PieceKey = value.Key;
                    sintralFunctions.UpdateGlobalFunction(
                                                          !configuration.IsProjectConfiguration ? singlePatternConfiguration.SinglePattern.PatternProject : configuration.PatternProject);
                    OnAutoPropertyChanged();
                }
            }
        }
        
        /// <summary>
        /// True only when a configuration is set and it uses the KnittingElement comb thread type.
        /// This selects the knitting element selectors over the Sintral function lists.
        /// </summary>
        public bool IsCombThreadDefinitionModule
        {
            // With no configuration the getter reports false, so a view bound before Configuration
            // is assigned shows the Sintral function choice.
            get => configuration != null && configuration.UsedCombThreadType == CombThreadType.KnittingElement;
            set
            {
                // Without a configuration the setter does nothing and raises no notification.
                if (configuration != null)
                {

                    // Maps true to KnittingElement and false to SintralFunction, writing only when
                    // the type differs.
                    if (value && configuration.UsedCombThreadType != CombThreadType.KnittingElement)
                    {
                        configuration.UsedCombThreadType =
                            CombThreadType.KnittingElement;
                    }
                    else if (!value && configuration.UsedCombThreadType !=
                             CombThreadType.SintralFunction)
                    {
                        configuration.UsedCombThreadType =
                            CombThreadType.SintralFunction;
                        
                    }
                    
                    // Called even when the type was unchanged. UpdateCombThreadType then handles
                    // table key unloading and global function updates for the resulting type.
                    UpdateCombThreadType(value);
                    
                    // Notifies on every call with a configuration, including calls that leave the
                    // type unchanged.
                    OnAutoPropertyChanged();
                }
        }
    }

        /// <summary>
        /// False when no configuration is set, since the null-conditional yields null, which never
        /// equals CombUsage.Comb.
        /// </summary>
        public bool CanModifyCombThreadValues => 
            configuration?.CombUsage == CombUsage.Comb;
        
        /// <summary>
        /// Raises a notification only on an actual change, so repeated assignments from
        /// OnConfigurationChanged with the same value stay silent.
        /// </summary>
        public bool AreCombThreadValuesVisible
        {
            get => areCombThreadValuesVisible;
            set
            {
                if (areCombThreadValuesVisible != value)
                {
                    areCombThreadValuesVisible = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        
        /// <summary>
        /// The Sintral function choices are enabled only for the Dalranix type on the assigned
        /// configuration and UseComb on the global configuration. Both must hold.
        /// </summary>
        public bool AreSintralFunctionCombTheadEnabled => 
            configuration is { UsedCombThreadType: CombThreadType.SintralFunction } && 
            globalConfiguration?.CombUsage == CombUsage.Comb;

        #endregion
        
        #region Private Methods
        /// <summary>
        /// The one-part selector is refreshed first, then the two-part selector. Each refresh
        /// detaches and reattaches its own handlers.
        /// </summary>
        private void InitKeSelectionControls()
        {
            RefreshCombThreadKeSelectionControl();
            
            RefreshCombThread2PiecesKeSelectionControl();
        }

        /// <summary>
        /// Syncs the two-part selector with the configuration. Its handlers are detached first so
        /// that setting KeyOrId or the folder does not loop back into
        /// OnCombThreadKe2PiecesKeChanged or OnCombThread2PiecesKeFolderChanged and write into the
        /// configuration. They are reattached at the end even when configuration is null.
        /// </summary>
        private void RefreshCombThread2PiecesKeSelectionControl()
        {
            CombThread2PiecesKeSelectorVm.SelectionChanged -= OnCombThreadKe2PiecesKeChanged;
            CombThread2PiecesKeSelectorVm.FolderChanged -= OnCombThread2PiecesKeFolderChanged;

            if (configuration != null)
            {
                // The stored element is pushed into the selector before the folder is chosen.
                CombThread2PiecesKeSelectorVm.KeyOrId = configuration.CombThreadTwoPartsKe;

                // The stored path flag decides the folder and the selector's behaviour, not the
                // element key itself.
                if (configuration.IsCombThreadTwoPartsKePathDalranix)
                {
                    // The folder is reset only for the global configuration or when the selector
                    // has no folder yet. For a per-pattern configuration, a folder the user
                    // already browsed to is kept. For example, with FolderId already set and a
                    // per-pattern configuration, SetFolderId is skipped.
                    if (configuration == globalConfiguration || CombThread2PiecesKeSelectorVm.FolderId == Guid.Empty)
                    {
                        CombThread2PiecesKeSelectorVm.SetFolderId(false /* other version: CombThread2PiecesKeSelectorVm.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Pp (no such project kind here) */
                                                                  ? ConstantId.DalranixCombThreadFolderId
                                                                  : ConstantId.DalranixCombThreadKwFolderId);
                    }
                    
                    // Dalranix path: the empty entry reads as auto-select, only local elements are
                    // listed, and drop is disabled. The else branch restores all three, so each
                    // refresh fully sets them for the current path.
                    CombThread2PiecesKeSelectorVm.EmptyEntryTextResource = "ComponentControls_ConfigurationControl_TextCombThreadKeAutoSelect";
                    CombThread2PiecesKeSelectorVm.ShowOnlyLocalKnittingElements = true;
                    CombThread2PiecesKeSelectorVm.KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SupportDrop = false;
                }
                else
                {
                    // Same rule on the user path: reset for the global configuration or an unset
                    // folder, otherwise keep the current folder.
                    if (configuration == globalConfiguration || CombThread2PiecesKeSelectorVm.FolderId == Guid.Empty)
                    {
                        CombThread2PiecesKeSelectorVm.SetFolderId(false /* other version: CombThread2PiecesKeSelectorVm.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Pp (no such project kind here) */
                                                                  ? ConstantId.UserCombThreadFolderId
                                                                  : ConstantId.UserCombThreadKwFolderId);
                    }

                    // An empty resource name clears the auto-select text set on the Dalranix path,
                    // so the empty entry shows no special label here.
                    CombThread2PiecesKeSelectorVm.EmptyEntryTextResource = string.Empty;
                    CombThread2PiecesKeSelectorVm.ShowOnlyLocalKnittingElements = false;
                    CombThread2PiecesKeSelectorVm.KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SupportDrop = true;
                }
            }
            
            // Reattached after every selector change, so only user actions reach the handlers.
            CombThread2PiecesKeSelectorVm.SelectionChanged += OnCombThreadKe2PiecesKeChanged;
            CombThread2PiecesKeSelectorVm.FolderChanged += OnCombThread2PiecesKeFolderChanged;
        }

        /// <summary>
        /// Syncs the one-part selector with the configuration, following the same detach, update
        /// and reattach sequence as the two-part refresh, but with CombThreadOnePartKe and
        /// IsCombThreadOnePartKePathDalranix.
        /// </summary>
        private void RefreshCombThreadKeSelectionControl()
        {
            CombThreadKeSelectorVm.SelectionChanged -= OnCombThreadKeChanged;
            CombThreadKeSelectorVm.FolderChanged -= OnCombThreadKeFolderChanged;

            if (configuration != null)
            {
                // The element key is set while the handlers are detached, so OnCombThreadKeChanged
                // does not write it back.
                CombThreadKeSelectorVm.KeyOrId = configuration.CombThreadOnePartKe;

                if (configuration.IsCombThreadOnePartKePathDalranix)
                {
                    // The folder is kept for a per-pattern configuration that already has one, and
                    // reset for the global configuration or an unset folder.
                    if (configuration == globalConfiguration || CombThreadKeSelectorVm.FolderId == Guid.Empty)
                    {
                        CombThreadKeSelectorVm.SetFolderId(false /* other version: CombThreadKeSelectorVm.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Pp (no such project kind here) */
                                                           ? ConstantId.DalranixCombThreadFolderId
                                                           : ConstantId.DalranixCombThreadKwFolderId);
                    }
                    
                    // Dalranix path: auto-select text, local elements only, and no drop. The else
                    // branch sets all three back.
                    CombThreadKeSelectorVm.EmptyEntryTextResource = "ComponentControls_ConfigurationControl_TextCombThreadKeAutoSelect";
                    CombThreadKeSelectorVm.ShowOnlyLocalKnittingElements = true;
                    CombThreadKeSelectorVm.KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SupportDrop = false;
                }
                else
                {
                    // User path folder, chosen under the same reset rule as the Dalranix branch.
                    if (configuration == globalConfiguration || CombThreadKeSelectorVm.FolderId == Guid.Empty)
                    {
                        CombThreadKeSelectorVm.SetFolderId(false /* other version: CombThreadKeSelectorVm.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Pp (no such project kind here) */
                                                           ? ConstantId.UserCombThreadFolderId
                                                           : ConstantId.UserCombThreadKwFolderId);
                    }

                    // The user path shows a plain empty entry, lists all knitting elements and
                    // accepts drops.
                    CombThreadKeSelectorVm.EmptyEntryTextResource = string.Empty;
                    CombThreadKeSelectorVm.ShowOnlyLocalKnittingElements = false;
                    CombThreadKeSelectorVm.KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SupportDrop = true;
                }
            }
            
            // Reattached after all selector properties are set.
            CombThreadKeSelectorVm.SelectionChanged += OnCombThreadKeChanged;
            CombThreadKeSelectorVm.FolderChanged += OnCombThreadKeFolderChanged;
        }

        /// <summary>
        /// Writes the comb thread type and keeps Sintral function loading consistent with it.
        /// Leaving the SintralFunction type releases the stored functions' table keys, then global
        /// functions are recomputed either for one pattern's project or, when needed, for the whole
        /// project.
        /// </summary>
        private void UpdateCombThreadType(bool isCombThreadModule)
        {
            if (configuration != null)
            {
                // Captured before the type is overwritten below. When called from the
                // IsCombThreadDefinitionModule setter, the type has already been written, so this
                // reflects the new value.
                var wasUserCombThread = configuration.UsedCombThreadType ==
                                        CombThreadType.SintralFunction;

                // Resolved once and used for both unloading and updating.
                var sintralFunctions = DependencyInjectionFactory.GetInstance<ISintralFunctions>();

                configuration.UsedCombThreadType = isCombThreadModule
                    ? CombThreadType.KnittingElement
                    : CombThreadType.SintralFunction;

                // Leaving the Dalranix type unloads the table keys of both stored Sintral
                // functions. This happens only for per-pattern configurations with a non-empty
                // key, and the keys themselves stay in the configuration.
                if (configuration.UsedCombThreadType != CombThreadType.SintralFunction)
                {
                    if (configuration.SintralFunctionCombTheadKey.Key != Key16.Empty.Key &&
                        !configuration.IsProjectConfiguration)
                    {
                        // The view model is cast to its table-ref interface to reach the raw
                        // DataTable. There the one-part key is looked up by its numeric part.
                        var tableItemRefGlobalSintralFunctionCall =
                            ((ITableRefBaseViewModel<ITableRefGlobalSintralFunctionCall,
                                                     ITableItemRefGlobalSintralFunctionCall,
                                                     ITableItemGlobalSintralFunctionCallViewModel>)
                             TableGlobalSintralFunctionCallViewModel).DataTable.FirstOrDefault(
                                                                                               tableItemRefGlobalSintralFunctionCall =>
                                                                                                   tableItemRefGlobalSintralFunctionCall.Key.Key ==
                                                                                                   configuration
                                                                                                       .SintralFunctionCombTheadKey.Key);
                        
                        // Releases the table keys used by the one-part function. The key stays
                        // stored in the configuration.
                        sintralFunctions.UnloadSintralUsedTableKeys(tableItemRefGlobalSintralFunctionCall);
                    }

                    // Checked independently of the one-part key, so a configuration holding both
                    // keys releases both.
                    if (configuration.SintralFunctionCombThead2PieceKey.Key != Key16.Empty.Key &&
                        !configuration.IsProjectConfiguration)
                    {
                        var tableItemRefGlobalSintralFunctionCall =
                            ((ITableRefBaseViewModel<ITableRefGlobalSintralFunctionCall,
                                                     ITableItemRefGlobalSintralFunctionCall,
                                                     ITableItemGlobalSintralFunctionCallViewModel>)
                             TableGlobalSintralFunctionCallViewModel).DataTable.FirstOrDefault(
                                                                                               tableItemRefGlobalSintralFunctionCall =>
                                                                                                   tableItemRefGlobalSintralFunctionCall.Key.Key ==
                                                                                                   configuration
                                                                                                       .SintralFunctionCombThead2PieceKey.Key);

                        // Releases the table keys of the two-part function.
                        sintralFunctions.UnloadSintralUsedTableKeys(tableItemRefGlobalSintralFunctionCall);
                    }
                }

                // A per-pattern configuration that was or now is Dalranix refreshes only its own
                // project's global functions. Otherwise the whole collection is scanned, and the
                // update runs once if any single pattern is Dalranix with no one-piece function
                // chosen.
                if (!configuration.IsProjectConfiguration &&
                    (wasUserCombThread || configuration.UsedCombThreadType == CombThreadType.SintralFunction))
                {
                    // The cast is valid here because the branch requires a configuration that is
                    // not a project configuration.
                    var singlePatternConfiguration = (ISinglePatternConfigurationData)configuration;
                    sintralFunctions.UpdateGlobalFunction(singlePatternConfiguration.SinglePattern.PatternProject);
                }
                else
                {
                    // Set when at least one single pattern in the collection uses the
                    // SintralFunction type with an empty one-part key. The update below then runs
                    // once, however many patterns match.
                    var updateConfiguration = false;
                    
                    // A missing pattern collection falls back to an empty list, so the loop runs
                    // zero times and no update happens.
                    foreach (var order in configuration.PatternProject.PatternCollection?.Orders ?? 
                                          new List<IOrderData>())
                    {
                        foreach (var pattern in order.SinglePatterns)
                        {
                            // For example, three orders where one pattern is SintralFunction with
                            // an empty key set the flag. A pattern with a non-empty key does not.
                            if (pattern.Configuration.UsedCombThreadType == CombThreadType.SintralFunction &&
                                pattern.Configuration.SintralFunctionCombTheadKey.Key == Key16.Empty.Key)
                            {
                                updateConfiguration = true;
                            }
                        }
                    }

                    if (updateConfiguration)
                    {
                        // A single update for the whole project, run only when the scan found a
                        // matching pattern.
                        sintralFunctions.UpdateGlobalFunction(configuration.PatternProject);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds both function lists from the global table's sub-items, selected by MainIndex: 2
        /// goes to the one-part list, 3 to the two-part list, and 550 to both. Within each list,
        /// items keep table order per pass. The 2 or 3 entries come first, followed by the 550
        /// entries. Example: a sub-item with MainIndex 550 appears once in each list.
        /// </summary>
        private void UpdateSintralFunctionItems()
        {
            // Both lists are cleared first, so a rebuild after removal drops stale entries instead
            // of appending duplicates.
            ItemsSintralFunctionCombThead.Clear();
            ItemsSintralFunctionCombThead2Piece.Clear();
            
            // Only sub-items are taken. A top-level item with MainIndex 2 is not listed.
            TableGlobalSintralFunctionCallViewModel.Items.Where(tableItemGlobalSintralFunctionCallViewModel
                                                                    => tableItemGlobalSintralFunctionCallViewModel.IsSubItem &&
                                                                       tableItemGlobalSintralFunctionCallViewModel.MainIndex == 2)
                                                   .ForEach(m => ItemsSintralFunctionCombThead.Add(m));
            
            TableGlobalSintralFunctionCallViewModel.Items.Where(tableItemGlobalSintralFunctionCallViewModel
                                                                    => tableItemGlobalSintralFunctionCallViewModel.IsSubItem &&
                                                                       tableItemGlobalSintralFunctionCallViewModel.MainIndex == 3)
                                                   .ForEach(m => ItemsSintralFunctionCombThead2Piece.Add(m));
            
            TableGlobalSintralFunctionCallViewModel.Items.Where(tableItemGlobalSintralFunctionCallViewModel
                                                                    => tableItemGlobalSintralFunctionCallViewModel.IsSubItem &&
                                                                       tableItemGlobalSintralFunctionCallViewModel.MainIndex == 550)
                                                   .ForEach(m => ItemsSintralFunctionCombThead.Add(m));

            TableGlobalSintralFunctionCallViewModel.Items.Where(tableItemGlobalSintralFunctionCallViewModel
                                                                    => tableItemGlobalSintralFunctionCallViewModel.IsSubItem &&
                                                                       tableItemGlobalSintralFunctionCallViewModel.MainIndex == 550)
                                                   .ForEach(m => ItemsSintralFunctionCombThead2Piece.Add(m));

            // Both selections are looked up in these lists, so the view must re-read them after
            // every rebuild.
            OnPropertyChanged(() => SintralFunctionCombTheadItemVm);
            OnPropertyChanged(() => SintralFunctionCombThead2PieceItemVm);
        }

        
        
        #endregion


        #region Events handling
        
        /// <summary>
        /// Any table change, whatever its kind, triggers a full rebuild rather than an incremental
        /// update.
        /// </summary>
        private void OnTableGlobalSintralFunctionCallItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateSintralFunctionItems();
        }

        /// <summary>
        /// Writes the one-part element chosen in the selector into the configuration. A null
        /// selection or one equal to the stored value is ignored, as is any selection made while no
        /// configuration is attached.
        /// </summary>
        private void OnCombThreadKeChanged(object sender, UnionKeKeyOrId? e)
        {
            if (configuration != null && configuration.CombThreadOnePartKe != e && e != null)
            {
                configuration.CombThreadOnePartKe = e.Value;
            }
        }

        /// <summary>
        /// Same as the one-part handler, but for CombThreadTwoPartsKe.
        /// </summary>
        private void OnCombThreadKe2PiecesKeChanged(object sender, UnionKeKeyOrId? e)
        {
            if (configuration != null && configuration.CombThreadTwoPartsKe != e && e != null)
            {
                configuration.CombThreadTwoPartsKe = e.Value;
            }
        }
        
        /// <summary>
        /// Derives the one-part path flag from the folder the selector moved to. Either Dalranix
        /// folder variant counts as the Dalranix path, and anything else counts as the user path.
        /// </summary>
        private void OnCombThreadKeFolderChanged(object sender, EventArgs e)
        {
            var isCombThreadKePathDalranix = CombThreadKeSelectorVm.FolderId == ConstantId.DalranixCombThreadFolderId ||
                                          CombThreadKeSelectorVm.FolderId == ConstantId.DalranixCombThreadKwFolderId;
            
            // Moving from the Dalranix folder up to the root still counts as the Dalranix path. So
            // leaving the folder upward does not switch the configuration back to the user path.
            if (CombThreadKeSelectorVm.CurrentFolderId == ConstantId.DalranixCombThreadFolderId && 
                CombThreadKeSelectorVm.FolderId == ConstantId.RootId)
            {
                isCombThreadKePathDalranix = true;
            }
            
            //  Instead of reacting on the change events from the configuration instance changes, let the viewmodel itself set its configuration properties.
            blockDataUpdate = true;
            // This write happens while blockDataUpdate is true, so the Changed event it may raise
            // does not trigger a second refresh through OnConfigurationChanged.
            configuration.IsCombThreadOnePartKePathDalranix = isCombThreadKePathDalranix;

            // On the Dalranix path the stored one-part element is reset to the empty key. The
            // empty entry is then shown with the auto-select text set in the refresh.
            if (isCombThreadKePathDalranix)
                configuration.CombThreadOnePartKe = new UnionKeKeyOrId(Key16.Empty);

            // Applies the folder, empty entry text, local-only filter and drop setting for the new
            // path. It runs while events are still blocked and clears the block afterwards.
            RefreshCombThreadKeSelectionControl();
            blockDataUpdate = false;
        }
        
        /// <summary>
        /// Two-part counterpart of the folder handler. Moving from the Dalranix folder to the root
        /// still counts as the Dalranix path.
        /// </summary>
        private void OnCombThread2PiecesKeFolderChanged(object sender, EventArgs e)
        {
            var isCombThread2PiecesKePathDalranix = CombThread2PiecesKeSelectorVm.FolderId == ConstantId.DalranixCombThreadFolderId ||
                                                 CombThread2PiecesKeSelectorVm.FolderId == ConstantId.DalranixCombThreadKwFolderId;
            
            if (CombThread2PiecesKeSelectorVm.CurrentFolderId == ConstantId.DalranixCombThreadFolderId && 
                CombThread2PiecesKeSelectorVm.FolderId == ConstantId.RootId)
            {
                isCombThread2PiecesKePathDalranix = true;
            }
            
            //  Instead of reacting on the change events from the configuration instance changes, let the viewmodel itself set its configuration properties.
            blockDataUpdate = true;
            // Written under blockDataUpdate, so OnConfigurationChanged ignores the resulting
            // event.
            configuration.IsCombThreadTwoPartsKePathDalranix = isCombThread2PiecesKePathDalranix;

            // On the Dalranix path, the selector's KeyOrId is set to the empty key rather than the
            // configuration's stored two-part key.
            if (isCombThread2PiecesKePathDalranix)
                CombThread2PiecesKeSelectorVm.KeyOrId = new UnionKeKeyOrId(Key16.Empty);

            // Reapplies the folder and the Dalranix or user settings to the two-part selector,
            // then lifts the block.
            RefreshCombThread2PiecesKeSelectionControl();
            blockDataUpdate = false;
        }
        /// <summary>
        /// Handles Changed events from both the edited and the global configuration without
        /// checking the sender. Each changed property either raises notifications or refreshes one
        /// selector. Unlisted properties are ignored.
        /// </summary>
        private void OnConfigurationChanged(object sender, EventArgs<ConfigurationProperties> e)
        {
            //  The viewmodel sets its configuration properties itself, so just ignore the change events when this flag is set.
            if (blockDataUpdate)
                return;

            // Events raised off the UI thread are re-queued on the UI dispatcher and return
            // immediately. The queued call checks blockDataUpdate again when it runs.
            if (!ApplicationSettings.UIDispatcher.CheckAccess())
            {
                ApplicationSettings.UIDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => this.OnConfigurationChanged(sender, e)));
                return;
            }
            
            switch (e.Argument)
            {
                // A change to either function key refreshes both selections, since both are read
                // from the same configuration.
                case ConfigurationProperties.SintralFunctionCombTheadKey:
                case ConfigurationProperties.SintralFunctionCombThead2PieceKey:
                    OnPropertyChanged(() => SintralFunctionCombTheadItemVm);
                    OnPropertyChanged(() => SintralFunctionCombThead2PieceItemVm);
                    break;

                // The comb thread type and CombUsage feed several derived properties, so all of
                // them are re-read.
                case ConfigurationProperties.UsedCombThreadType:
                case ConfigurationProperties.CombUsage:
                    OnPropertyChanged(() => IsCombThreadDefinitionModule);
                    OnPropertyChanged(() => CanModifyCombThreadValues);
                    OnPropertyChanged(() => AreSintralFunctionCombTheadEnabled);
                    OnPropertyChanged(() => SintralFunctionCombTheadItemVm);
                    OnPropertyChanged(() => SintralFunctionCombThead2PieceItemVm);
                    
                    // Visibility follows the global CombUsage even when the event came from the
                    // edited configuration. For example, a global CombUsage of Comb shows the
                    // values, and any other usage hides them.
                    if (globalConfiguration != null && true /* other version: globalConfiguration.CombUsage != CombUsage.Undefined (no such comb usage here) */)
                    {
                        AreCombThreadValuesVisible = globalConfiguration.CombUsage == CombUsage.Comb;
                    }
                    
                    break;
                    
                // Either a new one-part element or a new path flag resyncs the one-part selector.
                case ConfigurationProperties.CombThreadOnePartKe:
                case ConfigurationProperties.IsCombThreadOnePartKePathDalranix:
                    RefreshCombThreadKeSelectionControl();
                    break;
                
                // Either a new two-part element or a new path flag resyncs the two-part selector.
                case ConfigurationProperties.CombThreadTwoPartsKe:
                case ConfigurationProperties.IsCombThreadTwoPartsKePathDalranix:
                    RefreshCombThread2PiecesKeSelectionControl();
                    break;
                // case ConfigurationProperties.HasMagicFirstRapportElement: (other version: no such property here)
                    // Only this case passes the configuration on to another component instead of
                    // refreshing bindings.
                    // ConfigurationDependency.UpdateYcTableForKnitInBeforeStart(this.Configuration);
                    // break;
            }
        }
        #endregion
    }
}
