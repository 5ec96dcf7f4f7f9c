/*
 * Declares the technic rule for evaluating plating colors, which sets presser-foot types from the
 * machine configuration over a from/to row range.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;



namespace Phx.Components.Technic
{
  [Description("Technikregel: Auswerten der Plattierfarben")]
  [Guid("10EB7D9E-FCDD-4143-A5E4-43321280ED57")]
  public interface IProcessUnitEvaluatePlatingColors : IProcessUnitTechnicBase, IProcessUnitBase
  {
    /// <summary>
    /// Takes machine data, system count and state directly, without a prepared configuration
    /// object.
    /// </summary>
    void SetPressfootTypesByConfiguration(int fromRowIndex, int toRowIndex, IMachineData machineData, int systemCount, ISinglePatternStateDataBase state);

    /// <summary>
    /// Builds a SettingOfPresserTypByConfiguration that can be passed to
    /// SettingOfPressfootTypesByConfiguration, so one prepared configuration can serve several row
    /// ranges.
    /// </summary>
    SettingOfPresserTypByConfiguration InitSettingOfPressfootTypesByConfiguration(IMachineData machineData, int systemCount, ISinglePatternStateDataBase state);

    void SettingOfPressfootTypesByConfiguration(int fromRowIndex, int toRowIndex, IMachineData machineData, SettingOfPresserTypByConfiguration presserFootConfiguration, int systemCount, ISinglePatternStateDataBase state);
  }
}
