/*
 * Builds the rows of the presser-foot E-data statistics sub-tab from the storage's
 * PresserFootEData dictionary, turning each entry's system side and presser-foot type into short
 * display strings. No sort is applied, so rows keep the dictionary's enumeration order. The tab
 * name and icon come from the project's E control-data view model, and ActiveSubTab is read from
 * the parent presser-foot container.
 */
namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
    using Dialogs.Common.StatisticsTool;
    using Helper;
    using MainContainer;
    using System.Collections.Generic;

    using Business;
    using Data.PatternData.State;

    public class PresserFootEDataSubContainerViewModel: BaseContainerViewModel<StatisticsToolTab>
    {
        public Dictionary<int, IStatisticPresserFootData> PresserFootEData { get; set; }
        public List<HelperClassPresserFootEData> FormattedPresserFootEData { get; set; } = new List<HelperClassPresserFootEData>();

        /// <summary>
        /// Passes StatisticsToolTab.PresserFootCorrection as its tab id, as the correction and
        /// W-data sub-containers also do.
        /// </summary>
        public PresserFootEDataSubContainerViewModel(PresserFootContainerViewModel presserFootContainerViewModel) : base(StatisticsToolTab.PresserFootCorrection)
        {
            PresserFootContainerViewModel = presserFootContainerViewModel;

            PresserFootEData = PresserFootContainerViewModel.StatisticsToolViewModel.StatisticsToolDataStorage.PresserFootEData;

            foreach (KeyValuePair<int, IStatisticPresserFootData> statisticPresserFootData in PresserFootEData)
            {

                // Front shows as "v", Rear as "^", and Automatic as empty; any side not listed
                // also stays empty.
                var pressFootSystemSide = string.Empty;

                switch (statisticPresserFootData.Value.PresserFootSide)
                {
                    case PresserFootSystemSide.Front:
                        pressFootSystemSide = "v";
                        break;
                    case PresserFootSystemSide.Rear:
                        pressFootSystemSide = "^";
                        break;
                    case PresserFootSystemSide.Automatic:
                        pressFootSystemSide = "";
                        break;
                }

                // Any type not listed in the switch below leaves the column empty.
                string? pressfootTypeKind = string.Empty;

                switch (statisticPresserFootData.Value.PresserFootType)
                {
                    case PresserFootTypeKind.Type1:
                        pressfootTypeKind = "1";
                        break;
                    case PresserFootTypeKind.Type2:
                        pressfootTypeKind = "2";
                        break;
                    case PresserFootTypeKind.Type3AB:
                        pressfootTypeKind = "3AB";
                        break;

                    case PresserFootTypeKind.Type3A:
                        pressfootTypeKind = "3A";
                        break;
                    case PresserFootTypeKind.Type3B:
                        pressfootTypeKind = "3B";
                        break;
                }
             
                // The same statistic object fills both the shared StatisticBaseItem and the typed
                // StatisticPresserFootEData, so bindings can reach presser-foot fields without a
                // cast.
                HelperClassPresserFootEData helperClassPresserFootEData = new HelperClassPresserFootEData
                {
                    SystemSide = pressFootSystemSide,
                    PresserFootType = pressfootTypeKind,
                    StatisticPresserFootEData = statisticPresserFootData.Value,
                    StatisticBaseItem = statisticPresserFootData.Value
                };

                FormattedPresserFootEData.Add(helperClassPresserFootEData);
            }

            Name = PresserFootContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel
                .ControlDataPresserFootEViewModel.DisplayName;
            IconResource = PresserFootContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel
                .ControlDataPresserFootEViewModel.IconResource;
        }



        public PresserFootContainerViewModel PresserFootContainerViewModel { get; }

        public override int ActiveSubTab
        {
            get => PresserFootContainerViewModel.ActiveSubTab;
        }
    }


    /// <summary>
    /// Display row for one E-data entry; SystemSide and PresserFootType hold the strings built in
    /// the constructor.
    /// </summary>
    public class HelperClassPresserFootEData : StatisticHelperClassRowBase
    {
        public string? SystemSide { get; set; }
        public string? PresserFootType { get; set; }
        public IStatisticPresserFootData StatisticPresserFootEData { get; set; }
   
    }
}
