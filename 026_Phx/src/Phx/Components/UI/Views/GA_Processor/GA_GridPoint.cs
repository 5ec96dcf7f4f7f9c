/*
 * Represents a grid point with an original position (Pos) and a target position (NewPos), together
 * with the lines attached to it, flags and a needle-bed layer. The constructor puts both positions
 * at the given coordinates, numbers the point through its grid when a grid is given, and stores
 * the knit row and column shifted by one. The bounding rectangle spans from Pos to NewPos, so it
 * covers the point's whole movement.
 */
using Phx.Infrastructure.Graphics;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Phx.Components.UI.Views.GA_Processor
{
    public class GA_GridPoint : IGA_SurroundingRectangleAccessor {
        /// <summary>
        /// Bit flags; None (0) means no bit is set.
        /// </summary>
        [FlagsAttribute]
        public enum GridPointFlags : int
        {
            None        = 0x00,
            Moveing     = 0x01,
            XFixed      = 0x02,
            YFixed      = 0x04,
            IsAuxToPoint = 0x08,

        }

        /// <summary>
        /// FrontBed is 1, Track1 through Track8 are 2 to 9, and RearBed is 10.
        /// </summary>
        public enum GridPointLayer : int
        {
            Unkonwn = 0,
            FrontBed = 1,   // ==> Layer Der Vorderen Nadeln
            Track1 = 2,
            Track2 = 3,
            Track3 = 4,
            Track4 = 5,
            Track5 = 6,
            Track6 = 7,
            Track7 = 8,
            Track8 = 9,
            RearBed = 10,

        }

        /// <summary>
        /// Track numbers 1 to 8 map to Track1..Track8. Zero, negative numbers and anything above 8
        /// give Unkonwn, so this never returns FrontBed or RearBed. For example, track 3 gives
        /// Track3, which has the value 4.
        /// </summary>
        static public GridPointLayer Track2Layer(int track)
        {
            switch (track)
            {
                case 0: return GridPointLayer.Unkonwn;
                case 1: return GridPointLayer.Track1;
                case 2: return GridPointLayer.Track2;
                case 3: return GridPointLayer.Track3;
                case 4: return GridPointLayer.Track4;
                case 5: return GridPointLayer.Track5;
                case 6: return GridPointLayer.Track6;
                case 7: return GridPointLayer.Track7;
                case 8: return GridPointLayer.Track8;
                default: return GridPointLayer.Unkonwn;
            }
        }

        public FloatVector2d Pos;
        public FloatVector2d NewPos;
        /// <summary>
        /// The constructor does not set OldPos.
        /// </summary>
        public FloatVector2d OldPos;
        /// <summary>
        /// AddLine inserts at the front, so the most recently added line comes first.
        /// </summary>
        public LinkedList<GA_GridLine> Lines;
        public GridPointFlags Flags;
        public GridPointLayer Layer;  // nur gültig bei Punkten auf der Nadelbarre (siehe SolveConflicts)
        public GA_GridPoint Next;      // used when finding equal points (see GA_OrderGrid::FindEqualIntersections())
        /// <summary>
        /// Without a grid this is UInt32.MaxValue, which marks the point as unregistered.
        /// </summary>
        public uint Index;
        public float FX, FY;  // Lage der Front-Nadel, falls dieser Punkt auf einer Nadelbarre liegt --> Überprüfung im Shrinking Algorithmus
        public float TX, TY;  // Lage der Rear-Nadel, falls dieser Punkt auf der Nadelbarre liegt
        public int TagNumber;
        public GA_GridPoint NextWithSameTag;
        public GA_Maschenstäbchen Stäbchen;
        /// <summary>
        /// Stored one higher than the constructor arguments.
        /// </summary>
        protected int knitRow, knitCol;

        /// <summary>
        /// With a grid, the point takes grid.PointIndex, increments it and appends itself to
        /// PointsByIndex. Pos and NewPos both start at (x, y).
        /// </summary>
        public GA_GridPoint(GA_OrderGrid grid, float x, float y, int knitRow, int knitCol)
        {
            Pos.X = x;
            Pos.Y = y;
            Lines = new LinkedList<GA_GridLine>();
            Flags = GridPointFlags.None;
            NewPos.X = x;
            NewPos.Y = y;
            Layer = GridPointLayer.Unkonwn;
            if (grid != null)
            {
                Index = grid.PointIndex++;
                grid.PointsByIndex.Add(this);
            }
            else
            {
                Index = UInt32.MaxValue;
            }

            // Die Methode AddFlotttungsKnittingElementFloat läuft mit KnitCols bei 0 und KnitRows bei -1.
            // In Step2, oben, setzt die while-Schleife KnitRow auf mindestens 0.
            this.knitRow = knitRow + 1;
            // For example, knitRow -1 and knitCol 0 are stored as 0 and 1.
            this.knitCol = knitCol + 1;
        }


        /// <summary>
        /// There is no duplicate check; adding the same line twice lists it twice.
        /// </summary>
        public void AddLine(GA_GridLine line)
        {
            Lines.AddFirst(line);
        }

        /// <summary>
        /// Removes only the first occurrence of line and does nothing if line is absent.
        /// </summary>
        public void RemoveLine(GA_GridLine line)
        {
            Lines.Remove(line);
        }

        public override string ToString()
        {
            return "(" + Pos.X.ToString() + "," + Pos.Y.ToString() +
                ") -> (" + NewPos.X.ToString() + "," + NewPos.Y.ToString() +
                ")  (" + Flags.ToString() + ")";
        }

        public string ToShortString()
        {
            // Shows only NewPos, unlike ToString, which shows both positions.
            return "(" + NewPos.X.ToString() + "," + NewPos.Y.ToString() + ")";
        }

        /// <summary>
        /// The rectangle spans Pos to NewPos and has zero size if the point has not moved. For
        /// example, Pos(2,5) and NewPos(1,7) give RectangleF(1, 5, 1, 2).
        /// </summary>
        public RectangleF GetSurroundingRectangle()
        {
            float l, w;
            if (Pos.X < NewPos.X)
            {
                l = Pos.X;
                w = NewPos.X - Pos.X;
            }
            else
            {
                l = NewPos.X;
                w = Pos.X - NewPos.X;
            }
            float b, h;
            if (Pos.Y < NewPos.Y)
            {
                b = Pos.Y;
                h = NewPos.Y - Pos.Y;
            }
            else
            {
                b = NewPos.Y;
                h = Pos.Y - NewPos.Y;
            }
            return new RectangleF(l, b, w, h);
        }

    }
}
