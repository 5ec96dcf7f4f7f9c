/*
 * Marks, on every row, each yarn carrier the row does not move, tagged with the id of the last
 * earlier row that moved it. One pass gathers all carrier keys, and a second walks the rows in
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
    class YarnCarrierDistributor : IYarnCarrierDistributor
    {
        public void CalculateYarnCarriersOverall(IStateDataBase state)
        {
            // Each key starts at 0, the value recorded for rows before that carrier first moves.
            var ycStateMachine = new Dictionary<Key16, UInt32>();
            foreach (var row in state.Rows.Where(row => !row.IsDefault(ControlDataKind.Ycs)))
                foreach (var yc in row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs)
                    .Where(yc => !ycStateMachine.ContainsKey(yc.YcColorKey)))
                    ycStateMachine[yc.YcColorKey] = 0;

            foreach (var row in state.Rows)
            {
                var yCsRw = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                yCsRw.ClearNotMovedYCs();
                // Loops over a snapshot of the keys while the body assigns values in the
                // dictionary.
                foreach (var colorKey in ycStateMachine.Keys.ToArray())
                    if (yCsRw.GetYC(colorKey) != null)
                    {
                        ycStateMachine[colorKey] = row.RowId;
                    }
                    else
                    {
                        yCsRw.SetNotMovedYC(colorKey, ycStateMachine[colorKey]);
                    }

                row.Set(ControlDataKind.Ycs, yCsRw);
            }
        }
    }
}
