using System;
using System.Linq;
using System.Reflection;
using Phx.Components.Business;
using Xunit;

namespace Phx.Tests.Business
{
    // The finishing data keeps its place relative to the pending form's anchor while design rows
    // are inserted or removed: rows are modelled by their old index (-1 = cleared), moved by the
    // class's plans the way it moves the finishing rows, then inserted/removed as the state does.
    public class FinishingStateBusinessTests
    {
        private static (int From, int To, int Count, int ClearAt, int ClearCount) Plan(string name, params object[] args) =>
            ((int, int, int, int, int))typeof(FinishingStateBusiness)
                .GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static)!
                .Invoke(null, args)!;

        private static void Apply(int[] rows, (int From, int To, int Count, int ClearAt, int ClearCount) plan)
        {
            Array.Copy(rows[plan.From..(plan.From + plan.Count)], 0, rows, plan.To, plan.Count);
            Array.Fill(rows, -1, plan.ClearAt, plan.ClearCount);
        }

        [Fact]
        public void FinishingRowsStayFixedToTheAnchor()
        {
            // Removal as StateSelection calls it: ranges at or above the anchor (10) ascending,
            // those below descending, then the rows go. The anchor lands on 5, each row keeps its
            // distance to it.
            var rows = Enumerable.Range(0, 20).ToArray();
            foreach (var (start, count) in new[] { (12, 2), (16, 1), (7, 2), (2, 3) })
            {
                Apply(rows, Plan("PlanBeforeRemove", 10, start, count, rows.Length));
            }

            var removed = new[] { 2, 3, 4, 7, 8, 12, 13, 16 };
            var left = rows.Where((_, i) => !removed.Contains(i)).ToArray();
            Assert.Equal(Enumerable.Range(5, 12), left);

            // Three rows inserted at 4, below the anchor (now at 13): the rows under the insert
            // move up with the anchor and the bottom three are cleared.
            var inserted = Enumerable.Range(0, 4).Concat(new[] { -1, -1, -1 }).Concat(Enumerable.Range(4, 16)).ToArray();
            Apply(inserted, Plan("PlanAfterInsert", 13, 4, 3, inserted.Length));
            Assert.Equal(new[] { -1, -1, -1 }.Concat(Enumerable.Range(0, 20)), inserted);
        }
    }
}
