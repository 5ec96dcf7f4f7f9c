/*
 * Builds the rows of the presser-foot correction statistics sub-tab. For each correction key in
 * the statistics data storage, the constructor finds the matching entry in the pattern project's
 * presser-foot correction table and that entry's value for the current single pattern. It wraps
 * all three in a HelperClassPresserFoot row, then sorts the rows and takes the tab name and icon
 * from the table view model. ActiveSubTab is read from the parent presser-foot container.
 */
namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
    using Dialogs.Common.StatisticsTool;
    using Helper;
    using MainContainer;
    using ViewModelFactory.PatternProject.RepositoryCollection.PresserFootCorrectionCollection;
    using ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection;
    using System.Collections.Generic;
    using System.Linq;
    using Business;
    using Data;

    public class PresserFootCorrectionSubContainerViewModel: BaseContainerViewModel<StatisticsToolTab>
    {
        /// <summary>
        /// The storage's own dictionary, keyed by Key16; the loop below reads it through this
        /// property.
        /// </summary>
        public Dictionary<Key16, IStatisticTableBaseItem> PresserFootCorrections { get; set; }
        public List<HelperClassPresserFoot> FormattedPresserFootCorrections { get; set; } = new List<HelperClassPresserFoot>();



        public PresserFootCorrectionSubContainerViewModel(PresserFootContainerViewModel presserFootContainerViewModel) : base(StatisticsToolTab.PresserFootCorrection)
        {
            PresserFootContainerViewModel = presserFootContainerViewModel;
            PresserFootCorrections = PresserFootContainerViewModel.StatisticsToolViewModel.StatisticsToolDataStorage.PresserFootCorrections;

            foreach (KeyValuePair<Key16, IStatisticTableBaseItem> statisticTableBaseItem in PresserFootCorrections)
            {
                //Zugehörigen Tabelleneintrag des Tableeintrages aus den System Dateien
                //herausfinden
                ITableItemPresserFootCorrectionViewModel tableItemPresserFootCorrectionViewModel =
                    PresserFootContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel
                        .TablePresserFootCorrectionViewModel.Items.First(a =>
                            a.Key.Key == statisticTableBaseItem.Key.Key);

                //Feldeingabe für dieses Muster
                ITableItemSinglePatternValuePresserFootCorrectionViewModel tableItemSinglePatternValuePresserFootCorrection =
                    tableItemPresserFootCorrectionViewModel.GetSinglePatternValuePresserFootCorrection(
                        PresserFootContainerViewModel
                            .StatisticsToolViewModel.PatternProjectDataViewModel.PatternCollectionViewModel
                            .CurrentSinglePatternDataViewModel);

                HelperClassPresserFoot helperClassPresserFoot = new HelperClassPresserFoot
                {
                    StatisticBaseItem = statisticTableBaseItem.Value,
                    TableItemPresserFootCorrectionViewModel = tableItemPresserFootCorrectionViewModel,
                    TableItemSinglePatternValuePresserFootCorrection = tableItemSinglePatternValuePresserFootCorrection

                };

                FormattedPresserFootCorrections.Add(helperClassPresserFoot);
            }


            // Firmware entries come first, then entries in ascending SortIndex order. For example,
            // two non-firmware entries with SortIndex 4 and 1 give 3, so the one with 1 comes
            // first. List.Sort is not stable, so entries with equal SortIndex may swap places.
            FormattedPresserFootCorrections.Sort((itemLeft, itemRight) =>
            {
                //Bei den verschiedenen PresserFoots gibt es welche die im Controller werden.
                //Die sollen als erste in der Tabelle kommen.
                if (itemLeft.TableItemPresserFootCorrectionViewModel.IsFirmware && !itemRight.TableItemPresserFootCorrectionViewModel.IsFirmware)
                {
                    return -1;
                }

                if (!itemLeft.TableItemPresserFootCorrectionViewModel.IsFirmware && itemRight.TableItemPresserFootCorrectionViewModel.IsFirmware)
                {
                    return 1;
                }

                return itemLeft.TableItemPresserFootCorrectionViewModel.SortIndex -
                       itemRight.TableItemPresserFootCorrectionViewModel.SortIndex;
            });

            // The title and icon come from the table view model, not from a translation key.
            Name = PresserFootContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.TablePresserFootCorrectionViewModel.DisplayName;
            IconResource = PresserFootContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.TablePresserFootCorrectionViewModel.IconResource;
        }

        public PresserFootContainerViewModel PresserFootContainerViewModel { get; }

        public override int ActiveSubTab
        {
            get => PresserFootContainerViewModel.ActiveSubTab;
        }
    }


    /// <summary>
    /// Row pairing a statistic with the table entry that names the presser foot and the correction
    /// value entered for the current pattern.
    /// </summary>
    public class HelperClassPresserFoot : StatisticHelperClassRowBase
    {
        /// <summary>
        /// PresserFoot-Name
        /// </summary>
        public ITableItemPresserFootCorrectionViewModel TableItemPresserFootCorrectionViewModel { get; set; }
        /// <summary>
        /// Korrekturwert
        /// </summary>
        public ITableItemSinglePatternValuePresserFootCorrectionViewModel TableItemSinglePatternValuePresserFootCorrection { get; set; }
    }
}
