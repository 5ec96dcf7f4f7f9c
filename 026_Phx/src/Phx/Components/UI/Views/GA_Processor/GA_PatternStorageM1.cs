/*
 * Reads a pattern from a binary file or stream into the base storage's fields, in the fixed order
 * header, sizes, one block per row, then the fdf table. The header version decides whether
 * distances are stored in the data or set to defaults. Counts are checked against the bytes left
 * before arrays are sized from them. Every section method shown returns true, so bad data shows up
 * as an exception from the reader or from CheckCount rather than as a false result.
 */
using System.Linq;
using System.IO;
using Dalranix.Cps.System;
using Dalranix.Direct3D;
using Dalranix.TranslationMemory;
using RowInfo = Phx.Components.UI.Views.GA_Processor.GA_Types.RowInfo;
using NeedleAction = Phx.Components.UI.Views.GA_Processor.GA_Types.NeedleAction;
using RackingDifferenz = Phx.Components.UI.Views.GA_Processor.GA_Types.RackingDifferenz;
using FdfInfo = Phx.Components.UI.Views.GA_Processor.GA_Types.FdfInfo;
using FdfMovement = Phx.Components.UI.Views.GA_Processor.GA_Types.FdfMovement;
using CarriageDirection = Phx.Components.UI.Views.GA_Processor.GA_Types.CarriageDirection;

namespace Phx.Components.UI.Views.GA_Processor
{
    // read the effect's pattern from cop hardware file:
    public class GA_PatternStorageM1 : GA_PatternStorage
    {
        protected int magic;
        /// <summary>
        /// Header version. ReadSizes depends on it, so ReadHeader must run first.
        /// </summary>
        protected int version;

        // read pattern from file
        public bool ReadFile(string name)
        {
            // FileMode.Open throws if the file does not exist; no monitor is passed, so no
            // progress is reported.
            FileStream fStream = new FileStream(name, FileMode.Open);

            return ReadStream(fStream, null);
        }

        // read pattern from stream:
        public bool ReadStream(Stream fStream, GA_ProgressMonitor monitor)
        {
            BinaryReader input = new BinaryReader(fStream);
            bool ok = true;

            // 1. header
            ok &= ReadHeader(input);

            // 2. sizes
            ok &= ReadSizes(input);

            // 7. per row infos
            if (monitor != null)
                monitor.MaxRows = numRows;
            // Rows must be read one after another, because each row block's length depends on
            // numBeds, numCols and that row's own fdf movement count.
            rowInfos = new RowInfo[numRows];
            for (int i = 0; i < numRows; i++)
            {
                if (monitor != null)
                    monitor.ProcessingRow = i;
                ok &= ReadRow(input, out rowInfos[i], i);
            }

            // 8. global infos
            ok &= ReadGlobalInfos(input);

            // Closing the BinaryReader also closes the stream it wraps.
            input.Close();

            return ok;
        }

        // 1. header
        protected bool ReadHeader(BinaryReader input)
        {
            magic = input.ReadInt32();
            version = input.ReadInt32();

            return true;
        }

        // 2. sizes
        protected bool ReadSizes(BinaryReader input)
        {
            numRows = input.ReadInt32();
            numCols = input.ReadInt32();
            numBeds = input.ReadInt32();
            // Version 3 or later stores both distances as floats. Older data gets 8 for the needle
            // distance and twice that, 16, for the bed distance.
            if (version >= 3)
            {
                needleDist = input.ReadSingle();
                bedDist = input.ReadSingle();
            }
            else
            {
                needleDist = 8f;
                bedDist = 2f * needleDist;
            }

            // every row holds 5 racking entries, 4 bytes per bed and column, the fdf movement count and the direction
            CheckCount(input, numBeds, 0);
            // A column takes 4 bytes per bed, and a row takes 48 + 4*beds*cols bytes (40 for
            // racking, 4 each for the movement count and the direction). For example, 2 beds and
            // 100 columns make 848 bytes per row, so numRows may be at most the bytes left divided
            // by 848. The bed count is checked only for being negative.
            CheckCount(input, numCols, 4L * numBeds);
            CheckCount(input, numRows, 48L + 4L * numBeds * numCols);
            return true;
        }

        // make sure a count read from the stream is not negative and fits into the remaining data
        private static void CheckCount(BinaryReader input, long count, long bytesPerItem)
        {
            if (count < 0)
                throw new InvalidDataException();
            Stream stream = input.BaseStream;
            // The length check needs a seekable stream and a non-zero item size; otherwise only
            // the sign is checked. Dividing the bytes left, instead of multiplying the count,
            // keeps the comparison from overflowing.
            if (stream.CanSeek && bytesPerItem > 0 && count > (stream.Length - stream.Position) / bytesPerItem)
                throw new InvalidDataException();
        }

        // 8. global infos
        protected bool ReadGlobalInfos(BinaryReader input)
        {
            // read all fdf things
            numFdfs = input.ReadInt32();
            // Each fdf entry is three ints, 12 bytes: position, schiene value, and a third value
            // that is read and dropped.
            CheckCount(input, numFdfs, 12);
            fdfInfos = new FdfInfo[numFdfs];
            for (int i = 0; i < numFdfs; i++)
            {
                int pos = input.ReadInt32();
                int schiene = input.ReadInt32();
                // The single position value is passed for every position argument of FdfInfo.
                fdfInfos[i] = new FdfInfo(pos, pos, pos, schiene, pos, false);
                input.ReadInt32();
            }

            return true;
        }

        // 9. per row information
        protected bool ReadRow(BinaryReader input, out RowInfo row, int rowNumber)
        {
            int x;

            // initialize row
            row.NAs = new NeedleAction[numBeds][];
            // All per-bed arrays are indexed [bed][column], and every column's visual row is set
            // to this row's own number.
            row.MLs = new ushort[numBeds][];
            row.RackDiff = new RackingDifferenz[5];   // mehr als 5 gibt es zur Zeit (1.11.2006) nicht ...
            row.FDFIndexes = new ushort[numBeds][];
            row.DesignColors = new ushort[numBeds][];
            row.VisualRow = new ushort[numCols];
            row.IsMg = new bool[numCols];
            row.Contains4Bed = false;

            // set all visual row numbers to the (easier to reuse) row number
            for (int col = 0; col < numCols; col++)
                row.VisualRow[col] = (ushort)rowNumber;

            // read racking difference
            for (int i = 0; i < 5; i++)
            {
                // Five racking entries of two ints each, amount then kind, make 40 bytes. After
                // reading, entries 1 to 4 get kind RC_Umhaengen whatever the data holds, and only
                // the first keeps its stored kind.
                row.RackDiff[i].Amount = input.ReadInt32();
                row.RackDiff[i].Kind = (Phx.Components.UI.Views.GA_Processor.GA_Types.RackingKind)input.ReadInt32();
            }

            // make Umhaengen for all but first
            for (int i = 1; i < 5; i++)
                if (row.RackDiff[i].Kind != Phx.Components.UI.Views.GA_Processor.GA_Types.RackingKind.RC_Umhaengen)
                    row.RackDiff[i].Kind = Phx.Components.UI.Views.GA_Processor.GA_Types.RackingKind.RC_Umhaengen;

            // read per bed ML, NA and FDFIndex values / texts

            // loop through beds:
            for (int bed = 0; bed < numBeds; bed++)
            {
                // read one buffer per loop
                row.NAs[bed] = new NeedleAction[numCols];
                row.MLs[bed] = new ushort[numCols];


                row.FDFIndexes[bed] = new ushort[numCols];
                row.DesignColors[bed] = new ushort[numCols];
                // Per bed, the layout is numCols action bytes, then numCols UInt16 values, then
                // numCols bytes, which comes to 4 bytes per column.
                byte[] tNAs = input.ReadBytes(numCols);
                for (int i = 0; i < numCols; i++)
                {
                    row.NAs[bed][i] = (NeedleAction)tNAs[i];
                    row.MLs[bed][i] = input.ReadUInt16();
                }

                byte[] mgs = input.ReadBytes(numCols);

                for (int i = 0; i < numCols; i++)
                {
                    row.FDFIndexes[bed][i] = mgs[i];
                    row.DesignColors[bed][i] = mgs[i];   // since pattern is colored per Schiene, use same value ...
                }

            }

            // read vfd row info (more infos on top of above ...):
            row.NumFdfMovements = input.ReadInt32();
            // Each movement is six ints, 24 bytes: fdf index, from column, to column, left
            // overtravel, right overtravel and action.
            CheckCount(input, row.NumFdfMovements, 24);
            row.FdfMovement = new FdfMovement[row.NumFdfMovements];
            for (int i = 0; i < row.NumFdfMovements; i++)
            {
                row.FdfMovement[i].FdfIndex = input.ReadInt32();
                row.FdfMovement[i].FromCol = input.ReadInt32();
                row.FdfMovement[i].ToCol = input.ReadInt32();
                row.FdfMovement[i].LinkerÜberFahrweg = input.ReadInt32();
                row.FdfMovement[i].RechterÜberFahrweg = input.ReadInt32();
                row.FdfMovement[i].FdfAction = input.ReadInt32();
                // An action of 65535 is stored as 0. Positive overtravel values widen the column
                // range: FromCol 10 with left 3 becomes 7, and ToCol 20 with right 2 becomes 22;
                // zero or negative values leave the range unchanged.
                if (row.FdfMovement[i].FdfAction == 65535)
                    row.FdfMovement[i].FdfAction = 0;

                // apply überFah rwege
                if (row.FdfMovement[i].LinkerÜberFahrweg > 0)
                    row.FdfMovement[i].FromCol -= row.FdfMovement[i].LinkerÜberFahrweg;
                if (row.FdfMovement[i].RechterÜberFahrweg > 0)
                    row.FdfMovement[i].ToCol += row.FdfMovement[i].RechterÜberFahrweg;
            }

            x = input.ReadInt32();
            if (x == 0)
                row.CD = CarriageDirection.CD_ToTheLeft;
            else if (x == 1)
                row.CD = CarriageDirection.CD_ToTheRight;
            else
            {
                // A direction value other than 0 or 1 falls back on row parity: even rows go left
                // and odd rows go right, so row 4 with value 2 goes left.
                if (rowNumber % 2 == 0)
                    row.CD = CarriageDirection.CD_ToTheLeft;
                else
                    row.CD = CarriageDirection.CD_ToTheRight;
            }

            return true;
        }
    }

}
