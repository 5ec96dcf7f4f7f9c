/*
 * Declares a statistics tool dialog contract with two Init overloads, plus the StatisticsToolTab
 * enum that both overloads take for the main tab.
 */
using System.Runtime.InteropServices;

using Phx.Components.Business;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Common.StatisticsTool;

[Guid("B72AD55F-B856-4822-8C73-C5AA7761371F")]
public interface IStatisticsToolDialog : IDialogBase, ICleanup, IHotKeyClient
{
    /// <summary>
    /// Every argument is required here, including a data storage, the main tab and a selection
    /// flag.
    /// </summary>
    void Init(IStateDataBase stateData, IStatisticsToolDataStorage statisticsToolDataStorage, IPatternProjectDataViewModel patternProjectDataViewModel, StatisticsToolTab activeMainTab, int activeSubTab, bool isSelection);
    
    /// <summary>
    /// Here the tab arguments are optional: activeMainTab defaults to null and activeSubTab to -1.
    /// </summary>
    void Init(IPatternProjectDataViewModel patternProjectDataViewModel, IStateDataBase stateData, bool isDuplicate, StatisticsToolTab? activeMainTab = null, int activeSubTab = -1);

}

/// <summary>
/// Eleven tabs numbered 0 (TakeDown) to 10 (Fournisseur); StatisticItemType is ordered differently,
/// with TakeDown as 2 there, so a cast between the two enums gives the wrong member.
/// </summary>
public enum StatisticsToolTab
{
    TakeDown,
    YarnCarrier,
    StitchLength,
    CarriageSpeed,
    Cycle,
    RackingCorrection,
    PresserFootCorrection,
    NeedleData,
    ColorArrangement,
    ModuleArrangement,
    Fournisseur
}
