/*
 * One state on a path through the optimisation. It owns a process state, an open stroke and the
 * most recently finished stroke, and older strokes are reached through each stroke's
 * Opti_BackLink. Strokes are built in the order StartStroke, AddRowToCurrentStroke as often as
 * needed, then FinishStroke; the two stroke methods throw when called out of that order. The copy
 * constructor derives a new state from an existing one, and the static comparison methods decide
 * whether two states count as the same from their open or last finished stroke and their process
 * state. Nothing in this class reads the debug fields or DebugAllStates.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.TechnicStrokeGeneration;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic
{
    internal class OptimState
    {
        /// <summary>
        /// Null until DebugInitStatics is called.
        /// </summary>
        internal static List<OptimState> DebugAllStates;

        public static void DebugInitStatics()
        {
            DebugAllStates = new List<OptimState>();
        }

        /// <summary>
        /// Bit flags, so several can be combined on one state.
        /// </summary>
        [Flags]
        internal enum DebugStateFlags
        {
            IsPossible = 1,
            IsOnCheapesTrack = 2,
            IsStartState = 4,
            IsNotMinimalCost = 8,
            IsOnSelectedTrack = 0x10,
            IsEqualCost = 0x20
        }

        internal int lastStateIndex;    // z.Zt bearbeiteter Zustand aus der aktuellen Reihe
        internal bool IsMS; // wird gesetzt, wenn es sich bei diesem State um einen 3- oder 6er MS handelt (state.CarriageDirection && py.IsMSStartRow)
        /// <summary>
        /// Both flags start false in every constructor, including the copy constructor, which does
        /// not take them from the source state.
        /// </summary>
        internal bool IsOnlyValidIfSystemIsAddedToExistingStroke;

        internal bool IsSlowStateAndWillBeRemoved;

        internal readonly ProcessStateData ProcStateData;

        private WriteableStrokeData currentStroke;
        private WriteableStrokeData finishedStrokes;

        /// <summary>
        /// The open stroke becomes the newest finished stroke, and the previous finished stroke
        /// stays reachable through the back link given at StartStroke. Throws if no stroke is open.
        /// </summary>
        public void FinishStroke()
        {
            if (currentStroke == null)
            {
                throw (new InvalidOperationException("Tried to end stroke without a start of a stroke"));
            }
            finishedStrokes = currentStroke;
            currentStroke = null;
        }

        /// <summary>
        /// Throws if a stroke is already open. The new stroke receives the newest finished stroke,
        /// possibly null, as its back link and is handed this state.
        /// </summary>
        internal void StartStroke(Data.PatternData.State.CarriageDirection? cd)
        {
            if (currentStroke != null)
            {
                throw (new InvalidOperationException("Tried to start a new stroke when there is already an active stroke"));
            }
            currentStroke = new WriteableStrokeData(cd, (StrokeData)finishedStrokes, this);
        }

        internal StrokeData CurrentStroke
        {
            get { return currentStroke; }
        }

        /// <summary>
        /// The row is copied first, so the caller's object itself is not added; the copy goes
        /// through both AddRow and AddRowToStroke. Call this only while a stroke is open, because
        /// currentStroke is null otherwise.
        /// </summary>
        internal void AddRowToCurrentStroke(StrokeRowData row)
        {
            StrokeRowData newRow = new StrokeRowData(row);

            currentStroke.AddRow(newRow);
            currentStroke.AddRowToStroke(newRow);
        }

        [OptiDebugDisplayUpsideDown]
        public IReadOnlyList<StrokeData> FinishedStrokes
        {
            get { return finishedStrokes; }
        }

        /// <summary>
        /// No constructor here sets or copies this field.
        /// </summary>
        public OptimState PreviousState;

        public int DebugIndexIntoAllStates;
        public int DebugLastRowProcessed;
        public uint DebugLastRowProcessedUID;
        public int DebugDisplayRow;
        public int DebugSystemUsed;
        internal Data.PatternData.State.CarriageDirection DebugCarriageDirection;
        internal ushort DebugMsYc;
        internal DebugStateFlags DebugFlags;
        internal int DebugStateIndex;
        internal int DebugIndexInRow;
        internal int DebugIndexInRowWithoutSlowStates;
        internal List<OptimState> DebugNextStates;
        [OptiDebugDisplayUpsideDown]
        internal List<string> DebugActionsBefore;

        /// <summary>
        /// Shows the total knitting time with two decimals after a fixed "000: " prefix.
        /// </summary>
        public override string ToString()
        {
            return "000: " + GetTotalKnittingTime().ToString("0.00");
        }

        internal OptimState()
        {
            IsMS = false;

            // Starts with process state data built from a null dictionary and three true flags.
            ProcStateData = new ProcessStateData((Dictionary<Key16, YcParameter>)null, true, true, true);
            IsOnlyValidIfSystemIsAddedToExistingStroke = false;
            IsSlowStateAndWillBeRemoved = false;
        }

        internal OptimState(OptimState other)
        {
            // The process state data is rebuilt from the source state's data.
            ProcStateData = new ProcessStateData(other.ProcStateData);

            if (other.currentStroke != null)
            {
                // The open stroke is rebuilt with this new state passed in, while the finished
                // stroke below is rebuilt with the source state passed in.
                currentStroke = new WriteableStrokeData(other.currentStroke, this);
            }
            else
            {
                currentStroke = null;
            }

            if (other.FinishedStrokes != null)
            {
                finishedStrokes = new WriteableStrokeData(other.finishedStrokes, other);
            }
            else
            {
                finishedStrokes = null;
            }

            if (currentStroke != null)
            {
                // Points the copied open stroke's back link at the copied finished stroke, so this
                // state's chain starts from its own copy.
                currentStroke.Opti_BackLink = finishedStrokes;
            }

            // Only IsMS is taken from the source; the debug fields and PreviousState keep their
            // defaults.
            IsMS = other.IsMS;
            IsOnlyValidIfSystemIsAddedToExistingStroke = false;
            IsSlowStateAndWillBeRemoved = false;
        }

        /// <summary>
        /// Runs the parameterless constructor first, then replaces its process state with the given
        /// one.
        /// </summary>
        protected OptimState(ProcessStateData stateData)
            : this()
        {
            ProcStateData = stateData;
        }

        /// <summary>
        /// Start state with no open and no finished stroke, using the given process state data.
        /// </summary>
        internal static OptimState CreateStartState(ProcessStateData stateData)
        {
            return new OptimState(stateData) { finishedStrokes = null, currentStroke = null };
        }

        /// <summary>
        /// Two states match only if both have an open stroke or neither does. With open strokes,
        /// their machine states are compared; without them, the finished strokes are compared, and
        /// two nulls count as equal. The process state data must match in every case.
        /// </summary>
        internal static bool IsEqualState(OptimState state1, OptimState state2)
        {
            if (((state1.currentStroke != null) && (state2.currentStroke == null))
                || ((state1.currentStroke == null) && (state2.currentStroke != null)))
            {
                return false;
            }

            bool result = true;

            if (state1.currentStroke != null)
            {
                result = StrokeData.IsEqualMachineState(state1.CurrentStroke, state2.CurrentStroke);
            }
            else
            {
                if (((state1.finishedStrokes != null) && (state2.finishedStrokes == null))
                    || ((state1.finishedStrokes == null) && (state2.finishedStrokes != null)))
                {
                    return false;
                }
                if (state1.finishedStrokes != null)
                {
                    result = StrokeData.IsEqualMachineState(state1.finishedStrokes, state2.finishedStrokes);
                }
            }

            if (result == false) return false;

            if ((state1.CurrentStroke != null) && (state2.CurrentStroke != null))
            {
                uint? row1Uid = state1.CurrentStroke.GetLastRowIdOfExistingRow();
                uint? row2Uid = state2.CurrentStroke.GetLastRowIdOfExistingRow();

                // The last-row id check applies only when both open strokes report an id; if
                // either has none, it is skipped.
                if (row1Uid.HasValue && row2Uid.HasValue)
                {
                    if (row1Uid.Value != row2Uid.Value)
                    {
                        return false;
                    }
                }
            }

            result = state1.ProcStateData.IsEqualState(state2.ProcStateData);
            if (result) return true;

            return false;
        }

        /// <summary>
        /// Same checks as IsEqualState, but uses the machine state comparison for a newly started
        /// stroke and has no last-row id check.
        /// </summary>
        internal static bool IsEqualStateIfNewStrokeIsStarted(OptimState state1, OptimState state2)
        {
            if (((state1.currentStroke != null) && (state2.currentStroke == null))
            || ((state1.currentStroke == null) && (state2.currentStroke != null)))
            {
                return false;
            }

            bool result = true;

            if (state1.currentStroke != null)
            {
                result = StrokeData.IsEqualMachineStateIfNewStrokeIsStarted(state1.CurrentStroke, state2.CurrentStroke);
            }
            else
            {
                if (((state1.finishedStrokes != null) && (state2.finishedStrokes == null))
                    || ((state1.finishedStrokes == null) && (state2.finishedStrokes != null)))
                {
                    return false;
                }
                if (state1.finishedStrokes != null)
                {
                    result = StrokeData.IsEqualMachineStateIfNewStrokeIsStarted(state1.finishedStrokes, state2.finishedStrokes);
                }
            }

            if (result == false) return false;

            result = state1.ProcStateData.IsEqualState(state2.ProcStateData);
            if (result) return true;

            return false;
        }

        /// <summary>
        /// Follows IsEqualState without the last-row id check and counts outcomes in counter, which
        /// needs at least six entries. The indices are: 0 equal, 1 open stroke present in only one
        /// state, 2 open strokes differ, 3 finished stroke present in only one state, 4 finished
        /// strokes differ, 5 process state differs. counter is also passed to the machine state
        /// comparison for open strokes.
        /// </summary>
        internal static bool IsEqualStateDebug(OptimState state1, OptimState state2, int[] counter)
        {
            if (((state1.currentStroke != null) && (state2.currentStroke == null))
            || ((state1.currentStroke == null) && (state2.currentStroke != null)))
            {
                counter[1]++;
                return false;
            }

            bool result = true;

            if (state1.currentStroke != null)
            {
                result = StrokeData.IsEqualMachineStateDebug(state1.CurrentStroke, state2.CurrentStroke, counter);
                if (result == false) counter[2]++;
            }
            else
            {
                if (((state1.finishedStrokes != null) && (state2.finishedStrokes == null))
                    || ((state1.finishedStrokes == null) && (state2.finishedStrokes != null)))
                {
                    counter[3]++;
                    return false;
                }
                if (state1.finishedStrokes != null)
                {
                    result = StrokeData.IsEqualMachineState(state1.finishedStrokes, state2.finishedStrokes);
                    if (result == false) counter[4]++;
                }
            }

            if (result == false) return false;

            result = state1.ProcStateData.IsEqualState(state2.ProcStateData);
            if (result == false) counter[5]++;

            if (result)
            {
                counter[0]++;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Takes the key of each active left and right entry, sorts both lists and compares them in
        /// order with the given arrays. leftYC and rightYC must therefore already be sorted the
        /// same way and have the same length to match.
        /// </summary>
        internal bool CheckMSEndYCConfiguration(Key16[] leftYC, Key16[] rightYC)
        {
            Key16[] compYcLeft = ProcStateData.MultiSystemData.ycActLeft.Select((x) => x.ycOrMasterYcFromPlatingColorKey).ToArray();
            Key16[] compYcRight = ProcStateData.MultiSystemData.ycActRight.Select((x) => x.ycOrMasterYcFromPlatingColorKey).ToArray();

            Array.Sort(compYcLeft);
            Array.Sort(compYcRight);

            bool erg1 = compYcLeft.SequenceEqual(leftYC);
            bool erg2 = compYcRight.SequenceEqual(rightYC);

            if (erg1 && erg2)
                return true;

            return false;
        }

        /// <summary>
        /// Collects the open stroke, or the newest finished one if none is open, plus every stroke
        /// behind it through the back links. It then reverses the list so the oldest stroke comes
        /// first.
        /// </summary>
        [OptiDebugDisplayStartIndexWithOne]
        [OptiDebugDisplayUpsideDown]
        internal StrokeData[] AllStrokes
        {
            get
            {
                List<StrokeData> result = new List<StrokeData>();

                StrokeData move = currentStroke != null ? currentStroke : finishedStrokes;

                while (move != null)
                {
                    result.Add(move);
                    move = move.Opti_BackLink;
                }

                result.Reverse();
                return result.ToArray();
            }
        }

        /// <summary>
        /// Lazily yields the finished strokes from newest to oldest; the open stroke is not
        /// included.
        /// </summary>
        internal IEnumerable<StrokeData> ReverseEnumerator()
        {
            StrokeData move = finishedStrokes;
            while (move != null)
            {
                yield return move;
                move = move.Opti_BackLink;
            }
        }

        /// <summary>
        /// Asks the open stroke, or else the newest finished stroke, for its total; returns 0 when
        /// the state has no stroke.
        /// </summary>
        internal long GetTotalKnittingTime()
        {
            if (currentStroke != null)
            {
                return currentStroke.GetTotalKnittingTime();
            }
            if (finishedStrokes != null)
            {
                return finishedStrokes.GetTotalKnittingTime();
            }
            return 0;
        }


    }
}
