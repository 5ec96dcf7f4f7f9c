/*
 * Builds the yarn-carrier part of a color selection. Yarn-carrier colors from the color table
 * become element items, and the element items are grouped four per rail in
 * YarnCarrierContainerItems. Init creates the rails from the number of colors, and the OnItemAdded
 * override pairs each added table color with its entry in the current single pattern's
 * yarn-carrier table, then places it on a rail. In a Pattern project, pattern and machine changes
 * run UpdateYcItems, which rebinds every element to the new table's entries. When synchronized
 * with global status, comb-usage changes toggle whether rails may move. Cleanup removes handlers
 * under the same conditions Init added them.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Ui.VmControls.Base;
using Phx.Components.UI.VmControls.Base;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Common.ColorSelection.YarnCarrier;

public class YarnCarrierColorControlViewModel : ColorBaseViewModel<YarnCarrierColorElementItem>
{
    /// <summary>
    /// Backing field only; the setter also pushes the value down to every rail.
    /// </summary>
    private bool showAllYarnCarrier;

    public YarnCarrierColorControlViewModel(IPatternProjectDataViewModel patternProjectDataViewModel, bool isWithGlobalStatusSynchronized, DrawingAttributeKind drawingAttributeKindInGlobalStatus)
        : base(patternProjectDataViewModel, isWithGlobalStatusSynchronized, drawingAttributeKindInGlobalStatus)
    {
    }

    public YarnCarrierColorControlViewModel(ITableColorViewModel tableColor, bool isWithGlobalStatusSynchronized, DrawingAttributeKind drawingAttributeKindInGlobalStatus)
        : base(tableColor, isWithGlobalStatusSynchronized, drawingAttributeKindInGlobalStatus)
    {
    }

    /// <summary>
    /// Setting this sets IsAllowedInvalid on every rail, and each rail passes it on to its four
    /// slots. Elements whose yarn carrier is not valid for the current machine then stay visible.
    /// </summary>
    public bool ShowAllYarnCarrier
    {
        get { return showAllYarnCarrier; }
        set
        {
            showAllYarnCarrier = value;
            foreach (var itm in YarnCarrierContainerItems)
                itm.IsAllowedInvalid = value;
            OnAllPropertiesChanged();
            OnAutoPropertyChanged();
        }
    }

    public bool UseComb
    {
        get
        {
            var patternCollectionVm = PatternProjectDataViewModel?.PatternCollectionViewModel;
            return patternCollectionVm is not null && false; // other version: ConfigurationDataViewModel.CombUsage == CombUsage.ManualComb (no such usage here)
        }
    }

    public ObservableCollection<YarnCarrierColorRailItem> YarnCarrierContainerItems { get; private set; }

    public ITableYcViewModel YcViewModel { get; set; }

    /// <summary>
    /// Reacts only to CombUsage changes. Each rail's CanMovePosition becomes the opposite of
    /// UseComb, and CanMovePosition decides whether a later RailBasePosition write moves the
    /// carriers.
    /// </summary>
    private void OnConfigurationChanged(object sender, System.EventArgs<ConfigurationProperties> e)
    {
        var changedConfigurationProperty = e.Argument;
        if (changedConfigurationProperty == ConfigurationProperties.CombUsage)
            foreach (var itm in YarnCarrierContainerItems)
                itm.CanMovePosition = !UseComb;
    }

    /// <summary>
    /// Rails are cleaned before the list is cleared, because a cleared list leaves nothing to
    /// unsubscribe. The two handler removals repeat the conditions under which Init subscribed.
    /// </summary>
    public override void Cleanup()
    {
        YcViewModel = null;
        YarnCarrierContainerItems.ForEach(itm => itm.Cleanup());
        YarnCarrierContainerItems.Clear();
        if (PatternProjectDataViewModel is not null && IsWithGlobalStatusSynchronized)
            PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationDataViewModel.ConfigurationChanged -= OnConfigurationChanged;
        if (PatternProjectDataViewModel is not null && PatternProjectDataViewModel.ProjectKind is PatternProjectKind.Pattern)
        {
            var pco = PatternProjectDataViewModel.PatternCollectionViewModel;
            pco.CurrentSinglePatternChanged -= OnCurrentSinglePatternChanged;
            pco.MachineDataViewModel.MachineExchanged -= OnMachineExchange;
        }
        base.Cleanup();
    }


    /// <summary>
    /// Runs before any items are added, so every rail exists by the time OnItemAdded looks one up
    /// by TrackIndex.
    /// </summary>
    protected override void Init()
    {
        YarnCarrierContainerItems = [];
        // One rail per four main yarn-carrier colors, numbered downward from the count. Example:
        // 16 such colors give rails with TrackIndex 4, 3, 2, 1 in that order, while fewer than 4
        // colors give no rail.
        for (var i = (byte)(TableColorViewModel.Items.Count(itm => !itm.IsSubItem && itm.Key.GetTableColorType() == TableColorTypes.YarnCarrierColor) / 4); i > 0; i--)
            YarnCarrierContainerItems.Add(new YarnCarrierColorRailItem(i, !UseComb));

        if (PatternProjectDataViewModel is not null)
        {
            switch (PatternProjectDataViewModel.ProjectKind)
            {
                case PatternProjectKind.Pattern:
                // other version: case PatternProjectKind.PatternColor: (no such kind here)
                    var pco = PatternProjectDataViewModel.PatternCollectionViewModel;
                    // With no current single pattern, YcViewModel stays null, which sends
                    // OnItemAdded to its index-based placement.
                    if (pco.CurrentSinglePatternDataViewModel is not null)
                        YcViewModel = pco.CurrentSinglePatternDataViewModel.OrderDataViewModel.TableYcViewModel;
                    pco.CurrentSinglePatternChanged += OnCurrentSinglePatternChanged;
                    pco.MachineDataViewModel.MachineExchanged += OnMachineExchange;
                    if (IsWithGlobalStatusSynchronized)
                        PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationDataViewModel.ConfigurationChanged += OnConfigurationChanged;
                    break;
                default:
                    break;
            }
        }
    }

    protected override void OnItemAdded(ITableItemColorViewModel newItem)
    {
        // Handles only yarn-carrier colors. A sub item is attached to the element whose main index
        // matches. A main item is paired by key with the yarn-carrier table entry when a table is
        // known, and otherwise placed by its index.
        if (newItem.Key.GetTableColorType() == TableColorTypes.YarnCarrierColor)
            if (newItem.IsSubItem)
                // add sub item
                Items.FirstOrDefault(itm => itm.MainItem.MainIndex == newItem.MainIndex)?.AddSubItem(newItem);
            else if (YcViewModel is not null)
            {
                // add item
                var ycItem = YcViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(newItem.Key));
                // A color whose key has no entry in the yarn-carrier table gets no element at all.
                if (ycItem is not null)
                {
                    var item = new YarnCarrierColorElementItem(this, newItem, ycItem);
                    Items.Add(item);
                    // Goes into the first free slot of the rail whose TrackIndex equals the
                    // entry's track; if no rail has that track, the element is listed but not
                    // placed.
                    YarnCarrierContainerItems.FirstOrDefault(itm => itm.TrackIndex == ycItem.Track)?.FillSlots(item);
                }
            }
            else
            {
                // Without a yarn-carrier table the element has no entry, so it is allowed invalid
                // to stay visible. Its rail and slot are derived from MainIndex instead of from a
                // table track.
                var item = new YarnCarrierColorElementItem(this, newItem, null)
                {
                    IsAllowedInvalid = true
                };
                Items.Add(item);
                // Example: MainIndex 70 gives graded 5, track 5 / 4 + 1 = 2 and slot 5 % 4 = 1, so
                // slot B of rail 2. MainIndex 65 lands in slot A of rail 1.
                ushort start = 65;
                var graded = newItem.MainIndex - start;
                var track = graded / 4 + 1;
                var trackIndex = (byte)(graded % 4);
                YarnCarrierContainerItems.FirstOrDefault(itm => itm.TrackIndex == track)?.FillSlot(item, trackIndex);
            }
    }

    private void OnCurrentSinglePatternChanged(object sender, System.EventArgs<ISinglePatternDataViewModel> e)
    {
        UpdateYcItems();
    }

    private void OnMachineExchange(object sender, System.EventArgs e)
    {
        UpdateYcItems();
    }

    /// <summary>
    /// Rebinds elements only when the current single pattern's yarn-carrier table is a different
    /// instance from the one already held.
    /// </summary>
    private void UpdateYcItems()
    {
        // Update YarnCarrierXs
        var pco = PatternProjectDataViewModel?.PatternCollectionViewModel;
        if (pco?.CurrentSinglePatternDataViewModel is not null && YcViewModel != pco.CurrentSinglePatternDataViewModel.OrderDataViewModel.TableYcViewModel && TableColorViewModel is not null)
        {
            YcViewModel = pco.CurrentSinglePatternDataViewModel.OrderDataViewModel.TableYcViewModel;
            // The order matters. Handlers are detached while the slots still hold the old entries,
            // then entries are reassigned and handlers reattached. Otherwise old entries would
            // keep notifying the rails and new ones would not.
            YarnCarrierContainerItems.ForEach(itm => itm.DetatchEventsFromYcItems());

            foreach (var item in Items)
            {
                // An element whose key is missing from the new table gets a null YcItem and is
                // then hidden unless allowed invalid.
                var ycItem = YcViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(item.MainItem.Key));
                item.YcItem = ycItem;
            }

            YarnCarrierContainerItems.ForEach(itm => itm.AttatchEventsFromYcItems());
        }
    }
}
