/*
 * Tracks the phase and row progress of the pattern processing: row readers such as ReadPhxData
 * write ProcessingRow and MaxRows. Each change of ActivePhase measures the time since the previous
 * change with the Win32 performance counter. If an optional profiler events assembly exists at a
 * fixed path, each phase change is also sent to it as an event named after the new phase.
 */
using Phx.Components.Infrastructure.Win32Helper;
using System;
using System.IO;
using System.Reflection;

namespace Phx.Components.UI.Views.GA_Processor
{
    public class GA_ProgressMonitor
    {
        public enum Phase
        {
            Ready = 0,
            Read_Phönix_Data = 1,
            Process_StichData = 2,
            Process_Drop = 3,
            Calculate_RowNumbers = 4,
            FindRightRightInRows = 5,
            CreateLinks = 6,
            Calculate_Base_Control_Points = 7,
            CreateGridDataFromPattern = 8,
            SetLineTorsionRelations = 9,
            FindStartOfWales = 10,
            AssignWaleIndexes = 11,
            CreateWaleOverlaps = 12,
            CreateWaleLines = 13,
            DisplayResult = 14,
            Calculate_Distortions = 15,
            FindWaleLines = 16,
            CalculateWaleZOrder = 17,
            SortWaleRenges = 18,
            AssignWaleZValues = 19,
            MergeOverlappingRelations = 20,
            RemoveDuplicateWaleRanges = 21,
            CreateRelationsForIntersections = 22,
            AssignLineZValues = 23,
            Calculate_IntersectionsFast = 24,
            AssignTuckTopZValues = 25,
            MoveControlPoints = 26
        };

        /// <summary>
        /// Written by the row readers; this class itself never reads them.
        /// </summary>
        public int MaxRows;

        public int ProcessingRow;

        private MethodInfo signalEvent = null;
        private GA_ProgressMonitor.Phase activePhase;


        long performanceFrequency;
        long startCounter;
        long lastReadyCounter;


        public GA_ProgressMonitor()
        {
            // Loading is best-effort: any failure leaves signalEvent null, and phase changes then
            // only measure time.
            if (File.Exists(@"C:\Program Files\Red Gate\ANTS Performance Profiler 7\RedGate.Profiler.UserEvents.dll"))
            {
                try
                {
                    var assembly = Assembly.LoadFrom(@"C:\Program Files\Red Gate\ANTS Performance Profiler 7\RedGate.Profiler.UserEvents.dll");
                    var profilerEvent = assembly.GetType("RedGate.Profiler.UserEvents.ProfilerEvent", true, true);
                    this.signalEvent = profilerEvent.GetMethod("SignalEvent", BindingFlags.Static | BindingFlags.Public, null, CallingConventions.Any, new Type[] { typeof(string) }, null);
                }
                catch (Exception)
                {
                    // who cares
                }
            }

            this.activePhase = Phase.Ready;
            Win32Kernel32.QueryPerformanceFrequency(out performanceFrequency);
            // startCounter marks the start of the first phase; each phase change moves it to the
            // counter value taken at that change.
            Win32Kernel32.QueryPerformanceCounter(out startCounter);
        }

        public GA_ProgressMonitor.Phase ActivePhase 
        { 
            get => this.activePhase; 

            set 
            { 
                if (this.activePhase != value)
                {
                    // Leaving Ready records the start of a whole run, which is used for the total
                    // once Ready is set again.
                    if (this.activePhase == Phase.Ready)
                        Win32Kernel32.QueryPerformanceCounter(out this.lastReadyCounter);

                    var endCounter = -1l;
                    Win32Kernel32.QueryPerformanceCounter(out endCounter);
                    // Counter ticks divided by ticks per second give seconds; for example,
                    // 25,000,000 ticks at 10,000,000 per second is 2.5 s, formatted as 2500 ms.
                    var deltaTime = (((double)(endCounter - startCounter) * 1_000_000) / (double)performanceFrequency) / 1_000_000.0;
                    #pragma warning disable CS0219 // Variable is assigned but its value is never used
                    var test = string.Format("{0} Time(ms): {1:00.0}", this.ActivePhase, deltaTime * 1000);
                    #pragma warning restore CS0219 // Variable is assigned but its value is never used

                    if (value == Phase.Ready)
                    {
                        deltaTime = (((double)(endCounter - this.lastReadyCounter) * 1_000_000) / (double)performanceFrequency) / 1_000_000.0;
                        test = string.Format("Total Time(ms): {0:00.0}", deltaTime * 1000);
                    }

                    this.startCounter = endCounter;

                    this.activePhase = value;
                    // The event carries the new phase's name; setting the phase that is already
                    // active does nothing.
                    if (this.signalEvent != null)
                        this.signalEvent.Invoke(null, new object[] { this.ActivePhase.ToString() });
                }
            }
        }
        
    }
}
