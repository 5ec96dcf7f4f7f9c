using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.Views.GA_Processor;
using System.Threading;

namespace Phx.Components.UI.Views
{
    /// <summary>
    /// Converter bettween Phönix Pattern and distorted view.
    /// </summary>
    public class PatternConverter : GA_ProgressMonitor
    {
        public enum RunningProcess
        {
            Idle,
            Starting,

            GlobalUpdate,
            LocalUpdate,
            Distortions
        }

        /// <summary>
        /// Cleared under a lock when a process ends; the 3D control reads null as done.
        /// </summary>
        public Thread patConvThread;            // Thread to invoke the process methods above
        public PatternRenderer Renderer;        // The data that are stored in the fabricview
        GA_Processor.GA_PatternData pattern;
        DXInterface directX;
        GA_DistortionParameters distParams;
        GA_DisplayParameters dispParams;
        int ConversionFlags = 0;
        private ISinglePatternStateDataBase stateDataPhx;
        int incrementalFromRow;
        int incrementalToRow;
        DistortionProcessor distProc;
        RunningProcess runningProcess;

        public PatternConverter(ISinglePatternStateDataBase stateData,
                                ref GA_DistortionParameters distortionParams,
                                ref GA_DisplayParameters dispParams,
                                DXInterface directX)
        {
            this.stateDataPhx = stateData;
            this.distParams = distortionParams;
            this.dispParams = dispParams;
            this.directX = directX;
            this.ActivePhase = Phase.Read_Phönix_Data;
            this.ProcessingRow = 0;
            this.runningProcess = RunningProcess.Idle;
        }

        public void SetStateToStarting()
        {
            this.runningProcess = RunningProcess.Starting;
        }

        /// <summary>
        /// Global update.  Re-interprete all rows from phönix and update the 3d-view.
        /// </summary>
        public void ProcessGlobalUpdate()
        {
            try
            {
                this.runningProcess = RunningProcess.GlobalUpdate;
                // A new data and renderer pair is built first and assigned only when complete, so
                // an abort keeps the previous pair.
                GA_PatternData newPatternData = new GA_PatternData(this.stateDataPhx, this, directX, this.ConversionFlags);
                newPatternData.Convert(this, ref distParams, ref dispParams);  //:2.6

                PatternRenderer newFvMesh = new PatternRenderer(directX);
                newFvMesh.UpdateAll(newPatternData, dispParams, this);

                this.ActivePhase = Phase.Ready;
                this.pattern = newPatternData;
                this.Renderer = newFvMesh;

                // signalizes the use thread (the 3d-control) that we are done.
                lock (this)
                {
                    this.patConvThread = null;
                }

                runningProcess = RunningProcess.Idle;
            }
            catch (ThreadAbortException)
            {
                // signalize the run process, that we have been stopped.
                this.runningProcess = RunningProcess.Idle;
                this.patConvThread = null;
                this.ActivePhase = Phase.Ready;
            }
        }

        /// <summary>
        /// Local Update.  Re-Interprete the given row range from phönix.
        /// </summary>
        public void ProcessIncrementalUpdate()
        {
            try
            {
                // With no earlier global update there is nothing to update; the thread is still
                // cleared and the state set to Idle.
                if (pattern != null)
                {
                    this.runningProcess = RunningProcess.LocalUpdate;

                    this.pattern.ConvertIncremental(
                        this,
                        ref this.distParams,
                        ref this.dispParams,
                        this.incrementalFromRow,
                        this.incrementalToRow,
                        out int minRow,
                        out int maxRow);

                    // Redraws the range the conversion returned, which can be wider than the
                    // requested rows.
                    this.Renderer.UpdateRowRange(this.pattern, this.dispParams, minRow, maxRow, this);
                    this.ActivePhase = Phase.Ready;
                }

                // signalizes the use thread (the 3d-control) that we are done.
                lock (this)
                {
                    this.patConvThread = null;
                }

                runningProcess = RunningProcess.Idle;
            }
            catch (ThreadAbortException)
            {
                // signalize the run process, that we have been stopped.
                this.runningProcess = RunningProcess.Idle;
                this.patConvThread = null;
                this.ActivePhase = Phase.Ready;
            }
        }

        /// <summary>
        /// Calculates the rope distortion
        /// </summary>
        public void ProcessDistortions()
        {
            try
            {
                this.runningProcess = RunningProcess.Distortions;
                this.ActivePhase = Phase.Calculate_Distortions;
                // distProc is kept so StopDistortionCalculation can set DoAbort while Process
                // runs.
                this.distProc = new DistortionProcessor(pattern, ref this.distParams, ref this.dispParams);

                this.distProc.Process(this);

                this.ActivePhase = Phase.DisplayResult;
                // Works on the current pattern in place, so a global update must already have set
                // pattern and Renderer.
                this.Renderer.UpdateAll(pattern, dispParams, this);
                this.ActivePhase = Phase.Ready;

                // signalizes the use thread (the 3d-control) that we are done.
                lock (this)
                {
                    this.patConvThread = null;
                }

                runningProcess = RunningProcess.Idle;
                this.distProc = null;
            }
            catch (ThreadAbortException)
            {
                // signalize the run process, that we have been stopped.
                this.runningProcess = RunningProcess.Idle;
                this.patConvThread = null;
                this.ActivePhase = Phase.Ready;
                this.distProc = null;
            }
        }

        public void StopDistortionCalculation()
        {
            if (this.distProc != null)
            {
                try
                {
                    // distProc can be set to null on the worker thread between the check and this
                    // call, so the exception is caught.
                    this.distProc.DoAbort = true; //Nullpointer-Problem
                }
                catch (System.NullReferenceException) { }
            }
        }

        /// <summary>
        /// Returns a reference to the current pattern data.  null if no pattern is available
        /// or a global update is running.
        /// </summary>
        /// <returns></returns>
        public GA_PatternData GetPatternData()
        {
            // Returns null in any state but Idle, including Starting, so callers never see data
            // that is being changed.
            if (this.runningProcess != RunningProcess.Idle)
            {
                return null;
            }

            return this.pattern;
        }

        /// <summary>
        /// call directly before the "ProcessIncrementalUpdate" method. Maintain the changing rows.
        /// </summary>
        public void PrepareForIncrementalUpdate(int fromRow, int toRow)
        {
            // Used only by the next ProcessIncrementalUpdate; set these before starting that
            // thread.
            this.incrementalFromRow = fromRow;
            this.incrementalToRow = toRow;
        }

        public RunningProcess RuningUpdate()
        {
            return runningProcess;
        }

        public void SetConversionFlags(int flags)
        {
            ConversionFlags = flags;
        }
    }
}
