/*
 * Module compare result that reports a change when metadata changed or its state compare result
 * reports one.
 */
namespace Phx.Components.Data.PatternData
{
  internal class ModuleCompareResult : IModuleCompareResult  {
    public bool IsMetaDataChanged { get; set; }
    public bool IsChanged { get { return this.IsMetaDataChanged || this.StateCompareResult.IsChanged; } }
    public IStateCompareResult StateCompareResult { get; set; } = new StateCompareResult ();
  }
}
