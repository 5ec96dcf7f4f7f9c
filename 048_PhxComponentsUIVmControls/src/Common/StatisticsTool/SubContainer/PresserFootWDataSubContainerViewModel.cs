/*
 * Builds the rows of the presser-foot W-data statistics sub-tab from the storage's
 * PresserFootWData dictionary, turning each entry's system side and presser-foot type into short
 * display strings. It mirrors the E-data sub-container, except that its type mapping also covers
 * Type10. No sort is applied, so rows keep the dictionary's enumeration order. The name and icon
 * come from the W control-data view model, and ActiveSubTab is read from the parent container.
 */
namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
    using Dialogs.Common.StatisticsTool;
    using Helper;
    using MainContainer;
    using System.Collections.Generic;

    using Business;
    using Data.PatternData.State;

    public class PresserFootWDataSubContainerViewModel: BaseContainerViewModel<StatisticsToolTab>
    {
        public Dictionary<int, IStatisticPresserFootData> PresserFootWData { get; set; }
        public List<HelperClassPresserFootWData> FormattedPresserFootWData { get; set; } = new List<HelperClassPresserFootWData>();

        /// <summary>
        /// Passes StatisticsToolTab.PresserFootCorrection as its tab id, as the correction and
        /// E-data sub-containers also do.
        /// </summary>
        public PresserFootWDataSubContainerViewModel(PresserFootContainerViewModel presserFootContainerViewModel) : base(StatisticsToolTab.PresserFootCorrection)
        {
            PresserFootContainerViewModel = presserFootContainerViewModel;

            PresserFootWData = PresserFootContainerViewModel.StatisticsToolViewModel.StatisticsToolDataStorage.PresserFootWData;

            foreach (KeyValuePair<int, IStatisticPresserFootData> statisticPresserFootData in PresserFootWData)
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
                    // This case is the one the E-data mapping lacks; there the same type shows as
                    // empty.
                    case PresserFootTypeKind.Type10:
                        pressfootTypeKind = "10";
                        break;
                }
             
                // The same statistic object fills both StatisticBaseItem and the typed
                // StatisticPresserFootWData, so bindings can reach presser-foot fields without a
                // cast.
                HelperClassPresserFootWData helperClassPresserFootWData = new HelperClassPresserFootWData
                {
                    SystemSide = pressFootSystemSide,
                    PresserFootType = pressfootTypeKind,
                    StatisticPresserFootWData = statisticPresserFootData.Value,
                    StatisticBaseItem = statisticPresserFootData.Value
                };

                FormattedPresserFootWData.Add(helperClassPresserFootWData);
            }

            Name = PresserFootContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel
                .ControlDataPresserFootWViewModel.DisplayName;
            IconResource = PresserFootContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel
                .ControlDataPresserFootWViewModel.IconResource;
        }



        public PresserFootContainerViewModel PresserFootContainerViewModel { get; }

        public override int ActiveSubTab
        {
            get => PresserFootContainerViewModel.ActiveSubTab;
        }
    }


    /// <summary>
    /// Display row for one W-data entry; SystemSide and PresserFootType hold the strings built in
    /// the constructor.
    /// </summary>
    public class HelperClassPresserFootWData : StatisticHelperClassRowBase
    {
        public string? SystemSide { get; set; }
        public string? PresserFootType { get; set; }
        public IStatisticPresserFootData StatisticPresserFootWData { get; set; }
      
    }
}
