/*
 * Holds one marked item: a required pattern element, plus an optional module, table item, needle
 * actions, and an integer position and size.
 */
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business;
internal class MarkingItem
{
    public required IPatternElementData PatternElement;
    public IRegionizedModuleData? Module;
    public ITableItemRefFormMarks? TableItem { get; set; }
    public NeedleActionId[]? NeedleActions;
    public Data.Position<int> Position { get; set; }
    public Data.Dimension<int> Size { get; set; }
}
