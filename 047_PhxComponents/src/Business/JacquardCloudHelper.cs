/*
 * Splits a grid of jacquard keys, one row per filtered row and one cell per needle, into clouds:
 * 4-connected regions of cells that share the same nonzero key. The constructor copies each row's
 * unflagged keys into jacquardSource and allocates doneMatrix. GetAllJacquardClouds then
 * repeatedly asks GetNextStartPosition for the next unassigned cell and flood-fills from it,
 * recording each cloud. GetHitJacquardClouds and GetCombinedHitJacquardClouds read the clouds
 * stored by the last GetAllJacquardClouds call, so that call must come first.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Phx.Components.Business
{
    public class JacquardCloudHelper
    {
        readonly IStateDataBase state;
        /// <summary>
        /// Results of the last GetAllJacquardClouds call: each entry holds the cloud's key, its
        /// start cell, a rows-by-needles bit matrix with the cloud's cells set, and the list of
        /// those cells.
        /// </summary>
        readonly List<(Key16 JacKey, Position<int> idxPos, BitArray[] cloudMatrix, List<Position<int>> cloudList)> jacquardClouds = new List<(Key16 JacKey, Position<int> idxPos, BitArray[] cloudMatrix, List<Position<int>> cloudList)>();

        /// <summary>
        /// Marks every cell already taken by any cloud. Both the fills and the start search skip
        /// marked cells, so no cell joins two clouds.
        /// </summary>
        readonly BitArray[] doneMatrix;
        readonly Key16[][] jacquardSource;

        /// <summary>
        /// State of the cloud being filled right now. GetAllJacquardClouds sets it up and the flood
        /// fill methods read and extend it.
        /// </summary>
        List<Position<int>> currentCloudList;
        Key16 currentSearchJacKey;
        Position<int> startPosition;
        BitArray[] currentCloudMatrix;

        /// <summary>
        /// Row count and needle count come from the first row's state, and rows are indexed up to
        /// state.NrOfRows, so filteredRows needs at least that many entries. With an empty array,
        /// every field stays null.
        /// </summary>
        public JacquardCloudHelper(IRowData[] filteredRows)
        {
            if (filteredRows.Any())
            {
                state = filteredRows[0].State;

                jacquardSource = new Key16[state.NrOfRows][];
                doneMatrix = new BitArray[state.NrOfRows];

                for (int r = 0; r < state.NrOfRows; r++)
                {
                    jacquardSource[r] = filteredRows[r].GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetUnflaggedData();
                    doneMatrix[r] = new BitArray(state.NrOfNeedles);
                }
            }
        }

        public List<(Key16 JacKey, Position<int> idxPos, BitArray[] cloudMatrix, List<Position<int>> cloudList)> GetAllJacquardClouds()
        {
            jacquardClouds.Clear();
            // The scan resumes from startPosition, so it has to be reset before the first search.
            startPosition = Position<int>.Empty;
            while(GetNextStartPosition())
            {
                // The start cell's key becomes the key that the fill matches against.
                currentSearchJacKey = jacquardSource[startPosition.Y][startPosition.X];

                currentCloudList = new List<Position<int>>();
                currentCloudMatrix = new BitArray[state.NrOfRows];
                for (int r = 0; r < state.NrOfRows; r++)
                {
                    currentCloudMatrix[r] = new BitArray(state.NrOfNeedles);
                }

                // Every cell the fill reaches is marked in doneMatrix, so the next
                // GetNextStartPosition call moves past this whole cloud.
                FloodFill4Iterative(startPosition);
                (Key16 JacKey, Position<int> idxPos, BitArray[] cloudMatrix, List<Position<int>> cloudList) cloudData = (currentSearchJacKey, startPosition, currentCloudMatrix, currentCloudList);
                jacquardClouds.Add(cloudData);
            }

            return jacquardClouds;
        }

        /// <summary>
        /// Returns the stored clouds that have at least one cell also set in hitPoints, in stored
        /// order.
        /// </summary>
        public List<(Key16 JacKey, Position<int> idxPos, BitArray[] cloudMatrix, List<Position<int>> cloudList)> GetHitJacquardClouds(BitArray[] hitPoints)
        {
            List<(Key16 JacKey, Position<int> idxPos, BitArray[] cloudMatrix, List<Position<int>> cloudList)> retVal = new List<(Key16 JacKey, Position<int> idxPos, BitArray[] cloudMatrix, List<Position<int>> cloudList)>();

            foreach (var cloudData in jacquardClouds)
            {
                bool hitJacCloud = false;
                var cloudMatrix = cloudData.cloudMatrix;
                // The hitJacCloud condition and the break stop both loops at the first shared
                // cell, so a cloud is added once even if it shares many cells with hitPoints.
                for (int r = 0; r < hitPoints.Length && !hitJacCloud; r++)
                {
                    for (int n = 0; n < hitPoints[r].Length; n++)
                    {
                        //Positions auf Cloud Position und zum Teil auf Highlight after Filtering treffen.
                        if (hitPoints[r][n] && cloudMatrix[r][n])
                        {
                            retVal.Add(cloudData);
                            hitJacCloud = true;
                            break;
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns one entry per key found among the hit clouds, with the matrices of all hit
        /// clouds of that key merged into one. Pass hitJacquardClouds to skip recomputing the hit
        /// list.
        /// </summary>
        public List<(Key16 JacKey, BitArray[] cloudMatrix)> GetCombinedHitJacquardClouds(BitArray[] hitPoints, List<(Key16 JacKey, Position<int> idxPos, BitArray[] cloudMatrix, List<Position<int>> cloudList)> hitJacquardClouds = null)
        {
            if (hitJacquardClouds == null)
            {
                hitJacquardClouds = GetHitJacquardClouds(hitPoints);
            }
            List<(Key16 JacKey, BitArray[] cloudMatrix)> retVal =new List<(Key16 JacKey, BitArray[] cloudMatrix)>();

            if(hitJacquardClouds.Any())
            {
                foreach (var cloudGroup in hitJacquardClouds.GroupBy(a => a.JacKey))
                {
                    // The row count is taken from the first hit cloud, because all cloud matrices
                    // share the grid size.
                    BitArray[] currentCloudMatrix = new BitArray[hitJacquardClouds[0].cloudMatrix.Length];

                    var currentJacKey = cloudGroup.Key;
                    var allCurrentGroupCloudMatrices = cloudGroup.Select(a => a.cloudMatrix).ToArray();
                    
                    // matIdxR walks the clouds of the group and matIdxN walks the rows. Each row
                    // of each cloud is ORed into the combined row. For example, one cloud at row
                    // 0, needles 1–2, and another at row 3, needle 7, give a single matrix with
                    // all three bits set.
                    for (int matIdxR = 0; matIdxR < allCurrentGroupCloudMatrices.Length; matIdxR++)
                    {
                        for (int matIdxN = 0; matIdxN < allCurrentGroupCloudMatrices[0].Length; matIdxN++)
                        {
                            if (currentCloudMatrix[matIdxN] == null)
                            {
                                currentCloudMatrix[matIdxN] = new BitArray(allCurrentGroupCloudMatrices[0][0].Length);
                            }
                            currentCloudMatrix[matIdxN].Or(allCurrentGroupCloudMatrices[matIdxR][matIdxN]);
                        }
                    }
                    retVal.Add((currentJacKey, currentCloudMatrix));
                }
            }

            return retVal;
        }

        /// <summary>
        /// Recursive form of the 4-neighbour fill. It marks a matching cell and then recurses
        /// right, left, up and down, with bounds taken from jacquardSource.
        /// </summary>
        void FloodFill4Recursive(Position<int> position)
        {
            if (jacquardSource.Length <= position.Y || position.Y < 0)
                return;
            if (jacquardSource[0].Length <= position.X || position.X < 0)
                return;

            if (jacquardSource[position.Y][position.X].Key == currentSearchJacKey.Key && !doneMatrix[position.Y][position.X])
            {
                currentCloudList.Add(position);
                currentCloudMatrix[position.Y][position.X] = true;
                doneMatrix[position.Y][position.X] = true;

                FloodFill4Recursive(new Position<int>(position.X + 1, position.Y));
                FloodFill4Recursive(new Position<int>(position.X - 1, position.Y));
                FloodFill4Recursive(new Position<int>(position.X, position.Y + 1));
                FloodFill4Recursive(new Position<int>(position.X, position.Y - 1));
            }
        }
        /// <summary>
        /// Stack-based 4-neighbour fill that reaches the same cells as the recursive form without
        /// deep call chains.
        /// </summary>
        void FloodFill4Iterative(Position<int> position)
        {
            // A cell qualifies only if it lies inside the grid, has the key being searched and is
            // not yet marked done.
            bool CheckPosition(int x, int y)
            {
                if (y < 0 || y >= doneMatrix.Length)
                    return false;
                if (x < 0 || x >= doneMatrix[y].Length)
                    return false;

                return jacquardSource[y][x].Key == currentSearchJacKey.Key && !doneMatrix[y][x];
            }

            Stack<Position<int>> positionStack = new Stack<Position<int>>();
            positionStack.Clear();
            if (CheckPosition(position.X, position.Y))
                positionStack.Push(position);

            while (positionStack.Count > 0)
            {
                var currentPosition = positionStack.Pop();
                // Cells are marked when they are popped, not when they are pushed.
                currentCloudList.Add(currentPosition);
                currentCloudMatrix[currentPosition.Y][currentPosition.X] = true;
                doneMatrix[currentPosition.Y][currentPosition.X] = true;

                if (CheckPosition(currentPosition.X + 1, currentPosition.Y))
                    positionStack.Push(new Position<int>(currentPosition.X + 1, currentPosition.Y));

                if (CheckPosition(currentPosition.X - 1, currentPosition.Y))
                    positionStack.Push(new Position<int>(currentPosition.X - 1, currentPosition.Y));

                if (CheckPosition(currentPosition.X, currentPosition.Y + 1))
                    positionStack.Push(new Position<int>(currentPosition.X, currentPosition.Y + 1));

                if (CheckPosition(currentPosition.X, currentPosition.Y - 1))
                    positionStack.Push(new Position<int>(currentPosition.X, currentPosition.Y - 1));
            }
        }

        /// <summary>
        /// Renders a matrix for debugging. Each row gets its index, padded to three characters,
        /// followed by runs of 'X' for set bits and '.' for clear bits. For example, row 2 with
        /// bits 1,1,0 becomes "  2:XX.".
        /// </summary>
        static string GetMatrixDebugString(BitArray[] cloudMatrix)
        {
            StringBuilder retVal = new StringBuilder();
            // Rows are printed from the highest index down, so row 0 is the last line.
            for (int r = cloudMatrix.Length - 1; r >= 0; r--)
            {
                var matrixLine = new StringBuilder($"{r,3}:");
                int sameCounter = 0;
                bool valueOfBlock = cloudMatrix[r][0];
                for (int n = 0; n < cloudMatrix[r].Length; n++)
                {
                    bool value = cloudMatrix[r][n];
                    if (valueOfBlock == value)
                    {
                        sameCounter++;
                    }
                    else
                    {
                        // A change of value writes out the finished run and starts a new run of
                        // length 1.
                        matrixLine.Append(valueOfBlock ? 'X' : '.', sameCounter);
                        valueOfBlock = cloudMatrix[r][n];
                        sameCounter = 1;
                    }
                }
                // The last run of the row is written here, because the loop only writes a run when
                // the value changes.
                matrixLine.Append(valueOfBlock ? 'X' : '.', sameCounter);
                retVal.AppendLine(matrixLine.ToString());
            }

            return retVal.ToString();
        }

        /// <summary>
        /// Searches row by row, starting at startPosition itself, for the first cell that is
        /// neither done nor key 0. If it finds one, it moves startPosition there and returns true;
        /// if not, it leaves startPosition unchanged and returns false.
        /// </summary>
        bool GetNextStartPosition()
        {
            int i = startPosition.X;
            for (int r = startPosition.Y; r < doneMatrix.Length; r++)
            {
                for (int n = i; n < doneMatrix[r].Length; n++)
                {
                    // Key 0 cells never start a cloud.
                    if (!(doneMatrix[r][n] || jacquardSource[r][n].Key == 0))
                    {
                        startPosition.X = n;
                        startPosition.Y = r;
                        return true;
                    }
                }
                // Only the first row searched starts at the saved column; every later row starts
                // at needle 0.
                i = 0;
            }
            return false;
        }
    }
}
