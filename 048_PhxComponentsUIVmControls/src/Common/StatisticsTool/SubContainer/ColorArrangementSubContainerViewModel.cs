/*
 * Builds the rows of the color-arrangement statistics sub-tab. For each entry in the statistics
 * data storage, it finds the color arrangement with the same inner key in the project's
 * collection. It stores the entry, that arrangement and the entry's ColorArrangementCount in a
 * HelperClassColorArrangement row. The rows are then sorted by the arrangement's tool-window sort
 * index, and the active sub-tab is read from the parent container.
 */
using Phx.Components.UI.Dialogs.Common.StatisticsTool;
using Phx.Components.Data;
using Phx.Components.Business;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.UI.VmControls.Common.StatisticsTool.Helper;
using Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
    public class ColorArrangementSubContainerViewModel : BaseContainerViewModel<StatisticsToolTab>
    {
        public List<HelperClassColorArrangement> FormattedCas { get; set; } = new List<HelperClassColorArrangement>();

        public ColorArrangementSubContainerViewModel(ColorArrangementContainerViewModel colorArrangementContainerViewModel) : base(StatisticsToolTab.ColorArrangement)
        {
            this.ColorArrangementContainerViewModel = colorArrangementContainerViewModel;

            this.Cas = this.ColorArrangementContainerViewModel.StatisticsToolViewModel.StatisticsToolDataStorage.ColorArrangements;

            foreach (var statisticTableBaseItem in this.Cas)
            {
                // First throws InvalidOperationException if the project collection holds no
                // arrangement with the entry's inner key.
                IColorArrangementLocalViewModel colorArrangementLocalViewModel = ColorArrangementContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.ColorArrangementCollectionViewModel.Collection.First(a => a.Key.Key == statisticTableBaseItem.Key.Key);

                // The count is copied into the row when the row is built, so a later change on the
                // statistic item does not show up in this field.
                HelperClassColorArrangement helper = new HelperClassColorArrangement()
                {
                    StatisticBaseItem = statisticTableBaseItem.Value,
                    ColorArrangementLocalViewModel = colorArrangementLocalViewModel ,
                    ColorArrangementCount = statisticTableBaseItem.Value.ColorArrangementCount
                };

                this.FormattedCas.Add(helper);
            }

            // Rows are sorted in ascending SortIndexForToolWindowsInProject order. Indices 4 and 1
            // give 4 - 1 = 3, so the arrangement with index 1 comes first.
            this.FormattedCas.Sort((x, y) => x.ColorArrangementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject - y.ColorArrangementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject);

        }

        public Dictionary<Key16, IStatisticColorArrangementItem> Cas { get; set; }

        public ColorArrangementContainerViewModel ColorArrangementContainerViewModel { get; }

        public override int ActiveSubTab
        {
            get { return this.ColorArrangementContainerViewModel.ActiveSubTab; }
        }
    }
}
