/*
 * Represents a loop element with a base, a line, a snapshot of its lower neighbours and racking
 * data. The base position comes from BasePoint's NewPos when present, and otherwise from KnitCol
 * shifted by the racking amount. CalculateBaseControlPoints computes and stores the left and right
 * base control points; GetFloatEndpoints and GetBaseControlPoints only read those stored values,
 * so they return defaults until it has run.
 */
using Phx.Infrastructure.Graphics;
using System.Collections.Generic;

namespace Phx.Components.UI.Views.GA_Processor
{
    public class GA_KnittingElementLoop : GA_KnittingElementLoopTuckFloat
    {

        /// <summary>
        /// Copied from the list in the constructor; later changes to that list are not reflected
        /// here.
        /// </summary>
        public GA_KnittingElementLoopTuckFloat[] LowerNeighbors;


        /// <summary>
        /// Null after construction. Once it is set, BaseCoordinates and GetFloatLineEndpoint follow
        /// it.
        /// </summary>
        public GA_GridPoint BasePoint;

        public GA_GridLine Line;

        public float BaseY;

        /// <summary>
        /// "BaseNumInVisualRow" is the total number of base by visual row.
        /// </summary>
        public ushort BaseNumInVisualRow;

        /// <summary>
        /// "BaseIndexInVisualRow" is the index of the base by visual row.
        /// </summary>
        public ushort BaseIndexInVisualRow;



        /// <summary>
        /// Die Fadenlänge in mm.
        /// </summary>
        public float LoopLength;

        public int BaseLayer;
        public int IndexInWale;
        public FloatVector2d leftBaseControlPoint;
        public FloatVector2d rightBaseControlPoint;
        /// <summary>
        /// The constructor does not fill this; it fills only ColumneNumbersPerRowTemp.
        /// </summary>
        public short[] ColumneNumbersPerRow;

        public List<short> ColumneNumbersPerRowTemp;

        /// <summary>
        /// Gibt die Non-Racking Version der zugewiesenen Koordinaten an.
        /// </summary>
        public GA_Types.RackingDifferenz Racking;

        /// <summary>
        /// lowerNeighbors must not be null, because its Count is read. colNumbers is kept by
        /// reference, and a null colNumbers is replaced with an empty list.
        /// </summary>
        public GA_KnittingElementLoop(KnittingElementType typ, int row, short col, short bed, int fdfIndex,
            GA_KnittingElementLoopOrTuckList lowerNeighbors, GA_Types.RackingDifferenz rackingValue, ushort visualRow,
            List<short> colNumbers, int designColor)
            : base(typ, row, col, bed, fdfIndex, visualRow, designColor)
        {
            LowerNeighbors = new GA_KnittingElementLoopTuckFloat[lowerNeighbors.Count];
            lowerNeighbors.CopyTo(LowerNeighbors, 0);
            BasePoint = null;
            BaseY = visualRow;
            VisualRow = visualRow;
            LoopLength = 1.0f;

            if (colNumbers != null)
            {
                ColumneNumbersPerRowTemp = colNumbers;
            }
            else
            {
                ColumneNumbersPerRowTemp = new List<short>();
            }

            Racking = rackingValue;
        }

        public override FloatVector2d GetFloatEndpoint() {
            return BaseCoordinates();
        }

        /// <summary>
        /// Returns the values stored by CalculateBaseControlPoints.
        /// </summary>
        public override void GetFloatEndpoints(out FloatVector2d leftControlPoint, out FloatVector2d rightControlPoint)
        {
           leftControlPoint = leftBaseControlPoint;
           rightControlPoint = rightBaseControlPoint;
        }

        public override GA_Types.FloatEndingKind GetLeftFloatKind()
        {
            return GA_Types.FloatEndingKind.Ending_LeftLoopBase;
        }

        public override GA_Types.FloatEndingKind GetRightFloatKind()
        {
            return GA_Types.FloatEndingKind.Ending_RightLoopBase;
        }

        /// <summary>
        /// Without BasePoint, X = KnitCol - Racking.Amount, plus 0.5 for a LinkeMasche with normal
        /// racking on a right-right row. For example, KnitCol 10 and Amount 2 give X = 8, or 8.5 in
        /// that case.
        /// </summary>
        public FloatVector2d BaseCoordinates()
        {
            if (null != BasePoint)
            {
                return BasePoint.NewPos;
            }
            else
            {
                if(Racking.Kind == GA_Types.RackingKind.RC_Normal && Typ == KnittingElementType.LinkeMasche && 
                    0 != (Flags & KEFalgs.KE_Flag_IsOnRightRightRow))
                {
                    return new FloatVector2d(KnitCol - Racking.Amount + 0.5f, BaseY);
                }
                else
                {
                    return new FloatVector2d(KnitCol - Racking.Amount, BaseY);
                }
            }
        }

        /// <summary>
        /// Without BasePoint, each call builds a new, unregistered point at (KnitCol, BaseY).
        /// </summary>
        public override GA_GridPoint GetFloatLineEndpoint()
        {
            if (null != BasePoint)
            {
                return BasePoint;
            }
            else
            {
                return new GA_GridPoint(null, KnitCol, BaseY, KnitRow, KnitCol);  // sadly, lines are directed from P1 to P2.
            }
        }

        public override string ToString()
        {
            return base.ToString();
        }
        

        public void GetBaseControlPoints(out FloatVector2d leftControlPoint, out FloatVector2d rightControlPoint)
        {
            leftControlPoint = this.leftBaseControlPoint;
            rightControlPoint = this.rightBaseControlPoint;
        }

        /// <summary>
        /// Takes the direction from base to head, normalised unless its length is 0.001 or less,
        /// and its left normal. It blends each side's normal with the unit direction toward that
        /// neighbour's endpoint, which is read from the neighbour's Pos rather than NewPos. Without
        /// a neighbour, the side falls back to its own normal.
        /// </summary>
        public void CalculateBaseControlPoints(float w)
        {
            var basePos = BaseCoordinates();
            FloatVector2d bhDelta = HeadCoordinates() - basePos;
            float bhDeltaLength = bhDelta.Length();
            if (0.001 < bhDeltaLength)
                bhDelta = bhDelta / bhDeltaLength;
            FloatVector2d normal = bhDelta.LeftNormal();
            FloatVector2d inverseNormal = -normal;

            FloatVector2d leftBaseNeighborNormal = normal;
            if (null != this.LeftNeighbor)
            {
                leftBaseNeighborNormal = this.LeftNeighbor.GetFloatLineEndpoint().Pos - basePos;
                float length = leftBaseNeighborNormal.Length();
                if (0.0001 < length)
                {
                    leftBaseNeighborNormal = leftBaseNeighborNormal / length;
                }
                else
                {
                    leftBaseNeighborNormal = normal;
                }
            }

            FloatVector2d rightBaseNeighborNormal = inverseNormal;
            if (null != this.RightNeighbor)
            {
               rightBaseNeighborNormal = this.RightNeighbor.GetFloatLineEndpoint().Pos - basePos;
                float length = rightBaseNeighborNormal.Length();
                if (0.0001 < length)
                {
                    rightBaseNeighborNormal = rightBaseNeighborNormal / length;
                }
                else
                {
                    rightBaseNeighborNormal = -inverseNormal;
                }
            }

            float actualW = w;
            // Multigauge loops double the width; for example, w = 0.5 becomes actualW = 1.0.
            if ((0 != (this.Flags & KEFalgs.KE_Flag_IsMultigauge)))	// for multigauge loops
            {
                actualW = w * 2.0f;

            }
            else
            {
                actualW = w;
            }

            // A 70/30 blend that is not renormalised, so a control point can lie closer than
            // actualW to the base when the two directions diverge.
            this.leftBaseControlPoint = basePos + actualW * (0.7f * normal + 0.3f * leftBaseNeighborNormal);
            this.rightBaseControlPoint = basePos + actualW * (0.7f * inverseNormal + 0.3f * rightBaseNeighborNormal);

        }
    }
}
