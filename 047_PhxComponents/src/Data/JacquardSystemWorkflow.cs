/*
 * Describes one jacquard system workflow: carriers, systems, colors, base positions, and a flat
 * Workflow table of carriage direction, system index and base position per step, looked up by
 * pattern row and knitting row.
 */
using JetBrains.Annotations;

namespace Phx.Components.Data
{
  class JacquardSystemWorkflow: IJacquardSystemWorkflow
  {
    #region Properties
    public ushort Id { get; set; }
    public string Name { get; set; }

    public ushort YarnCarriersByColor { get; set; }
    public ushort SystemCount { get; set; }
    public ushort JacquardColors { get; set; }
    public bool IsAllYcAtOneSide { get; set; } //all colors on one side or alternating
    public ushort CycleHeightInKnitRows { get; set; }
    public (ushort BrCarriageIndex, ushort BasePosition)[] BasePositionsLeft { get; set; }
    public (ushort BrCarriageIndex, ushort BasePosition)[] BasePositionsRight { get; set; }
    public (CarriageDirectionForJacquardRow carriageDirection, ushort ingSystemIndex, ushort basePosition)[] Workflow { get; set; }
    [NotNull]
    public (CarriageDirectionForJacquardRow carriageDirection, ushort ingSystemIndex, ushort basePosition) GetInfoForPatternAndKnittingRow(int patternRow, int KnittingRow)
    {
      // Each pattern row takes JacquardColors entries; with 3 colors, pattern row 2 and knitting
      // row 1 give index 7. An index past Workflow's end throws IndexOutOfRangeException.
      int index = patternRow * JacquardColors + KnittingRow;
      return Workflow[index];
    }
    #endregion

  }


}
