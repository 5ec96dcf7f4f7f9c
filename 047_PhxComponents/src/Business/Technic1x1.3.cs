/*
 * Two helpers rewrite a block of needles on each row of a state whose RowIndex lies in an
 * inclusive range: one marks the block as don't care, the other clears it and marks it as outside
 * the form. Each reads a row's needle data with GetOrDefault, edits a writeable form with Fill
 * over count needles from firstNeedle, and stores it back with Set.
 */
namespace Phx.Components.Business {
    using System.Linq;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.State;

    internal partial class Technic1x1 : ITechnic1x1 {

    private void SetDontCare(IStateDataBase state, int firstRowIndex, int lastRowIndex, int firstNeedle, int count) {
      // An inverted row range or a negative count leaves the state untouched, while a count of
      // zero still passes this check.
      if (firstRowIndex > lastRowIndex || 0 > count)
        return;

      // Only module state data is changed, and any other state returns without effect.
      if (!(state is IModuleStateData))
        return;

      // Both bounds are inclusive, so rows 3 to 5 touch rows 3, 4 and 5.
      foreach (var row in state.Rows.Where(entry => entry.RowIndex >= firstRowIndex && entry.RowIndex <= lastRowIndex)) {
        var f = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
        var r = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

        // set don't care
        f.Fill(firstNeedle, count, NeedleActionId.DontCare);
        r.Fill(firstNeedle, count, NeedleActionId.DontCare);

        row.Set(NeedleDataKind.NeedleActionFront, f);
        row.Set(NeedleDataKind.NeedleActionRear, r);
      }
    }

    /// <summary>
    /// Unlike SetDontCare, no range, count or state-type check guards this method.
    /// </summary>
    private void SetOutside(IStateDataBase state, int firstRowIndex, int lastRowIndex, int firstNeedle, int count) {
      foreach (var row in state.Rows.Where(entry => entry.RowIndex >= firstRowIndex && entry.RowIndex <= lastRowIndex)) {
        row.ClearNeedles(firstNeedle, count, false, needleData);

        var f = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
        var r = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
        var fc = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
        var rc = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
        var fs = row.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).GetWriteable();
        var rs = row.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).GetWriteable();

        // set Outside management
        f.Fill(firstNeedle, count, NeedleActionId.OutsideForm);
        r.Fill(firstNeedle, count, NeedleActionId.OutsideForm);
        // Color indexes and system modifications are reset along with the actions, so the outside
        // needles keep none of their earlier color or modification.
        fc.Fill(firstNeedle, count, (Key16)0);
        rc.Fill(firstNeedle, count, (Key16)0);
        fs.Fill(firstNeedle, count, SystemModificationKind.None);
        rs.Fill(firstNeedle, count, SystemModificationKind.None);

        row.Set(NeedleDataKind.NeedleActionFront, f);
        row.Set(NeedleDataKind.NeedleActionRear, r);
        row.Set(NeedleDataKind.ColorIndexFront, fc);
        row.Set(NeedleDataKind.ColorIndexRear, rc);
        row.Set(NeedleDataKind.SystemModificationFront, fs);
        row.Set(NeedleDataKind.SystemModificationRear, rs);
      }
    }

  }
}
