/*
 * Builds the rows of the statistics tool's fournisseur sub-tab. For each fournisseur counter in
 * the data storage, the constructor collects every SFO table entry whose fournisseur index key
 * matches the counter's key. It makes one row per entry, labelled "SFOI" plus the index key and
 * carrying the entry's value for the current single pattern. A counter can therefore yield no rows
 * or several rows, and those rows share the same counter. The rows are sorted by index key and
 * then by fournisseur group, and the tab takes its name and icon from the project's fournisseur
 * control data.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.UI.VmControls.Common.StatisticsTool.Helper;
using Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
    public class FournisseurSubContainerViewModel : BaseContainerViewModel<Dialogs.Common.StatisticsTool.StatisticsToolTab>
    {
        /// <summary>
        /// Fournisseur counters keyed by table key, taken from the storage's Fournisseurs.
        /// </summary>
        public Dictionary<Data.Key16, IStatisticTableBaseItem> Fournisseurs { get; set; }

        public List<HelperClassFournisseur> FormattedFournisseurs { get; set; } = [];

        public MainContainer.FournisseurContainerViewModel FournisseurContainerViewModel { get; }
        public override int ActiveSubTab => FournisseurContainerViewModel.ActiveSubTab;

        public FournisseurSubContainerViewModel(MainContainer.FournisseurContainerViewModel fournisseurContainerViewModel)
            : base(Dialogs.Common.StatisticsTool.StatisticsToolTab.Fournisseur)
        {
            FournisseurContainerViewModel = fournisseurContainerViewModel;
            Fournisseurs = FournisseurContainerViewModel.StatisticsToolViewModel.StatisticsToolDataStorage.Fournisseurs;

            foreach (var statisticTableBaseItem in Fournisseurs)
            {
                // Where is lazy, so the key comparison runs while the inner loop enumerates
                // SfoList.
                IEnumerable<ViewModelFactory.PatternProject.TableRepositories.SfoRef.ITableItemSfoViewModel> SfoList = 
                    FournisseurContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.TableSfoViewModel.Items.Where(x => x.TableItemFournisseurIndexViewModel.Key.Key==statisticTableBaseItem.Key.Key);

                // Rows for one counter are gathered here and then appended together.
                List<HelperClassFournisseur> list = [];
                foreach (var FournisseurIndexItemViewModel in SfoList)
                {
                    var singlePatternValue = FournisseurIndexItemViewModel.GetSinglePatternValueSfo(FournisseurContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel);

                    // The constructor already sets ItemSfoViewModel, and the initializer sets it
                    // again to the same entry.
                    var helperClassFournisseur = new HelperClassFournisseur(FournisseurIndexItemViewModel)
                    {
                        StatisticBaseItem = statisticTableBaseItem.Value,
                        ItemSfoViewModel = FournisseurIndexItemViewModel,
                        Name = $"SFOI {FournisseurIndexItemViewModel.TableFournisseurIndexKey.Key}",
                        TableItemSinglePatternValueSfo = singlePatternValue
                    };

                    list.Add(helperClassFournisseur);
                }
                FormattedFournisseurs.AddRange(list);
            }

            // Sorts by ascending TableFournisseurIndexKey: a smaller left key gives -1 and a
            // larger one gives 1. For equal keys the result is -1 unless the left FournisseurGroup
            // is greater, in which case it is 1; for example, keys 4 and 4 with groups 1 and 2
            // give -1, so group 1 comes first.
            FormattedFournisseurs.Sort((itemLeft, itemRight) =>
                    itemLeft.ItemSfoViewModel.TableFournisseurIndexKey.Key <= itemRight.ItemSfoViewModel.TableFournisseurIndexKey.Key
                    ? itemLeft.ItemSfoViewModel.TableFournisseurIndexKey.Key >= itemRight.ItemSfoViewModel.TableFournisseurIndexKey.Key
                        ? itemLeft.ItemSfoViewModel.TableFournisseurIndexKey.Key != itemRight.ItemSfoViewModel.TableFournisseurIndexKey.Key
                            ? itemLeft.ItemSfoViewModel.SortIndex - itemRight.ItemSfoViewModel.SortIndex
                            : !(itemLeft.ItemSfoViewModel.FournisseurGroup > itemRight.ItemSfoViewModel.FournisseurGroup)
                                ? -1
                                : 1
                        : -1
                    : 1
                );

            // The name and icon come from the fournisseur control data, not from the translation
            // table that the colors tab uses.
            Name = FournisseurContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.ControlDataFournisseurAdditionalViewModel.DisplayName;
            IconResource = FournisseurContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.ControlDataFournisseurAdditionalViewModel.IconResource;
        }
    }

    /// <summary>
    /// One row per SFO entry: the counter from the base class, the SFO entry, a display label and
    /// the entry's single-pattern value.
    /// </summary>
    public class HelperClassFournisseur : StatisticHelperClassRowBase
    {
        public HelperClassFournisseur()
        {
        }

        /// <summary>
        /// Sets ItemSfoViewModel at construction, so the row holds its entry even without an object
        /// initializer.
        /// </summary>
        public HelperClassFournisseur(ViewModelFactory.PatternProject.TableRepositories.SfoRef.ITableItemSfoViewModel tableItemSfoViewModel)
        {
            ItemSfoViewModel = tableItemSfoViewModel;
        }

        public ViewModelFactory.PatternProject.TableRepositories.SfoRef.ITableItemSfoViewModel ItemSfoViewModel { get; set; }

        public string Name { get; set; }

        public ViewModelFactory.PatternProject.TableRepositories.SfoRef.ITableItemSinglePatternValueSfoViewModel TableItemSinglePatternValueSfo { get; set; }
    }
}
