/*
 * Holds the view models behind the control-data tooltip, each wrapping one repository or table
 * item with the properties the tooltip view binds to. The CA and MA wrappers share an abstract
 * base with a bindable raster preview, and each resolves its arrangement state data once, by key,
 * from the pattern project in its constructor. Most of the other wrappers derive from a generic
 * base that keeps the wrapped item and a global-state flag. The yarn-carrier wrappers pair a
 * region node with the main node of the same carrier number. The YDI wrapper resolves one track's
 * positions and description through a region, then main, then sequence fallback. All lookups
 * happen in constructors, so the results stay fixed afterwards.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.RasterViews.Common.Resources.ToolTipControl;
using Phx.Components.UI.RasterViews.Views.RasterViews;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionClamp;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Stroke;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YcPreset;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColumnCycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SintralPrintRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcliRef;

namespace Phx.Components.UI.RasterViews.ViewModels.CdArea.ToolTip.RepositoryViewModelWrappers
{
    /// <summary>
    ///     Kapselt das Base für <see cref="ControlDataCaToolTipItemViewModel" /> und
    ///     <see cref="ControlDataMaToolTipItemViewModel" />, die die Klassen
    ///     <see cref="IControlDataCA" /> und <see cref="IControlDataMa" /> jeweils um einige Eigenschaften erweitert,
    ///     die bei der Anzeige der Arrangement im <see cref="StateDataRepositoryToolTipView" /> benötigt werden.
    /// </summary>
    internal abstract class ControlDataCaMaToolTipItemViewModelBase : BindingBase, IRepositoryItem, IStateDataPreviewPresenter
    {
        /// <summary>
        /// Backing field for the preview raster view, assigned from outside through the property.
        /// </summary>
        private FullSizeRasterView knittingElementPreview;

        /// <summary>
        ///     Anzeigetext für die Anzeige im <see cref="StateDataRepositoryToolTipView" /> bzw. für die Navigation
        /// </summary>
        public abstract string DisplayText { get; }

        /// <summary>
        ///     Anzeigetext der View für den Subkontext
        /// </summary>
        public abstract string HeaderDescription { get; }

        /// <summary>
        ///     Id des KnittingElements
        /// </summary>
        public abstract Guid KnittingElementId { get; }

        /// <summary>
        ///     <see cref="IStateDataBase" />, das als Preview der <see cref="KnittingElementPreview" /> dient.
        /// </summary>
        public abstract IStateDataBase GetPreviewStateData();

        public FullSizeRasterView KnittingElementPreview
        {
            get => knittingElementPreview;
            set
            {
                // When no preview is set yet, any value is stored and announced, including null.
                // Otherwise only a value that does not Equals the current one replaces it and
                // raises the change notification.
                if (knittingElementPreview == null || !knittingElementPreview.Equals(value))
                {
                    knittingElementPreview = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Both methods are required by the implemented interfaces and do nothing here. The
        /// displayed text is read fresh on every get, so there is nothing to refresh or release.
        /// </summary>
        public void ChangeLanguage()
        {
            // empty
        }

        public void Cleanup()
        {
            // empty
        }
    }

    /// <summary>
    ///     Wrappt die Daten aus <see cref="IControlDataCA" />, um dem <see cref="StateDataRepositoryToolTipView" />
    ///     das Anzeigen der Daten zu erleichtern.
    /// </summary>
    internal class ControlDataCaToolTipItemViewModel : ControlDataCaMaToolTipItemViewModelBase
    {
        /// <summary>
        /// Stays null when the control data has no usable key or no colour arrangement in the
        /// project matches it.
        /// </summary>
        private readonly IColorArrangementStateData colorArrangementStateData;

        public ControlDataCaToolTipItemViewModel(IControlDataCA controlDataCa, IStateDataBase stateData)
        {
            var keKey = controlDataCa.Key;
            // The lookup is skipped when the key is absent or equals the empty key.
            if (keKey != null && keKey.Value.Key != KeKey16.Empty.Key)
            {
                var patternProjectData = stateData.PatternProject;
                if (true /* patternProjectData.ProjectKind != PatternProjectKind.Documentation (other version) */)
                {
                    // The first arrangement whose key equals the control-data key wins. If none
                    // matches, FirstOrDefault yields null and the null-conditional keeps the field
                    // null.
                    colorArrangementStateData = patternProjectData.ColorArrangementCollection
                                                                  .ColorArrangements
                                                                  .FirstOrDefault(d => d.Key.Equals(keKey))
                                                                  ?.StateData;
                }
            }
        }

        /// <summary>
        /// With no resolved arrangement this returns null, not an empty string. Only the state data
        /// is null-checked, not the arrangement or its metadata.
        /// </summary>
        public override string DisplayText => colorArrangementStateData?.ColorArrangement.MetaData.Name;

        public override string HeaderDescription => Translation["ShowCaCdSubContextRowBar"].ToString();

        /// <summary>
        /// Guid.Empty stands for "no knitting element" when the lookup found nothing.
        /// </summary>
        public override Guid KnittingElementId => colorArrangementStateData?.Id ?? Guid.Empty;

        /// <summary>
        /// May return null, so whoever builds the preview must handle a missing arrangement.
        /// </summary>
        public override IStateDataBase GetPreviewStateData() => colorArrangementStateData;
    }

    /// <summary>
    ///     Wrappt die Daten aus dieser Liste <see cref="IControlDataCollectionClampRw" />
    /// </summary>
    internal class ControlDataCollectionClampToolTipItemViewModel : ControlDataToolTipMultipleItemsWrapperViewModelBase<IRepositoryItem>
    {
        /// <summary>
        /// The same view model serves as both the generic base's repository and the typed property
        /// below, which is what the display properties forward to.
        /// </summary>
        public ControlDataCollectionClampToolTipItemViewModel(
            IControlDataItemCollectionClampViewModel controlDataItemCollectionClampViewModel) : base(
            controlDataItemCollectionClampViewModel) =>
            ControlDataItemCollectionClampViewModel = controlDataItemCollectionClampViewModel;

        public IControlDataItemCollectionClampViewModel ControlDataItemCollectionClampViewModel { get; }

        public string DisplayText => ControlDataItemCollectionClampViewModel.DisplayText;

        public string DisplayTextWithValue => ControlDataItemCollectionClampViewModel.DisplayTextWithValue;

        public System.Windows.Media.Color IndicatorColor => ControlDataItemCollectionClampViewModel.IndicatorColor;

        public string IndicatorIconResource => ControlDataItemCollectionClampViewModel.IndicatorIconResource;
    }

    /// <summary>
    ///     Wrappt die Daten aus dieser Liste <see cref="ITableItemRefCycleColumn" />
    /// </summary>
    internal class ControlDataColumnCycleToolTipItemViewModel : ControlDataToolTipMultipleItemsWrapperViewModelBase<ITableItemRefBaseViewModel>
    {
        /// <summary>
        /// The region node is built from the table item and the region key. When the caller omits
        /// the key, the default Key16 is passed through unchanged.
        /// </summary>
        public ControlDataColumnCycleToolTipItemViewModel(
            ITableItemColumnCycleViewModel tableItemColumnCycleViewModel, Key16 regionKey = default) : base(
            tableItemColumnCycleViewModel) =>
            TooltipItemVm =
                new ViewModels.ControlData.ContextMenu.TableItems.TableItemColumnCycleViewModelRegionNode(
                    tableItemColumnCycleViewModel, regionKey);

        public
            ViewModels.ControlData.ContextMenu.TableItems.TableItemColumnCycleViewModelRegionNode
            TooltipItemVm
        { get; }
    }

    /// <summary>
    ///     Wrappt die Daten aus dieser Liste <see cref="ITableItemRefCycle" />
    /// </summary>
    internal class
        ControlDataCycleToolTipItemViewModel : ControlDataToolTipMultipleItemsWrapperViewModelBase<ITableItemRefBaseViewModel>
    {
        /// <summary>
        /// Same construction as the column-cycle wrapper, but for plain cycle items.
        /// </summary>
        public ControlDataCycleToolTipItemViewModel(
            ITableItemCycleViewModel tableItemCycleViewModel, Key16 regionKey = default) : base(
            tableItemCycleViewModel) =>
            TooltipItemVm =
                new ViewModels.ControlData.ContextMenu.TableItems.TableItemCycleViewModelRegionNode(
                    tableItemCycleViewModel, regionKey);

        public ViewModels.ControlData.ContextMenu.TableItems.TableItemCycleViewModelRegionNode TooltipItemVm
        { get; }
    }

    /// <summary>
    ///     Wrappt die Daten aus <see cref="IControlDataMa" />, um dem <see cref="StateDataRepositoryToolTipView" />
    ///     das Anzeigen der Daten zu erleichtern.
    /// </summary>
    internal class ControlDataMaToolTipItemViewModel : ControlDataCaMaToolTipItemViewModelBase
    {
        private readonly IModuleArrangementStateData moduleArrangementStateData;

        /// <summary>
        /// Mirrors the CA constructor, but searches the module arrangement collection instead of
        /// the colour arrangements.
        /// </summary>
        public ControlDataMaToolTipItemViewModel(IControlDataMa controlDataMa, IStateDataBase stateData)
        {
            var keKey = controlDataMa.Key;
            if (keKey != null && keKey.Value.Key != KeKey16.Empty.Key)
            {
                var patternProjectData = stateData.PatternProject;
                if (true /* patternProjectData.ProjectKind != PatternProjectKind.Documentation (other version) */)
                {
                    moduleArrangementStateData =
                        patternProjectData.ModuleArrangementCollection.ModuleArrangements.FirstOrDefault(
                            d => d.Key.Equals(keKey))?.StateData;
                }
            }
        }

        /// <summary>
        /// Returns null when no module arrangement matched the key.
        /// </summary>
        public override string DisplayText => moduleArrangementStateData?.ModuleArrangement.MetaData.Name;

        public override string HeaderDescription => Translation["ShowMaCdSubContextRowBar"].ToString();

        /// <summary>
        /// Falls back to Guid.Empty when nothing matched, as the CA variant does.
        /// </summary>
        public override Guid KnittingElementId => moduleArrangementStateData?.Id ?? Guid.Empty;

        public override IStateDataBase GetPreviewStateData() => moduleArrangementStateData;
    }

    /// <summary>
    ///     Wrappt die Daten aus dieser Liste <see cref="ITableItemRefRowRangeMarkRw" />
    /// </summary>
    internal class
        ControlDataRowRangeMarkToolTipItemViewModel : ControlDataToolTipMultipleItemsWrapperViewModelBase<ITableItemRefBaseViewModel>
    {
        public ControlDataRowRangeMarkToolTipItemViewModel(
            ITableItemRowRangeMarkViewModel rowRangeMarkItemViewModel) : base(rowRangeMarkItemViewModel) =>
            RowRangeMarkItemViewModel = rowRangeMarkItemViewModel;

        public ITableItemRowRangeMarkViewModel RowRangeMarkItemViewModel { get; }

        public string Description => RowRangeMarkItemViewModel.Description;

        /// <summary>
        /// Shows the sub index before the main index, so SubIndex 2 and MainIndex 5 give "2/5".
        /// </summary>
        public string IndicatorText =>
            $"{RowRangeMarkItemViewModel.SubIndex}/{RowRangeMarkItemViewModel.MainIndex}";

        public System.Windows.Media.Color IndicatorColor => RowRangeMarkItemViewModel.ItemColor.Color;

        public bool IsGroupHeader => RowRangeMarkItemViewModel.IsGroupHeadValue;
    }

    /// <summary>
    ///     Wrappt die Daten aus dieser Liste <see cref="ITableItemRefSintralPrint" />
    /// </summary>
    internal class ControlDataSintralPrintToolTipItemViewModel : ControlDataToolTipMultipleItemsWrapperViewModelBase<ITableItemRefBaseViewModel>
    {
        public ControlDataSintralPrintToolTipItemViewModel(
            ITableItemSintralPrintViewModel sintralPrintItemViewModel) : base(sintralPrintItemViewModel) =>
            SintralPrintItemViewMode = sintralPrintItemViewModel;

        public ITableItemSintralPrintViewModel SintralPrintItemViewMode { get; }
    }

    /// <summary>
    ///     Wrappt die Daten aus dieser Liste <see cref="ITableItemRefStitchLength11" />
    /// </summary>
    internal class
        ControlDataStitchLengthToolTipItemViewModel : ControlDataToolTipMultipleItemsWrapperViewModelBase<ITableItemRefBaseViewModel>
    {
        /// <summary>
        /// The base class receives the node's specific table item as its repository, while the
        /// region node itself is kept in the property for the view.
        /// </summary>
        public ControlDataStitchLengthToolTipItemViewModel(
            ViewModels.ControlData.ContextMenu.TableItems.TableItemStitchLengthViewModelRegionNode
                stitchLengthItemViewModelRegionNode) : base(
            stitchLengthItemViewModelRegionNode.SpecificTableItemViewModel
        ) =>
            StitchLengthItemViewModelRegionNode = stitchLengthItemViewModelRegionNode;

        public ViewModels.ControlData.ContextMenu.TableItems.TableItemStitchLengthViewModelRegionNode
            StitchLengthItemViewModelRegionNode
        { get; }
    }

    /// <summary>
    ///     Wrappt die Daten aus dieser Liste <see cref="IControlDataStrokeRw" />
    /// </summary>
    internal class ControlDataStrokeToolTipItemViewModel : BindingBase, IRepositoryItem
    {
        /// <summary>
        /// The stroke number is optional. Leaving it null hides it, as IsStrokeNumberVisible shows.
        /// </summary>
        public ControlDataStrokeToolTipItemViewModel(IControlDataItemStrokeViewModel vm, int? strokeNumber = null)
        {
            ControlDataItemStrokeViewModel = vm;
            StrokeNumber = strokeNumber;
        }

        public IControlDataItemStrokeViewModel ControlDataItemStrokeViewModel { get; }

        public int? StrokeNumber { get; }

        /// <summary>
        /// True for any supplied number, zero included. Only a null number hides it.
        /// </summary>
        public bool IsStrokeNumberVisible => StrokeNumber != null;

        public string DisplayText
        {
            get
            {
                // A null view model gives an empty string here, unlike the CA and MA wrappers,
                // which return null.
                if (ControlDataItemStrokeViewModel == null)
                {
                    return string.Empty;
                }

                return ControlDataItemStrokeViewModel.DisplayText;
            }
        }

        public void Cleanup()
        {
            // empty
        }

        public void ChangeLanguage()
        {
            // empty
        }
    }

    /// <summary>
    ///     Wrappt die Properties, die im ControlDataToolTip benötigt werden, sodass IConDaDepItemView verwendet werden kann.
    ///     Serves as a wrapper for ControlDataToolTip.
    /// </summary>
    internal abstract class ControlDataToolTipMultipleItemsWrapperViewModelBase<T> : BindingBase
        where T : IRepositoryItem
    {
        /// <summary>
        /// Starts false and is only ever raised through the setter or SetGlobalState.
        /// </summary>
        private bool isGlobalState;

        protected ControlDataToolTipMultipleItemsWrapperViewModelBase(T repository) =>
            Repository = repository;

        /// <summary>
        ///     Wahr, falls GlobalState verwendet wird.
        /// </summary>
        public bool IsGlobalState
        {
            get => isGlobalState;
            set
            {
                // The notification fires only on a real change, so setting the same value twice
                // raises it once.
                if (isGlobalState != value)
                {
                    isGlobalState = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public T Repository { get; }

        /// <summary>
        /// Only switches the flag on. Clearing it again needs the setter.
        /// </summary>
        public void SetGlobalState() => IsGlobalState = true;
    }

    /// <summary>
    ///     Wrappt die Daten aus dieser Liste <see cref="ITableItemRefYci" />
    /// </summary>
    internal class ControlDataYciToolTipItemViewModel
    {
        /// <summary>
        /// When no region node is given, MainNodeYci stays null and only the table item is kept.
        /// </summary>
        public ControlDataYciToolTipItemViewModel(ITableItemYciViewModel tableItemYciViewModel,
            ITableItemNodeYciYarnCarrierValueViewModel regionNodeYciViewModel)
        {
            ItemYciViewModel = tableItemYciViewModel;
            RegionNodeYci = regionNodeYciViewModel;
            if (RegionNodeYci != null)
            {
                // The main node's carrier with the same yarn carrier number is taken, the first
                // one if several match, or null if none does.
                MainNodeYci = ItemYciViewModel.MainNodeViewModel.YarnCarrierCollection.FirstOrDefault(
                    d => d.YarnCarrierNumber == RegionNodeYci.YarnCarrierNumber);
            }
        }

        public ITableItemYciViewModel ItemYciViewModel { get; }

        public ITableItemNodeYciYarnCarrierValueViewModel MainNodeYci { get; }

        public ITableItemNodeYciYarnCarrierValueViewModel RegionNodeYci { get; }
    }

    /// <summary>
    ///     Wrappt die Daten aus dieser Liste <see cref="IYci" />
    /// </summary>
    internal class ControlDataYcliToolTipItemViewModel
    {
        /// <summary>
        /// Same pairing as the YCI wrapper, using the YCLI table item and its carrier values.
        /// </summary>
        public ControlDataYcliToolTipItemViewModel(ITableItemYcliViewModel tableItemYcliViewModel,
            ITableItemNodeYcliYarnCarrierValueViewModel regionNodeYcliViewModel)
        {
            ItemYcliViewModel = tableItemYcliViewModel;
            RegionNodeYcli = regionNodeYcliViewModel;
            if (RegionNodeYcli != null)
            {
                // Matches by yarn carrier number and leaves MainNodeYcli null when the main node
                // has no such carrier.
                MainNodeYcli = ItemYcliViewModel.MainNodeViewModel.YarnCarrierCollection.FirstOrDefault(
                    d => d.YarnCarrierNumber == RegionNodeYcli.YarnCarrierNumber);
            }
        }

        public ITableItemYcliViewModel ItemYcliViewModel { get; }

        public ITableItemNodeYcliYarnCarrierValueViewModel MainNodeYcli { get; }

        public ITableItemNodeYcliYarnCarrierValueViewModel RegionNodeYcli { get; }
    }

    /// <summary>
    ///     Wrappt die Daten aus dieser Liste <see cref="IControlDataYcPresetRw" />
    /// </summary>
    internal class ControlDataYcPresetToolTipItemViewModel : ControlDataToolTipMultipleItemsWrapperViewModelBase<IRepositoryItem>
    {
        public ControlDataYcPresetToolTipItemViewModel(
            IControlDataItemYcPresetViewModel controlDataItemYcPresetViewModel) : base(
            controlDataItemYcPresetViewModel) =>
            ControlDataItemYcPresetViewModel = controlDataItemYcPresetViewModel;

        public IControlDataItemYcPresetViewModel ControlDataItemYcPresetViewModel { get; }

        public string DisplayText => ControlDataItemYcPresetViewModel.DisplayText;

        public string DisplayTextWithValue => ControlDataItemYcPresetViewModel.DisplayTextWithValue;

        public System.Windows.Media.Color IndicatorColor => ControlDataItemYcPresetViewModel.IndicatorColor;

        public string IndicatorIconResource => ControlDataItemYcPresetViewModel.IndicatorIconResource;
    }

    /// <summary>
    ///     Represents a control data tooltip item view model.
    /// </summary>
    /// <remarks>
    ///     This class is to handle ControlDataDocumentationToolTip for DocumentationView and ToolTip of YDI Region - Tooltip
    ///     when ctrl-hovering over a region.
    /// </remarks>
    internal class ControlDataYdiToolTipItemViewModel
    {
        public ControlDataYdiToolTipItemViewModel(ITableItemRefYdi tableItemYdi, Key16 regionKey, byte track,
            ITableItemRefYdi tableItemYd)
        {
            // Picks the node whose single-pattern key matches the region key, comparing the inner
            // Key values.
            var regionNodeYdi = tableItemYdi.Nodes.FirstOrDefault(d => d.SinglePatternKey.Key == regionKey.Key);

            // With no region-specific node, the main node is used, so the region lookup below then
            // reads the same values as the main lookup.
            if (regionNodeYdi == null)
            {
                regionNodeYdi = tableItemYdi.MainNode;
            }

            // Track values are matched on the requested track byte. Each lookup yields null when
            // the node has no entry for it.
            var regionTrackValue = regionNodeYdi?.TrackValues.FirstOrDefault(d => d.Track == track);
            var mainTrackValue = tableItemYdi.MainNode.TrackValues.FirstOrDefault(d => d.Track == track);
            // The third source comes from the main node of the second table item and is used only
            // as the last fallback for positions.
            var sequenceTrackValue = tableItemYd.MainNode.TrackValues.FirstOrDefault(d => d.Track == track);

            // If the main node has no value for this track, nothing is set: Track stays 0 and the
            // positions and description stay null.
            if (mainTrackValue != null)
            {
                // Both candidates were filtered on Track == track, so this always equals the track
                // argument.
                Track = regionTrackValue != null ? regionTrackValue.Track : mainTrackValue.Track;
                // The region value wins, then the main value, then the sequence value. For
                // example, region left null, main 12 and sequence 30 give 12. If all three are
                // null, the result is null.
                PositionLeft = regionTrackValue?.PositionLeft ??
                               mainTrackValue.PositionLeft ??
                               sequenceTrackValue?.PositionLeft;
                PositionRight = regionTrackValue?.PositionRight ??
                                mainTrackValue.PositionRight ??
                                sequenceTrackValue?.PositionRight;

                // A description on the resolved node is passed through translation; otherwise the
                // main-node description is translated when present.
                if (regionNodeYdi != null && regionNodeYdi.Description != null)
                {
                    Description = Phx.Translation.TranslationManager
                                     .GetTextByGID(regionNodeYdi.Description);
                }
                else
                {
                    // The region node's description is null on this path, so this reduces to the
                    // main node's description, translated only when it is not null.
                    var fallbackDescription = regionNodeYdi?.Description ?? tableItemYdi.MainNode.Description;
                    Description = fallbackDescription != null
                        ? Phx.Translation.TranslationManager.GetTextByGID(fallbackDescription)
                        : null;
                }
            }
        }

        /// <summary>
        /// The setters are public, so the values resolved in the constructor can be overwritten
        /// afterwards.
        /// </summary>
        public byte Track { get; set; }

        public ushort? PositionLeft { get; set; }

        public ushort? PositionRight { get; set; }

        public string Description { get; set; }
    }
}
