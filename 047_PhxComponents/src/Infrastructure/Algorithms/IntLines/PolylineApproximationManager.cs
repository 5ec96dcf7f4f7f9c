/*
 * Turns a list of integer direction vectors into a repeat-count approximation of a target offset.
 * The constructor normalizes the input once: it drops zero vectors, folds the remaining vectors
 * and the target into the first quadrant, and clamps and filters the relative guide points.
 * CalculateApproximation hands the reduced vectors to one of two solvers, depending on whether any
 * repeat count was preset. It then maps the counts back to the original positions and restores the
 * target's signs.
 */
using System.Linq;
using Phx.Infrastructure.Graphics;

namespace Phx.Components.Infrastructure.Algorithms.IntLines {
	/// <summary>
	/// Class managing the approximation of a poly-line by repeated, pure integer vectors with a varying repeat count.
	/// Approximation is ensured to pass or go around certain points.
	/// </summary>
	public class PolylineApproximationManager {
        /// <summary>
        /// Maps each index of the constructor's input to its index in lines, or to -1 where the
        /// input vector was zero and was dropped.
        /// </summary>
        int[] reducedLineNumber;
        RepeatedIntVector2d[] inputLines;        // no zero-length lines in here
        /// <summary>
        /// Reduced lines with absolute vector components and non-negative repeat counts; stays null
        /// when every input vector is zero.
        /// </summary>
        RepeatedIntVector2d[] lines;
        FloatVector2d[] relPoints;                 // no corners
        IntVector2d dest;

        public PolylineApproximationManager(RepeatedIntVector2d[] lines, IntVector2d dest, FloatVector2d[] relPoints) {
            this.dest = dest;
            inputLines = lines;
            reducedLineNumber = new int[lines?.Length ?? 0];
            for (int i = 0; i < reducedLineNumber.Length; i++) {
                reducedLineNumber[i] = -1;
            }
            if (lines != null) {
                //remove null lines and determine mapping
                var linesList = new System.Collections.Generic.List<RepeatedIntVector2d>();
                int k = 0;
                for (int i = 0; i < lines.Length; i++) {
                    var l = lines[i];
                    if (l.Vector.X == 0 && l.Vector.Y == 0) continue;
                    if (l.RepeatCount < 0) l.RepeatCount = 0;
                    // Components are made non-negative so the solvers work in the first quadrant;
                    // CalculateApproximation later reapplies the signs of dest, not those of the
                    // input vectors.
                    l.Vector.X = System.Math.Abs(l.Vector.X);
                    l.Vector.Y = System.Math.Abs(l.Vector.Y);
                    linesList.Add(l);
                    reducedLineNumber[i] = k;
                    ++k;
                }
                if (linesList.Count > 0)
                    this.lines = linesList.ToArray();
            }
            if (relPoints != null) {
                //sanitize points
                var ptsList = new System.Collections.Generic.List<FloatVector2d>();
                var last = new FloatVector2d(0, 0);
                for (int i = 0; i < relPoints.Length; i++) {
                    var p = relPoints[i];
                    // Each coordinate is clamped to [0, 1]. A point on a corner of that square is
                    // dropped, and a point is kept only if its X or Y exceeds that of the last
                    // kept point. For example, after (0.2, 0.3) the point (0.1, 0.5) stays but
                    // (0.1, 0.3) is dropped.
                    if (p.X < 0) p.X = 0;
                    if (p.Y < 0) p.Y = 0;
                    if (p.X > 1) p.X = 1;
                    if (p.Y > 1) p.Y = 1;
                    // point within x or y ranges?
                    if ((p.X == 0 || p.X == 1) && (p.Y == 0 || p.Y == 1)) continue;
                    // we need ascending order for now, e.g. increasing points
                    if (p.X <= last.X && p.Y <= last.Y) continue;
                    ptsList.Add(p);
                    last = p;
                }
                this.relPoints = ptsList.ToArray();
            }
        }
        public bool CalculateApproximation(out RepeatedIntVector2d[] approximation) {
            if (inputLines == null) {
                approximation = null;
                return false;
            }
            // The result starts as a copy of the raw input, so entries dropped as zero vectors
            // pass through unchanged, and the false return for all-zero input still yields this
            // copy.
            approximation = new RepeatedIntVector2d[inputLines.Length];
            for (int i = 0; i < approximation.Length; i++) {
                approximation[i] = inputLines[i]; // copy original
            }
            if (lines == null || lines.Length == 0) return false; // not approximation possible
            // determine if fixed approximation or not
            bool hasFixedRepeatCounts = false;
            // One nonzero repeat count among the reduced lines selects the solver that respects
            // preset counts; otherwise the solver searches for all counts.
            foreach (var l in lines) {
                hasFixedRepeatCounts |= l.RepeatCount != 0;
            }
            var destAbs = new IntVector2d(System.Math.Abs(dest.X), System.Math.Abs(dest.Y));
            if (hasFixedRepeatCounts) {
                ApproximationOfPolylineWithFixedRepeatCounts fixedApproximation =
                    new ApproximationOfPolylineWithFixedRepeatCounts(destAbs, relPoints, lines);
                fixedApproximation.Run();
                int[] repeats;
                fixedApproximation.GetRepeatCounts(out repeats);
                // Solver counts are indexed by reduced line; reducedLineNumber routes them back,
                // and the normalized vector replaces the raw one.
                for (int i = 0; i < approximation.Length; i++) {
                    if (reducedLineNumber[i] >= 0) {
                        approximation[i].RepeatCount = repeats[reducedLineNumber[i]];
                        approximation[i].Vector = lines[reducedLineNumber[i]].Vector;
                    }
                }
            }
            else {
                // find optimal repeat count for given lines
                IntVector2d[] vectorsForApproximation = new IntVector2d[lines.Length];
                for (int i = 0; i < lines.Length; i++) {
                    vectorsForApproximation[i] = lines[i].Vector;
                }
                ApproximationOfPolyline optimalApproximation = new ApproximationOfPolyline(destAbs, relPoints, vectorsForApproximation);
                optimalApproximation.Run();
                int[] repeats;
                optimalApproximation.GetRepeatCounts(out repeats);
                for (int i = 0; i < approximation.Length; i++) {
                    if (reducedLineNumber[i] >= 0) {
                        approximation[i].RepeatCount = repeats[reducedLineNumber[i]];
                        approximation[i].Vector = lines[reducedLineNumber[i]].Vector;
                    }
                }
            }
            // now we have to assign that stuff back to our output:
            for (int i = 0; i < approximation.Length; i++) {
                // The solvers worked on abs(dest), so vector components are negated where dest is
                // negative; for example, dest (-10, 4) flips every X component and leaves Y
                // unchanged.
                if (dest.X < 0) {
                    approximation[i].Vector.X = -approximation[i].Vector.X;
                }
                if (dest.Y < 0) {
                    approximation[i].Vector.Y = -approximation[i].Vector.Y;
                }
            }
            return true;
        }
    }
}
