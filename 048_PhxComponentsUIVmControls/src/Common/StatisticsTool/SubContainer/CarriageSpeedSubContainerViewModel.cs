/*
 * Builds the rows of the carriage-speed statistics sub-tab. For each statistic entry in the tool's
 * data storage, it finds the carriage-speed table item with the same inner key and takes that
 * item's value for the current single pattern. It wraps the entry, the table item and the value in
 * a HelperClassCarriageSpeed row. The rows are then sorted with firmware items first and each
 * group ordered by SortIndex. The name, icon and active sub-tab all come from the parent container
 * and the project's carriage-speed table.
 */
using Phx.Components.UI.Dialogs.Common.StatisticsTool;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Business;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;
using Phx.Components.UI.VmControls.Common.StatisticsTool.Helper;
using Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
    public class CarriageSpeedSubContainerViewModel : BaseContainerViewModel<StatisticsToolTab>
    {
        public List<HelperClassCarriageSpeed> FormattedCarriageSpeeds { get; set; } = new List<HelperClassCarriageSpeed>();

        public CarriageSpeedSubContainerViewModel(CarriageSpeedContainerViewModel carriageSpeedContainerViewModel) : base(StatisticsToolTab.CarriageSpeed)
        {
            this.CarriageSpeedContainerViewModel = carriageSpeedContainerViewModel;
            // This is assigned after the container reference because it is read through that
            // property. The rows below come only from this dictionary, so an empty dictionary
            // leaves FormattedCarriageSpeeds empty.
            this.CarriageSpeeds = CarriageSpeedContainerViewModel.StatisticsToolViewModel.StatisticsToolDataStorage.CarriageSpeeds;

            foreach (var statisticTableBaseItem in this.CarriageSpeeds)
            {
                // First throws InvalidOperationException when no table item has the statistic
                // entry's inner key, so every statistic key must exist in the project's
                // carriage-speed table.
                ITableItemCarriageSpeedViewModel tableItemCarriageSpeedViewModel = this.CarriageSpeedContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.TableCarriageSpeedViewModel.Items.First((ITableItemCarriageSpeedViewModel a) => a.Key.Key == statisticTableBaseItem.Key.Key);

                // The row keeps the value view model fetched for whichever pattern is current
                // while this constructor runs.
                ITableItemSinglePatternValueCarriageSpeedViewModel tableItemSinglePatternValueCarriageSpeed = tableItemCarriageSpeedViewModel.GetSinglePatternValueCarriageSpeed(this.CarriageSpeedContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel);

                HelperClassCarriageSpeed helper = new HelperClassCarriageSpeed()
                {
                    StatisticBaseItem = statisticTableBaseItem.Value,
                    TableItemCarriageSpeedViewModel = tableItemCarriageSpeedViewModel,
                    TableItemSinglePatternValueCarriageSpeed = tableItemSinglePatternValueCarriageSpeed
                };

                this.FormattedCarriageSpeeds.Add(helper);
            }

            var sortLookup = new Dictionary<TableItemCarriageSpeedType, int>
            {
                // [TableItemCarriageSpeedType.Unknown] = 0, (other version)
                // [TableItemCarriageSpeedType.Modified] = 1, (other version)
                // [TableItemCarriageSpeedType.SystemValue] = 2, (other version)
                // [TableItemCarriageSpeedType.RH] = 2, (other version)
            };

            this.FormattedCarriageSpeeds.Sort((itemLeft, itemRight) =>
            {
                int comparisonBySortGroup = 0; // other version: sortLookup[itemLeft.TableItemCarriageSpeedViewModel.ItemType] - sortLookup[itemRight.TableItemCarriageSpeedViewModel.ItemType] (the lookup ranks only other versions' types)

                if (comparisonBySortGroup != 0)
                {
                    return comparisonBySortGroup;
                }

                // Firmware items sort before all others. Two firmware items compare by the
                // difference of their SortIndex values, so SortIndex 5 against 2 gives 3 and the 5
                // goes after the 2.
                if (itemLeft.TableItemCarriageSpeedViewModel.IsFirmware)
                {
                    return itemRight.TableItemCarriageSpeedViewModel.IsFirmware
                        ? itemLeft.TableItemCarriageSpeedViewModel.SortIndex - itemRight.TableItemCarriageSpeedViewModel.SortIndex
                        : -1;
                }

                // Only the right item is firmware here, so the left one is placed after it.
                if (itemRight.TableItemCarriageSpeedViewModel.IsFirmware)
                {
                    return 1;
                }

                // Neither item is firmware, so they fall back to plain ascending SortIndex order.
                return itemLeft.TableItemCarriageSpeedViewModel.SortIndex - itemRight.TableItemCarriageSpeedViewModel.SortIndex;
            });

            // The tab title and icon are taken from the project's carriage-speed table and not set
            // per instance.
            this.Name = this.CarriageSpeedContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.TableCarriageSpeedViewModel.DisplayName;
            this.IconResource = this.CarriageSpeedContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.TableCarriageSpeedViewModel.IconResource;
        }

        public Dictionary<Key16, IStatisticTableBaseItem> CarriageSpeeds { get; set; }

        public CarriageSpeedContainerViewModel CarriageSpeedContainerViewModel { get; }

        public override int ActiveSubTab
        {
            // This view model has no state of its own for the selected sub-tab; it always reports
            // the parent container's current value.
            get { return this.CarriageSpeedContainerViewModel.ActiveSubTab; }
        }
    }
}
