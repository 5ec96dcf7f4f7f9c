/*
 * Enumerates every assignment of colour, carriage direction and connection role to the knit rows
 * that satisfies a per-colour transition table, then turns the solutions into row-to-row links.
 * Each colour's state takes two bits of a state code, and CalculateStateTable numbers all valid
 * codes. CalculateAllSolutions fixes the order of work: the state table, then a forward pass that
 * records reachable state sets per knit row. A backward recursion follows that keeps only choices
 * starting and ending in state 0, run once per direction array, and CalculateLinkInfos comes last.
 * The recursion reads directionsOfLastPass and fixedColorsOfLastPass set by the forward pass, so
 * each backward run must follow its own forward run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic
{
    #region ConnectionModuleData
    public partial class ConnectionModuleData
    {


        #region Members

        /// <summary>
        /// Indexed by 4 * colour state, plus 2 for a connection row, plus 1 for one direction. A
        /// negative entry rejects the move; any other entry is the colour's next state. The twelve
        /// entries cover colour states 0 to 2.
        /// </summary>
        readonly int[] transitionTable = new int[] { -1, -1, 1, 2, -1, 2, -1, 0, 1, -1, 0, -1 };

        /// <summary>
        /// Set to 3 to the power numColors, one state per combination of the colours' three-valued
        /// states.
        /// </summary>
        int maxNumStates;
        int[] stateTable; // mapping from state number to state code
        int[] inverseStateTable; // mapping from state code to state number
        int[] reachableStatesOfRow; // Bitvector with bit for each colors combination.
        CarriageDirectionForExpand[] directionsOfLastPass; // Directions used by the last forward pass.
        bool fixedColorsOfLastPass; // Whether the last forward pass used the fixed colours.

        internal LinkedList<SolutionRowInfo[]> AllSolutions; // Combinations that fullfill all rules.


        /// <summary>
        /// Per module row, the link taken when the row runs to the left or to the right. Only rows
        /// that appear in some solution get an entry.
        /// </summary>
        internal LinkInfo[] leftLinks;
        internal LinkInfo[] rightLinks;

        #endregion Members

        #region Methods

        /// <summary>
        /// Gives each colour a base-3 digit and packs the digits two bits each. With numColors 2,
        /// state 5 has digits 2 and 1, packed as 2 * 4 + 1 = 9, so stateTable[5] is 9 and
        /// inverseStateTable[9] is 5. Codes holding a field value of 3 are never produced and stay
        /// -1 in the inverse table.
        /// </summary>
        public void CalculateStateTable()
        {
            maxNumStates = (int)Math.Pow(3, numColors);
            stateTable = new int[maxNumStates];
            inverseStateTable = new int[1 << (numColors * 2)];
            for (int state = 0; state < maxNumStates; state++)
            {
                int[] colorIndices = new int[numColors];
                int temp = state;
                for (int i = 0; i < numColors; i++)
                {
                    colorIndices[i] = temp % 3;
                    temp = temp / 3;
                }
                stateTable[state] = 0;
                for (int i = 0; i < numColors; i++)
                {
                    stateTable[state] <<= 2;
                    stateTable[state] |= colorIndices[i];
                }
            }
            for (int i = 0; i < inverseStateTable.Length; i++)
            {
                inverseStateTable[i] = -1;
            }
            for (int state = 0; state < maxNumStates; state++)
            {
                inverseStateTable[stateTable[state]] = state;
            }
        }

        /// <summary>
        /// Solutions from both direction arrays are added to the same list. Without
        /// carriageDirections1, carriageDirectionsForExpand is used alone. Each backward run starts
        /// at the last knit row in state index 0.
        /// </summary>
        public void CalculateAllSolutions()
        {
            CalculateStateTable();
            AllSolutions = new LinkedList<SolutionRowInfo[]>();
            Stack<SolutionRowInfo> tempSolution = new Stack<SolutionRowInfo>();
            if (carriageDirections1 == null)
            {
                CalculateReaechableStates(0);
                CalculateAllResolutions(numKnitRows - 1, 0, tempSolution);
            }
            else
            {
                CalculateReaechableStates(1);
                CalculateAllResolutions(numKnitRows - 1, 0, tempSolution);
                CalculateReaechableStates(2);
                CalculateAllResolutions(numKnitRows - 1, 0, tempSolution);

            }
            CalculateLinkInfos();
        }

        /// <summary>
        /// Returns the first symbol of the row at the given needle, or null when the row is beyond
        /// the array, has no symbols, or has none at that needle.
        /// </summary>
        internal ConnectionSymbolInfo ConnectionSymbolOfPosition(int moduleRow, int colume)
        {
            if (moduleRow >= symbolsOfRow.Length)
            {
                return null;
            }
            var symbols = this.symbolsOfRow[moduleRow];
            if (symbols == null)
            {
                return null;
            }
            foreach (var symbolInfo in symbols)
            {
                if (symbolInfo.ColumeIndex == colume)
                {
                    return symbolInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// Walks from the last knit row back to row 0, trying each direction, role and colour the
        /// matching forward pass allowed. From the current state it applies the transition with the
        /// direction bit inverted. It recurses only if the resulting state was reachable before
        /// that row, so every path ends in a complete solution. Stack.ToArray lists the last push
        /// first, which is knit row 0, so solution[k] belongs to knit row k.
        /// </summary>
        void CalculateAllResolutions(int rKnit, int stateIndex, Stack<SolutionRowInfo> tempSolution)
        {
            bool[] b = { false, true };
            CarriageDirectionForExpand[] carriageDirectionsForExpand = directionsOfLastPass;

            if (rKnit < 0)
            {
                AllSolutions.AddLast(tempSolution.ToArray());
                return;
            }

            int rDesign = designRowPerKnitRow[rKnit];

            for (int leftIndex = 0; leftIndex < b.Length; leftIndex++)
            {
                bool left = b[leftIndex];
                if (carriageDirectionsForExpand[rDesign] == CarriageDirectionForExpand.unknown ||
                    left == (carriageDirectionsForExpand[rDesign] == CarriageDirectionForExpand.toTheLeft))
                {
                    for (int inOutIndex = 0; inOutIndex < b.Length; inOutIndex++)
                    {
                        bool inout = b[inOutIndex];
                        // Connection rows are taken only with inout set, and other rows only with
                        // it clear.
                        bool inOutConnectionsDefined = incomingConnectionColor[rDesign] != 0 || outgoingConnectionColor[rDesign] != 0;
                        if (inout == inOutConnectionsDefined)
                        {
                            for (int color = 0; color < numColors; color++)
                            {
                                // Uses the same colour filter as the forward pass it follows. That
                                // is the fixed colorToUse when that pass used it; otherwise the
                                // row's connection colours, or any colour on a row without
                                // connections.
                                if (fixedColorsOfLastPass ? (colorToUse[rDesign] == 0 || colorToUse[rDesign] == color + 1) :
                                    (!inOutConnectionsDefined || color == incomingConnectionColor[rDesign] - 1 ||
                                    color == outgoingConnectionColor[rDesign] - 1))
                                {
                                    int states = reachableStatesOfRow[rKnit + 1];
                                    // Runs exactly once, for stateIndex itself.
                                    for (int oldStateIndex = stateIndex; oldStateIndex <= stateIndex; oldStateIndex++)
                                    {
                                        if ((states & (1 << oldStateIndex)) != 0)
                                        {
                                            int oldState = stateTable[oldStateIndex];
                                            int colorState = (oldState >> (2 * color)) & 3;
                                            int transitionTableIndex = 0;
                                            if (inout)
                                            {
                                                transitionTableIndex = 2;
                                            }
                                            if (!left)
                                            {
                                                transitionTableIndex++;
                                            }
                                            transitionTableIndex = transitionTableIndex + 4 * colorState;
                                            int transitionState = transitionTable[transitionTableIndex];
                                            if (transitionState >= 0)
                                            {
                                                int bitMask = 3 << (2 * color);
                                                int newState = oldState & (~bitMask);
                                                newState |= transitionState << (2 * color);
                                                int newStateIndex = inverseStateTable[newState];
                                                if ((reachableStatesOfRow[rKnit] & (1 << newStateIndex)) != 0)
                                                {
                                                    SolutionRowInfo solutionRow = new SolutionRowInfo(color, left, inout);
                                                    tempSolution.Push(solutionRow);
                                                    CalculateAllResolutions(rKnit - 1, newStateIndex, tempSolution);
                                                    tempSolution.Pop();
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

        /// <summary>
        /// Tries the fixed colours first and keeps that result when the last knit row can end only
        /// in state 0. Otherwise it recomputes with the connection-based colour rule.
        /// </summary>
        void CalculateReaechableStates(int cdIndex)
        {
            InternalCalculateReaechableStates(cdIndex, true);
            if (FoundRechableState())
            {
                return;
            }
            InternalCalculateReaechableStates(cdIndex, false);
        }

        /// <summary>
        /// Forward pass: the set for row rKnit + 1 is the union of the states reachable from row
        /// rKnit's set through any allowed direction, role and colour. The start is state index 0,
        /// where every colour field is 0.
        /// </summary>
        void InternalCalculateReaechableStates(int cdIndex, bool useFixedColors)
        {
            CarriageDirectionForExpand[] carriageDirectionsForExpand = this.carriageDirectionsForExpand;
            if (cdIndex == 1)
            {
                carriageDirectionsForExpand = carriageDirections1;
            }
            else if (cdIndex == 2)
            {
                carriageDirectionsForExpand = carriageDirections2;
            }
            directionsOfLastPass = carriageDirectionsForExpand;
            fixedColorsOfLastPass = useFixedColors;
            reachableStatesOfRow = new int[numKnitRows + 1]; // Combination of all states.
            reachableStatesOfRow[0] = 1; // No color inside

            bool[] b = { false, true };

            int rDesign = 0;
            for (int rKnit = 0; rKnit < numKnitRows; rKnit++)
            {
                rDesign = designRowPerKnitRow[rKnit];
                for (int leftIndex = 0; leftIndex < b.Length; leftIndex++)
                {
                    bool left = b[leftIndex];
                    if (carriageDirectionsForExpand[rDesign] == CarriageDirectionForExpand.unknown ||
                        left == (carriageDirectionsForExpand[rDesign] == CarriageDirectionForExpand.toTheLeft))
                    {
                        for (int inOutIndex = 0; inOutIndex < b.Length; inOutIndex++)
                        {
                            bool inout = b[inOutIndex];
                            bool inOutConnectionsDefined = incomingConnectionColor[rDesign] != 0 || outgoingConnectionColor[rDesign] != 0;
                            if (inout == inOutConnectionsDefined)
                            {
                                for (int color = 0; color < numColors; color++)
                                {
                                    bool colorUsed = !inOutConnectionsDefined;
                                    colorUsed |= (color == incomingConnectionColor[rDesign] - 1);
                                    colorUsed |= (color == outgoingConnectionColor[rDesign] - 1);
                                    if (useFixedColors)
                                    {
                                        // With fixed colours the connection-based rule above is
                                        // replaced: colour c is allowed when colorToUse is 0 or
                                        // equals c + 1.
                                        colorUsed = colorToUse[rDesign] == 0 || colorToUse[rDesign] == color + 1;
                                    }
                                    if (colorUsed)
                                    {
                                        int states = reachableStatesOfRow[rKnit];
                                        for (int oldStateIndex = 0; oldStateIndex < maxNumStates; oldStateIndex++)
                                        {
                                            if ((states & (1 << oldStateIndex)) != 0)
                                            {
                                                int oldState = stateTable[oldStateIndex];
                                                int colorState = (oldState >> (2 * color)) & 3;
                                                int transitionTableIndex = 0;
                                                if (inout)
                                                {
                                                    transitionTableIndex = 2;
                                                }
                                                // Here the direction bit is set for left, while the
                                                // backward pass sets it for not left.
                                                if (left)
                                                {
                                                    transitionTableIndex++;
                                                }
                                                transitionTableIndex = transitionTableIndex + 4 * colorState;
                                                int transitionState = transitionTable[transitionTableIndex];
                                                if (transitionState >= 0)
                                                {
                                                    int bitMask = 3 << (2 * color);
                                                    int newState = oldState & (~bitMask);
                                                    newState |= transitionState << (2 * color);
                                                    int newStateIndex = inverseStateTable[newState];
                                                    reachableStatesOfRow[rKnit + 1] |= (1 << newStateIndex);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                rDesign++;
            }
        }

        /// <summary>
        /// True only when state index 0 is the single reachable final state; a set holding state 0
        /// together with others fails.
        /// </summary>
        bool FoundRechableState()
        {
            return reachableStatesOfRow[numKnitRows] == 1;
        }

        /// <summary>
        /// For each solution, walks from its last knit row upward. A row links to the nearest later
        /// knit row of the same colour, taking that row's direction; if none follows, it gets a
        /// leaving link. Solutions processed later overwrite earlier ones' entries for the same row
        /// and side.
        /// </summary>
        void CalculateLinkInfos()
        {
            leftLinks = new LinkInfo[numRows];
            rightLinks = new LinkInfo[numRows];
            foreach (SolutionRowInfo[] solution in AllSolutions)
            {
                int[] lastRowOfColor = new int[numColors + 1];
                for (int i = 0; i < lastRowOfColor.Length; i++)
                {
                    lastRowOfColor[i] = -1;
                }
                for (int rKnit = solution.Length - 1; rKnit >= 0; rKnit--)
                {
                    int rDesign = designRowPerKnitRow[rKnit];
                    SolutionRowInfo solutionRowInfo = solution[rKnit];
                    // Converts the zero-based solution colour to the 1-based number used by
                    // lastRowOfColor and connections.
                    UInt16 colorIndex = (UInt16)(solutionRowInfo.colorIndex + 1);
                    if (lastRowOfColor[colorIndex] >= 0)
                    {
                        SolutionRowInfo srInfo = solution[lastRowOfColor[colorIndex]];
                        int lastDesignRow = designRowPerKnitRow[lastRowOfColor[colorIndex]];
                        if (solutionRowInfo.left)
                        {
                            leftLinks[rDesign] = new LinkInfo(lastDesignRow, srInfo.left, false);
                        }
                        else
                        {
                            rightLinks[rDesign] = new LinkInfo(lastDesignRow, srInfo.left, false);
                        }
                    }
                    else
                    {
                        int rowDestination;
                        // When the numbers of design rows and colours are equal, a leaving link
                        // points to the colour's incoming row; otherwise it points back to the row
                        // itself.
                        if (numDesignRows == numColors)
                        {
                            rowDestination = connections[colorIndex].inRow;
                        }
                        else
                        {
                            rowDestination = rDesign;
                        }

                        if (solutionRowInfo.left)
                        {
                            leftLinks[rDesign] = new LinkInfo(rowDestination, true, true);
                        }
                        else
                        {
                            rightLinks[rDesign] = new LinkInfo(rowDestination, false, true);
                        }
                    }
                    lastRowOfColor[colorIndex] = rKnit;
                }
            }
        }
        #endregion Methods
    }
    #endregion ConnectionModuleData
}
