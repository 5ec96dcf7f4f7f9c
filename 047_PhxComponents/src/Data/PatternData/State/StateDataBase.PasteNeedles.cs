using System.Linq;

namespace Phx.Components.Data.PatternData.State;

internal abstract partial class StateDataBase
{
   /// <summary>
   /// Pastes <paramref name="countNeedle"/> needles of every needle data kind that either row holds
   /// (the visual symbol buffer is rebuilt, not copied) from <paramref name="sourceRow"/>, from
   /// <paramref name="srcNeedle"/> on, into <paramref name="destRow"/> at <paramref name="destNeedle"/>.
   /// With <paramref name="considerRacking"/> the rear kinds follow the rear racking of both rows.
   /// Without <paramref name="withUndo"/> the target row takes the data without an undo entry.
   /// </summary>
   internal void PasteNeedles(int srcNeedle, int destNeedle, int countNeedle, bool considerRacking, RowData sourceRow, RowData destRow, bool withUndo = true)
   {
      var kinds = sourceRow.UsedNeedleData.Union(destRow.UsedNeedleData)
         .Where(kind => kind != NeedleDataKind.VisualSymbol)
         .ToArray();
      var racking = considerRacking ? ConsiderRacking.SourceAndDestinationPosition : ConsiderRacking.None;

      // An unattached row records no undo entries, so the flag is borrowed for the copy.
      var wasUnattached = destRow.IsUnattachedRow;
      if (!withUndo)
      {
         destRow.IsUnattachedRow = true;
      }

      try
      {
         sourceRow.CopyNeedles(srcNeedle, destNeedle, countNeedle, kinds, racking, destRow);
      }
      finally
      {
         destRow.IsUnattachedRow = wasUnattached;
      }
   }
}
