/*
 * Moves the points of a grid of points joined by lines toward positions where the line forces
 * balance. All work is done on each point's NewPos, and ExecuteMoveInGrid later commits it to Pos.
 * CalculateGlobalRelaxation picks a band of rows and gathers its points and lines, marking lines
 * with LineIsActive while they are gathered. It then computes baseline forces and their largest
 * squared norm, and repeats adaptive steps until that norm falls under MaxRemainingNormOfForce or
 * an iteration cap is reached. Each step shifts NewPos by force times StepSizePercent/100 and
 * recomputes forces; if the largest norm grew, saved positions and line lengths are restored and
 * the step is halved. UseNewForceCalculation chooses the force model: the heuristic path (torsion
 * per point, pulling per line, optional transfer of length between adjacent lines, then line
 * forces spread onto endpoints) or per-point CalulateForceVector.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;

namespace Phx.Components.UI.Views.GA_Processor
{
	public class GA_Distortions
	{
		/// <summary>
		/// Upper row bound for the first relaxation pass, which covers rows 0 through this value;
		/// ActiveRow starts here and grows by one on each later call.
		/// </summary>
		private const int _STARTING_ACTIVE_ROW = 10;
		/// <summary>
		/// Iteration cap for the first pass and for the single-row pass of later calls.
		/// </summary>
		private const int _MAX_NUMBER_OF_ITERATIONS = 200;
		/// <summary>
		/// How far below ActiveRow the smoothing pass reaches; with ActiveRow 15 it covers rows 5
		/// through 15.
		/// </summary>
		private const int _NUMBER_OF_SMOOTHING_ROWS = 10;
		/// <summary>
		/// Iteration cap for the smoothing pass of later calls.
		/// </summary>
		private const int _MAX_NUMBER_OF_ITERATIONS2 = 40;
		/// <summary>
		/// Sample count for the force path graph; sample i sits at i/100 of the force vector from
		/// the point, so the samples reach 2.99 times that vector.
		/// </summary>
		private const int _NUMBER_OF_POINTS_TO_CALCULATE_IN_FORCE_PATH_GRAPH = 300;

		public Phx.Components.UI.Views.GA_Processor.GA_Converter Conv;
		/// <summary>
		/// Source of points, both as the Points array with its Next chains and through
		/// PointsInTagRange.
		/// </summary>
		public Phx.Components.UI.Views.GA_Processor.GA_OrderGrid Grid;
		/// <summary>
		/// -1 until the first CalculateGlobalRelaxation call; afterwards the highest row relaxed so
		/// far.
		/// </summary>
		public int ActiveRow;
		/// <summary>
		/// Cache of every grid point, filled by FindAllPointsAndLines and not rebuilt while it is
		/// non-null.
		/// </summary>
		public List<Phx.Components.UI.Views.GA_Processor.GA_GridPoint> AllPoints;
		/// <summary>
		/// Lines touching any point in AllPoints, each listed once, with LineIsActive cleared after
		/// collection.
		/// </summary>
		public List<Phx.Components.UI.Views.GA_Processor.GA_GridLine> AllLines;
		/// <summary>
		/// Starting ActiveRow at -1 makes the first CalculateGlobalRelaxation call run the initial
		/// multi-row pass.
		/// </summary>
		public GA_Distortions(Phx.Components.UI.Views.GA_Processor.GA_Converter conv, Phx.Components.UI.Views.GA_Processor.GA_OrderGrid grid)
		{
			Conv = conv;
			Grid = grid;
			ActiveRow = -1;
		}
		/// <summary>
		/// Runs one stage of relaxation per call. The first call relaxes rows 0 to 10 together.
		/// Each later call advances ActiveRow by one, relaxes that row with X held, then smooths
		/// the rows below it. Returns reached_convergence, which turns false only when an adaptive
		/// step in the first pass reports true.
		/// </summary>
		public bool CalculateGlobalRelaxation(Phx.Components.UI.Views.GA_Processor.GA_DistortionParameters globalParams)
		{
			// Row bounds and fixed-axis flags are set on distParams, assigned from globalParams,
			// and every helper below reads them from it.
			Phx.Components.UI.Views.GA_Processor.GA_DistortionParameters distParams = globalParams;
			List<Phx.Components.UI.Views.GA_Processor.GA_GridPoint> pointList;
			List<Phx.Components.UI.Views.GA_Processor.GA_GridLine> lineList;
			int i;
			bool reached_convergence = true;
			// First call: one pass over rows 0 through _STARTING_ACTIVE_ROW, using whatever
			// fixed-axis flags globalParams carries.
			if (ActiveRow < 0)
			{
				distParams.MinRow = 0;
				distParams.MaxRow = GA_Distortions._STARTING_ACTIVE_ROW;
				ActiveRow = GA_Distortions._STARTING_ACTIVE_ROW;
				// Lines come back flagged LineIsActive and stay flagged during the iterations,
				// which DistributeLineLength relies on; they are cleared at the end.
				FindPointsAndLinesInTagRange(ref distParams, out pointList, out lineList);
				// Step size is zeroed while the baseline forces are measured and raised to 20 only
				// for the iterations.
				distParams.StepSizePercent = 0.00f;
				CalculateForces(ref distParams, false, pointList, lineList);
				// This baseline MaxForceNormAfterLastIteration is what the first adaptive step
				// compares against to decide whether it improved.
				CalculateMaxForceNorm(ref distParams, pointList);
				// Each step moves points by 20 percent of their force. The adaptive step halves
				// this on failure, and the halved value carries into later iterations because
				// nothing resets it inside the loop.
				distParams.StepSizePercent = 20.0f;
				for (i = 0; i < GA_Distortions._MAX_NUMBER_OF_ITERATIONS; i++)
				{
					if (ExecuteRelaxationStepWithAdaptiveStepSize(ref distParams, pointList, lineList))
					{
						reached_convergence = false;
						break;
					}
					else if (distParams.MaxForceNormAfterLastIteration < distParams.MaxRemainingNormOfForce)
					{
						// Stop early once the largest squared force norm is below
						// MaxRemainingNormOfForce; a threshold of 0.01 means every counted force
						// has a magnitude under 0.1.
						break;
					}
				}
			}
			else
			{
				// Later calls: move up one row and first relax that row alone.
				ActiveRow++;
				distParams.MinRow = ActiveRow;
				distParams.MaxRow = ActiveRow;
				// With XFixed, steps move only Y and CalculateMaxForceNorm counts only FY squared,
				// so this pass settles the new row vertically.
				distParams.XFixed = true;
				FindPointsAndLinesInTagRange(ref distParams, out pointList, out lineList);
				distParams.StepSizePercent = 0.00f;
				CalculateForces(ref distParams, false, pointList, lineList);
				CalculateMaxForceNorm(ref distParams, pointList);
				distParams.StepSizePercent = 20.0f;
				for (i = 0; i < GA_Distortions._MAX_NUMBER_OF_ITERATIONS; i++)
				{
					ExecuteRelaxationStepWithAdaptiveStepSize(ref distParams, pointList, lineList);
					if (distParams.MaxForceNormAfterLastIteration < distParams.MaxRemainingNormOfForce)
					{
						break;
					}
				}
				// Smoothing pass over rows ActiveRow-10 through ActiveRow, for example 5 through
				// 15 when ActiveRow is 15. X is free again except on the top row, whose X is still
				// held.
				distParams.MinRow = ActiveRow - GA_Distortions._NUMBER_OF_SMOOTHING_ROWS;
				distParams.XFixed = false;
				distParams.XFixedOnTopRow = true;
				// The flags must be cleared first: FindPointsAndLinesInTagRange adds only lines
				// whose LineIsActive is clear, so lines still flagged from the single-row gather
				// would be missing from the wider list.
				ClearLineActiveFlags(ref lineList);
				FindPointsAndLinesInTagRange(ref distParams, out pointList, out lineList);
				distParams.StepSizePercent = 0.00f;
				CalculateForces(ref distParams, false, pointList, lineList);
				CalculateMaxForceNorm(ref distParams, pointList);
				distParams.StepSizePercent = 20.0f;
				// The smoothing pass gets the lower cap of 40 iterations.
				for (i = 0; i < GA_Distortions._MAX_NUMBER_OF_ITERATIONS2; i++)
				{
					ExecuteRelaxationStepWithAdaptiveStepSize(ref distParams, pointList, lineList);
					if (distParams.MaxForceNormAfterLastIteration < distParams.MaxRemainingNormOfForce)
					{
						break;
					}
				}
				// Reset so the top-row exception does not carry into later uses of distParams.
				distParams.XFixedOnTopRow = false;
			}
			// Unflags the most recently gathered lines so a later gather can collect them again.
			ClearLineActiveFlags(ref lineList);
			return reached_convergence;
		}
		/// <summary>
		/// Removes only the LineIsActive bit from each line and keeps the other flag bits; a null
		/// list does nothing.
		/// </summary>
		public void ClearLineActiveFlags(ref List<Phx.Components.UI.Views.GA_Processor.GA_GridLine> lineList)
		{
			if (lineList != null)
			{
				foreach (Phx.Components.UI.Views.GA_Processor.GA_GridLine line in lineList)
				{
					line.Flags = line.Flags & (~Phx.Components.UI.Views.GA_Processor.GA_GridLine.GridLineFlags.LineIsActive);
				}
			}
		}
		/// <summary>
		/// Builds fresh lists from the points that Grid.PointsInTagRange returns for MinRow and
		/// MaxRow, plus every line touching them, even lines whose other end lies outside the
		/// range. LineIsActive marks a line as already collected, so a line shared by two points in
		/// range is added once, and a line flagged before the call is skipped. Lines stay flagged
		/// on return, and the caller must clear them.
		/// </summary>
		public void FindPointsAndLinesInTagRange(ref Phx.Components.UI.Views.GA_Processor.GA_DistortionParameters distParams, out List<Phx.Components.UI.Views.GA_Processor.GA_GridPoint> pointList, out List<Phx.Components.UI.Views.GA_Processor.GA_GridLine> lineList)
		{
			pointList = new List<Phx.Components.UI.Views.GA_Processor.GA_GridPoint>();
			lineList = new List<Phx.Components.UI.Views.GA_Processor.GA_GridLine>();
			foreach (Phx.Components.UI.Views.GA_Processor.GA_GridPoint p in Grid.PointsInTagRange(distParams.MinRow, distParams.MaxRow))
			{
				pointList.Add(p);
				foreach (Phx.Components.UI.Views.GA_Processor.GA_GridLine l in p.Lines)
				{
					if ((l.Flags & Phx.Components.UI.Views.GA_Processor.GA_GridLine.GridLineFlags.LineIsActive) == 0)
					{
						l.Flags = l.Flags | Phx.Components.UI.Views.GA_Processor.GA_GridLine.GridLineFlags.LineIsActive;
						lineList.Add(l);
					}
				}
			}
		}
		/// <summary>
		/// Collects every point, asking for the full Int32 tag range, together with their lines. It
		/// returns at once while AllPoints is set, so later grid changes are not picked up until
		/// AllPoints is reset.
		/// </summary>
		public void FindAllPointsAndLines()
		{
			if (AllPoints != null)
			{
				return;
			}
			AllPoints = new List<Phx.Components.UI.Views.GA_Processor.GA_GridPoint>();
			AllLines = new List<Phx.Components.UI.Views.GA_Processor.GA_GridLine>();
			foreach (Phx.Components.UI.Views.GA_Processor.GA_GridPoint p in Grid.PointsInTagRange(Int32.MinValue, Int32.MaxValue))
			{
				AllPoints.Add(p);
				foreach (Phx.Components.UI.Views.GA_Processor.GA_GridLine l in p.Lines)
				{
					if ((l.Flags & Phx.Components.UI.Views.GA_Processor.GA_GridLine.GridLineFlags.LineIsActive) == 0)
					{
						l.Flags = l.Flags | Phx.Components.UI.Views.GA_Processor.GA_GridLine.GridLineFlags.LineIsActive;
						AllLines.Add(l);
					}
				}
			}
			// Unflags the cached lines so later range gathers still see them as uncollected.
			ClearLineActiveFlags(ref AllLines);
		}
		/// <summary>
		/// Runs one adaptive step over the whole cached grid, building the cache on first use; the
		/// inner call's return value is dropped.
		/// </summary>
		public void ExecuteRelaxationStepWithAdaptiveStepSize(ref Phx.Components.UI.Views.GA_Processor.GA_DistortionParameters distParams)
		{
			this.FindAllPointsAndLines();
			ExecuteRelaxationStepWithAdaptiveStepSize(ref distParams, AllPoints, AllLines);
		}
		/// <summary>
		/// Takes one step, and if the largest force norm rose above its pre-step value, restores
		/// the saved state and retries at half the step size. Halving stops once StepSizePercent is
		/// 0.05 or less: from 20 it goes 10, 5, and so on to 0.078125 and then 0.0390625, at most
		/// nine retries. The last result is kept even if it still failed, and the reduced step size
		/// stays in distParams for the caller's next iteration.
		/// </summary>
		public bool ExecuteRelaxationStepWithAdaptiveStepSize(ref Phx.Components.UI.Views.GA_Processor.GA_DistortionParameters distParams, List<Phx.Components.UI.Views.GA_Processor.GA_GridPoint> pointList, List<Phx.Components.UI.Views.GA_Processor.GA_GridLine> lineList)
		{
			// Baseline comes from the previous step or from the caller's initial
			// CalculateMaxForceNorm; an equal norm after the step counts as success.
			float OldMaxForceNorm = distParams.MaxForceNormAfterLastIteration;
			// store the old positions so that we can undo if the step did not get better
			StoreUndoData(pointList, lineList);
			ExecuteRelaxationStep(ref distParams, pointList, lineList);
			bool step_failed = (distParams.MaxForceNormAfterLastIteration > OldMaxForceNorm);
			while (step_failed && distParams.StepSizePercent > 0.05f)
			{
				// PerformUndo also recomputes forces and the norm at the restored positions, so
				// the retry moves points by forces that match those positions.
				this.PerformUndo(ref distParams, pointList, lineList);
				distParams.StepSizePercent = distParams.StepSizePercent / 2;
				ExecuteRelaxationStep(ref distParams, pointList, lineList);
				step_failed = (distParams.MaxForceNormAfterLastIteration > OldMaxForceNorm);
			}
			return false;
		}
		/// <summary>
		/// Whole-grid overload that builds the cache on first use.
		/// </summary>
		public void ExecuteRelaxationStep(ref Phx.Components.UI.Views.GA_Processor.GA_DistortionParameters distParams)
		{
			this.FindAllPointsAndLines();
			ExecuteRelaxationStep(ref distParams, AllPoints, AllLines);
		}
		/// <summary>
		/// Moves each point by its current FX and FY scaled by StepSizePercent/100; FX 2 at 20
		/// percent moves X by 0.4. It then recomputes forces at the new positions, with length
		/// transfer allowed, and refreshes the norm fields. It uses forces already computed for the
		/// current positions, so CalculateForces must run before the first step.
		/// </summary>
		public void ExecuteRelaxationStep(ref Phx.Components.UI.Views.GA_Processor.GA_DistortionParameters distParams, List<Phx.Components.UI.Views.GA_Processor.GA_GridPoint> pointList, List<Phx.Components.UI.Views.GA_Processor.GA_GridLine> lineList)
		{
			float factor = distParams.StepSizePercent / 100.0f;
			// calculate the new position vector for each point
			foreach (Phx.Components.UI.Views.GA_Processor.GA_GridPoint p in pointList)
			{
				if (!distParams.XFixed)
				{
					// With XFixedOnTopRow, points whose TagNumber equals MaxRow keep their X while
					// the other points still move.
					if (!distParams.XFixedOnTopRow || p.TagNumber != distParams.MaxRow)
					{
						p.NewPos.X = (p.NewPos.X + p.FX * factor);
					}
				}
				if (!distParams.YFixed)
				{
					p.NewPos.Y = (p.NewPos.Y + p.FY * factor);
				}
			}
			// Passing true lets the heuristic path shift MaxLength between lines, which is why the
			// undo data includes line lengths.
			CalculateForces(ref distParams, true, pointList, lineList);
			CalculateMaxForceNorm(ref distParams, pointList);
		}
		/// <summary>
		/// Chooses the force model by UseNewForceCalculation. The CalculateDisplacementVectors
		/// branch ignores allowYarnTransfer and both lists and recomputes every point in the grid
		/// array.
		/// </summary>
		public void CalculateForces(ref Phx.Components.UI.Views.GA_Processor.GA_DistortionParameters distParams, bool allowYarnTransfer, List<Phx.Components.UI.Views.GA_Processor.GA_GridPoint> pointList, List<Phx.Components.UI.Views.GA_Processor.GA_GridLine> lineList)
		{
			if (distParams.UseNewForceCalculation)
			{
				this.CalculateForceVectorsHeuristic(ref distParams, allowYarnTransfer, pointList, lineList);
			}
			else
			{
				this.CalculateDisplacementVectors(ref distParams);
			}
		}
		/// <summary>
		/// Takes the squared force magnitude of each point over the components that can move: FY
		/// squared when X is fixed for that point, FX squared when Y is fixed, both otherwise, with
		/// X fixing checked first. FX 3 and FY 4 give 25, or 16 with XFixed. Stores the maximum,
		/// the average and the point holding the maximum.
		/// </summary>
		public void CalculateMaxForceNorm(ref Phx.Components.UI.Views.GA_Processor.GA_DistortionParameters distParams, List<Phx.Components.UI.Views.GA_Processor.GA_GridPoint> points)
		{
			// Starting at Single.MinValue makes the first point the maximum. For an empty list the
			// maximum stays Single.MinValue, the average is set to 0 and the point to null.
			float MaxForceNorm = Single.MinValue;
			float forceNormSum = 0;
			Phx.Components.UI.Views.GA_Processor.GA_GridPoint point_with_largest_force = null;
			long num_points = 0;
			foreach (Phx.Components.UI.Views.GA_Processor.GA_GridPoint p in points)
			{
				float current_norm = (p.FX * p.FX) + (p.FY * p.FY);
				if (distParams.XFixed || (distParams.XFixedOnTopRow && p.TagNumber == distParams.MaxRow))
				{
					current_norm = (p.FY * p.FY);
				}
				else if (distParams.YFixed)
				{
					current_norm = (p.FX * p.FX);
				}
				forceNormSum = forceNormSum + current_norm;
				num_points++;
				if (current_norm > MaxForceNorm)
				{
					MaxForceNorm = current_norm;
					point_with_largest_force = p;
				}
			}
			distParams.MaxForceNormAfterLastIteration = MaxForceNorm;
			// Counting the points keeps the average from dividing by zero.
			if (num_points > 0)
			{
				distParams.AverageForceNormAfterLastIteration = forceNormSum / num_points;
			}
			else
			{
				distParams.AverageForceNormAfterLastIteration = 0;
			}
			distParams.PointWithProblematicForce = point_with_largest_force;
		}
		/// <summary>
		/// Saves NewPos into OldPos and MaxLength into LastMaxLength, the two things a relaxation
		/// step can change.
		/// </summary>
		public void StoreUndoData(List<Phx.Components.UI.Views.GA_Processor.GA_GridPoint> pointList, List<Phx.Components.UI.Views.GA_Processor.GA_GridLine> lineList)
		{
			foreach (Phx.Components.UI.Views.GA_Processor.GA_GridPoint p in pointList)
			{
				p.OldPos = p.NewPos;
			}
			foreach (var line in lineList)
			{
				line.LastMaxLength = line.MaxLength;
			}
		}
		/// <summary>
		/// Restores the positions and line lengths saved by StoreUndoData, then recomputes forces
		/// (without length transfer) and the norm, so distParams matches the restored state.
		/// </summary>
		public void PerformUndo(ref Phx.Components.UI.Views.GA_Processor.GA_DistortionParameters distParams, List<Phx.Components.UI.Views.GA_Processor.GA_GridPoint> pointList, List<Phx.Components.UI.Views.GA_Processor.GA_GridLine> lineList)
		{
			foreach (Phx.Components.UI.Views.GA_Processor.GA_GridPoint p in pointList)
			{
				p.NewPos = p.OldPos;
			}
			foreach (var line in lineList)
			{
				line.MaxLength = line.LastMaxLength;
			}
			CalculateForces(ref distParams, false, pointList, lineList);
			CalculateMaxForceNorm(ref distParams, pointList);
		}
		/// <summary>
		/// Commits NewPos to Pos for every point in the Points array, following each cell's Next
		/// chain; points whose Pos already equals NewPos are skipped.
		/// </summary>
		public void ExecuteMoveInGrid(ref Phx.Components.UI.Views.GA_Processor.GA_DistortionParameters distParams, ref Phx.Components.UI.Views.GA_Processor.GA_DisplayParameters dispParams)
		{
			Phx.Components.UI.Views.GA_Processor.GA_GridPoint[,] points = Grid.Points;
			int maxRowIndex = points.GetUpperBound(0);
			int maxColumnIndex = points.GetUpperBound(1);
			for (int row = points.GetLowerBound(0); row <= maxRowIndex; row++)
			{
				for (int col = points.GetLowerBound(1); col <= maxColumnIndex; col++)
				{
					for (Phx.Components.UI.Views.GA_Processor.GA_GridPoint p = points[row, col]; p != null; p = p.Next)
					{
						if (p.Pos != p.NewPos)
						{
							// A negative Y is clamped to 0 in NewPos as well as in Pos, so the two
							// stay equal after the move.
							if (p.NewPos.Y < 0.0)
							{
								p.NewPos.Y = 0.0f;
							}
							p.Pos.X = p.NewPos.X;
							p.Pos.Y = p.NewPos.Y;
						}
					}
				}
			}
		}
		/// <summary>
		/// CalculatePointTorsionForces zeroes each point's FX, FY, TX and TY before adding its own
		/// terms, so it must run before any line force is added. Pulling forces go into the Force
		/// of each line whose ends are both at or below MaxRow. With length transfer on, lengths
		/// are redistributed and pulling forces recomputed from the new MaxLength values. Finally
		/// AddLineForceToPoints adds each line's Force to its endpoints.
		/// </summary>
		public void CalculateForceVectorsHeuristic(ref Phx.Components.UI.Views.GA_Processor.GA_DistortionParameters distParams, bool allowYarnTransfer, List<Phx.Components.UI.Views.GA_Processor.GA_GridPoint> pointList, List<Phx.Components.UI.Views.GA_Processor.GA_GridLine> lineList)
		{
			foreach (Phx.Components.UI.Views.GA_Processor.GA_GridPoint p in pointList)
			{
				CalculatePointTorsionForces(p, ref distParams);
			}
			foreach (Phx.Components.UI.Views.GA_Processor.GA_GridLine l in lineList)
			{
				if (l.P1.TagNumber <= distParams.MaxRow && l.P2.TagNumber <= distParams.MaxRow)
				{
					CalculateLinePullingForces(l, ref distParams);
				}
			}
			// Transfer needs both the caller's permission and the TransferYarn setting; the
			// baseline and undo recomputations pass false.
			if (allowYarnTransfer && distParams.TransferYarn)
			{
				foreach (Phx.Components.UI.Views.GA_Processor.GA_GridLine l in lineList)
				{
					if (l.P1.TagNumber <= distParams.MaxRow && l.P2.TagNumber <= distParams.MaxRow)
					{
						DistributeLineLength(l, ref distParams);
					}
				}
				foreach (Phx.Components.UI.Views.GA_Processor.GA_GridLine l in lineList)
				{
					if (l.P1.TagNumber <= distParams.MaxRow && l.P2.TagNumber <= distParams.MaxRow)
					{
						CalculateLinePullingForces(l, ref distParams);
					}
				}
			}
			foreach (Phx.Components.UI.Views.GA_Processor.GA_GridLine l in lineList)
			{
				AddLineForceToPoints(l);
			}
		}
		/// <summary>
		/// Single-point variant used by the force path graph: torsion for p, then the pulling force
		/// of each of p's lines with no row filter, then each line's force added to both endpoints.
		/// The neighbors' FX and FY change as well.
		/// </summary>
		public void CalculateForceVectorHeuristic(Phx.Components.UI.Views.GA_Processor.GA_GridPoint p, ref Phx.Components.UI.Views.GA_Processor.GA_DistortionParameters distParams)
		{
			CalculatePointTorsionForces(p, ref distParams);
			foreach (Phx.Components.UI.Views.GA_Processor.GA_GridLine l in p.Lines)
			{
				CalculateLinePullingForces(l, ref distParams);
			}
			foreach (Phx.Components.UI.Views.GA_Processor.GA_GridLine l in p.Lines)
			{
				AddLineForceToPoints(l);
			}
		}
		/// <summary>
		/// Computes forces for every point in the Points array and its Next chains through
		/// CalculateDisplacementVector.
		/// </summary>
		public void CalculateDisplacementVectors(ref Phx.Components.UI.Views.GA_Processor.GA_DistortionParameters distParams)
		{
			if (false /* distParams.RelaxationAlgorithm == Phx.Components.UI.Views.GA_Processor.GA_DistortionParameters.RelaxationAlgorithmType.NEW (other version: Algorithm holds no NEW) */)
			{
				foreach (Phx.Components.UI.Views.GA_Processor.GA_GridPoint p in Grid.PointsInTagRange(distParams.MinRow, distParams.MaxRow))
				{
					CalculateDisplacementVector(p, ref distParams);
				}
			}
			else
			{
				Phx.Components.UI.Views.GA_Processor.GA_GridPoint[,] points = this.Grid.Points;
				int maxRowIndex = points.GetUpperBound(0);
				int maxColumnIndex = points.GetUpperBound(1);
				for (int row = points.GetLowerBound(0); row <= maxRowIndex; row++)
				{
					for (int col = points.GetLowerBound(1); col <= maxColumnIndex; col++)
					{
						for (Phx.Components.UI.Views.GA_Processor.GA_GridPoint p = points[row, col]; p != null; p = p.Next)
						{
							CalculateDisplacementVector(p, ref distParams);
						}
					}
				}
			}
		}
		/// <summary>
		/// Recomputes p's forces at its NewPos with CalulateForceVector. With TorsionSprings, the
		/// torsion TX and TY is folded into FX and FY, so a relaxation step moves the point by
		/// their sum.
		/// </summary>
		public void CalculateDisplacementVector(Phx.Components.UI.Views.GA_Processor.GA_GridPoint p, ref Phx.Components.UI.Views.GA_Processor.GA_DistortionParameters distParams)
		{
			// calculate new position of the point p
			float OldPosX = p.NewPos.X;
			float OldPosY = p.NewPos.Y;
			float FX = p.FX;
			float FY = p.FY;
			this.CalulateForceVector(p, OldPosX, OldPosY, ref distParams);
			FX = p.FX;
			FY = p.FY;
			if (distParams.TorsionSprings)
			{
				FX = FX + p.TX;
				FY = FY + p.TY;
			}
			p.FX = FX;
			p.FY = FY;
		}
		/// <summary>
		/// Builds a graph of force magnitude against displacement for point p. It computes the
		/// total force at NewPos, torsion included with TorsionSprings, and returns its length in
		/// the single-element xLines with 0 in yLines. It then moves p along that force and records
		/// the magnitude at each sample, with sample index i as the x axis, standing for i/100 of
		/// the force vector. At the end p's NewPos and its FX, FY, TX and TY are restored.
		/// </summary>
		public void CalculateDisplacementVectorPath(Phx.Components.UI.Views.GA_Processor.GA_GridPoint p, out GraphicsPath graphPath, ref Phx.Components.UI.Views.GA_Processor.GA_DistortionParameters distParams, out float[] xLines, out float[] yLines)
		{
			// calculate new position of the point p
			float X_backup = p.NewPos.X;
			float Y_backup = p.NewPos.Y;
			if (distParams.UseNewForceCalculation)
			{
				this.CalculateForceVectorHeuristic(p, ref distParams);
			}
			else
			{
				this.CalulateForceVector(p, p.NewPos.X, p.NewPos.Y, ref distParams);
			}
			float FX_backup = p.FX;
			float FY_backup = p.FY;
			float TX_backup = p.TX;
			float TY_backup = p.TY;
			float FX = FX_backup;
			float FY = FY_backup;
			float TX = TX_backup;
			float TY = TY_backup;
			if (distParams.TorsionSprings)
			{
				FX = FX + TX;
				FY = FY + TY;
			}
			// Example: a force of (3,4) gives xLines {5}, and sample 150 then sits at the start
			// position plus (4.5, 6).
			float vectorLength = (float)System.Math.Sqrt(FX * FX + FY * FY);
			xLines = new float[] { vectorLength };
			yLines = new float[] { 0f };
			graphPath = new GraphicsPath();
			// Holds the previous sample's magnitude; sample 0 only seeds it, so the path gets 299
			// segments.
			float OldForceY = 0;
			for (int i = 0; i < GA_Distortions._NUMBER_OF_POINTS_TO_CALCULATE_IN_FORCE_PATH_GRAPH; i++)
			{
				// Each offset is measured from the saved start position, not from the previous
				// sample.
				p.NewPos.X = (float)(X_backup + (float)i / 100.0f * FX);
				p.NewPos.Y = (float)(Y_backup + (float)i / 100.0f * FY);
				if (distParams.UseNewForceCalculation)
				{
					this.CalculateForceVectorHeuristic(p, ref distParams);
				}
				else
				{
					this.CalulateForceVector(p, p.NewPos.X, p.NewPos.Y, ref distParams);
				}
				float FX2 = p.FX;
				float FY2 = p.FY;
				if (distParams.TorsionSprings)
				{
					FX2 = FX2 + p.TX;
					FY2 = FY2 + p.TY;
				}
				float vectorLength2 = (float)System.Math.Sqrt(FX2 * FX2 + FY2 * FY2);
				if (i > 0)
				{
					graphPath.AddLine(i - 1, OldForceY, i, vectorLength2);
				}
				OldForceY = vectorLength2;
			}
			// Restoring is needed because the sampling overwrote p's NewPos and force fields.
			p.NewPos.X = X_backup;
			p.NewPos.Y = Y_backup;
			p.FX = FX_backup;
			p.FY = FY_backup;
			p.TX = TX_backup;
			p.TY = TY_backup;
		}
		/// <summary>
		/// Zeroes FX, FY, TX and TY of every point in the Points array and its Next chains.
		/// </summary>
		public void ClearAllForceVectors()
		{
			Phx.Components.UI.Views.GA_Processor.GA_GridPoint[,] points = Grid.Points;
			int maxRowIndex = points.GetUpperBound(0);
			int maxColumnIndex = points.GetUpperBound(1);
			for (int row = points.GetLowerBound(0); row <= maxRowIndex; row++)
			{
				for (int col = points.GetLowerBound(1); col <= maxColumnIndex; col++)
				{
					for (Phx.Components.UI.Views.GA_Processor.GA_GridPoint p = points[row, col]; p != null; p = p.Next)
					{
						p.FX = 0.0f;
						p.FY = 0.0f;
						p.TX = 0.0f;
						p.TY = 0.0f;
					}
				}
			}
		}
		/// <summary>
		/// Runs CalulateForceVector for every grid point at its NewPos. Unlike
		/// CalculateDisplacementVector, it leaves torsion in TX and TY instead of adding it to FX
		/// and FY.
		/// </summary>
		public void CalculateAllForceVectors(ref Phx.Components.UI.Views.GA_Processor.GA_DistortionParameters distParams)
		{
			Phx.Components.UI.Views.GA_Processor.GA_GridPoint[,] points = Grid.Points;
			int maxRowIndex = points.GetUpperBound(0);
			int maxColumnIndex = points.GetUpperBound(1);
			for (int row = points.GetLowerBound(0); row <= maxRowIndex; row++)
			{
				for (int col = points.GetLowerBound(1); col <= maxColumnIndex; col++)
				{
					for (Phx.Components.UI.Views.GA_Processor.GA_GridPoint p = points[row, col]; p != null; p = p.Next)
					{
						this.CalulateForceVector(p, ref distParams);
					}
				}
			}
		}
		/// <summary>
		/// Resets p's four force fields, then goes through p's lines. For each line it adds torsion
		/// into TX and TY and, with CollisionForces, repulsion from same-type neighboring loops
		/// into FX and FY. Lines with MaxLength 0 skip the torsion but still go through the
		/// collision part.
		/// </summary>
		public void CalculatePointTorsionForces(Phx.Components.UI.Views.GA_Processor.GA_GridPoint p, ref Phx.Components.UI.Views.GA_Processor.GA_DistortionParameters distParams)
		{
			float X = p.NewPos.X;
			float Y = p.NewPos.Y;
			p.FX = 0.0f;
			p.FY = 0.0f;
			p.TX = 0.0f;
			p.TY = 0.0f;
			foreach (Phx.Components.UI.Views.GA_Processor.GA_GridLine l in p.Lines)
			{
				if (l.MaxLength != 0.0)
				{
					Phx.Components.UI.Views.GA_Processor.GA_GridLine left_line = null;
					Phx.Components.UI.Views.GA_Processor.GA_GridLine left_loopline = null;
					Phx.Components.UI.Views.GA_Processor.GA_GridLine right_line = null;
					Phx.Components.UI.Views.GA_Processor.GA_GridLine right_loopline = null;
					Phx.Components.UI.Views.GA_Processor.GA_GridPoint p_neighbor = null;
					// For a loop line, the lines adjacent at p's end become left_line and
					// right_line, and those at the neighbor's end become the looplines; the pairs
					// swap when p is P2.
					if (l.P1 == p)
					{
						p_neighbor = l.P2;
						if (l.Loop != null)
						{
							left_line = l.LeftLineAtP1;
							right_line = l.RightLineAtP1;
							left_loopline = l.LeftLineAtP2;
							right_loopline = l.RightLineAtP2;
						}
					}
					else if (l.P2 == p)
					{
						p_neighbor = l.P1;
						if (l.Loop != null)
						{
							left_line = l.LeftLineAtP2;
							right_line = l.RightLineAtP2;
							left_loopline = l.LeftLineAtP1;
							right_loopline = l.RightLineAtP1;
						}
					}
					// Neighbors in rows above MaxRow are ignored, and continue also skips this
					// line's collision part.
					if (p_neighbor.TagNumber > distParams.MaxRow)
					{
						continue;
					}
					float vx = X - p_neighbor.NewPos.X;
					float vy = Y - p_neighbor.NewPos.Y;
					float v_len = (float)System.Math.Sqrt(vx * vx + vy * vy);
					float FX_TEMP1 = 0;
					float FY_TEMP1 = 0;
					// Torsion needs p at least 0.1 from the neighbor, which keeps the divisions by
					// v_len bounded.
					if (distParams.TorsionSprings && v_len > 1.0/10.0)
					{
						// Aims p at the spot that lies v_len from the neighbor, along the adjacent
						// line's direction turned 90 degrees left, with n pointing from that
						// line's far end to the neighbor. Neighbor (0,0), far end (-1,0) and p
						// (2,0) give n (1,0), target (0,2) and the term (-2,2)/2 = (-1,1). With p
						// at (0,2) the term is zero.
						if (left_loopline != null)
						{
							float n_x = 0;
							float n_y = 0;
							if (p_neighbor == left_loopline.P1)
							{
								n_x = left_loopline.P1.NewPos.X - left_loopline.P2.NewPos.X;
								n_y = left_loopline.P1.NewPos.Y - left_loopline.P2.NewPos.Y;
							}
							else if (p_neighbor == left_loopline.P2)
							{
								n_x = left_loopline.P2.NewPos.X - left_loopline.P1.NewPos.X;
								n_y = left_loopline.P2.NewPos.Y - left_loopline.P1.NewPos.Y;
							}
							float n90_x = -n_y;
							float n90_y = n_x;
							float n90_len = (float)System.Math.Sqrt(n90_x * n90_x + n90_y * n90_y);
							// A line shorter than 0.001 gives no direction and adds nothing.
							const float EPS = 1.0f/1000.0f;
							if (n90_len >= EPS)
							{
								n90_x = n90_x * v_len / n90_len;
								n90_y = n90_y * v_len / n90_len;
								float p_test_x = p_neighbor.NewPos.X + n90_x;
								float p_test_y = p_neighbor.NewPos.Y + n90_y;
								float tx = p_test_x - X;
								float ty = p_test_y - Y;
								float scalar;
								if (tx * n_x + ty * n_y > 0)
								{
									scalar = 1.0f;
								}
								else
								{
									scalar = 1.0f;
								}
								tx = tx * scalar / v_len;
								ty = ty * scalar / v_len;
								FX_TEMP1 = FX_TEMP1 + tx;
								FY_TEMP1 = FY_TEMP1 + ty;
							}
						}
						// Same as the left loopline case but with the direction turned 90 degrees
						// right.
						if (right_loopline != null)
						{
							float n_x = 0;
							float n_y = 0;
							if (p_neighbor == right_loopline.P1)
							{
								n_x = right_loopline.P1.NewPos.X - right_loopline.P2.NewPos.X;
								n_y = right_loopline.P1.NewPos.Y - right_loopline.P2.NewPos.Y;
							}
							else if (p_neighbor == right_loopline.P2)
							{
								n_x = right_loopline.P2.NewPos.X - right_loopline.P1.NewPos.X;
								n_y = right_loopline.P2.NewPos.Y - right_loopline.P1.NewPos.Y;
							}
							float n90_x = n_y;
							float n90_y = -n_x;
							float n90_len = (float)System.Math.Sqrt(n90_x * n90_x + n90_y * n90_y);
							const float EPS = 1.0f/1000.0f;
							if (n90_len >= EPS)
							{
								n90_x = n90_x * v_len / n90_len;
								n90_y = n90_y * v_len / n90_len;
								float p_test_x = p_neighbor.NewPos.X + n90_x;
								float p_test_y = p_neighbor.NewPos.Y + n90_y;
								float tx = p_test_x - X;
								float ty = p_test_y - Y;
								float scalar;
								if (tx * n_x + ty * n_y > 0)
								{
									scalar = 1.0f;
								}
								else
								{
									scalar = 1.0f;
								}
								tx = tx * scalar / v_len;
								ty = ty * scalar / v_len;
								FX_TEMP1 = FX_TEMP1 + tx;
								FY_TEMP1 = FY_TEMP1 + ty;
							}
						}
						// For lines adjacent at p itself, n points from that line's far end to p,
						// and the target is the neighbor minus the turned vector, the opposite
						// side from the loopline case.
						if (left_line != null)
						{
							float n_x = 0;
							float n_y = 0;
							if (p == left_line.P1)
							{
								n_x = left_line.P1.NewPos.X - left_line.P2.NewPos.X;
								n_y = left_line.P1.NewPos.Y - left_line.P2.NewPos.Y;
							}
							else if (p == left_line.P2)
							{
								n_x = left_line.P2.NewPos.X - left_line.P1.NewPos.X;
								n_y = left_line.P2.NewPos.Y - left_line.P1.NewPos.Y;
							}
							float n90_x = -n_y;
							float n90_y = n_x;
							float n90_len = (float)System.Math.Sqrt(n90_x * n90_x + n90_y * n90_y);
							const float EPS = 1.0f/1000.0f;
							if (n90_len >= EPS)
							{
								n90_x = n90_x * v_len / n90_len;
								n90_y = n90_y * v_len / n90_len;
								float p_test_x = p_neighbor.NewPos.X - n90_x;
								float p_test_y = p_neighbor.NewPos.Y - n90_y;
								float tx = p_test_x - X;
								float ty = p_test_y - Y;
								float scalar;
								if (tx * n_x + ty * n_y < 0)
								{
									scalar = 1.0f;
								}
								else
								{
									scalar = 1.0f;
								}
								tx = tx * scalar / v_len;
								ty = ty * scalar / v_len;
								FX_TEMP1 = FX_TEMP1 + tx;
								FY_TEMP1 = FY_TEMP1 + ty;
							}
						}
						// Mirror of the left_line case, using the right-hand turn.
						if (right_line != null)
						{
							float n_x = 0;
							float n_y = 0;
							if (p == right_line.P1)
							{
								n_x = right_line.P1.NewPos.X - right_line.P2.NewPos.X;
								n_y = right_line.P1.NewPos.Y - right_line.P2.NewPos.Y;
							}
							else if (p == right_line.P2)
							{
								n_x = right_line.P2.NewPos.X - right_line.P1.NewPos.X;
								n_y = right_line.P2.NewPos.Y - right_line.P1.NewPos.Y;
							}
							float n90_x = n_y;
							float n90_y = -n_x;
							float n90_len = (float)System.Math.Sqrt(n90_x * n90_x + n90_y * n90_y);
							const float EPS = 1.0f/1000.0f;
							if (n90_len >= EPS)
							{
								n90_x = n90_x * v_len / n90_len;
								n90_y = n90_y * v_len / n90_len;
								float p_test_x = p_neighbor.NewPos.X - n90_x;
								float p_test_y = p_neighbor.NewPos.Y - n90_y;
								float tx = p_test_x - X;
								float ty = p_test_y - Y;
								float scalar;
								if (tx * n_x + ty * n_y < 0)
								{
									scalar = 1.0f;
								}
								else
								{
									scalar = 1.0f;
								}
								tx = tx * scalar / v_len;
								ty = ty * scalar / v_len;
								FX_TEMP1 = FX_TEMP1 + tx;
								FY_TEMP1 = FY_TEMP1 + ty;
							}
						}
					}
					// The summed torsion terms are scaled by TorsionFocePercent; a value of 50
					// halves them.
					float factor = distParams.TorsionFocePercent / 100.0f;
					p.TX = p.TX + factor * FX_TEMP1;
					p.TY = p.TY + factor * FY_TEMP1;
				}
				// Collision repulsion applies when p's line carries a loop whose neighbor is
				// joined by a short connection float and both loops are LinkeMasche or both are
				// RechteMasche. In that case p is pushed away from the neighbor's segment from
				// BasePoint to HeadPoint.
				if (distParams.CollisionForces)
				{
					if (l.Loop != null)
					{
						Phx.Components.UI.Views.GA_Processor.GA_KnittingElementLoop myLoop = l.Loop;
						if (myLoop.LeftNeighbor != null &&
							myLoop.LeftFloatLine != null &&
							(myLoop.LeftFloatLine.Flags & Phx.Components.UI.Views.GA_Processor.GA_GridLine.GridLineFlags.IsShortConnectionFloat) != 0)
						{
							Phx.Components.UI.Views.GA_Processor.GA_KnittingElementLoop leftLoopNeighbor = myLoop.LeftNeighbor as Phx.Components.UI.Views.GA_Processor.GA_KnittingElementLoop;
							if (leftLoopNeighbor != null &&
								((leftLoopNeighbor.Typ == Phx.Components.UI.Views.GA_Processor.GA_KnittingElement.KnittingElementType.LinkeMasche && myLoop.Typ == Phx.Components.UI.Views.GA_Processor.GA_KnittingElement.KnittingElementType.LinkeMasche) ||
								 (leftLoopNeighbor.Typ == Phx.Components.UI.Views.GA_Processor.GA_KnittingElement.KnittingElementType.RechteMasche && myLoop.Typ == Phx.Components.UI.Views.GA_Processor.GA_KnittingElement.KnittingElementType.RechteMasche)))
							{
								float p1_x = leftLoopNeighbor.BasePoint.NewPos.X;
								float p1_y = leftLoopNeighbor.BasePoint.NewPos.Y;
								float p2_x = leftLoopNeighbor.HeadPoint.NewPos.X;
								float p2_y = leftLoopNeighbor.HeadPoint.NewPos.Y;
								float p0_x = p.NewPos.X;
								float p0_y = p.NewPos.Y;
								float x21 = p2_x - p1_x;
								float y21 = p2_y - p1_y;
								float abs_21 = (float)System.Math.Sqrt(x21 * x21 + y21 * y21);
								// Degenerate segments, and points within 0.01 of BasePoint, are
								// skipped.
								if (abs_21 > (double)0.01)
								{
									float x01 = p0_x - p1_x;
									float y01 = p0_y - p1_y;
									float abs_01 = (float)System.Math.Sqrt(x01 * x01 + y01 * y01);
									if (abs_01 > (double)0.01)
									{
										// determine distance between line p1p2 and p0
										float dist = -x21 * y01 + y21 * x01;
										// Dividing the cross product by the segment length gives a
										// signed distance. It is positive on the side the normal
										// (y21, -x21) points to, which is also the force
										// direction, so p is pushed further that way.
										dist = dist / abs_21;
										// determine intersection point between line p1p2 and line p0 (orthogonal projection of p0 onto p1p2)
										float p0p_dot_p1p2 = x21 * x01 + y21 * y01;
										p0p_dot_p1p2 = p0p_dot_p1p2 / abs_21;
										// determine if the intersection point between p1p2 and p0 is between p1 and p2 and
										// if the distance is ok to calculate a force repulsion
										if (p0p_dot_p1p2 > -abs_21 / 4 && p0p_dot_p1p2 < abs_21 * 5 / 4 &&
											dist > 0.01 && dist < 1.0)
										{
											// Force falls linearly from 1 at the segment to 0 at
											// distance 1. It applies only when the projection lies
											// no more than a quarter segment beyond either end and
											// the distance is between 0.01 and 1. Example: segment
											// (0,0) to (0,2) and p at (0.25,1) give distance 0.25,
											// projection 1 and force (0.75, 0).
											float abs_force = 1 - dist / (float)1.0;
											float fx = y21;
											float fy = -x21;
											fx = fx * abs_force / abs_21;
											fy = fy * abs_force / abs_21;
											p.FX = p.FX + fx;
											p.FY = p.FY + fy;
										}
									}
								}
							}
						}
						if (myLoop.RightNeighbor != null &&
							myLoop.RightFloatLine != null &&
							(myLoop.RightFloatLine.Flags & Phx.Components.UI.Views.GA_Processor.GA_GridLine.GridLineFlags.IsShortConnectionFloat) != 0)
						{
							Phx.Components.UI.Views.GA_Processor.GA_KnittingElementLoop rightLoopNeighbor = myLoop.RightNeighbor as Phx.Components.UI.Views.GA_Processor.GA_KnittingElementLoop;
							if (rightLoopNeighbor != null &&
								((rightLoopNeighbor.Typ == Phx.Components.UI.Views.GA_Processor.GA_KnittingElement.KnittingElementType.LinkeMasche && myLoop.Typ == Phx.Components.UI.Views.GA_Processor.GA_KnittingElement.KnittingElementType.LinkeMasche) ||
								 (rightLoopNeighbor.Typ == Phx.Components.UI.Views.GA_Processor.GA_KnittingElement.KnittingElementType.RechteMasche && myLoop.Typ == Phx.Components.UI.Views.GA_Processor.GA_KnittingElement.KnittingElementType.RechteMasche)))
							{
								float p1_x = rightLoopNeighbor.BasePoint.NewPos.X;
								float p1_y = rightLoopNeighbor.BasePoint.NewPos.Y;
								float p2_x = rightLoopNeighbor.HeadPoint.NewPos.X;
								float p2_y = rightLoopNeighbor.HeadPoint.NewPos.Y;
								float p0_x = p.NewPos.X;
								float p0_y = p.NewPos.Y;
								float x21 = p2_x - p1_x;
								float y21 = p2_y - p1_y;
								float abs_21 = (float)System.Math.Sqrt(x21 * x21 + y21 * y21);
								if (abs_21 > (double)0.01)
								{
									float x01 = p0_x - p1_x;
									float y01 = p0_y - p1_y;
									float abs_01 = (float)System.Math.Sqrt(x01 * x01 + y01 * y01);
									if (abs_01 > (double)0.01)
									{
										// determine distance between line p1p2 and p0
										float dist = -x21 * y01 + y21 * x01;
										dist = dist / abs_21;
										// Negated so the right-hand check measures distance on the
										// other side, matching the force direction (-y21, x21).
										dist = -dist;
										// determine intersection point between line p1p2 and line p0 (orthogonal projection of p0 onto p1p2)
										float p0p_dot_p1p2 = x21 * x01 + y21 * y01;
										p0p_dot_p1p2 = p0p_dot_p1p2 / abs_21;
										// determine if the intersection point between p1p2 and p0 is between p1 and p2 and
										// if the distance is ok to calculate a force repulsion
										if (p0p_dot_p1p2 > -abs_21 / 4 && p0p_dot_p1p2 < abs_21 * 5 / 4 &&
											dist > 0.01 && dist < 1.0)
										{
											float abs_force = 1 - dist / 1;
											float fx = -y21;
											float fy = x21;
											fx = fx * abs_force / abs_21;
											fy = fy * abs_force / abs_21;
											p.FX = p.FX + fx;
											p.FY = p.FY + fy;
										}
									}
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Evaluates the line at both endpoints' NewPos.
		/// </summary>
		public void CalculateLinePullingForces(Phx.Components.UI.Views.GA_Processor.GA_GridLine l, ref Phx.Components.UI.Views.GA_Processor.GA_DistortionParameters distParams)
		{
			this.CalculateLinePullingForces(l, l.P1.NewPos.X, l.P1.NewPos.Y, l.P2.NewPos.X, l.P2.NewPos.Y, ref distParams);
		}
		/// <summary>
		/// Sets l.Force to MaxLength minus the current length when the line counts as pulling, else
		/// to 0. A line longer than MaxLength pulls when ContractingSprings is set: MaxLength 2 at
		/// length 2.5 gives -0.5, which AddLineForceToPoints turns into a pull of the endpoints
		/// toward each other. A shorter line keeps a force only if it carries a Loop and both
		/// ContractingSprings and ExpandingSprings are set. MaxLength 0 always gives 0.
		/// </summary>
		public void CalculateLinePullingForces(Phx.Components.UI.Views.GA_Processor.GA_GridLine l, float p1x, float p1y, float p2x, float p2y, ref Phx.Components.UI.Views.GA_Processor.GA_DistortionParameters distParams)
		{
			l.Force = 0;
			if (l.MaxLength != (double)0)
			{
				float vec_x = p1x - p2x;
				float vec_y = p1y - p2y;
				float vec_figure_len = (float)System.Math.Sqrt(vec_x * vec_x + vec_y * vec_y);
				float line_surplus = l.MaxLength - vec_figure_len;
				bool pulling = distParams.ContractingSprings;
				if (vec_figure_len < l.MaxLength)
				{
					if (l.Loop != null)
					{
						if (!distParams.ExpandingSprings)
						{
							pulling = false;
						}
					}
					else if ((l.Flags & Phx.Components.UI.Views.GA_Processor.GA_GridLine.GridLineFlags.IsShortConnectionFloat) != 0)
					{
						pulling = false;
					}
					else
					{
						pulling = false;
					}
				}
				if (pulling)
				{
					float abs_force = 1.0f * line_surplus;
					l.Force = abs_force;
				}
			}
		}
		/// <summary>
		/// Works only on a loop line that is currently gathered, with LineIsActive set. It trades
		/// MaxLength with each of the up to four lines adjacent at P1 and P2 that are also
		/// gathered, moving length toward the line whose Force is lower once l's Force is halved.
		/// Returns whether any length changed, and does nothing without TransferYarn.
		/// </summary>
		public bool DistributeLineLength(Phx.Components.UI.Views.GA_Processor.GA_GridLine l, ref Phx.Components.UI.Views.GA_Processor.GA_DistortionParameters distParams)
		{
			const float EPS = (float)0.1;
			if (!distParams.TransferYarn)
			{
				return false;
			}
			if ((l.Flags & Phx.Components.UI.Views.GA_Processor.GA_GridLine.GridLineFlags.LineIsActive) == 0)
			{
				return false;
			}
			bool longLineChanged = false;
			if (l.MaxLength != (double)0 && l.Loop != null)
			{
				// The exchange rate and the per-exchange cap are both StepSizePercent/100, which
				// is 0.2 at a step of 20.
				float stepSize = distParams.StepSizePercent / 100.0f;
				float maxChangePerLineLength = distParams.StepSizePercent / 100.0f;
				Phx.Components.UI.Views.GA_Processor.GA_GridLine l2 = l.LeftLineAtP1;
				if (l2 != null && (l2.Flags & Phx.Components.UI.Views.GA_Processor.GA_GridLine.GridLineFlags.LineIsActive) != 0)
				{
					// Worked example at step 20: l.Force 1, l2.Force -0.5 and MaxLengths 3 and 2
					// give forceDiff 1 and lenToExchange 1*0.2*5 = 1, capped at 0.2*3 = 0.6. l
					// then drops by half of that to 2.7, and l2 gains all of it to 2.6.
					float forceDiff = l.Force / (float)2.0 - l2.Force;
					float totalLength = l.MaxLength + l2.MaxLength;
					float lenToExchange = forceDiff * stepSize * totalLength;
					// Differences within 0.1 either way exchange nothing. A negative exchange is
					// capped by l2's length, a positive one by l's.
					if (forceDiff < -EPS)
					{
						if (lenToExchange < -maxChangePerLineLength * l2.MaxLength)
						{
							lenToExchange = -maxChangePerLineLength * l2.MaxLength;
						}
					}
					else if (forceDiff > EPS)
					{
						if (lenToExchange > maxChangePerLineLength * l.MaxLength)
						{
							lenToExchange = maxChangePerLineLength * l.MaxLength;
						}
					}
					else
					{
						lenToExchange = 0;
					}
					// Exchanges of 0.001 or less are dropped. MaxLengthWasChanged marks both
					// lines, and StoreUndoData has already saved the old lengths for PerformUndo.
					if (System.Math.Abs(lenToExchange) > 0.001)
					{
						l.MaxLength = l.MaxLength - lenToExchange / 2;
						l2.MaxLength = l2.MaxLength + lenToExchange;
						l.Flags = l.Flags | Phx.Components.UI.Views.GA_Processor.GA_GridLine.GridLineFlags.MaxLengthWasChanged;
						l2.Flags = l2.Flags | Phx.Components.UI.Views.GA_Processor.GA_GridLine.GridLineFlags.MaxLengthWasChanged;
						longLineChanged = true;	
					}
				}
				// Same exchange with the line to the right of l at P1; l.MaxLength already
				// includes any earlier exchange.
				l2 = l.RightLineAtP1;
				if (l2 != null && (l2.Flags & Phx.Components.UI.Views.GA_Processor.GA_GridLine.GridLineFlags.LineIsActive) != 0)
				{
					float forceDiff = l.Force / (float)2.0 - l2.Force;
					float totalLength = l.MaxLength + l2.MaxLength;
					float lenToExchange = forceDiff * stepSize * totalLength;
					if (forceDiff < -EPS)
					{
						if (lenToExchange < -maxChangePerLineLength * l2.MaxLength)
						{
							lenToExchange = -maxChangePerLineLength * l2.MaxLength;
						}
					}
					else if (forceDiff > EPS)
					{
						if (lenToExchange > maxChangePerLineLength * l.MaxLength)
						{
							lenToExchange = maxChangePerLineLength * l.MaxLength;
						}
					}
					else
					{
						lenToExchange = 0;
					}
					if (System.Math.Abs(lenToExchange) > 0.001)
					{
						l.MaxLength = l.MaxLength - lenToExchange / 2;
						l2.MaxLength = l2.MaxLength + lenToExchange;
						l.Flags = l.Flags | Phx.Components.UI.Views.GA_Processor.GA_GridLine.GridLineFlags.MaxLengthWasChanged;
						l2.Flags = l2.Flags | Phx.Components.UI.Views.GA_Processor.GA_GridLine.GridLineFlags.MaxLengthWasChanged;
						longLineChanged = true;	
					}
				}
				// Same exchange with the line to the left of l at P2.
				l2 = l.LeftLineAtP2;
				if (l2 != null && (l2.Flags & Phx.Components.UI.Views.GA_Processor.GA_GridLine.GridLineFlags.LineIsActive) != 0)
				{
					float forceDiff = l.Force / (float)2.0 - l2.Force;
					float totalLength = l.MaxLength + l2.MaxLength;
					float lenToExchange = forceDiff * stepSize * totalLength;
					if (forceDiff < -EPS)
					{
						if (lenToExchange < -maxChangePerLineLength * l2.MaxLength)
						{
							lenToExchange = -maxChangePerLineLength * l2.MaxLength;
						}
					}
					else if (forceDiff > EPS)
					{
						if (lenToExchange > maxChangePerLineLength * l.MaxLength)
						{
							lenToExchange = maxChangePerLineLength * l.MaxLength;
						}
					}
					else
					{
						lenToExchange = 0;
					}
					if (System.Math.Abs(lenToExchange) > 0.001)
					{
						l.MaxLength = l.MaxLength - lenToExchange / 2;
						l2.MaxLength = l2.MaxLength + lenToExchange;
						l.Flags = l.Flags | Phx.Components.UI.Views.GA_Processor.GA_GridLine.GridLineFlags.MaxLengthWasChanged;
						l2.Flags = l2.Flags | Phx.Components.UI.Views.GA_Processor.GA_GridLine.GridLineFlags.MaxLengthWasChanged;
						longLineChanged = true;	
					}
				}
				// Same exchange with the line to the right of l at P2.
				l2 = l.RightLineAtP2;
				if (l2 != null && (l2.Flags & Phx.Components.UI.Views.GA_Processor.GA_GridLine.GridLineFlags.LineIsActive) != 0)
				{
					float forceDiff = l.Force / (float)2.0 - l2.Force;
					float totalLength = l.MaxLength + l2.MaxLength;
					float lenToExchange = forceDiff * stepSize * totalLength;
					if (forceDiff < -EPS)
					{
						if (lenToExchange < -maxChangePerLineLength * l2.MaxLength)
						{
							lenToExchange = -maxChangePerLineLength * l2.MaxLength;
						}
					}
					else if (forceDiff > EPS)
					{
						if (lenToExchange > maxChangePerLineLength * l.MaxLength)
						{
							lenToExchange = maxChangePerLineLength * l.MaxLength;
						}
					}
					else
					{
						lenToExchange = 0;
					}
					if (System.Math.Abs(lenToExchange) > 0.001)
					{
						l.MaxLength = l.MaxLength - lenToExchange / 2;
						l2.MaxLength = l2.MaxLength + lenToExchange;
						l.Flags = l.Flags | Phx.Components.UI.Views.GA_Processor.GA_GridLine.GridLineFlags.MaxLengthWasChanged;
						l2.Flags = l2.Flags | Phx.Components.UI.Views.GA_Processor.GA_GridLine.GridLineFlags.MaxLengthWasChanged;
						longLineChanged = true;	
					}
				}
			}
			return longLineChanged;
		}
		/// <summary>
		/// Adds l.Force along the line's unit direction to both endpoints with opposite signs. P1
		/// gets Force times the unit vector from P2 to P1, so a negative Force draws the ends
		/// together and a positive one pushes them apart. Lines under 0.001 long add nothing. The
		/// force is added onto existing FX and FY, so those must be zeroed beforehand.
		/// </summary>
		public void AddLineForceToPoints(Phx.Components.UI.Views.GA_Processor.GA_GridLine l)
		{
			float nx = l.P1.NewPos.X - l.P2.NewPos.X;
			float ny = l.P1.NewPos.Y - l.P2.NewPos.Y;
			float nLen = (float)System.Math.Sqrt(nx * nx + ny * ny);
			const float EPS = 1.0f/1000.0f;
			if (nLen > EPS)
			{
				float fac = l.Force / nLen;
				nx = nx * fac;
				ny = ny * fac;
				l.P1.FX = l.P1.FX + nx;
				l.P1.FY = l.P1.FY + ny;
				l.P2.FX = l.P2.FX - nx;
				l.P2.FY = l.P2.FY - ny;
			}
		}
		/// <summary>
		/// Evaluates the point at its own NewPos.
		/// </summary>
		public void CalulateForceVector(Phx.Components.UI.Views.GA_Processor.GA_GridPoint p, ref Phx.Components.UI.Views.GA_Processor.GA_DistortionParameters distParams)
		{
			this.CalulateForceVector(p, p.NewPos.X, p.NewPos.Y, ref distParams);
		}
		/// <summary>
		/// Computes p's full force as if p stood at (px, py), while the neighbors use their NewPos.
		/// It combines a spring term along each line, side pushes from adjacent lines on slack loop
		/// lines, torsion into TX and TY, and collision repulsion. All four force fields are reset
		/// first.
		/// </summary>
		public void CalulateForceVector(Phx.Components.UI.Views.GA_Processor.GA_GridPoint p, float px, float py, ref Phx.Components.UI.Views.GA_Processor.GA_DistortionParameters distParams)
		{
			p.FX = 0.0f;
			p.FY = 0.0f;
			p.TX = 0.0f;
			p.TY = 0.0f;
			foreach (Phx.Components.UI.Views.GA_Processor.GA_GridLine l in p.Lines)
			{
				if (l.MaxLength != 0.0)
				{
					Phx.Components.UI.Views.GA_Processor.GA_GridLine left_line = null;
					Phx.Components.UI.Views.GA_Processor.GA_GridLine left_loopline = null;
					Phx.Components.UI.Views.GA_Processor.GA_GridLine right_line = null;
					Phx.Components.UI.Views.GA_Processor.GA_GridLine right_loopline = null;
					Phx.Components.UI.Views.GA_Processor.GA_GridPoint p_neighbor = null;
					if (l.P1 == p)
					{
						p_neighbor = l.P2;
						if (l.Loop != null)
						{
							left_line = l.LeftLineAtP1;
							right_line = l.RightLineAtP1;
							left_loopline = l.LeftLineAtP2;
							right_loopline = l.RightLineAtP2;
						}
					}
					else if (l.P2 == p)
					{
						p_neighbor = l.P1;
						if (l.Loop != null)
						{
							left_line = l.LeftLineAtP2;
							right_line = l.RightLineAtP2;
							left_loopline = l.LeftLineAtP1;
							right_loopline = l.RightLineAtP1;
						}
					}
					// Neighbors above MaxRow are ignored, and continue also skips collision for
					// this line.
					if (p_neighbor.TagNumber > distParams.MaxRow)
					{
						continue;
					}
					float vx = px - p_neighbor.NewPos.X;
					float vy = py - p_neighbor.NewPos.Y;
					float v_len = (float)System.Math.Sqrt(vx * vx + vy * vy);
					float line_surplus = l.MaxLength - v_len;
					// Spring term: the surplus is MaxLength minus distance. A stretched line
					// (MaxLength 1, distance 1.5) gives -0.5 and pulls p toward the neighbor when
					// ContractingSprings is set.
					bool pulling = distParams.ContractingSprings;
					if (v_len < l.MaxLength)
					{
						if (l.Loop != null)
						{
							if (!distParams.ExpandingSprings)
							{
								pulling = false;
							}
							else
							{
								// For a slack loop line with ExpandingSprings, the surplus becomes
								// 1/(1+r)^4 - 1/16, where r is distance over MaxLength. That is
								// 0.9375 at r 0, about 0.135 at r 0.5 and 0 at r 1, so p is pushed
								// away from a close neighbor. The push still needs
								// ContractingSprings, since pulling keeps that value.
								float betweenZeroAndOne = v_len / l.MaxLength;
								line_surplus = (float)((float)1 / System.Math.Pow(1 + betweenZeroAndOne, 4) - 0.0625);
							}
						}
						else if ((l.Flags & Phx.Components.UI.Views.GA_Processor.GA_GridLine.GridLineFlags.IsShortConnectionFloat) != 0)
						{
							if (!distParams.ExpandingSprings)
							{
								pulling = false;
							}
							else
							{
								// Short connection floats with ExpandingSprings push apart only
								// within max_dist: 0.3 for MaxLength under 1, else 0.6. The
								// surplus is 3 times the gap, so MaxLength 2 at distance 0.4 gives
								// 0.6.
								float max_dist;
								if (l.MaxLength < 1)
								{
									max_dist = (float)0.3;
								}
								else
								{
									max_dist = (float)0.6;
								}
								if (v_len > max_dist)
								{
									pulling = false;
								}
								else
								{
									line_surplus = 3 * (max_dist - v_len);
								}
							}
						}
						else
						{
							// Other slack lines exert no spring force.
							pulling = false;
						}
					}
					// A loop line with positive surplus also pushes p away from the far ends of
					// the lines adjacent at p, scaled by surplus times the unnormalized offset.
					// These pushes use Pos rather than NewPos, and they apply even when the spring
					// term is off.
					if (line_surplus > 0 && l.Loop != null)
					{
						if (left_line != null)
						{
							Phx.Components.UI.Views.GA_Processor.GA_GridLine h_line = left_line;
							float n_x = 0;
							float n_y = 0;
							if (p == h_line.P1)
							{
								n_x = p.Pos.X - h_line.P2.Pos.X;
								n_y = p.Pos.Y - h_line.P2.Pos.Y;
							}
							else if (p == h_line.P2)
							{
								n_x = p.Pos.X - h_line.P1.Pos.X;
								n_y = p.Pos.Y - h_line.P1.Pos.Y;
							}
							float abs_force = 1.0f * line_surplus;
							p.FX = p.FX + abs_force * n_x;
							p.FY = p.FY + abs_force * n_y;
						}
						if (right_line != null)
						{
							Phx.Components.UI.Views.GA_Processor.GA_GridLine h_line = right_line;
							float n_x = 0;
							float n_y = 0;
							if (p == h_line.P1)
							{
								n_x = p.Pos.X - h_line.P2.Pos.X;
								n_y = p.Pos.Y - h_line.P2.Pos.Y;
							}
							else if (p == h_line.P2)
							{
								n_x = p.Pos.X - h_line.P1.Pos.X;
								n_y = p.Pos.Y - h_line.P1.Pos.Y;
							}
							float abs_force = 1.0f * line_surplus;
							p.FX = p.FX + abs_force * n_x;
							p.FY = p.FY + abs_force * n_y;
						}
					}
					// extend the line between p_neighbor and p:
					if (pulling && System.Math.Abs(line_surplus) >= 1.0 / 100.0f)
					{
						// Surpluses smaller than 0.01 in size are ignored. At distance 0 the
						// direction stays zero, so nothing is added.
						float abs_force = 1.0f * line_surplus;
						// normalize X and Y
						float nx = vx;
						float ny = vy;
						if (v_len > 0)
						{
							nx = nx / v_len;
							ny = ny / v_len;
						}
						p.FX = p.FX + abs_force * nx;
						p.FY = p.FY + abs_force * ny;
					}
					// determine the torsion forces, that means forces that go orthogonal to the direction of the force vector:
					float FX_TEMP1 = 0;
					float FY_TEMP1 = 0;
					if (distParams.TorsionSprings && v_len > 1.0/10.0)
					{
						// Same torsion targets as in CalculatePointTorsionForces, with (px, py)
						// standing in for p's position.
						if (left_loopline != null)
						{
							Phx.Components.UI.Views.GA_Processor.GA_GridLine n_line = left_loopline;
							float n_x = 0;
							float n_y = 0;
							if (p_neighbor == n_line.P1)
							{
								n_x = n_line.P1.NewPos.X - n_line.P2.NewPos.X;
								n_y = n_line.P1.NewPos.Y - n_line.P2.NewPos.Y;
							}
							else if (p_neighbor == n_line.P2)
							{
								n_x = n_line.P2.NewPos.X - n_line.P1.NewPos.X;
								n_y = n_line.P2.NewPos.Y - n_line.P1.NewPos.Y;
							}
							float n90_x = -n_y;
							float n90_y = n_x;
							float n90_len = (float)System.Math.Sqrt(n90_x * n90_x + n90_y * n90_y);
							const float EPS = 1.0f/1000.0f;
							if (n90_len >= EPS)
							{
								n90_x = n90_x * v_len / n90_len;
								n90_y = n90_y * v_len / n90_len;
								float p_test_x = p_neighbor.NewPos.X + n90_x;
								float p_test_y = p_neighbor.NewPos.Y + n90_y;
								float tx = p_test_x - px;
								float ty = p_test_y - py;
								float scalar;
								if (tx * n_x + ty * n_y > 0)
								{
									scalar = 1.0f;
								}
								else
								{
									scalar = 1.0f;
								}
								tx = tx * scalar / v_len;
								ty = ty * scalar / v_len;
								FX_TEMP1 = FX_TEMP1 + tx;
								FY_TEMP1 = FY_TEMP1 + ty;
							}
						}
						if (right_loopline != null)
						{
							Phx.Components.UI.Views.GA_Processor.GA_GridLine n_line = right_loopline;
							float n_x = 0;
							float n_y = 0;
							if (p_neighbor == n_line.P1)
							{
								n_x = n_line.P1.NewPos.X - n_line.P2.NewPos.X;
								n_y = n_line.P1.NewPos.Y - n_line.P2.NewPos.Y;
							}
							else if (p_neighbor == n_line.P2)
							{
								n_x = n_line.P2.NewPos.X - n_line.P1.NewPos.X;
								n_y = n_line.P2.NewPos.Y - n_line.P1.NewPos.Y;
							}
							float n90_x = n_y;
							float n90_y = -n_x;
							float n90_len = (float)System.Math.Sqrt(n90_x * n90_x + n90_y * n90_y);
							const float EPS = 1.0f/1000.0f;
							if (n90_len >= EPS)
							{
								n90_x = n90_x * v_len / n90_len;
								n90_y = n90_y * v_len / n90_len;
								float p_test_x = p_neighbor.NewPos.X + n90_x;
								float p_test_y = p_neighbor.NewPos.Y + n90_y;
								float tx = p_test_x - px;
								float ty = p_test_y - py;
								float scalar;
								if (tx * n_x + ty * n_y > 0)
								{
									scalar = 1.0f;
								}
								else
								{
									scalar = 1.0f;
								}
								tx = tx * scalar / v_len;
								ty = ty * scalar / v_len;
								FX_TEMP1 = FX_TEMP1 + tx;
								FY_TEMP1 = FY_TEMP1 + ty;
							}
						}
						if (left_line != null)
						{
							Phx.Components.UI.Views.GA_Processor.GA_GridLine n_line = left_line;
							float n_x = 0;
							float n_y = 0;
							if (p == n_line.P1)
							{
								n_x = n_line.P1.NewPos.X - n_line.P2.NewPos.X;
								n_y = n_line.P1.NewPos.Y - n_line.P2.NewPos.Y;
							}
							else if (p == n_line.P2)
							{
								n_x = n_line.P2.NewPos.X - n_line.P1.NewPos.X;
								n_y = n_line.P2.NewPos.Y - n_line.P1.NewPos.Y;
							}
							float n90_x = -n_y;
							float n90_y = n_x;
							float n90_len = (float)System.Math.Sqrt(n90_x * n90_x + n90_y * n90_y);
							const float EPS = 1.0f/1000.0f;
							if (n90_len >= EPS)
							{
								n90_x = n90_x * v_len / n90_len;
								n90_y = n90_y * v_len / n90_len;
								float p_test_x = p_neighbor.NewPos.X - n90_x;
								float p_test_y = p_neighbor.NewPos.Y - n90_y;
								float tx = p_test_x - px;
								float ty = p_test_y - py;
								float scalar;
								if (tx * n_x + ty * n_y < 0)
								{
									scalar = 1.0f;
								}
								else
								{
									scalar = 1.0f;
								}
								tx = tx * scalar / v_len;
								ty = ty * scalar / v_len;
								FX_TEMP1 = FX_TEMP1 + tx;
								FY_TEMP1 = FY_TEMP1 + ty;
							}
						}
						if (right_line != null)
						{
							Phx.Components.UI.Views.GA_Processor.GA_GridLine n_line = right_line;
							float n_x = 0;
							float n_y = 0;
							if (p == n_line.P1)
							{
								n_x = n_line.P1.NewPos.X - n_line.P2.NewPos.X;
								n_y = n_line.P1.NewPos.Y - n_line.P2.NewPos.Y;
							}
							else if (p == n_line.P2)
							{
								n_x = n_line.P2.NewPos.X - n_line.P1.NewPos.X;
								n_y = n_line.P2.NewPos.Y - n_line.P1.NewPos.Y;
							}
							float n90_x = n_y;
							float n90_y = -n_x;
							float n90_len = (float)System.Math.Sqrt(n90_x * n90_x + n90_y * n90_y);
							const float EPS = 1.0f/1000.0f;
							if (n90_len >= EPS)
							{
								n90_x = n90_x * v_len / n90_len;
								n90_y = n90_y * v_len / n90_len;
								float p_test_x = p_neighbor.NewPos.X - n90_x;
								float p_test_y = p_neighbor.NewPos.Y - n90_y;
								float tx = p_test_x - px;
								float ty = p_test_y - py;
								float scalar;
								if (tx * n_x + ty * n_y < 0)
								{
									scalar = 1.0f;
								}
								else
								{
									scalar = 1.0f;
								}
								tx = tx * scalar / v_len;
								ty = ty * scalar / v_len;
								FX_TEMP1 = FX_TEMP1 + tx;
								FY_TEMP1 = FY_TEMP1 + ty;
							}
						}
					}
					// Torsion is scaled by TorsionFocePercent and kept apart in TX and TY, for
					// callers to add when TorsionSprings is set.
					float factor = distParams.TorsionFocePercent / 100.0f;
					p.TX = p.TX + factor * FX_TEMP1;
					p.TY = p.TY + factor * FY_TEMP1;
				}
				// Same collision repulsion as in CalculatePointTorsionForces, measured from p's
				// NewPos rather than from (px, py).
				if (distParams.CollisionForces)
				{
					if (l.Loop != null)
					{
						Phx.Components.UI.Views.GA_Processor.GA_KnittingElementLoop myLoop = l.Loop;
						if (myLoop.LeftNeighbor != null &&
							myLoop.LeftFloatLine != null &&
							(myLoop.LeftFloatLine.Flags & Phx.Components.UI.Views.GA_Processor.GA_GridLine.GridLineFlags.IsShortConnectionFloat) != 0)
						{
							Phx.Components.UI.Views.GA_Processor.GA_KnittingElementLoop leftLoopNeighbor = myLoop.LeftNeighbor as Phx.Components.UI.Views.GA_Processor.GA_KnittingElementLoop;
							if (leftLoopNeighbor != null &&
								((leftLoopNeighbor.Typ == Phx.Components.UI.Views.GA_Processor.GA_KnittingElement.KnittingElementType.LinkeMasche && myLoop.Typ == Phx.Components.UI.Views.GA_Processor.GA_KnittingElement.KnittingElementType.LinkeMasche) ||
								 (leftLoopNeighbor.Typ == Phx.Components.UI.Views.GA_Processor.GA_KnittingElement.KnittingElementType.RechteMasche && myLoop.Typ == Phx.Components.UI.Views.GA_Processor.GA_KnittingElement.KnittingElementType.RechteMasche)))
							{
								float p1_x = leftLoopNeighbor.BasePoint.NewPos.X;
								float p1_y = leftLoopNeighbor.BasePoint.NewPos.Y;
								float p2_x = leftLoopNeighbor.HeadPoint.NewPos.X;
								float p2_y = leftLoopNeighbor.HeadPoint.NewPos.Y;
								float p0_x = p.NewPos.X;
								float p0_y = p.NewPos.Y;
								float x21 = p2_x - p1_x;
								float y21 = p2_y - p1_y;
								float abs_21 = (float)System.Math.Sqrt(x21 * x21 + y21 * y21);
								if (abs_21 > (double)0.01)
								{
									float x01 = p0_x - p1_x;
									float y01 = p0_y - p1_y;
									float abs_01 = (float)System.Math.Sqrt(x01 * x01 + y01 * y01);
									if (abs_01 > (double)0.01)
									{
										// determine distance between line p1p2 and p0
										float dist = -x21 * y01 + y21 * x01;
										dist = dist / abs_21;
										// determine intersection point between line p1p2 and line p0 (orthogonal projection of p0 onto p1p2)
										float p0p_dot_p1p2 = x21 * x01 + y21 * y01;
										p0p_dot_p1p2 = p0p_dot_p1p2 / abs_21;
										// determine if the intersection point between p1p2 and p0 is between p1 and p2 and
										// if the distance is ok to calculate a force repulsion
										if (p0p_dot_p1p2 > -abs_21 / 4 && p0p_dot_p1p2 < abs_21 * 5 / 4 &&
											dist > 0.01 && dist < 1.0)
										{
											float abs_force = 1 - dist / (float)1.0;
											float fx = y21;
											float fy = -x21;
											fx = fx * abs_force / abs_21;
											fy = fy * abs_force / abs_21;
											p.FX = p.FX + fx;
											p.FY = p.FY + fy;
										}
									}
								}
							}
						}
						if (myLoop.RightNeighbor != null && 
							myLoop.RightFloatLine != null &&
							(myLoop.RightFloatLine.Flags & Phx.Components.UI.Views.GA_Processor.GA_GridLine.GridLineFlags.IsShortConnectionFloat) != 0)
						{
							Phx.Components.UI.Views.GA_Processor.GA_KnittingElementLoop rightLoopNeighbor = myLoop.RightNeighbor as Phx.Components.UI.Views.GA_Processor.GA_KnittingElementLoop;
							if (rightLoopNeighbor != null &&
								((rightLoopNeighbor.Typ == Phx.Components.UI.Views.GA_Processor.GA_KnittingElement.KnittingElementType.LinkeMasche && myLoop.Typ == Phx.Components.UI.Views.GA_Processor.GA_KnittingElement.KnittingElementType.LinkeMasche) ||
								 (rightLoopNeighbor.Typ == Phx.Components.UI.Views.GA_Processor.GA_KnittingElement.KnittingElementType.RechteMasche && myLoop.Typ == Phx.Components.UI.Views.GA_Processor.GA_KnittingElement.KnittingElementType.RechteMasche)))
							{
								float p1_x = rightLoopNeighbor.BasePoint.NewPos.X;
								float p1_y = rightLoopNeighbor.BasePoint.NewPos.Y;
								float p2_x = rightLoopNeighbor.HeadPoint.NewPos.X;
								float p2_y = rightLoopNeighbor.HeadPoint.NewPos.Y;
								float p0_x = p.NewPos.X;
								float p0_y = p.NewPos.Y;
								float x21 = p2_x - p1_x;
								float y21 = p2_y - p1_y;
								float abs_21 = (float)System.Math.Sqrt(x21 * x21 + y21 * y21);
								if (abs_21 > (double)0.01)
								{
									float x01 = p0_x - p1_x;
									float y01 = p0_y - p1_y;
									float abs_01 = (float)System.Math.Sqrt(x01 * x01 + y01 * y01);
									if (abs_01 > (double)0.01)
									{
										// determine distance between line p1p2 and p0
										float dist = -x21 * y01 + y21 * x01;
										dist = dist / abs_21;
										dist = -dist;
										// determine intersection point between line p1p2 and line p0 (orthogonal projection of p0 onto p1p2)
										float p0p_dot_p1p2 = x21 * x01 + y21 * y01;
										p0p_dot_p1p2 = p0p_dot_p1p2 / abs_21;
										// determine if the intersection point between p1p2 and p0 is between p1 and p2 and
										// if the distance is ok to calculate a force repulsion
										if (p0p_dot_p1p2 > -abs_21 / 4 && p0p_dot_p1p2 < abs_21 * 5 / 4 &&
											dist > 0.01 && dist < 1.0)
										{
											float abs_force = 1 - dist / 1;
											float fx = -y21;
											float fy = x21;
											fx = fx * abs_force / abs_21;
											fy = fy * abs_force / abs_21;
											p.FX = p.FX + fx;
											p.FY = p.FY + fy;
										}
									}
								}
							}
						}
					}

				}
			}
		}
	}
}
