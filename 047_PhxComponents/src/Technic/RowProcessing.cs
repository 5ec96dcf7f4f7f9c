/*
 * Searches row by row for the cheapest way to split a range of pattern rows into carriage strokes.
 * RowProcessingPossibilities keeps a list of candidate OptimState objects. For each row,
 * ProcessAllStates expands every candidate by each allowed combination of carriage direction,
 * knitting system, color key and needle preset. EvaluateNewState merges equal results and
 * FindStatesThatAreEquivalentIfStrokeStartPositionIsIgnored prunes slower near-equivalents, and
 * after the last row the state with the lowest total knitting time supplies the strokes. When more
 * than four candidates are expanded at once, the work is queued and shared between the calling
 * thread and two worker threads held in a static MultithreadedRowProcessingInformation, which is
 * created on demand and torn down when RowProcessingPossibilities returns.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.TechnicStrokeGeneration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Phx.Components.Technic
{
    /// <summary>
    /// everything necessary to perform the row processing
    /// </summary>
    internal class RowProcessing
    {
        /// <summary>
        /// Static counters shared by all calls, so their values add up across runs.
        /// DebugNumIterationsPotential counts combinations that pass the re-run filter in
        /// ProcessAllStates, and DebugNumIterationsActual counts those that are then evaluated
        /// inline or queued.
        /// </summary>
        public static int DebugNumIterationsPotential = 0;
        public static int DebugNumIterationsNewStroke= 0;
        public static int DebugNumIterationsSkipped = 0;
        public static int DebugNumIterationsActual = 0;

        /// <summary>
        /// inserts a dummy stroke so far an empty row was found
        /// </summary>
        /// <param name="currentRowUidAsReference"></param>
        internal static void InsertEmptyStroke(OptimState state, uint currentRowUidAsReference, StrokeGenGlobAccessor globAccessor, CarriageDirection carrDirEmptyRow)
        {
            // The stroke opened here receives exactly one row and is finished at the end of this
            // method, so an empty row always becomes a stroke of its own.
            state.StartStroke(carrDirEmptyRow);
            StrokeRowData emptyRow = new StrokeRowData();
            // Knitting system None marks the row as carrying no knitting, and the reference id
            // links it to the pattern row given by the caller.
            emptyRow.KnitSystem = IControlDataEnums.KnittingSystem.None;
            emptyRow.CarrDirection = carrDirEmptyRow;
            emptyRow.StrokeRowAdditionalRowData.RowDataInsertRefId = currentRowUidAsReference;
            // The row index is looked up from the uid because the pattern cache, and with it the
            // row's cycle keys, is addressed by index.
            int currentRowIndex = globAccessor.PatternCache.GetRowIndex(currentRowUidAsReference);
            foreach (Key16 cycleKey in globAccessor.PatternCache.Get(currentRowIndex).ControlDataCycles.Keys)
            {
                // A cycle key is copied onto the empty row unless its cycle switches per row or
                // starts on this very row. For example, a cycle that began two rows earlier and
                // keeps running is added, so the empty row still lists it.
                if (globAccessor.TableCycle[cycleKey].CycleBehavior != 
                    CycleBehaviorType.RowIndividualSwitchableRow &&
                    !ProcessingOfOneRow.IsCycleStartThisRow(currentRowIndex, cycleKey, state, globAccessor))
                {
                    emptyRow.StrokeRowAdditionalRowData.CycleKeys.Add(cycleKey);
                }
            }
            state.CurrentStroke.CarrDirection = carrDirEmptyRow;
            state.AddRowToCurrentStroke(emptyRow);
            // The stroke length is recalculated after the row is added and before FinishStroke
            // closes the stroke.
            state.CurrentStroke.UpdateStrokeLenghIfNecessary();
            state.FinishStroke();
        }

        /// <summary>
        /// Builds a row that is not attached to the pattern, with carriage direction, knitting
        /// system and carriage speed written into its control data.
        /// </summary>
        internal static IRowData CreateUnAttachedRow(StrokeGenGlobAccessor globAccessor, CarriageDirection carrDirEmptyRow, IControlDataEnums.KnittingSystem system)
        {
            IRowData newUnattachedRow = globAccessor.State.CreateUnattachedRow(false);

            // Each value goes through the same steps. GetOrDefault returns the existing or default
            // entry, GetWriteable gives an editable form, the setter changes it, and Set stores it
            // back on the row under the same kind.
            IControlDataCarriageDirectionRw carrDirCD = newUnattachedRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
            carrDirCD.SetCarriageDirectionInstruction(carrDirEmptyRow);
            newUnattachedRow.Set(ControlDataKind.CarriageDirection, carrDirCD);

            IControlDataKnittingSystemRw knitSysCD = newUnattachedRow.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).GetWriteable();
            knitSysCD.SetKnittingSystemInstruction(system);
            newUnattachedRow.Set(ControlDataKind.KnittingSystem, knitSysCD);

            IControlDataCarriageSpeedRw carriageSpeed = newUnattachedRow.GetOrDefault<IControlDataCarriageSpeed>(ControlDataKind.CarriageSpeed).GetWriteable();
            // The speed key depends only on whether a knitting system is given: None gets key 1,
            // and any other system gets key 200.
            if (system == IControlDataEnums.KnittingSystem.None)
                carriageSpeed.SetKey(new Key16(1));
            else
                carriageSpeed.SetKey(new Key16(200));
            newUnattachedRow.Set(ControlDataKind.CarriageSpeed,carriageSpeed);

            return newUnattachedRow;
        }

        /// <summary>
        /// Returns the most recent row in processing order. It walks the current stroke from its
        /// last row backwards, then the finished strokes from the newest one backwards. With
        /// ignoreAdditionalRows set, rows whose StrokeRowExistingRowData has no RowId are skipped.
        /// The result is null when no row qualifies, including when there are no strokes at all.
        /// </summary>
        internal static StrokeRowData GetPreviousRow(OptimState state, bool ignoreAdditionalRows)
        {
            if (state.CurrentStroke != null)
            {
                for (int i = state.CurrentStroke.StrokeRows.Count - 1; i >= 0; i--)
                {
                    StrokeRowData prevRow = state.CurrentStroke.StrokeRows[i];
                    if (ignoreAdditionalRows)
                    {
                        if (!prevRow.StrokeRowExistingRowData.RowId.HasValue) continue;
                    }
                    return prevRow;
                }
            }

            // Finished strokes are searched only when the current stroke yields nothing. A null or
            // empty list is treated as having no rows.
            if (state.FinishedStrokes != null && state.FinishedStrokes.Any())
            {
                for (int e = state.FinishedStrokes.Count - 1; e >= 0; e--)
                {
                    StrokeData prevStroke = state.FinishedStrokes[e];
                    for (int i = prevStroke.StrokeRows.Count - 1; i >= 0; i--)
                    {
                        StrokeRowData prevRow = prevStroke.StrokeRows[i];
                        if (ignoreAdditionalRows)
                        {
                            if (!prevRow.StrokeRowExistingRowData.RowId.HasValue) continue;
                        }
                        return prevRow;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// the multithreaded object for the row processing
        /// </summary>
        private class RowProcessingThread : IDisposable
        {
            /// <summary>
            /// Number of queued items this worker has computed. ProcessParallel increments it
            /// through a ref parameter.
            /// </summary>
            internal int debugWorkCounter = 0;

            /// <summary>
            /// Shared with the calling thread. It holds the queue, the claim index and the accessor
            /// used for each computation.
            /// </summary>
            private RowProcessing.MultithreadedRowProcessingInformation rpi;
            private readonly Thread t;
            /// <summary>
            /// Both events are manual-reset, so the waiting side must reset them. The worker resets
            /// startEvent after waking, and WaitForCompletion resets completionEvent; without these
            /// resets the next wait would return at once.
            /// </summary>
            private readonly ManualResetEvent startEvent;
            private readonly ManualResetEvent completionEvent;
            /// <summary>
            /// When this is true on waking, the worker signals completion and leaves its loop
            /// instead of taking work.
            /// </summary>
            private bool commitHarakiri;

            internal RowProcessingThread(RowProcessing.MultithreadedRowProcessingInformation rpi, string name)
            {
                this.rpi = rpi;
                // The thread body receives the object passed to Start, which StartThread sets to
                // this instance, and casts it back to run the instance loop.
                t = new Thread(o => RowProcessing.RowProcessingThread.ProcessAllStatesParallel(o as RowProcessing.RowProcessingThread))
                {
                    Name = name,
                };
                startEvent = new ManualResetEvent(false);
                completionEvent = new ManualResetEvent(false);
                commitHarakiri = false;
                debugWorkCounter = 0;
            }

            internal void StartThread() { t.Start(this); }

            internal void SetStartEvent() { startEvent.Set(); }

            /// <summary>
            /// Blocks until the worker has finished one round, then resets the event so the next
            /// round can be waited on.
            /// </summary>
            internal void WaitForCompletion() { completionEvent.WaitOne(); completionEvent.Reset(); }

            /// <summary>
            /// The flag is written before the start event is set, so the worker sees it once it
            /// wakes. Join then blocks until the thread has returned.
            /// </summary>
            internal void KillYourself() { commitHarakiri = true; startEvent.Set(); t.Join(); }

            private static void ProcessAllStatesParallel(RowProcessingThread rti)
            {
                rti.ProcessAllStatesParallel();
            }

            /// <summary>
            /// Worker loop. Each round waits for the start signal, claims queue items through
            /// ProcessParallel until none are left, and signals completion. The loop ends only when
            /// the worker is woken with commitHarakiri set.
            /// </summary>
            private void ProcessAllStatesParallel()
            {
                RowProcessing.MultithreadedRowProcessingInformation rpiLoc = rpi;
                while (true)
                {
                    startEvent.WaitOne();
                    // Resetting right after waking makes the next round block until SetStartEvent
                    // is called again.
                    startEvent.Reset();
                    if (commitHarakiri)
                    {
                        completionEvent.Set();
                        return;
                    }

                    // Without a work list the round does nothing but still signals completion, so
                    // a caller in WaitForCompletion is released.
                    if (rpiLoc.work != null)
                    {
                        RowProcessing.ProcessParallel(rpi, ref debugWorkCounter);
                    }

                    completionEvent.Set();
                }
            }

            #region IDisposable Support

            private bool disposedValue = false; // Dient zur Erkennung redundanter Aufrufe.

            /// <summary>
            /// Releases the two wait handles once. The thread itself is not stopped here; that is
            /// done by KillYourself.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (!disposedValue)
                {
                    if (disposing)
                    {
                        startEvent.Dispose();
                        completionEvent.Dispose();
                    }

                    disposedValue = true;
                }
            }

            // Dieser Code wird hinzugefügt, um das Dispose-Muster richtig zu implementieren.
            public void Dispose()
            {
                // Ändern Sie diesen Code nicht. Fügen Sie Bereinigungscode in Dispose(bool disposing) weiter oben ein.
                Dispose(true);
            }
            #endregion
        }

        /// <summary>
        /// Shared data for rounds of queued work: the StatePlusRequest list, the claim index, the
        /// accessor passed to each computation, and the two worker threads that read them.
        /// </summary>
        private class MultithreadedRowProcessingInformation
        {
            /// <summary>
            /// Two workers plus the calling thread, which also drains the queue, give three threads
            /// per round.
            /// </summary>
            internal readonly RowProcessing.RowProcessingThread[] threads = new RowProcessing.RowProcessingThread[2];
            #region multithreaded

            // These data blocks are used for a multithreaded optimization of the possible behaviours of row processing concerning the 
            // different properties of colored machines.

            internal List<RowProcessing.StatePlusRequest> work;
            /// <summary>
            /// Starts at -1 because ProcessParallel claims an item with Interlocked.Increment
            /// before using it, so the first claim yields 0.
            /// </summary>
            internal int workIndex = -1;
            /// <summary>
            /// Overwritten each time ProcessAllStates reuses this object, so the workers compute
            /// with the current accessor.
            /// </summary>
            internal StrokeGenGlobAccessor globAccessor;
            #endregion multithreaded

            internal MultithreadedRowProcessingInformation(StrokeGenGlobAccessor globAccessor)
            {
                this.globAccessor = globAccessor;
                work = new List<RowProcessing.StatePlusRequest>();
                workIndex = -1;
            }

            internal void AddWork(RowProcessing.StatePlusRequest w) { work.Add(w); }

            /// <summary>
            /// Starts the workers at once. Each blocks on its start event until
            /// RunRowProcessingThreads signals it.
            /// </summary>
            internal void CreateRowProcessingThreads()
            {
                for (int i = 0; i < threads.Length; i++)
                {
                    // Thread names end with the array index, for example "StrokeGeneration0" and
                    // "StrokeGeneration1".
                    threads[i] = new RowProcessing.RowProcessingThread(
                        this,
                        "StrokeGeneration" + i);
                    threads[i].StartThread();
                }
            }

            /// <summary>
            /// Resetting the index before signalling makes the new round start at item 0. The queue
            /// must already be filled, because workers start claiming as soon as they wake.
            /// </summary>
            internal void RunRowProcessingThreads()
            {
                workIndex = -1;
                SetStartEvents();
            }

            internal void WaitForProcessingThreads()
            {
                foreach (RowProcessing.RowProcessingThread t in threads) t.WaitForCompletion();
            }

            /// <summary>
            /// Wakes the workers once, then KillYourself sets each flag, wakes that worker again
            /// and joins it. The method therefore returns only after both threads have ended.
            /// </summary>
            internal void KillRowProcessingThreads() { SetStartEvents(); foreach (RowProcessing.RowProcessingThread t in threads) t.KillYourself(); }

            private void SetStartEvents() { foreach (RowProcessing.RowProcessingThread t in threads) t.SetStartEvent(); }
        }

        /// <summary>
        /// One queued unit of work: a source state and the parameters to apply to it.
        /// RequestedParameters is a struct, so each item keeps its own copy of the values current
        /// when it was queued. Each item also has its own status object, so threads never write a
        /// shared status. The result is stored in newState.
        /// </summary>
        private class StatePlusRequest
        {
            /// <summary>
            /// Position of the source state in lastStates. It is copied to the result's
            /// lastStateIndex, which EvaluateNewState uses to break ties.
            /// </summary>
            internal readonly int stateIndex;
            internal readonly OptimState state;
            internal readonly RequestedParameters request;
            internal readonly bool IsMultiSystemOptimized;
            internal readonly ProcessingAndErrorState processingAndErrorStatus;
            internal OptimState newState;

            internal StatePlusRequest(int stateIndex, OptimState state, RequestedParameters request, bool isMultiSystemOptimized)
            {
                this.stateIndex = stateIndex;
                this.state = state;
                this.request = request;
                this.IsMultiSystemOptimized = isMultiSystemOptimized;
                processingAndErrorStatus = new ProcessingAndErrorState();
                newState = null;
            }
        }

        /// <summary>
        /// Created on first need by ProcessAllStates and reused for later rows of the same run.
        /// RowProcessingPossibilities stops the threads and clears this field in its finally block,
        /// so each run starts without threads.
        /// </summary>
        private static MultithreadedRowProcessingInformation multithreadedRowProcessingInformation = null;
        /// <summary>
        /// Counts the queue items the calling thread computed itself during ProcessParallel.
        /// </summary>
        private static int mainThreadWorkCounter = 0;

        /// <summary>
        /// executes the processing for all rows from fromRowIndex to toRowIndex
        /// </summary>
        /// <returns>strokes is set if the row processing was executable</returns>
        internal static ProcessingAndErrorState ExecuteRowProcessing(int fromRowIndex, int toRowIndex, out List<StrokeData> strokes, StrokeGenGlobAccessor globAccessor)
        {
            // An empty re-run dictionary pins no row to earlier choices, so every combination is
            // explored.
            var rowRequestsForReRun = new Dictionary<int, RequestedParameters>();
            return RowProcessingPossibilities(fromRowIndex, toRowIndex, out strokes, globAccessor, rowRequestsForReRun);
        }
        
        /// <summary>
        /// the main algorithm of the post processing stroke generation algorithm
        /// </summary>
        /// <param name="strokes">out strokes from row processing</param>
        /// <returns></returns>
        internal static ProcessingAndErrorState RowProcessingPossibilities(
            int fromRowIndex, int toRowIndex,
            out List<StrokeData> strokes,
            StrokeGenGlobAccessor globAccessor,
            Dictionary<int, RequestedParameters> rowRequestsForReRun)
        {
            // The try/finally makes sure the worker threads are stopped on every exit, including
            // exceptions.
            try
            {
                // strokes stays null unless a cheapest state is found, so callers have to check
                // both the status and the list.
                strokes = null;
                ProcessingAndErrorState processingAndErrorStatus = new ProcessingAndErrorState();

                StrokeData.SetOptimData(globAccessor);

                OptimState start = CreateStartState(fromRowIndex, toRowIndex, globAccessor);

                globAccessor.YcCommonFunc.StateData = globAccessor.State;

                // Holds the surviving candidates after the previous row. It starts with the single
                // start state and is replaced by newStates after each row.
                var lastStates = new List<OptimState>();
                lastStates.Add(start);

                // Rows run from fromRowIndex to toRowIndex inclusive. If fromRowIndex is greater
                // than toRowIndex, no row is processed and only the start state is left to select.
                for (int rowIndex = fromRowIndex; rowIndex <= toRowIndex; rowIndex++)
                {
                    var newStates = new List<OptimState>();

                    RowDataCache cacheRow = globAccessor.PatternCache.Get(rowIndex);

                    // The allowed systems and directions depend only on the row, so they are
                    // computed once per row and reused for every candidate state and optimization
                    // kind.
                    var possibleSystemNumbers = GetPossibleSystemNumbers(cacheRow, globAccessor.McConfigData.MaxUsableKnitSys);
                    var possibleCarriageDirections = GetPossibleCarriageDirections(
                        cacheRow.CarriageDirectionInRow,
                        globAccessor.PatternCache.Get(rowIndex).IsMultiSystemOptimized,
                        cacheRow.IsWarpRotationOnlyInRow);

                    // Every optimization kind adds its results to the same newStates, so states
                    // from undivided and divided treatment compete through EvaluateNewState. For
                    // example, a divisible row can yield states from NoOptimation,
                    // DevideAreasLeftFirst and DevideAreasRightFirst, and for equal states only
                    // the cheaper one is kept.
                    foreach (OptimizationKind optInfo in GetPossibleOptimization(cacheRow, globAccessor, cacheRow.CarriageDirectionInRow))
                    {
                        
                        if (optInfo == OptimizationKind.NoOptimation)
                        {
                            ProcessAllStates(lastStates, newStates, globAccessor, rowRequestsForReRun, possibleCarriageDirections, rowIndex,
                                   possibleSystemNumbers, processingAndErrorStatus, ProcessRowArea.LeftAndRightArear);
                            // A Failed status stops the loop over optimization kinds, and the
                            // check after the row then stops the row loop as well.
                            if (processingAndErrorStatus.Status == ProcessingAndErrorState.ProcessingStatus.Failed)
                            {
                                break;
                            }
                        }
                        else if (optInfo == OptimizationKind.DevideAreasLeftFirst)
                        {
                            // Divided processing runs two passes. The left area is applied to
                            // every previous state into an intermediate list, then the right area
                            // is applied to each of those into newStates. An empty intermediate
                            // list adds nothing.
                            var newStatesLeftArea = new List<OptimState>();
                            ProcessAllStates(lastStates, newStatesLeftArea, globAccessor, rowRequestsForReRun, possibleCarriageDirections, rowIndex,
                                   possibleSystemNumbers, processingAndErrorStatus, ProcessRowArea.LeftArea);
                            if (processingAndErrorStatus.Status == ProcessingAndErrorState.ProcessingStatus.Failed)
                            {
                                break;
                            }
                            else
                            {
                                ProcessAllStates(newStatesLeftArea, newStates, globAccessor, rowRequestsForReRun, possibleCarriageDirections, rowIndex,
                                    possibleSystemNumbers, processingAndErrorStatus, ProcessRowArea.RightArea);
                            }
                            if (processingAndErrorStatus.Status == ProcessingAndErrorState.ProcessingStatus.Failed)
                            {
                                break;
                            }
                        }
                        else if (optInfo == OptimizationKind.DevideAreasRightFirst)
                        {
                            // Same two-pass scheme as above, with the right area processed first.
                            var newStatesRightArea = new List<OptimState>();
                            ProcessAllStates(lastStates, newStatesRightArea, globAccessor, rowRequestsForReRun, possibleCarriageDirections, rowIndex,
                                   possibleSystemNumbers, processingAndErrorStatus, ProcessRowArea.RightArea);
                            if (processingAndErrorStatus.Status == ProcessingAndErrorState.ProcessingStatus.Failed)
                            {
                                break;
                            }
                            else
                            {
                                ProcessAllStates(newStatesRightArea, newStates, globAccessor, rowRequestsForReRun, possibleCarriageDirections, rowIndex,
                                   possibleSystemNumbers, processingAndErrorStatus, ProcessRowArea.LeftArea);
                            }
                            if (processingAndErrorStatus.Status == ProcessingAndErrorState.ProcessingStatus.Failed)
                            {
                                break;
                            }
                        }


                        if (processingAndErrorStatus.Status == ProcessingAndErrorState.ProcessingStatus.Failed)
                        {
                            break;
                        }
                    }

                    // No candidate survived this row. Unless processing already failed, two cases
                    // end the search with NotPossible: a system fixed for the yarn carrier, or a
                    // row that is not warp-rotation-only. A warp-rotation-only row without such a
                    // system passes on an empty list, so later rows have nothing to expand and the
                    // selection below reports that no states are available.
                    if (newStates.Count == 0)
                    {
                        if (processingAndErrorStatus.Status != ProcessingAndErrorState.ProcessingStatus.Failed)
                        {
                            if (cacheRow.KnitSysToUseForYarnCarrier != null)
                            {
                                processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                                processingAndErrorStatus.RowId = cacheRow.RowId;
                                processingAndErrorStatus.ErrorNumber = Messages.ProcessUnitStrokeGenerationMessageKind.STG_SystemDefinedInColorParameterTableIsNotPossible;
                                // Leaving here skips the assignment to lastStates, so it still
                                // holds the previous row's candidates. Because the status is
                                // NotPossible rather than Failed, the selection below still picks
                                // a cheapest state from them.
                                break;
                            }

                            if (cacheRow.IsWarpRotationOnlyInRow == false)
                            {
                                processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                                processingAndErrorStatus.RowId = cacheRow.RowId;
                                processingAndErrorStatus.ErrorNumber = Messages.ProcessUnitStrokeGenerationMessageKind.STG_NoCombinationOfCarriageDirectionAndSystemPossible;
                                break;
                            }
                        }
                    }

                    lastStates = newStates;
                    
                    
                    if (processingAndErrorStatus.Status == ProcessingAndErrorState.ProcessingStatus.Failed)
                    {
                        break;
                    }
                }

                // Picks the state with the lowest total knitting time by a linear scan. On equal
                // cost the earlier state in the list wins, because only a strictly lower cost
                // replaces the current choice.
                OptimState cheapestState = null;
                if (processingAndErrorStatus.Status != ProcessingAndErrorState.ProcessingStatus.Failed)
                {
                    if (lastStates.Count > 0)
                    {
                        cheapestState = lastStates[0];
                        float cheapestStateCost = cheapestState.GetTotalKnittingTime();
                        for (int i = 1; i < lastStates.Count; i++)
                        {
                            float costOfState = lastStates[i].GetTotalKnittingTime();
                            if (costOfState < cheapestStateCost)
                            {
                                cheapestState = lastStates[i];
                                cheapestStateCost = costOfState;
                            }
                        }
                    }
                    else
                    {
                        if (processingAndErrorStatus.Status != ProcessingAndErrorState.ProcessingStatus.Failed)
                        {
                            processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                            processingAndErrorStatus.ErrorNumber = Messages.ProcessUnitStrokeGenerationMessageKind.STG_InternalError;
                            processingAndErrorStatus.ErrorParam = "No states available";
                        }
                    }

                    // Only finished strokes are copied into the new list; a stroke still held in
                    // CurrentStroke is not included.
                    if (cheapestState != null)
                        strokes = new List<StrokeData>(cheapestState.FinishedStrokes);
                }

                // After a failure, a first run (empty dictionary) with candidates left records,
                // per row index, the direction, system, color key, row id and area of each stroke
                // row that has a RowId and a non-negative index. An entry that already exists for
                // an index is kept. ProcessAllStates reads entries of this form to limit a row to
                // the one recorded combination.
                if (processingAndErrorStatus.Status == ProcessingAndErrorState.ProcessingStatus.Failed &&
                    lastStates.Count > 0 &&
                    rowRequestsForReRun.Any() == false)
                {
                    if (strokes != null)
                    {
                        foreach (StrokeData stroke in strokes)
                        {
                            if (stroke.StrokeRows != null)
                            {
                                foreach (StrokeRowData row in stroke.StrokeRows)
                                {
                                    // A null RowIndex makes this lifted comparison false, so such
                                    // rows are skipped.
                                    if (row.RowIndex >= 0)
                                    {
                                        if (row.StrokeRowExistingRowData.RowId.HasValue)
                                        {
                                            if (row.RowIndex.HasValue)
                                            {
                                                if (!rowRequestsForReRun.ContainsKey(row.RowIndex.Value))
                                                {
                                                    RequestedParameters req = default(RequestedParameters);
                                                    if (row.CarrDirection.HasValue)
                                                        req.CarriageDir = row.CarrDirection.Value;
                                                    req.KnitSys = row.KnitSystem;
                                                    req.MsYc = row.StrokeRowExistingRowData.MsYc;
                                                    req.RowIndex = row.RowIndex.Value;
                                                    req.RowId = row.StrokeRowExistingRowData.RowId.Value;
                                                    req.sourceRowArea = row.StrokeRowExistingRowData.SourceRowArea;

                                                    rowRequestsForReRun.Add(req.RowIndex, req);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Rows that the chosen state marked for removal are taken out of the global state
                // only after selection, so discarded candidates do not touch it. Uids that no
                // longer resolve to a row are ignored.
                if (cheapestState != null)
                {
                    foreach (uint rowUID in cheapestState.ProcStateData.StateRowsToRemove)
                    {
                        var row = globAccessor.State.GetRowByUid(rowUID);
                        if (row != null) globAccessor.State.RemoveRow(row);
                    }
                }

                // The time is stored in thousandths. For example, a total of 12 becomes 12000
                // through the multiplication by 1000 and the cast to long. It is written only when
                // the state implements ITechnicStateData.
                if (globAccessor.State is ITechnicStateData && cheapestState != null)
                    (globAccessor.State as ITechnicStateData).StrokeGenKnittingTime = (long)(cheapestState.GetTotalKnittingTime() * 1000d);

                return processingAndErrorStatus;
            }
            finally
            {
                // Ends both workers and clears the static field, so the next run creates fresh
                // threads.
                if (multithreadedRowProcessingInformation != null)
                {
                    multithreadedRowProcessingInformation.KillRowProcessingThreads();
                    multithreadedRowProcessingInformation = null;
                }
            }
        }
        

        private static void ProcessAllStates(
            List<OptimState> lastStates,
            List<OptimState> newStates,
            StrokeGenGlobAccessor globAccessor,
            Dictionary<int, RequestedParameters> rowRequestsForReRun,
            CarriageDirection[] possibleCarriageDirections,
            int rowIndex,
            IControlDataEnums.KnittingSystem[] possibleSystemNumbers,
            ProcessingAndErrorState processingAndErrorStatus,
            ProcessRowArea areaToprocess)
        {
            // The request struct is filled in step by step. Area, row index and row id stay fixed
            // for the whole call, while direction, system, color key and needle preset are
            // overwritten in the nested loops before each use.
            RequestedParameters requestedPara;
            requestedPara.sourceRowArea = areaToprocess;
            requestedPara.RowIndex = rowIndex;
            // Starts at key 0 and is overwritten for each color key below.
            requestedPara.MsYc = new Key16(0);
            RowDataCache cacheRow = globAccessor.PatternCache.Get(rowIndex);
            requestedPara.RowId = cacheRow.RowId;

            MultithreadedRowProcessingInformation multiThreadedInfo = null;
            // Above four candidate states, combinations are queued for parallel computation
            // instead of being computed inline. For example, 5 states use the threads and 4 states
            // are handled on the calling thread. An existing thread object is reused, and only its
            // accessor is refreshed.
            if (lastStates.Count > 4)
            {
                if (multithreadedRowProcessingInformation == null)
                {
                    multithreadedRowProcessingInformation = new MultithreadedRowProcessingInformation(globAccessor);
                    multithreadedRowProcessingInformation.CreateRowProcessingThreads();
                }
                else
                {
                    multithreadedRowProcessingInformation.globAccessor = globAccessor;
                }

                multiThreadedInfo = multithreadedRowProcessingInformation;
            }

            // Every previous state is expanded by every direction, color key, system and needle
            // preset. For example, 2 states × 2 directions × 3 systems × 1 key × 2 presets give 24
            // candidate evaluations before filtering.
            for (int k = 0; k < lastStates.Count; k++)
            {
                OptimState lastState = lastStates[k];
                foreach (CarriageDirection carrDir in possibleCarriageDirections)
                {
                    requestedPara.CarriageDir = carrDir;

                    Key16[] YcKeys = GetPossibleMSColorKeys(lastState, carrDir, rowIndex, cacheRow, globAccessor);
                    // A direction with no color keys cannot continue this state, so it is skipped.
                    if (YcKeys.Length == 0) continue;

                    NeedlePresetKind[] needlePermutations = GetPossibleNeedlePresetPossibilities(cacheRow, carrDir, areaToprocess);
                    foreach (IControlDataEnums.KnittingSystem knitSys in possibleSystemNumbers)
                    {
                        requestedPara.KnitSys = knitSys;
                        // for handling additional colors for preply needle selection of a MS row
                        MultiSystemRangeInfo colorInfo = null;
                        // For multi-system rows colorInfo is set, and the check below then limits
                        // the inline path to the first color key that produces an accepted state.
                        if (cacheRow.IsMultiSystemOptimized)
                            colorInfo = cacheRow.MsInfo;
                        int processedCount = 0;

                        foreach (Key16 msYCKey in YcKeys)
                        {
                            if (msYCKey.Key != Key16.Empty.Key)
                            {
                                requestedPara.MsYc = msYCKey;
                            }
                            else
                            {
                                requestedPara.MsYc = Key16.Empty;
                            }

                            // Without multi-system info every key is tried. Otherwise a key is
                            // tried only while processedCount is still zero.
                            if (colorInfo == null || processedCount <= 0)
                            {
                                foreach (NeedlePresetKind needlePerm in needlePermutations)
                                {
                                    requestedPara.NeedlePresetKind = needlePerm;
                                    // Whether the combination needs a new stroke is computed once
                                    // here and reused by the filter below. The request is passed
                                    // by ref.
                                    bool isNewStrokeRequired = ProcessingOfOneRow.IsNewStrokeRequired(lastState, ref requestedPara, globAccessor, null, true);

                                    if (lastState.CurrentStroke != null &&
                                        isNewStrokeRequired &&
                                        false /* other version: requestedPara.KnitSys == IControlDataEnums.KnittingSystem.StripeNormalCarriage */ &&
                                        lastState.CurrentStroke.IsS0Stroke() == false)
                                    {
                                        var currentCarrDir = lastState.CurrentStroke.CarrDirection;
                                        var parameterCarrDir = requestedPara.CarriageDir;
                                        if (currentCarrDir != parameterCarrDir &&
                                            lastState.CurrentStroke.KindOfStrokeCalculationForNeedlePreset == NeedlePresetKind.FreeSystemInFollowingStroke)
                                            continue;
                                    }

                                    // When a re-run request exists for this row, only the
                                    // combination equal to it is processed. All others are skipped
                                    // before they are counted.
                                    if (rowRequestsForReRun.Count > 0)
                                    {
                                        if (rowRequestsForReRun.ContainsKey(rowIndex))
                                        {
                                            RequestedParameters requestedParaInline = rowRequestsForReRun[rowIndex];
                                            if (requestedParaInline.Equals(ref requestedPara) == false) continue;
                                        }
                                    }
                                    DebugNumIterationsPotential++;
                                    // This filter applies when preset needle selection is not
                                    // required, optimized mode is on, and the combination needs a
                                    // new stroke. In that case a state flagged as valid only when
                                    // a system joins an existing stroke is not expanded. Such
                                    // combinations are counted as potential but not as actual.
                                    if (globAccessor.McConfigData.IsPreSetNeedleSelectionRequired == false &&
                                        lastState.IsOnlyValidIfSystemIsAddedToExistingStroke == true && // only process if the stroke has been created for handling a different system, not the current one                                        
                                        globAccessor.UseOptimizedMode == true && // only if we are using the optimized mode
                                        isNewStrokeRequired == true)
                                    {
                                        
                                    }
                                    else
                                    {
                                        DebugNumIterationsActual++;
                                        if (multiThreadedInfo != null)
                                        {
                                            // The work item gets a copy of requestedPara, so later
                                            // changes in these loops do not reach it. The row's
                                            // multi-system flag is read at queue time.
                                            multiThreadedInfo.AddWork(new StatePlusRequest(k, lastState, requestedPara,
                                                globAccessor.PatternCache.Get(rowIndex).IsMultiSystemOptimized));
                                        }
                                        else
                                        {
                                            OptimState newState = ProcessingOfOneRow.ProcessOneRowForOptimization(lastState,
                                                requestedPara, globAccessor.PatternCache.Get(rowIndex).IsMultiSystemOptimized,
                                                globAccessor, processingAndErrorStatus);
                                            // A Failed status on the shared status object aborts
                                            // all loops, while NotPossible only rejects this one
                                            // result.
                                            if (processingAndErrorStatus.Status == ProcessingAndErrorState.ProcessingStatus.Failed)
                                                break;
                                            if (newState != null)
                                            {
                                                // A result is kept only if the status is not
                                                // NotPossible and, on the last row of a multi-system
                                                // range, its end color configuration matches.
                                                if (processingAndErrorStatus.Status != ProcessingAndErrorState.ProcessingStatus.NotPossible &&
                                                    IsMultiSystemCheckForLastRowOk(
                                                        newState,
                                                        rowIndex,
                                                        globAccessor.PatternCache.Get(rowIndex).IsMultiSystemOptimized,
                                                        globAccessor))
                                                {
                                                    processedCount++;
                                                    // Records which previous state produced this result.
                                                    // EvaluateNewState uses it to break ties.
                                                    newState.lastStateIndex = k;
                                                    EvaluateNewState(newState, newStates, globAccessor);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            if (processingAndErrorStatus.Status == ProcessingAndErrorState.ProcessingStatus.Failed)
                                break;
                        }
                    }
                    if (processingAndErrorStatus.Status == ProcessingAndErrorState.ProcessingStatus.Failed)
                        break;
                }

                if (processingAndErrorStatus.Status == ProcessingAndErrorState.ProcessingStatus.Failed)
                    break;

                if (processingAndErrorStatus.Status == ProcessingAndErrorState.ProcessingStatus.Failed)
                    break;
            }

            // The calling thread starts the workers, drains the queue alongside them, and waits
            // for both workers to signal completion before reading any result.
            if (multiThreadedInfo != null)
            {
                multithreadedRowProcessingInformation.RunRowProcessingThreads();
                ProcessParallel(multithreadedRowProcessingInformation, ref mainThreadWorkCounter);
                multithreadedRowProcessingInformation.WaitForProcessingThreads();

                // Results are merged in queue order, not in finishing order, so the merge does not
                // depend on thread scheduling. The first failed item copies its status into the
                // caller's status and stops the merge.
                for (int k = 0; k < multithreadedRowProcessingInformation.work.Count; k++)
                {
                    StatePlusRequest statePlusRequest = multithreadedRowProcessingInformation.work[k];
                    if (statePlusRequest.processingAndErrorStatus.Status == ProcessingAndErrorState.ProcessingStatus.Failed)
                    {
                        statePlusRequest.processingAndErrorStatus.CopyTo(processingAndErrorStatus);
                        break;
                    }
                    if (statePlusRequest.newState != null)
                    {
                        if (statePlusRequest.processingAndErrorStatus.Status != ProcessingAndErrorState.ProcessingStatus.NotPossible &&
                            IsMultiSystemCheckForLastRowOk(
                                statePlusRequest.newState,
                                rowIndex,
                                globAccessor.PatternCache.Get(rowIndex).IsMultiSystemOptimized,
                                globAccessor))
                        {
                            statePlusRequest.newState.lastStateIndex = statePlusRequest.stateIndex;
                            EvaluateNewState(statePlusRequest.newState, newStates, globAccessor);
                        }
                    }
                }
                // Clearing leaves the queue empty for the next call. workIndex is reset by
                // RunRowProcessingThreads.
                multithreadedRowProcessingInformation.work.Clear();
            }

            // Pruning runs at the end of every call, including the intermediate pass of divided
            // processing, on the states gathered so far.
            FindStatesThatAreEquivalentIfStrokeStartPositionIsIgnored(newStates,globAccessor);
        }

        /// <summary>
        /// Builds the start state from YcStaticPara and the clamp settings. A side uses a clamp
        /// only if clamps are enabled and the machine configuration has at least one clamp position
        /// on that side.
        /// </summary>
        internal static OptimState CreateStartState(int fromRowIndex, int toRowIndex, StrokeGenGlobAccessor globAccessor)
        {
            bool useClamp = globAccessor.TechnicConfigData.UseClamp;
            bool clampLeft = useClamp && globAccessor.McConfigData.MachineData.Attrib.Clamp.UsedConfig.CountClampPosLeft > 0;
            bool clampRight = useClamp && globAccessor.McConfigData.MachineData.Attrib.Clamp.UsedConfig.CountClampPosRight > 0;
            return OptimState.CreateStartState(
                new ProcessStateData(
                    new ProcessStateData(
                        globAccessor.McConfigData.YcStaticPara, useClamp, clampLeft, clampRight)));
        }

        /// <summary>
        /// Returns the knitting systems allowed for a row. A row with a fixed system gets only that
        /// system. Otherwise a warp rotation row gets just the system numbered systemCount, and any
        /// other row gets systems 1 through systemCount. For example, systemCount 3 yields systems
        /// 1, 2 and 3. A systemCount of 0 yields an empty array, which leaves ProcessAllStates
        /// nothing to try.
        /// </summary>
        private static IControlDataEnums.KnittingSystem[] GetPossibleSystemNumbers(RowDataCache cacheRow, int systemCount)
        {
            IControlDataEnums.KnittingSystem[] possibleSystemNumbers;
            if (cacheRow.KnitSys == null)
            {
                if (cacheRow.HasWarpRotation)
                {
                    // other version: if (cacheRow.IsWarpRotationOnlyInRow)
                    //     return new IControlDataEnums.KnittingSystem[] { IControlDataEnums.KnittingSystem.CshSyringeThreadTensioner };
                    // The highest usable system number is cast directly to the system enum.
                    return new IControlDataEnums.KnittingSystem[] { (IControlDataEnums.KnittingSystem)systemCount };
                }
                // other version: if (cacheRow.CarriageDirectionInRow == CarriageDirection.SEFRESystemOne || ... SEFRESystemTwo)
                //     possibleSystemNumbers = new IControlDataEnums.KnittingSystem[] { IControlDataEnums.KnittingSystem.Sefre }; else
                {
                    possibleSystemNumbers = new IControlDataEnums.KnittingSystem[systemCount];
                    for (int i = 0; i < possibleSystemNumbers.Length; i++)
                    {
                        possibleSystemNumbers[i] = (IControlDataEnums.KnittingSystem)(i + 1);
                    }
                }
            }
            else
            {
                possibleSystemNumbers = new IControlDataEnums.KnittingSystem[] { cacheRow.KnitSys.Value };
            }

            return possibleSystemNumbers;
        }

        /// <summary>
        /// Multi-system rows and rows without a fixed direction may run in either direction, and
        /// right-to-left is tried first. Otherwise only the row's own direction is allowed.
        /// </summary>
        private static CarriageDirection[] GetPossibleCarriageDirections(CarriageDirection? carrDir, bool isMultiSysRow, bool isWarpRotationRowOnly = false)
        {
            CarriageDirection[] possibleCarriageDirections;
            if (isMultiSysRow || carrDir == null)
            {
                // other version: if (isWarpRotationRowOnly) return new CarriageDirection[] { CarriageDirection.WarpActuator };
                possibleCarriageDirections = new CarriageDirection[] { CarriageDirection.RightToLeft, CarriageDirection.LeftToRight };
            }
            else
            {
                CarriageDirection parsedValue = carrDir.Value;
                // other version: if (parsedValue == CarriageDirection.UwrRingRetainer) throw new Exception();
                possibleCarriageDirections = new CarriageDirection[] { parsedValue };
            }

            return possibleCarriageDirections;
        }

        /// <summary>
        /// Returns the color keys to try for a direction. Rows that are not multi-system optimized,
        /// or that lack range information, get a single empty key. The first row of a range takes
        /// its keys from the range's start lists, and later rows take the keys the state carries.
        /// Right-to-left uses the left lists and left-to-right the right lists. An empty result
        /// makes the caller skip that direction.
        /// </summary>
        private static Key16[] GetPossibleMSColorKeys(OptimState state, CarriageDirection carriageDirection, int rowIndex,
            RowDataCache cacheRow, StrokeGenGlobAccessor globAccessor)
        {
            Key16[] YcKeys;

            if (cacheRow.IsMultiSystemOptimized)
            {
                MultiSystemRangeInfo colorInfo = globAccessor.PatternCache.Get(rowIndex).MsInfo;
                if (colorInfo == null)
                {
                    return new Key16[] { Key16.Empty };
                }

                List<Key16> YcKeysList = new List<Key16>();
                if (colorInfo.indexFirstRow == rowIndex)
                {
                    // This sets the flag on the shared cache entry, so it persists beyond this
                    // call.
                    colorInfo.isFirst = true;
                    if (carriageDirection == CarriageDirection.RightToLeft)
                        foreach (MultiSystemGlobalYcInfo yc in colorInfo.YcKeysActLeft)
                            YcKeysList.Add(yc.ycOrMasterYcFromPlatingColorKey);
                    else
                        foreach (MultiSystemGlobalYcInfo yc in colorInfo.YcKeysActRight)
                            YcKeysList.Add(yc.ycOrMasterYcFromPlatingColorKey);
                }
                else
                {
                    if (carriageDirection == CarriageDirection.RightToLeft)
                        foreach (MultiSystemGlobalYcInfo yc in state.ProcStateData.MultiSystemData.ycActLeft)
                            YcKeysList.Add(yc.ycOrMasterYcFromPlatingColorKey);
                    else
                        foreach (MultiSystemGlobalYcInfo yc in state.ProcStateData.MultiSystemData.ycActRight)
                            YcKeysList.Add(yc.ycOrMasterYcFromPlatingColorKey);
                }
                YcKeys = YcKeysList.ToArray();
            }
            else
            {
                YcKeys = new Key16[] { Key16.Empty };
            }

            return YcKeys;
        }

        /// <summary>
        /// Divided processing is offered only when it is enabled for the case at hand. With
        /// MultiFabricPieceCount above 1 it requires DoOptimizeStrokeOnSecondTechRun, otherwise
        /// DoOptimizeStrokeOnTechRun. When it is disabled, or when the row is not divisible, only
        /// NoOptimation is returned.
        /// </summary>
        private static OptimizationKind[] GetPossibleOptimization(RowDataCache cacheRow, StrokeGenGlobAccessor globAccessor, CarriageDirection? carrDir)
        {
            if (!globAccessor.TechnicConfigData.DoOptimizeStrokeOnSecondTechRun && globAccessor.State.MultiFabricPieceCount > 1)
                return new OptimizationKind[] { OptimizationKind.NoOptimation };
            else if (!globAccessor.TechnicConfigData.DoOptimizeStrokeOnTechRun && globAccessor.State.MultiFabricPieceCount <= 1)
                return new OptimizationKind[] { OptimizationKind.NoOptimation };

            OptimizationKind[] possibilities;
            //execute optimizations, if possible
            if (cacheRow.IsRowDevidableForOptimization)
            {
                if (carrDir == null)
                    possibilities = new OptimizationKind[] { OptimizationKind.NoOptimation, OptimizationKind.DevideAreasLeftFirst, OptimizationKind.DevideAreasRightFirst };
                else
                    possibilities = new OptimizationKind[] { OptimizationKind.NoOptimation, OptimizationKind.DevideAreasLeftFirst, OptimizationKind.DevideAreasRightFirst };
            }
            else
            {
                possibilities = new OptimizationKind[] { OptimizationKind.NoOptimation };
            }

            return possibilities;
        }

        /// <summary>
        /// Returns the needle preset variants for a row and direction. Warp-rotation-only rows, and
        /// rows whose lookup entry is missing or has no preselection value, get only
        /// ShortCarriageWay. Otherwise FreeSystemInFollowingStroke and ExtendedCarriageWayForPreset
        /// are both tried, which doubles the combinations for that direction.
        /// </summary>
        private static NeedlePresetKind[] GetPossibleNeedlePresetPossibilities(RowDataCache cacheRow, CarriageDirection carrDir, ProcessRowArea optType)
        {
            NeedlePresetKind[] needlePermutations;
            if (cacheRow.IsWarpRotationOnlyInRow)
            {
                needlePermutations = new NeedlePresetKind[] { NeedlePresetKind.ShortCarriageWay };
                return needlePermutations;
            }
            // other version: if (carrDir == CarriageDirection.SEFRESystemOne || ... SEFRESystemTwo || ... WarpActuator || ... WarpActuatorIdle || ... WarpActuatorTakeback)
            //     return new NeedlePresetKind[] { NeedlePresetKind.NoPermutationToProcess };
            // The lookup table is indexed by the direction's and the area's underlying byte
            // values. Both enums must therefore stay within the table's dimensions.
            RowDataCache.RowRangeDeciNic deciNeesPossiblePos = cacheRow.RangesOfNeedleSelection[(byte)carrDir, (byte)optType];
            if (deciNeesPossiblePos == null || deciNeesPossiblePos.IsPreselectionValueAvailable == false)
            {
                needlePermutations = new NeedlePresetKind[] { NeedlePresetKind.ShortCarriageWay };
            }
            else
            {
                needlePermutations = new NeedlePresetKind[] { NeedlePresetKind.FreeSystemInFollowingStroke,
                                                              NeedlePresetKind.ExtendedCarriageWayForPreset };
            }
            return needlePermutations;
        }

        /// <summary>
        /// States are rejected here only on the last row of a multi-system range. There the range's
        /// end keys for both sides are sorted and handed to CheckMSEndYCConfiguration, and every
        /// other row passes.
        /// </summary>
        private static bool IsMultiSystemCheckForLastRowOk(OptimState newState, int rowIndex, bool isValidMS, StrokeGenGlobAccessor globAccessor)
        {
            if (isValidMS == false) return true;
            MultiSystemRangeInfo colorInfo = globAccessor.PatternCache.Get(rowIndex).MsInfo;
            if (colorInfo == null) return true;
            if (colorInfo.indexLastRow == rowIndex)
            {
                Key16[] yelKeysLeft = colorInfo.YcKeysLastLeft.Select(x => x.ycOrMasterYcFromPlatingColorKey).ToArray();
                Key16[] yelKeysRight = colorInfo.YcKeysLastRight.Select(x => x.ycOrMasterYcFromPlatingColorKey).ToArray();
                // Sorting gives each side a fixed order, independent of how the range lists were
                // filled.
                Array.Sort(yelKeysLeft);
                Array.Sort(yelKeysRight);
                if (!newState.CheckMSEndYCConfiguration(yelKeysLeft, yelKeysRight))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Inserts a candidate or merges it with an equal state already in the list. An equal state
        /// is replaced when the new one is cheaper, for example 8 against 10. On equal cost it is
        /// replaced only if the new state's predecessor is not flagged join-only while the existing
        /// one's is, and the new state also has fewer strokes or comes from an earlier previous
        /// state.
        /// </summary>
        private static void EvaluateNewState(OptimState newState, List<OptimState> newStates, StrokeGenGlobAccessor globAccessor)
        {
            bool alreadyExsists = false;
            long totalCost = newState.GetTotalKnittingTime();

            for (int i = 0; i < newStates.Count; i++)
            {
                if (OptimState.IsEqualState(newState, newStates[i]))
                {
                    alreadyExsists = true;

                    long totalCostI = newStates[i].GetTotalKnittingTime();
                    if (totalCost < totalCostI)
                    {
                        newStates[i] = newState;
                    }
                    else if (totalCost == totalCostI)
                    {
                        if (newState.PreviousState != null && newStates[i].PreviousState != null &&
                            newState.PreviousState.IsOnlyValidIfSystemIsAddedToExistingStroke == false && 
                            newStates[i].PreviousState.IsOnlyValidIfSystemIsAddedToExistingStroke == true)
                        {
                            // sonst: Berechnung sieht zwar keine Änderung vor, aber der Zustand beim Strickverlauf muss sich doch unterscheiden,
                            // sonst tritt rekursiver Aufruf von Evaluate State auf und es wird ewig bearbeitet
                            if (newState.AllStrokes.Length < newStates[i].AllStrokes.Length || // stroke mit weniger Strichen bevorzugen
                                newStates[i].lastStateIndex > newState.lastStateIndex)
                            {
                                newStates[i] = newState;
                            }
                        }
                    }

                    // In optimized mode the scan stops at the first equal state. Otherwise every
                    // further equal state is compared and may be replaced as well.
                    if (globAccessor.UseOptimizedMode)
                        break;
                }
            }

            // Added only when no equal state was found. Merging replaces entries in place, so it
            // never changes the list length.
            if (alreadyExsists == false)
            {
                newStates.Add(newState);
            }
        }

        /// <summary>
        /// Compares states pairwise. For each pair that would be equal if a new stroke were
        /// started, the more expensive state, or the earlier one on equal cost, is flagged
        /// join-only. That state is also marked for removal when its current stroke is an S0 stroke
        /// or last used a system at or above MaxUsableKnitSys. For example, if k costs 10 and j
        /// costs 8, k is flagged, and it is removed if its stroke last used system 6 while
        /// MaxUsableKnitSys is 6.
        /// </summary>
        private static void FindStatesThatAreEquivalentIfStrokeStartPositionIsIgnored(List<OptimState> newStates, StrokeGenGlobAccessor globAccessor)
        {
            for (int k = 0; k < newStates.Count - 1; k++)
            {
                for (int j = k + 1; j < newStates.Count; j++)
                {
                    // States already marked for removal take no part in further comparisons.
                    if (newStates[j].IsSlowStateAndWillBeRemoved == false &&
                        newStates[k].IsSlowStateAndWillBeRemoved == false)
                    {
                        if (OptimState.IsEqualStateIfNewStrokeIsStarted(newStates[j], newStates[k]))
                        {
                            float totalCostNewState = newStates[k].GetTotalKnittingTime();
                            float totalCostExistingState = newStates[j].GetTotalKnittingTime();
                            if (totalCostExistingState < totalCostNewState ||
                                totalCostExistingState.Equals(totalCostNewState))
                            {
                                if (newStates[k].CurrentStroke != null)
                                {
                                    int? sys = newStates[k].CurrentStroke.GetLastUsedKnittingSystemS1ToS6();
                                    if (sys != null && sys >= globAccessor.McConfigData.MaxUsableKnitSys)
                                    {
                                        newStates[k].IsSlowStateAndWillBeRemoved = true;
                                    }

                                    if (newStates[k].CurrentStroke.IsS0Stroke())
                                    {
                                        newStates[k].IsSlowStateAndWillBeRemoved = true;
                                    }
                                }
                                newStates[k].IsOnlyValidIfSystemIsAddedToExistingStroke = true;
                            }
                            else
                            {
                                if (newStates[j].CurrentStroke != null)
                                {
                                    int? sys = newStates[j].CurrentStroke.GetLastUsedKnittingSystemS1ToS6();
                                    if (sys != null && sys >= globAccessor.McConfigData.MaxUsableKnitSys)
                                    {
                                        newStates[j].IsSlowStateAndWillBeRemoved = true;
                                    }

                                    if (newStates[j].CurrentStroke.IsS0Stroke())
                                    {
                                        newStates[j].IsSlowStateAndWillBeRemoved = true;
                                    }
                                }
                                newStates[j].IsOnlyValidIfSystemIsAddedToExistingStroke = true;
                            }
                        }
                    }
                }
            }

            // Iterates over a copy because removing items from the list while enumerating that
            // same list would throw.
            foreach (OptimState state in newStates.ToArray())
            {
                if (state.IsSlowStateAndWillBeRemoved)
                    newStates.Remove(state);
            }
        }

        /// <summary>
        /// Claims items one at a time with an atomic increment, so each index goes to exactly one
        /// thread. With three items, for example, the claims return 0, 1 and 2, and the next claim
        /// returns 3 and ends the loop. Each result is written into its own item, so no two threads
        /// write the same slot.
        /// </summary>
        private static void ProcessParallel(MultithreadedRowProcessingInformation rpi, ref int debugWorkCounter)
        {
            int workInd;
            while ((workInd = Interlocked.Increment(ref rpi.workIndex)) < rpi.work.Count)
            {
                if (workInd >= rpi.work.Count)
                    break;
                debugWorkCounter++;
                rpi.work[workInd].newState = ProcessingOfOneRow.ProcessOneRowForOptimization(
                    rpi.work[workInd].state,
                    rpi.work[workInd].request,
                    rpi.work[workInd].IsMultiSystemOptimized,
                    rpi.globAccessor,
                    rpi.work[workInd].processingAndErrorStatus);
            }
        }
    }
}
