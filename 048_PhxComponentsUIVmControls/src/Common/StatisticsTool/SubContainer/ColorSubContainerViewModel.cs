/*
 * Builds the rows of a colors sub-tab that is registered under the statistics tool's NeedleData
 * tab. The constructor reads the front yarn-color counters from the data storage reached through
 * the parent needle-data container. It pairs each counter with the pattern project's table color
 * entry of the same key and with the matching color-type entry, and it keeps only counters that
 * have a table entry. The rows are then sorted by the color entry's main index and sub index, and
 * the tab gets a translated caption and an icon name. Each row can also render its color brush as
 * a small image in bytes.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.VmControls.Common.StatisticsTool.Helper;
using Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
    public class ColorSubContainerViewModel : BaseContainerViewModel<Dialogs.Common.StatisticsTool.StatisticsToolTab>
    {
        /// <summary>
        /// Counters keyed by table key, taken from the storage's YarnColorsFront dictionary in the
        /// constructor.
        /// </summary>
        public Dictionary<Data.Key16, IStatisticYarnColorItem> YarnColors { get; set; }
        /// <summary>
        /// The constructor fills and sorts these rows from YarnColors; they are the rows the tab
        /// displays.
        /// </summary>
        public List<HelperClassColor> FormattedYarnColors { get; set; } = [];
        public MainContainer.NeedleDataContainerViewModel NeedleDataContainerViewModel { get; }
        /// <summary>
        /// Returns the parent needle-data container's active sub-tab rather than a value of its
        /// own.
        /// </summary>
        public override int ActiveSubTab => NeedleDataContainerViewModel.ActiveSubTab;

        public ColorSubContainerViewModel(MainContainer.NeedleDataContainerViewModel needleActionContainerViewModel)
            : base(Dialogs.Common.StatisticsTool.StatisticsToolTab.NeedleData)
        {
            NeedleDataContainerViewModel = needleActionContainerViewModel;
            YarnColors = NeedleDataContainerViewModel.StatisticsToolViewModel.StatisticsToolDataStorage.YarnColorsFront;

            // Color-type list used to attach a type entry to each row; a ColorType with no entry
            // leaves TableColorTypeViewModel null.
            var tableItemColorViewModels = ViewModelFactory.ViewModel.Factory.GetTableColorTypesViewModel();

            // Counters are visited in key order, but the Sort call below sets the final row order.
            foreach (var statisticTableBaseItem in YarnColors.OrderBy(itm => itm.Key))
            {
                // Matches on the inner Key value; a counter with no table color entry yields null
                // and is skipped, so it gets no row.
                var yarnColorItem = NeedleDataContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.TableColorViewModel.Items.FirstOrDefault(a => a.Key.Key == statisticTableBaseItem.Key.Key);

                if (yarnColorItem != null)
                {
                    var colorType = tableItemColorViewModels.Items.FirstOrDefault(itm => itm.Value == yarnColorItem.ColorType);

                    var helperClassColor = new HelperClassColor
                        {
                            StatisticBaseItem = statisticTableBaseItem.Value,
                            TableItemColorViewModel = yarnColorItem,
                            TableColorTypeViewModel = colorType
                        };

                    FormattedYarnColors.Add(helperClassColor);
                }
            }

            // Create sort-lookup
            Dictionary<Data.PatternData.Tables.TableColorTypes, int> sortLookup = new()
            {
                // [Data.PatternData.Tables.TableColorTypes.Background] = 0, (other version)
                // [Data.PatternData.Tables.TableColorTypes.TeethConnectorFiller] = 1, (other version)
                // [Data.PatternData.Tables.TableColorTypes.YarnBackground] = 2, (other version)
                // [Data.PatternData.Tables.TableColorTypes.Proglatches] = 3, (other version)
                // [Data.PatternData.Tables.TableColorTypes.RollerActions] = 4, (other version)
                // [Data.PatternData.Tables.TableColorTypes.ClipDefinition] = 5, (other version)
                // [Data.PatternData.Tables.TableColorTypes.ClipActions] = 6, (other version)
                // [Data.PatternData.Tables.TableColorTypes.DiveActions] = 7, (other version)
                // [Data.PatternData.Tables.TableColorTypes.ThreadSaver] = 7, (other version)
                // [Data.PatternData.Tables.TableColorTypes.KnitValue] = 7, (other version)
            };

            // Orders rows by MainIndex and then by SubIndex, both ascending; for example (2, 1)
            // comes before (2, 3), which comes before (3, 0). List.Sort is not stable, so rows
            // that are equal in both indices can end up in any order.
            FormattedYarnColors.Sort((leftItem, rightItem) =>
            {
                var result = 0; // other version: sortLookup[leftItem.TableItemColorViewModel.ColorType] - sortLookup[rightItem.TableItemColorViewModel.ColorType] (the lookup ranks only other versions' types)
                if (result != 0)
                {
                    return result;
                }

                result = leftItem.TableItemColorViewModel.MainIndex - rightItem.TableItemColorViewModel.MainIndex;

                if (result != 0)
                {
                    return result;
                }

                return leftItem.TableItemColorViewModel.SubIndex - rightItem.TableItemColorViewModel.SubIndex;
            });

            // The caption is looked up in the translation table under a fixed key.
            Name = Phx.Translation.TranslationManager.Translation["StatisticsTool_SubTab_Colors"].ToString();
            IconResource = "YarnColors16";
        }
    }

    /// <summary>
    /// One row of the colors table: the statistic counter from the base class, the table color
    /// entry and its color-type entry.
    /// </summary>
    public class HelperClassColor : StatisticHelperClassRowBase
    {
        public ViewModelFactory.PatternProject.TableRepositories.ColorRef.ITableItemColorViewModel TableItemColorViewModel { get; set; }
        public ViewModelFactory.StaticRepositories.TableColorTypes.ITableColorTypesItemViewModel TableColorTypeViewModel { get; set; }

        /// <summary>
        /// Each read draws a new 16 by 16 image from the entry's brush and converts it to bytes, so
        /// every binding read repeats that work.
        /// </summary>
        public byte[]? KnittingElementColorAsByteArray => TableItemColorViewModel.Brush.CreateBitmap(16, 16, true).ToByteArray();
    }
}
