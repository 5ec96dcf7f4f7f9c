/*
 * Presents one module's metadata, region colours, row and needle counts and thumbnails as bindable
 * properties, and writes user edits back to the module. Most attribute setters run inside a
 * transaction: when the module is local, attached and loaded from the database they first call
 * ChangeIdentity, then mark every pattern that uses the module as out of date, store the value and
 * ask the module's region host to update. Change events from the module, its metadata and its
 * state data are turned into property change notifications so the view follows edits made
 * elsewhere. The constructor and the Module setter attach these handlers, and the Module setter
 * and Cleanup detach them. Thumbnails come from the stored metadata, from a 64×64 PNG rendered
 * from the module's first region, or from an image file the user picks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.Contracts;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Contracts;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.AttachedProperties;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Common.ColorSelection;
using Phx.Components.UI.VmControls.Common.ModificationHistory;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.StaticRepositories.FabricType;
using Phx.Components.ViewModelFactory.StaticRepositories.KnittingElementSubTypes;
using Phx.Components.ViewModelFactory.StaticRepositories.ModuleTypes;
using System.Windows.Media.Imaging;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Extensions.UI;
using Phx.Translation;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.VmControls.KnittingElement.KnittingElementProperties
{
    /// <summary>
    /// Property panel view model for a single module, tied to a help topic. It holds event
    /// subscriptions on the module, its metadata and its state data until Cleanup or a Module swap
    /// releases them.
    /// </summary>
    [HelpTopic(HelpTopicId.Control_KnittingElementProperties)]
    public class KnittingElementPropertiesViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Backing bytes for ThumbnailData: either the stored thumbnail or one rendered by
        /// CreateModuleThumbnail when none is stored.
        /// </summary>
        private byte[] thumbnailData;
        /// <summary>
        /// Backing bytes for the fabric thumbnail, copied from metadata with no generated fallback,
        /// so it can be null.
        /// </summary>
        private byte[] thumbnailDataFabric;
        /// <summary>
        /// Cached module.MetaData; Cleanup sets it to null, and most getters then return defaults
        /// such as false, 0 or an empty string.
        /// </summary>
        private IModuleMetaData keMetaData;
        /// <summary>
        /// The module being shown; the Module setter replaces it and Cleanup sets it to null.
        /// </summary>
        private IModuleData module;
        /// <summary>
        /// Kept separately so the state data Changed handler can be removed from the same object it
        /// was added to, even after the module has been replaced.
        /// </summary>
        private IStateDataBase stateData;
        /// <summary>
        /// Optional repository entry behind the read-only toggle; when null, IsReadOnly reads false
        /// and IsReadOnlyVisible is false.
        /// </summary>
        private readonly IRepositoryItemBase repositoryItemBase;
        /// <summary>
        /// Result of the last UpdateThumbnail check: true when the module is flagged as firmware or
        /// CheckIsDalranixStart holds.
        /// </summary>
        private bool isFirmwareOrDalranixStart;
        #endregion


        /// <summary>
        /// Initializes a new instance of the <see cref="KnittingElementPropertiesViewModel"/> class.
        /// </summary>
        public KnittingElementPropertiesViewModel(IModuleData module, IRepositoryItemBase repositoryItemBase)
        {
            // The module's MetaData and StateData are read right away, so a null module throws
            // here before any later null check is reached.
            this.module = module;
            keMetaData = this.module.MetaData;

            this.repositoryItemBase = repositoryItemBase;

            this.stateData = this.module.StateData;
            // Only SizeChanged messages are acted on (see OnStateDataChanged); this subscription
            // is removed in Cleanup or when Module is replaced.
            this.stateData.Changed += OnStateDataChanged;

            ThumbnailResetCommand = new ActionCommand(OnThumbnailResetCommandExecute, OnThumbnailResetCommandCanExecute);
            ThumbnailBrowseCommand = new ActionCommand(OnThumbnailBrowseCommandExecute);

            FabricThumbnailResetCommand = new ActionCommand(OnFabricThumbnailResetCommandExecute, OnFabricThumbnailResetCommandCanExecute);
            FabricThumbnailBrowseCommand = new ActionCommand(OnFabricThumbnailBrowseCommandExecute);
            // Must follow the keMetaData assignment, because UpdateThumbnail dereferences it and
            // may render a thumbnail that needs the module's pattern project and at least one
            // region.
            UpdateThumbnail();
            ColorBrowseCommand = new ActionCommand(OnColorBrowseCommandExecute);
            ResetColorCommand = new ActionCommand(OnResetColorCommandExecute);

            // The region kind comes in as the command parameter; both handlers look the region up
            // with First, which throws if the module has no region of that kind.
            RegionColorBrowseCommand = new ActionCommand<ModuleRegionKind>(OnRegionColorBrowseCommandExecute);
            ResetRegionColorCommand = new ActionCommand<ModuleRegionKind>(OnResetRegionColorCommandExecute);

            // Takes a one-time copy of the history; later history changes show up only after
            // Module is replaced, which clears the list and fills it again.
            foreach (IModificationHistoryItem element in this.module.MetaData.ModificationHistory)
            {
                ModificationHistoryControlViewModel.History.Add(element);
            }
            if (this.module != null)
            {
                this.module.Changed += OnModuleChanged;
            }

            if (keMetaData != null)
            {
                keMetaData.Changed += OnMetaDataChanged;
            }
        }

        /// <inheritdoc />
        public override void Cleanup()
        {
            // Detaches each handler and clears its field. After this, the getters that use module
            // or keMetaData without a guard throw, while the guarded ones return defaults.
            if (stateData != null)
            {
                stateData.Changed -= OnStateDataChanged;
                stateData = null;
            }

            // Releases any registration the event aggregator still holds for this view model
            // before the base class cleans up.
            EventAggregator.Unsubscribe(this);

            if (keMetaData != null)
            {
                keMetaData.Changed -= OnMetaDataChanged;
                keMetaData = null;
            }
            if (module != null)
            {
                module.Changed -= OnModuleChanged;
                module = null;
            }

            // Runs last so the base cleanup happens after every subscription owned here is gone.
            base.Cleanup();
        }

        #region IKnittingElementPropertiesViewModel Members
        /// <summary>
        /// Created once per instance; the constructor and the Module setter refill its History
        /// collection.
        /// </summary>
        public ModificationHistoryControlViewModel ModificationHistoryControlViewModel { get; } = new ModificationHistoryControlViewModel();

        /// <summary>
        /// Set by UpdateThumbnail from the metadata's fabric thumbnail; a user pick or a reset
        /// changes the metadata first and then calls UpdateThumbnail.
        /// </summary>
        public byte[] ThumbnailDataFabric
        {
            get
            {
                return thumbnailDataFabric;
            }

            set
            {
                thumbnailDataFabric = value;
                OnPropertyChanged(() => ThumbnailDataFabric);
            }
        }

        /// <summary>
        /// Raises a change notification on every set, even when the same array is assigned again.
        /// </summary>
        public byte[] ThumbnailData
        {
            get
            {
                return thumbnailData;
            }

            set
            {
                thumbnailData = value;
                OnAutoPropertyChanged();
            }
        }

        public ActionCommand ResetColorCommand { get; }

        public bool IsReadOnly
        {
            get
            {
                // With no repository item this reads false instead of throwing.
                return repositoryItemBase?.IsReadOnly == true;
            }

            set
            {
                // Writes only when the value really changes and a repository item exists, so
                // setting true with no item does nothing and raises no notification.
                bool isReadOnly = IsReadOnly;
                if (isReadOnly != value && repositoryItemBase != null)
                {
                    repositoryItemBase.SetReadOnly(value);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is read only visible.
        /// </summary>
        public bool IsReadOnlyVisible => repositoryItemBase != null;

        /// <summary>
        /// Colour of the RegionStandardRight region, or Transparent when the module has no such
        /// region.
        /// </summary>
        public System.Windows.Media.Color AllNeedleMirroredRegionColor
        {
            get
            {
                return module.StateData.Regions.FirstOrDefault(itm => itm.RegionKind == ModuleRegionKind.RegionStandardRight)?.Color.Color ?? System.Windows.Media.Colors.Transparent;
            }

            set
            {
                // The comparison goes through the getter, so with no matching region, setting
                // Transparent is a no-op, while setting any other colour raises a notification but
                // stores nothing. The write is made directly, outside a transaction unit.
                if (AllNeedleMirroredRegionColor != value)
                {
                    if (module.StateData.Regions.FirstOrDefault(itm => itm.RegionKind == ModuleRegionKind.RegionStandardRight) is IModuleRegionData itm)
                    {
                        itm.Color = new DataColor(value);
                    }

                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Colour of the RegionStandardLeft region; same lookup, Transparent fallback and write
        /// rules as AllNeedleMirroredRegionColor.
        /// </summary>
        public System.Windows.Media.Color AllNeedleRegionColor
        {
            get
            {
                return module.StateData.Regions.FirstOrDefault(itm => itm.RegionKind == ModuleRegionKind.RegionStandardLeft)?.Color.Color ?? System.Windows.Media.Colors.Transparent;
            }

            set
            {
                if (AllNeedleRegionColor != value)
                {
                    if (module.StateData.Regions.FirstOrDefault(itm => itm.RegionKind == ModuleRegionKind.RegionStandardLeft) is IModuleRegionData itm)
                    {
                        itm.Color = new DataColor(value);
                    }

                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Opens the colour dialog for the region kind passed as the command parameter.
        /// </summary>
        public ActionCommand<ModuleRegionKind> RegionColorBrowseCommand { get; }

        public ActionCommand ColorBrowseCommand { get; }

        public ActionCommand ThumbnailBrowseCommand { get; }

        public ActionCommand FabricThumbnailBrowseCommand { get; }

        public ActionCommand FabricThumbnailResetCommand { get; }

        public ActionCommand ThumbnailResetCommand { get; }

        /// <summary>
        /// Fixed column span of 3 for laying out the data properties.
        /// </summary>
        public int ColumnSpanControlDataProperties => 3;

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description
        {
            get
            {
                // An empty or missing description shows the translated hint text, so the getter
                // does not return an empty string while that translation exists.
                if (string.IsNullOrEmpty(keMetaData?.Description))
                {
                    return Translation[nameof(CommonText.CommentKEXPropsDiaTextBoxTip)].ToString();
                }

                return keMetaData.Description;
            }

            set
            {
                if (keMetaData != null)
                {
                    // The lambda returns the assigned value, which is what the transaction helper
                    // receives. Here identity is changed on the metadata's KnittingElementBase,
                    // not on the module.
                    TransactionManagerHelper.UseTransaction(TransactionId.KeMetaDataDescriptionChange, () =>
                    {
                        if (Module.IsLocalAndAttached && keMetaData.IsFromDb)
                        {
                            keMetaData.KnittingElementBase.ChangeIdentity(true);
                        }
                        return keMetaData.Description = value;
                    });
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool HasConnections
        {
            // Reads keMetaData without a guard, so it needs the metadata to be present; after
            // Cleanup it throws.
            get { return keMetaData.HasConnections; }
        }

        public bool IsConnectionPointsHandledTogether
        {
            // The getter has no null guard, although the setter does.
            get { return keMetaData.IsConnectionPointsHandledTogether; }

            set
            {
                if (keMetaData != null)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.KeMetaDataConnectAllPointsChange, () =>
                    {
                        if (Module.IsLocalAndAttached && keMetaData.IsFromDb)
                        {
                            keMetaData.KnittingElementBase.ChangeIdentity(true);
                        }

                        bool returnValue = keMetaData.IsConnectionPointsHandledTogether = value;
                        // The region host is found by the module's unflagged key and updated so
                        // the regions reflect the new setting; if no host is registered, the
                        // update is skipped.
                        IModuleRegionHost host = Module.Collection.GetModuleRegionHost(Module.Key.UnFlaggedKey);
                        if (host != null)
                        {
                            host.Update();
                        }
                        return returnValue;
                    });
                    OnAutoPropertyChanged();
                }
            }
        }

        public int DesignRows
        {
            get
            {
                // Visual row number of the last state row; Last throws if the module has no rows.
                return module.StateData.Rows.Last().VisualRowNumber;
            }
        }

        public IList<IFabricTypeItemViewModel> FabricTypesItems
        {
            get
            {
                // Builds a new list from the factory view model on every read.
                return ViewModel.Factory.GetFabricTypeViewModel().Items.ToList();
            }
        }

        public IFabricTypeItemViewModel SelectedFabricType
        {
            get
            {
                // First throws when no fabric type item matches the module's fabric type.
                return FabricTypesItems.First(x => x.Value == module.MetaData.FabricType);
            }
        }

        public bool Has1x1TechnicMirroredRegion
        {
            get
            {
                // True when the state data holds at least one region of this kind; each Has…Region
                // flag pairs with a colour property below that falls back to Transparent when the
                // flag is false.
                return module.StateData.Regions.Any(itm => itm.RegionKind == ModuleRegionKind.Region1x1L1Right);
            }
        }

        public bool HasKwL0LeftRegion
        {
            get
            {
                return module.StateData.Regions.Any(itm => itm.RegionKind == ModuleRegionKind.RegionKwL0Left);
            }
        }

        public bool HasKwL0RightRegion
        {
            get
            {
                return module.StateData.Regions.Any(itm => itm.RegionKind == ModuleRegionKind.RegionKwL0Right);
            }
        }

        public bool HasKwL1LeftRegion
        {
            get
            {
                return module.StateData.Regions.Any(itm => itm.RegionKind == ModuleRegionKind.RegionKwL1Left);
            }
        }

        public bool HasKwL1RightRegion
        {
            get
            {
                return module.StateData.Regions.Any(itm => itm.RegionKind == ModuleRegionKind.RegionKwL1Right);
            }
        }

        public bool Has1x1TechnicRegion
        {
            get
            {
                return module.StateData.Regions.Any(itm => itm.RegionKind == ModuleRegionKind.Region1x1L1Left);
            }
        }

        public bool HasAllNeedleMirroredRegion
        {
            get
            {
                return module.StateData.Regions.Any(itm => itm.RegionKind == ModuleRegionKind.RegionStandardRight);
            }
        }

        public bool HasAllNeedleRegion
        {
            get
            {
                return module.StateData.Regions.Any(itm => itm.RegionKind == ModuleRegionKind.RegionStandardLeft);
            }
        }

        /// <summary>
        /// Null metadata reads as false.
        /// </summary>
        public bool IsAttribCombineCastOffAndTransfer
        {
            get
            {
                return keMetaData?.IsAttribCombineCastOffAndTransfer == true;
            }

            set
            {
                if (keMetaData != null)
                {
                    // Unlike Description, identity is changed on the module itself.
                    // UpdateDirtyFlags runs after ChangeIdentity, so it matches patterns against
                    // the module key as it stands after that call.
                    TransactionManagerHelper.UseTransaction(TransactionId.KeMetaDataIsAttribCombineCastOffAndTransferChange, () =>
                    {
                        if (Module.IsLocalAndAttached && keMetaData.IsFromDb)
                        {
                            module.ChangeIdentity(true);
                        }
                        // Dirty flags are set before the value is stored, so every pattern that
                        // uses this module is marked stale even if the assignment later fails.
                        UpdateDirtyFlags();
                        bool returnValue = keMetaData.IsAttribCombineCastOffAndTransfer = value;

                        IModuleRegionHost host = Module.Collection.GetModuleRegionHost(Module.Key.UnFlaggedKey);
                        if (host != null)
                        {
                            host.Update();
                        }
                        return returnValue;
                    });
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsAttribKwNoMoveOverLayers
        {
            get
            {
                if (keMetaData != null)
                {
                    // Returns false when there is no metadata.
                    return keMetaData?.IsAttribKwNoMoveOverLayers == true;
                }

                return false;
            }

            set
            {
                if (keMetaData != null)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.KeMetaDataIsAttribKwNoMoveOverLayersChange, () =>
                    {
                        if (Module.IsLocalAndAttached && keMetaData.IsFromDb)
                        {
                            module.ChangeIdentity(true);
                        }
                        UpdateDirtyFlags();
                        bool returnValue = keMetaData.IsAttribKwNoMoveOverLayers = value;

                        IModuleRegionHost host = Module.Collection.GetModuleRegionHost(Module.Key.UnFlaggedKey);
                        if (host != null)
                        {
                            host.Update();
                        }
                        return returnValue;
                    });
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsAttribKwNoMoveOverLayersEnabled
        {
            get
            {
                // Enabled only when the fabric type is Kw; null metadata gives false, because null
                // never equals Kw.
                return keMetaData?.FabricType == FabricType.Kw;
            }
        }

        /// <summary>
        /// Same transaction, identity, dirty-flag and region-host sequence as
        /// IsAttribCombineCastOffAndTransfer, under its own transaction id.
        /// </summary>
        public bool IsAttribKwTransferLayerSeparation
        {
            get
            {
                return keMetaData?.IsAttribKwTransferLayerSeparation == true;
            }

            set
            {
                if (keMetaData != null)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.KeMetaDataIsAttribKwTransferLayerSeparationChange, () =>
                    {
                        if (Module.IsLocalAndAttached && keMetaData.IsFromDb)
                        {
                            module.ChangeIdentity(true);
                        }
                        UpdateDirtyFlags();
                        bool returnValue = keMetaData.IsAttribKwTransferLayerSeparation = value;

                        IModuleRegionHost host = Module.Collection.GetModuleRegionHost(Module.Key.UnFlaggedKey);
                        if (host != null)
                        {
                            host.Update();
                        }
                        return returnValue;
                    });
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsAttribKwTransferLayerSeparationEnabled
        {
            get
            {
                return keMetaData?.FabricType == FabricType.Kw;
            }
        }

        /// <summary>
        /// Follows the same transactional setter sequence, under the TransferSurrounding
        /// transaction id.
        /// </summary>
        public bool IsAttribTransferSurrounding
        {
            get
            {
                return keMetaData?.IsAttribTransferSurrounding == true;
            }

            set
            {
                if (keMetaData != null)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.KeMetaDataIsAttribTransferSurroundingChange, () =>
                    {
                        if (Module.IsLocalAndAttached && keMetaData.IsFromDb)
                        {
                            module.ChangeIdentity(true);
                        }
                        UpdateDirtyFlags();
                        bool returnValue = keMetaData.IsAttribTransferSurrounding = value;

                        IModuleRegionHost host = Module.Collection.GetModuleRegionHost(Module.Key.UnFlaggedKey);
                        if (host != null)
                        {
                            host.Update();
                        }
                        return returnValue;
                    });
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The view-facing name differs in casing from the metadata member IsAttribTransfer1x1, and
        /// OnMetaDataChanged maps one to the other.
        /// </summary>
        public bool IsAttributeTransfer1X1
        {
            get
            {
                return keMetaData?.IsAttribTransfer1x1 == true;
            }

            set
            {
                if (keMetaData != null)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.KeMetaDataIsAttribTransfer1X1Change, () =>
                    {
                        if (Module.IsLocalAndAttached && keMetaData.IsFromDb)
                        {
                            module.ChangeIdentity(true);
                        }
                        UpdateDirtyFlags();
                        bool returnValue = keMetaData.IsAttribTransfer1x1  = value;

                        IModuleRegionHost host = Module.Collection.GetModuleRegionHost(Module.Key.UnFlaggedKey);
                        if (host != null)
                        {
                            host.Update();
                        }
                        return returnValue;
                    });
                    OnAutoPropertyChanged();
                }
            }
        }

        public string Id
        {
            get
            {
                if (keMetaData != null)
                {
                    // The presence of metadata gates the value, but the text comes from module.Id,
                    // upper-cased; with no metadata it is an empty string.
                    return module.Id.ToString().ToUpper();
                }
                return String.Empty;
            }
        }

        public bool IsFirmware
        {
            get
            {
                return keMetaData?.IsFirmware == true;
            }

            set
            {
                if (keMetaData != null)
                {
                    // Stored directly, with no transaction. UpdateThumbnail then runs so that
                    // IsFirmwareOrDalranixStart is recomputed from the new flag.
                    keMetaData.IsFirmware = value;
                    OnAutoPropertyChanged();
                    UpdateThumbnail();
                }
            }
        }

        public bool IsFirmwareCheckboxVisible
        {
            get
            {
                // Visibility depends only on the current user holding the ItemIsFirmware right.
                return AccessSecurity.IsRightGranted(SecurityRights.ItemIsFirmware);
            }
        }

        public bool IsFromDb
        {
            get
            {
                return keMetaData?.IsFromDb == true;
            }
        }

        public bool IsMultiGaugeModule
        {
            get
            {
                return false /* other version: Module.ModuleSubType == ModuleSubTypes.TechnicMultiGauge (no such subtype here) */;
            }
            set
            {
                // Only drawing modules go through the transaction block; the change notification
                // at the end is raised for every module type.
                if (ModuleType == ModuleTypes.DrawingModule)
                {
                    // The transaction unit's scope is the using block, so the identity change,
                    // dirty flags and host update all fall inside it.
                    using (TransactionUnit unit = new TransactionUnit(TransactionId.DrawingModMultiGaugeChange))
                    {
                        if (Module.IsLocalAndAttached && module.MetaData.IsFromDb)
                        {
                            module.ChangeIdentity(true);
                        }
                        UpdateDirtyFlags();
                        // (other version: ModuleSubTypes holds no TechnicMultiGauge/NoTechnic)
                        // Module.ModuleSubType = value ? ModuleSubTypes.TechnicMultiGauge : ModuleSubTypes.NoTechnic;

                        IModuleRegionHost host = Module.PatternProject.ModuleCollection.GetModuleRegionHost(Module.Key.UnFlaggedKey);
                        // The host is looked up through the pattern project's module collection
                        // here, while the metadata setters use Module.Collection.
                        if (host != null)
                        {
                            host.Update();
                        }
                    }
                }
                OnAutoPropertyChanged();
            }
        }

        public bool IsCastOffDelayedForBindOffModules
        {
            get
            {
                // Read straight from the module, not the metadata, with no null guard.
                return Module.IsCastOffDelayedForBindOffModules;
            }
            set
            {
                // No equality check: every set opens a transaction and marks the patterns that use
                // the module as out of date, even when the value is unchanged.
                using (TransactionUnit unit = new TransactionUnit(TransactionId.DrawingModCastoffAttributeChange))
                {
                    if (Module.IsLocalAndAttached && module.MetaData.IsFromDb)
                    {
                        module.ChangeIdentity(true);
                    }
                    UpdateDirtyFlags();
                    Module.IsCastOffDelayedForBindOffModules = value;

                    IModuleRegionHost host = Module.PatternProject.ModuleCollection.GetModuleRegionHost(Module.Key.UnFlaggedKey);
                    if (host != null)
                    {
                        host.Update();
                    }
                }
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Number of delayed pattern rows, held as a byte, so the range is 0 to 255.
        /// </summary>
        public byte CastOffDelayedPatternRows
        {
            get
            {
                return Module.CastOffDelayedPatternRows;
            }
            set
            {
                using (TransactionUnit unit = new TransactionUnit(TransactionId.DrawingModCastoffAttributeValueChange))
                {
                    if (Module.IsLocalAndAttached && module.MetaData.IsFromDb)
                    {
                        module.ChangeIdentity(true);
                    }
                    UpdateDirtyFlags();
                    Module.CastOffDelayedPatternRows = value;

                    IModuleRegionHost host = Module.PatternProject.ModuleCollection.GetModuleRegionHost(Module.Key.UnFlaggedKey);
                    if (host != null)
                    {
                        host.Update();
                    }
                }
                OnAutoPropertyChanged();
            }
        }

        public bool ShowMultiGauge
        {
            get
            {
                return ModuleType == ModuleTypes.DrawingModule && false /* other version: module.MetaData.FabricType == FabricType.Jacquard (no such fabric type here) */;
            }
        }

        public bool IsShowKnittingElementGuids
        {
            // Whether technical identifiers are shown depends only on the ShowTechnicalInformation
            // right.
            get { return AccessSecurity.IsRightGranted(SecurityRights.ShowTechnicalInformation); }
        }

        public IModuleData Module
        {
            get
            {
                return module;
            }

            set
            {
                // Swapping the module moves the state data subscription to the new module. The
                // module and metadata Changed handlers move to the new objects as well, so
                // Cleanup unhooks the current ones.
                if (! ReferenceEquals(module, value))
                {
                    if (stateData != null)
                    {
                        stateData.Changed -= OnStateDataChanged;
                        stateData = null;
                    }
                    if (keMetaData != null)
                    {
                        keMetaData.Changed -= OnMetaDataChanged;
                    }
                    if (module != null)
                    {
                        module.Changed -= OnModuleChanged;
                    }

                    // The new value is dereferenced at once, so assigning null throws after the
                    // old handlers have already been removed.
                    module = value;
                    keMetaData = module.MetaData;
                    module.Changed += OnModuleChanged;
                    if (keMetaData != null)
                    {
                        keMetaData.Changed += OnMetaDataChanged;
                    }

                    stateData = module.StateData;
                    stateData.Changed += OnStateDataChanged;

                    // The history is cleared before refilling so that entries from the previous
                    // module do not remain.
                    ModificationHistoryControlViewModel.History.Clear();
                    foreach (IModificationHistoryItem element in module.MetaData.ModificationHistory)
                    {
                        ModificationHistoryControlViewModel.History.Add(element);
                    }

                    // An empty property name tells the binding system that every property may have
                    // changed, so the view rereads them all for the new module.
                    OnPropertyChanged(string.Empty);
                    // Recomputes both thumbnails and the firmware flag for the new module.
                    UpdateThumbnail();
                }
            }
        }

        public ModuleSubTypes ModuleSubType
        {
            get
            {
                return module.ModuleSubType;
            }

            set
            {
                // Returns early when the subtype is unchanged, so no transaction is opened and no
                // patterns are marked stale.
                if (ModuleSubType != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TechnicalSubTypeChange, () =>
                    {
                        if (Module.IsLocalAndAttached && module.MetaData.IsFromDb)
                        {
                            module.ChangeIdentity(true);
                        }
                        UpdateDirtyFlags();
                        return module.ModuleSubType = value;
                    });

                    OnAutoPropertyChanged();
                }
            }
        }

        public bool ShowRegionColors
        {
            get
            {
                // True for drawing modules and widening form modules.
                return ModuleType == ModuleTypes.DrawingModule ||
                       /* other version: ModuleType == ModuleTypes.JacquardKnittingPanel || ModuleType == ModuleTypes.DesignPanel ||
                       ModuleType == ModuleTypes.Motif || ModuleType == ModuleTypes.TechnicPanel || (no such module types here) */
                       ModuleType == ModuleTypes.WideningFormModule;
            }
        }

        public IReadOnlyList<IModuleSubTypesItemViewModel> ModuleSubTypeItems
        {
            get
            {
                // Picks the subtype list by module type: Jacquard and design technic lists, then
                // Kw widening, then Kw start, and otherwise the technic list.
                IModuleSubTypesViewModel items = ViewModel.Factory.GetModuleSubTypesViewModel();

                switch (module.ModuleType)
                {
                    case ModuleTypes.JacquardElement: { return items.JacquardTypes; }
                    case ModuleTypes.DesignTechnicModule: { return items.DesignTechnicTypes; }
                    default:
                        // Both Kw checks need Kw fabric, but they test different module types, so
                        // at most one of them can be true.
                        if (IsKwWideningModule)
                        {
                            return items.KwWideningTypes;
                        }
                        else if (IsKwStartModule)
                        {
                            return items.KwWStartTypes;
                        }
                        else
                        {
                            // Copying into a new list means that removing MultiGauge leaves the
                            // shared items.TechnicTypes list unchanged.
                            List<IModuleSubTypesItemViewModel> returnValue = new List<IModuleSubTypesItemViewModel>();
                            returnValue.AddRange(items.TechnicTypes);
                            // Without the firmware right, the MultiGauge entry is taken out; for
                            // example, a technic module shown to an ordinary user offers every
                            // technic subtype except MultiGauge.
                            if (!AccessSecurity.IsRightGranted(SecurityRights.ItemIsFirmware))
                            {
                                IModuleSubTypesItemViewModel itemToRemove = returnValue.FirstOrDefault(itm => itm.Value == ModuleSubTypes.MultiGauge);
                                if (itemToRemove != null)
                                {
                                    returnValue.Remove(itemToRemove);
                                }

                            }
                            return returnValue;
                        }
                }
            }
        }

        public ModuleTypes ModuleType
        {
            get
            {
                return module.ModuleType;
            }
        }

        public bool IsKw
        {
            get
            {
                // Reads module.MetaData, not the cached keMetaData, so it throws once module is
                // null.
                return module.MetaData.FabricType == FabricType.Kw;
            }
        }

        public bool IsRepetition
        {
            get
            {
                return module.MetaData.IsRepetition;
            }
        }

        public bool IsKwWideningModule
        {
            get
            {
                return module.ModuleType == ModuleTypes.WideningFormModule && module.MetaData.FabricType == FabricType.Kw;
            }
        }

        public bool IsKwStartModule
        {
            get
            {
                return module.ModuleType == ModuleTypes.StartElement && module.MetaData.FabricType == FabricType.Kw;
            }
        }

        public IList<IModuleTypesItemViewModel> KnittingElementTypesItems
        {
            get
            {
                // Returns a new list of the factory's module type items on every read.
                return ViewModel.Factory.GetModuleTypesViewModel().Items.Where(itm => true /* other version: itm.Value != ModuleTypes.NoType (no such module type here) */).ToList();
            }
        }

        public IModuleTypesItemViewModel KnittingElementTypeItem
        {
            get
            {
                // Null when no item matches the module's type.
                return ViewModel.Factory.GetModuleTypesViewModel().Items.FirstOrDefault(itm => itm.Value == this.ModuleType);
            }
        }

        public string Name
        {
            get
            {
                return keMetaData?.Name ?? String.Empty;
            }

            set
            {
                // Skips both the transaction and the notification when metadata is missing or the
                // name is unchanged.
                if (keMetaData != null && keMetaData.Name != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.KeMetaDataNameChange, () =>
                    {
                        if (Module.IsLocalAndAttached && module.MetaData.IsFromDb)
                        {
                            module.ChangeIdentity(true);
                        }
                        return keMetaData.Name = value;
                    });
                    OnAutoPropertyChanged();
                }
            }
        }

        public int Needles
        {
            get
            {
                // Metadata presence decides whether a count is returned, but the count itself
                // comes from the module's state data.
                if (keMetaData == null)
                {
                    return 0;
                }
                return module.StateData.NrOfNeedles;
            }
        }

        /// <summary>
        /// Colour of the Region1x1L1Left region; same rules as the other region colours.
        /// </summary>
        public System.Windows.Media.Color Region1x1TechnicColor
        {
            get
            {
                return module.StateData.Regions.FirstOrDefault(itm => itm.RegionKind == ModuleRegionKind.Region1x1L1Left)?.Color.Color ?? System.Windows.Media.Colors.Transparent;
            }

            set
            {
                if (Region1x1TechnicColor != value)
                {
                    if (module.StateData.Regions.FirstOrDefault(itm => itm.RegionKind == ModuleRegionKind.Region1x1L1Left) is IModuleRegionData itm)
                    {
                        itm.Color = new DataColor(value);
                    }

                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Colour of the Region1x1L1Right region, the mirrored counterpart of
        /// Region1x1TechnicColor.
        /// </summary>
        public System.Windows.Media.Color Region1x1TechnicMirroredColor
        {
            get
            {
                return module.StateData.Regions.FirstOrDefault(itm => itm.RegionKind == ModuleRegionKind.Region1x1L1Right)?.Color.Color ?? System.Windows.Media.Colors.Transparent;
            }

            set
            {
                if (Region1x1TechnicMirroredColor != value)
                {
                    if (module.StateData.Regions.FirstOrDefault(itm => itm.RegionKind == ModuleRegionKind.Region1x1L1Right) is IModuleRegionData itm)
                    {
                        itm.Color = new DataColor(value);
                    }

                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Colour of the RegionKwL0Left region, or Transparent if the module has none.
        /// </summary>
        public System.Windows.Media.Color KwL0LeftRegionColor
        {
            get
            {
                return module.StateData.Regions.FirstOrDefault(itm => itm.RegionKind == ModuleRegionKind.RegionKwL0Left)?.Color.Color ?? System.Windows.Media.Colors.Transparent;
            }

            set
            {
                if (KwL0LeftRegionColor != value)
                {
                    if (module.StateData.Regions.FirstOrDefault(itm => itm.RegionKind == ModuleRegionKind.RegionKwL0Left) is IModuleRegionData itm)
                    {
                        itm.Color = new DataColor(value);
                    }

                    OnAutoPropertyChanged();
                }
            }
        }

        public System.Windows.Media.Color KwL1LeftRegionColor
        {
            get
            {
                return module.StateData.Regions.FirstOrDefault(itm => itm.RegionKind == ModuleRegionKind.RegionKwL1Left)?.Color.Color ?? System.Windows.Media.Colors.Transparent;
            }

            set
            {
                if (KwL1LeftRegionColor != value)
                {
                    if (module.StateData.Regions.FirstOrDefault(itm => itm.RegionKind == ModuleRegionKind.RegionKwL1Left) is IModuleRegionData itm)
                    {
                        itm.Color = new DataColor(value);
                    }

                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Colour of the RegionKwL0Right region; the write follows the same direct,
        /// non-transactional path as the other region colours.
        /// </summary>
        public System.Windows.Media.Color KwL0RightRegionColor
        {
            get
            {
                return module.StateData.Regions.FirstOrDefault(itm => itm.RegionKind == ModuleRegionKind.RegionKwL0Right)?.Color.Color ?? System.Windows.Media.Colors.Transparent;
            }

            set
            {
                if (KwL0RightRegionColor != value)
                {
                    if (module.StateData.Regions.FirstOrDefault(itm => itm.RegionKind == ModuleRegionKind.RegionKwL0Right) is IModuleRegionData itm)
                    {
                        itm.Color = new DataColor(value);
                    }

                    OnAutoPropertyChanged();
                }
            }
        }

        public System.Windows.Media.Color KwL1RightRegionColor
        {
            get
            {
                return module.StateData.Regions.FirstOrDefault(itm => itm.RegionKind == ModuleRegionKind.RegionKwL1Right)?.Color.Color ?? System.Windows.Media.Colors.Transparent;
            }

            set
            {
                if (KwL1RightRegionColor != value)
                {
                    if (module.StateData.Regions.FirstOrDefault(itm => itm.RegionKind == ModuleRegionKind.RegionKwL1Right) is IModuleRegionData itm)
                    {
                        itm.Color = new DataColor(value);
                    }

                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion

        /// <summary>
        /// Resets the region kind given as the parameter to a colour derived from that region's
        /// key.
        /// </summary>
        public ActionCommand<ModuleRegionKind> ResetRegionColorCommand { get; }

        public int TechnicRows
        {
            get
            {
                if (keMetaData == null)
                {
                    return 0;
                }
                // Number of technical rows in the state data, or 0 when there is no metadata.
                return module.StateData.TechnicalRows.Count;
            }
        }

        #region EventHandling

        private void OnStateDataChanged(object sender, EventArgs<StateDataChangedMessage> e)
        {
            // State data may report changes from another thread; Invoke marshals the call
            // synchronously to the UI thread, where this handler runs again and passes the check.
            if (!ApplicationSettings.UIDispatcher.CheckAccess())
            {
                ApplicationSettings.UIDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => OnStateDataChanged(sender, e)));
                return;
            }
            // Only size changes affect the displayed counts, so other change kinds are ignored.
            if (e.Argument.Kind == StateDataChangedMessage.ChangeKind.SizeChanged)
            {
                OnPropertyChanged(() => DesignRows);
                OnPropertyChanged(() => TechnicRows);
                OnPropertyChanged(() => Needles);
            }
        }

        private void OnColorBrowseCommandExecute()
        {
            // Does nothing when there is no metadata, for example after Cleanup.
            if (keMetaData == null) return;

            IColorSelectionDialog dialog = DependencyInjectionFactory.GetInstance<IColorSelectionDialog>();
            // The dialog opens preselected with the module's current colour and is modal to the
            // main window.
            dialog.SelectedColor = keMetaData.Color.Color;

            dialog.DoModal(System.Windows.Application.Current.MainWindow);
            if (dialog.ExitState == DialogExitState.OK)
            {
                // Only an OK exit commits the colour, inside its own transaction; the view is then
                // told that KnittingElementColor changed.
                TransactionManagerHelper.UseTransaction(TransactionId.TechnicalModuleColorChange, () => module.MetaData.Color = new DataColor(dialog.SelectedColor));
                OnPropertyChanged(() => KnittingElementColor);
            }
            // The dialog is cleaned up whether the user confirmed or cancelled.
            dialog.Cleanup();
        }

        private void OnResetColorCommandExecute()
        {
            if (keMetaData == null) return;

            // The reset colour is derived from the module id, so it is the same each time for a
            // given module; it is written without a transaction.
            module.MetaData.Color = module.Id.ToColor();
            OnPropertyChanged(() => KnittingElementColor);
        }

        public System.Windows.Media.Color KnittingElementColor
        {
            get
            {
                return module.MetaData.Color.Color;
            }
        }

        /// <summary>
        /// True only for a start element that implements IStartModuleData, is minimized and has a
        /// non-empty original id whose repository item exists and is firmware. For example, a
        /// minimized start whose original item is not firmware gives false.
        /// </summary>
        private bool CheckIsDalranixStart()
        {
            if (Module.ModuleType == ModuleTypes.StartElement && Module is IStartModuleData startModule)
            {
                if (!startModule.IsMinimizedStart || startModule.MinimizedStartOriginalId == Guid.Empty)
                {
                    return false;
                }

                IRepositoryItemBase itemBase = DependencyInjectionFactory.GetInstance<IRepositoryProvider>().GetItem(startModule.MinimizedStartOriginalId);
                if (itemBase != null && itemBase.IsFirmware)
                {
                    return true;
                }
            }
            return false;
        }

        private void OnRegionColorBrowseCommandExecute(ModuleRegionKind parameter)
        {
            if (keMetaData == null) return;

            IColorSelectionDialog dialog = DependencyInjectionFactory.GetInstance<IColorSelectionDialog>();
            // The dialog starts with the selected region's current colour.
            dialog.SelectedColor = module.StateData.Regions.First(itm => itm.RegionKind == parameter)?.Color.Color ?? System.Windows.Media.Colors.Gray;

            dialog.DoModal(System.Windows.Application.Current.MainWindow);
            if (dialog.ExitState == DialogExitState.OK)
            {
                // The colour write and the identity change share one transaction unit; here
                // identity changes after the colour is written, the reverse of the order used in
                // the property setters.
                using (TransactionUnit unit = new TransactionUnit(TransactionId.ModuleRegionColorChanged))
                {
                    module.StateData.Regions.First(itm => itm.RegionKind == parameter).Color = new DataColor(dialog.SelectedColor);
                    if (Module.IsLocalAndAttached && keMetaData.IsFromDb)
                    {
                        module.ChangeIdentity(true);
                    }
                }
                // Any region kind can be the parameter, so all eight region colour properties are
                // refreshed.
                OnPropertyChanged(() => AllNeedleRegionColor);
                OnPropertyChanged(() => AllNeedleMirroredRegionColor);
                OnPropertyChanged(() => Region1x1TechnicColor);
                OnPropertyChanged(() => Region1x1TechnicMirroredColor);
                OnPropertyChanged(() => KwL0LeftRegionColor);
                OnPropertyChanged(() => KwL1LeftRegionColor);
                OnPropertyChanged(() => KwL0RightRegionColor);
                OnPropertyChanged(() => KwL1RightRegionColor);
            }
            dialog.Cleanup();
        }

        public override void OnLanguageChanged()
        {
            // Pattern report makes a difference between Drawing module and all other modules. Therefore there´s an extra ViewModelHandler "DrawingModule" for drawing modules, and a "TechnicModule" for all other modules.
            // Since pattern report itself could not be translated in the past (except for Drawing, Start, Widening and Widening Start Elements), they must be translated from here dynamically. 

            Translation[nameof(CommonText_LowPriority.DrawingModule)] = new ResourceString(TranslationManager.Translation[nameof(CommonText.DrawingModTypeKEXPropsDiaTextBoxDropdown)].ToString(), nameof(CommonText) + "." + nameof(CommonText.DrawingModTypeKEXPropsDiaTextBoxDropdown));
            // Each entry pairs the translated text with a key built from the class name and member
            // name, such as "CommonText.TmTypeKEXPropsDiaTextBoxDropdown".
            Translation[nameof(CommonText_LowPriority.TechnicModule)] = new ResourceString(TranslationManager.Translation[nameof(CommonText.TmTypeKEXPropsDiaTextBoxDropdown)].ToString(), nameof(CommonText) + "." + nameof(CommonText.TmTypeKEXPropsDiaTextBoxDropdown));
            Translation[nameof(CommonText_LowPriority.StartElement)] = new ResourceString(TranslationManager.Translation[nameof(CommonText.StartETypeKEXPropsDiaTextBoxDropdown)].ToString(), nameof(CommonText) + "." + nameof(CommonText.StartETypeKEXPropsDiaTextBoxDropdown));
            Translation[nameof(CommonText_LowPriority.ColorArrangement)] = new ResourceString(TranslationManager.Translation[nameof(CommonText.CAKETypeKEXPropsDiaTextBoxDropdown)].ToString(), nameof(CommonText) + "." + nameof(CommonText.CAKETypeKEXPropsDiaTextBoxDropdown));
            Translation[nameof(CommonText_LowPriority.ModuleArrangement)] = new ResourceString(TranslationManager.Translation[nameof(CommonText.MaTypeKEXPropsDiaTextBoxDropdown)].ToString(), nameof(CommonText) + "." + nameof(CommonText.MaTypeKEXPropsDiaTextBoxDropdown));

            // The base handler runs after the overrides are in place, so its refresh picks up the
            // new texts.
            base.OnLanguageChanged();
        }

        private void OnResetRegionColorCommandExecute(ModuleRegionKind parameter)
        {
            // Does nothing without metadata; otherwise First throws if the module has no region of
            // the given kind.
            if (keMetaData == null) return;

            IModuleRegionData region = module.StateData.Regions.First(itm => itm.RegionKind == parameter);
            // The default region colour is derived from the region's key, and it is written
            // without a transaction or identity change.
            region.Color = region.Key.ToColor();
            OnPropertyChanged(() => AllNeedleRegionColor);
            OnPropertyChanged(() => AllNeedleMirroredRegionColor);
            OnPropertyChanged(() => Region1x1TechnicColor);
            OnPropertyChanged(() => Region1x1TechnicMirroredColor);
            OnPropertyChanged(() => KwL0LeftRegionColor);
            OnPropertyChanged(() => KwL1LeftRegionColor);
            OnPropertyChanged(() => KwL0RightRegionColor);
            OnPropertyChanged(() => KwL1RightRegionColor);            
        }

        private void UpdateThumbnail()
        {
            // A stored thumbnail takes precedence; only when the stored data is null is one
            // rendered, and the result is not saved back to the metadata here.
            ThumbnailData = keMetaData.Thumbnail.ThumbnailData ?? CreateModuleThumbnail();
            ThumbnailDataFabric = keMetaData.Thumbnail.ThumbnailDataFabric;
            // Recomputed on every thumbnail refresh, so a change of IsFirmware or of the module
            // updates this flag.
            IsFirmwareOrDalranixStart = CheckIsDalranixStart() || IsFirmware;
        }

        private byte[] CreateModuleThumbnail()
        {
            // Loads the template for the project's table colour before rendering, so the thumbnail
            // is drawn with that template.
            DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadSpezificTemplate(Module.PatternProject.TableColor);

            IModuleRegionHost host = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
            host.Module = Module;
            // Renders the first region's kind; First throws if the module has no regions.
            ModuleRegionKind kind = Module.StateData.Regions.First().RegionKind;
            // The region host instance is given this module, and the regionized state data is
            // rendered at 64×64 pixels.
            BitmapSource image = host.GetRegionizedModule(kind).StateData.CreateThumbnail(new Dimension<int>(64, 64));

            if (image != null)
            {
                // Encodes the rendered image as an interlaced PNG; if nothing was rendered, the
                // method returns null.
                PngBitmapEncoder pbe = new PngBitmapEncoder { Interlace = PngInterlaceOption.On };
                pbe.Frames.Add(BitmapFrame.Create(image));

                using (System.IO.MemoryStream memStream = new System.IO.MemoryStream())
                {
                    pbe.Save(memStream);
                    return memStream.GetBuffer();
                }

            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is firmware or dalranix start.
        /// </summary>
        public bool IsFirmwareOrDalranixStart
        {
            get { return isFirmwareOrDalranixStart; }
            set
            {
                // Raises a notification only on a real change, so repeated UpdateThumbnail calls
                // with the same result stay quiet.
                if (value != isFirmwareOrDalranixStart)
                {
                    isFirmwareOrDalranixStart = value;
                    OnPropertyChanged(() => IsFirmwareOrDalranixStart);
                }
            }
        }

        private bool OnThumbnailResetCommandCanExecute(object obj)
        {
            if (keMetaData == null)
            {
                return false;
            }
            // Reset is available when the thumbnail was picked by the user or when none is stored;
            // it is unavailable without metadata.
            return keMetaData.Thumbnail.IsUserDefined == true || keMetaData.Thumbnail.ThumbnailData == null;
        }

        private void OnThumbnailResetCommandExecute()
        {
            if (keMetaData != null)
            {
                // Replaces the stored thumbnail with a freshly rendered one and clears the user
                // flag, so UpdateThumbnail then shows the rendered image.
                keMetaData.Thumbnail.ThumbnailData = CreateModuleThumbnail();
                keMetaData.Thumbnail.IsUserDefined = false;

            }
            // Runs even when there is no metadata, and then throws in UpdateThumbnail, which
            // dereferences keMetaData.
            UpdateThumbnail();
        }
        private void OnThumbnailBrowseCommandExecute()
        {
            BrowseThumbnail(false);            
        }

        private bool OnFabricThumbnailResetCommandCanExecute(object obj)
        {
            if (keMetaData == null)
            {
                return false;
            }
            // Available only when the fabric thumbnail was picked by the user.
            return keMetaData.Thumbnail.IsUserDefinedFabric == true;
        }

        private void OnFabricThumbnailResetCommandExecute()
        {
            if (keMetaData != null)
            {   
                // Restores the original fabric thumbnail kept in the metadata and clears the user
                // flag.
                keMetaData.Thumbnail.ThumbnailDataFabric = keMetaData.Thumbnail.ThumbnailDataFabricOriginal;
                keMetaData.Thumbnail.IsUserDefinedFabric = false;
            }
            UpdateThumbnail();
        }

        private void OnFabricThumbnailBrowseCommandExecute()
        {           
            BrowseThumbnail(true);            
        }

        private void OnMetaDataChanged(object sender, EventArgs<ModuleMetaDataProperties> e)
        {
            // Each metadata property maps to the single view property that shows it; any property
            // not listed is ignored.
            switch (e.Argument)
            {
                case ModuleMetaDataProperties.Name:
                    OnPropertyChanged(() => Name);
                    break;
                case ModuleMetaDataProperties.Description:
                    OnPropertyChanged(() => Description);
                    break;
                // case ModuleMetaDataProperties.RegionColors: (other version: region colours are no metadata property here)
                //     OnPropertyChanged(() => AllNeedleRegionColor);
                //     OnPropertyChanged(() => AllNeedleMirroredRegionColor);
                //     OnPropertyChanged(() => Region1x1TechnicColor);
                //     OnPropertyChanged(() => Region1x1TechnicMirroredColor);
                //     OnPropertyChanged(() => KnittingElementColor);
                //     OnPropertyChanged(() => KwL0LeftRegionColor);
                //     OnPropertyChanged(() => KwL1LeftRegionColor);
                //     OnPropertyChanged(() => KwL0RightRegionColor);
                //     OnPropertyChanged(() => KwL1RightRegionColor);
                //     break;
                case ModuleMetaDataProperties.IsAttribTransfer1x1:
                    OnPropertyChanged(() => IsAttributeTransfer1X1);
                    break;
                case ModuleMetaDataProperties.IsAttribTransferSurrounding:
                    OnPropertyChanged(() => IsAttribTransferSurrounding);
                    break;
                case ModuleMetaDataProperties.IsAttribKwNoMoveOverLayers:
                    OnPropertyChanged(() => IsAttribKwNoMoveOverLayers);
                    break;
                case ModuleMetaDataProperties.IsAttribKwTransferLayerSeparation:
                    OnPropertyChanged(() => IsAttribKwTransferLayerSeparation);
                    break;
                case ModuleMetaDataProperties.IsAttribCombineCastOffAndTransfer:
                    OnPropertyChanged(() => IsAttribCombineCastOffAndTransfer);
                    break;
                case ModuleMetaDataProperties.IsConnectionPointsHandledTogether:
                    OnPropertyChanged(() => IsConnectionPointsHandledTogether);
                    break;
                // (other version: the design technic selection/renumbering metadata, ignored here)
                // case ModuleMetaDataProperties.DesignTechnicSelection:
                // case ModuleMetaDataProperties.DesignTechnicRenumberingType:
                // case ModuleMetaDataProperties.DesignTechnicRenumberingOffset:
                //     break;
            }
        }

        /// <summary>
        /// Called when [module changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs{ModuleDataProperties}"/> instance containing the event data.</param>
        private void OnModuleChanged(object sender, EventArgs<ModuleDataProperties> e)
        {
            // A subtype change can alter the module type, the subtype list and whether region
            // colours are shown, so all five dependent properties are refreshed.
            switch (e.Argument)
            {
                case ModuleDataProperties.ModuleSubType:
                    OnPropertyChanged(() => IsMultiGaugeModule);
                    OnPropertyChanged(() => ModuleType);
                    OnPropertyChanged(() => ModuleSubTypeItems);
                    OnPropertyChanged(() => ModuleSubType);
                    OnPropertyChanged(() => ShowRegionColors);
                    break;
                // case ModuleDataProperties.MetaData: (other version: the metadata is no module data property here)
                //     OnPropertyChanged(() => IsMultiGaugeModule);
                //     OnPropertyChanged(() => ModuleSubType);
                //     break;
                case ModuleDataProperties.IsCastOffDelayedForBindOffModules:
                    // The cast-off attributes live on the module, not on its metadata, which is
                    // why they arrive through this handler.
                    OnPropertyChanged(() => IsCastOffDelayedForBindOffModules);
                    break;
                case ModuleDataProperties.CastOffDelayedPatternRows:
                    OnPropertyChanged(() => CastOffDelayedPatternRows);
                    break;
            }
        }

        private void UpdateDirtyFlags()
        {
            // Does nothing when the project has no pattern collection.
            if (module.PatternProject.PatternCollection != null)
            {
                // Visits every single pattern of every order; each pattern whose used information
                // includes this module's key gets its technic state (when present) and its knit
                // program flagged as out of date.
                foreach (ISinglePatternData item in module.PatternProject.PatternCollection.Orders.SelectMany(order => order.SinglePatterns))
                {
                    if (item.UsedInformation.IsModuleUsed(module.Key))
                    {
                        if (item.TechnicState != null)
                        {
                            item.TechnicState.IsOutOfDate = true;
                        }

                        item.KnitProgram.IsKnitProgramOutOfDate = true;
                    }
                }
            }
        }
        #endregion

        private void BrowseThumbnail(bool isFabricThumbnail)
        {
            // The filter label is translated, while the extension list is fixed.
            string filterImage = Translation[nameof(CommonText.Properties_Pictures)].ToString();
            string filterExtensions = "*.bmp; *.gif; *.exif; *.jpg; *.png; *.tif";
            CommonOpenFileDialog thumbnailDialog = new CommonOpenFileDialog
            {
                Filters = { new CommonFileDialogFilter(filterImage, filterExtensions) }
            };

            // Cancelling the dialog leaves both thumbnails untouched.
            if (thumbnailDialog.ShowDialog() != CommonFileDialogResult.Ok)
            {
                return;
            }

            try
            {
                // The picked image is scaled to 64×64 before it is stored, the same size as
                // rendered thumbnails.
                byte[] data = BitmapSourceExtension.LoadSizedImage(thumbnailDialog.FileName, 64, 64).ToByteArray();
                // The user-defined flag is set together with the data in the chosen slot, which
                // enables the matching reset command.
                if (isFabricThumbnail)
                {
                    keMetaData.Thumbnail.IsUserDefinedFabric = true;
                    keMetaData.Thumbnail.ThumbnailDataFabric = data;
                }
                else
                {
                    keMetaData.Thumbnail.IsUserDefined = true;
                    keMetaData.Thumbnail.ThumbnailData = data;
                }                

                UpdateThumbnail();
            }
            catch (NotSupportedException)
            {
                // Only NotSupportedException is caught and reported through an error message box;
                // any other exception from loading the file propagates to the caller.
                EventAggregator.Publish(new MessageBoxMessage { Title = Translation[nameof(CommonText.NotSupportedImageFormatImageImportMessage)].ToString(), Text = Translation[nameof(CommonText.ImageImport_MessageBoxText_NotSupportedImageFormat)].ToString(), Image = MessageBoxMessageImage.Error }, false, nameof(BrowseThumbnail));
            }
        }
    }
}
