/*
 * Declares the expand unit for module arrangements. The caller supplies its state, module
 * collection and module-arrangement collection through settable properties.
 */
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;



namespace Phx.Components.Technic
{
  [Guid("A7F5EBBF-7D41-4B9F-8144-269A5ACB5C63")]
  public interface IProcessUnitExpandKa : IProcessUnitExpandBase, IProcessUnitBase
  {
    IStateDataBase StateDataBase { get; set; }
    IModuleCollection ModuleCollection { get; set; }
    IModuleArrangementCollection ModuleArrangementCollection { get; set; }
  }
}
