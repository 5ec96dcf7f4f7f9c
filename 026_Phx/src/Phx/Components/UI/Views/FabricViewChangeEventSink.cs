using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

namespace Phx.Components.UI.Views
{
    /// <summary>
    /// Eventsink that gathers "Changed" events.  The handling is done in the timer tick.
    /// </summary>
    internal sealed class FabricViewChangeEventSink : ICleanup
    {
        private DispatcherTimer timer;
        private bool isHandled = true;

        private IStateDataBase baseStateData;
        private Queue<StateDataChangedMessage> queuedArgs = new Queue<StateDataChangedMessage>();
        private FabricViewModel model;
        /// <summary>
        /// Empty range is MaxValue to MinValue, so the first changed row sets both bounds.
        /// </summary>
        private int minChangedRow = int.MaxValue;
        private int maxChangedRow = int.MinValue;
        private bool doGloballUpdate;

        private NeedleDataKind relevantNeedleDataChanges;   // is initalized in ctor.
        private bool[] relevantControlDataChanges;         // is initalized in ctor.

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="model">the model of the view</param>
        /// <param name="stateData">the statedata the view is bound to.</param>
        public FabricViewChangeEventSink(IStateDataBase baseStateData, FabricViewModel model)
        {
            this.baseStateData = baseStateData;
            if (this.baseStateData != null)
            {
                this.baseStateData.Changed += OnStateDataChanged;
            }

            // other version: this.relevantNeedleDataChanges =
            // other version: NeedleDataKind.PenetrationRow |
            // other version: NeedleDataKind.Needle |
            // other version: NeedleDataKind.ThreadType |
            // other version: NeedleDataKind.UseYLoopTwist;

            // The flag array is sized by the largest enum value, not the count, so every
            // ControlDataKind casts to a valid index.
            int maxValueOfControlDataKindAsInt = ((ControlDataKind[])Enum.GetValues(typeof(ControlDataKind))).Max(a => (int)a);

            this.relevantControlDataChanges = new bool[maxValueOfControlDataKindAsInt + 1];
            {
                this.relevantControlDataChanges[(int)ControlDataKind.StitchLengthFront] = true;
                this.relevantControlDataChanges[(int)ControlDataKind.StitchLengthRear] = true;

                // other version: this.relevantControlDataChanges[(int)ControlDataKind.XDeviationA] = true;
                // other version: this.relevantControlDataChanges[(int)ControlDataKind.XDeviationE] = true;
                // other version: this.relevantControlDataChanges[(int)ControlDataKind.YDeviationA] = true;
                // other version: this.relevantControlDataChanges[(int)ControlDataKind.YDeviationE] = true;

                // other version: this.relevantControlDataChanges[(int)ControlDataKind.XDisplacementA] = true;
                // other version: this.relevantControlDataChanges[(int)ControlDataKind.XDisplacementE] = true;
                // other version: this.relevantControlDataChanges[(int)ControlDataKind.YDisplacementA] = true;
                // other version: this.relevantControlDataChanges[(int)ControlDataKind.YDisplacementE] = true;
            }

            this.timer = new DispatcherTimer(DispatcherPriority.Background);
            this.model = model;
            // Changes are batched, and handled at most once per 100 ms at background priority.
            this.timer.Interval = TimeSpan.FromMilliseconds(100);
            this.timer.Tick += OnTimerTick;
            this.timer.Start();
        }

        /// <summary>
        /// Unregister from events.
        /// </summary>
        public void Cleanup()
        {
            if (this.baseStateData != null)
            {
                this.baseStateData.Changed -= OnStateDataChanged;
            }

            this.timer.Stop();
        }

        /// <summary>
        /// Invoked by the fabric view to obtain the range to update, after a statedata
        /// changed event occured.
        /// </summary>
        /// <param name="minChangedRow">the very first row to update</param>
        /// <param name="maxChangedRow">the very last row to update</param>
        public void GetAndClearUpdateRange(out int minChangedRow, out int maxChangedRow, out bool doGlobalUpdate)
        {
            // Reads and resets the range as one step under the lock Load also takes, so no row
            // added in between is lost.
            lock (this)
            {
                minChangedRow = this.minChangedRow;
                maxChangedRow = this.maxChangedRow;
                doGlobalUpdate = this.doGloballUpdate;

                // After the read the range is empty again; a caller receiving MaxValue/MinValue
                // has no local rows to update.
                this.minChangedRow = int.MaxValue;
                this.maxChangedRow = int.MinValue;
                this.doGloballUpdate = false;
            }
        }

        /// <summary>
        /// The State data has changed.  This method is executed in the main thread and called
        /// if this is the eventsink of a register IPattern control.
        /// Just queues this event; and the timer entry is used to update the more expensive calculations.
        /// </summary>
        private void OnStateDataChanged(object sender, EventArgs<StateDataChangedMessage> e)
        {
            // if we are in a exapanded stated mode, we canno access the state data.
            // exsit imediately forom changedevents.

            IExpandedStateData expState = this.baseStateData as IExpandedStateData;
            if (expState != null)
            {
                // A zero timeout only probes the lock: if it cannot be taken now the event is
                // dropped, not queued.
                if (!expState.SinglePattern.Order.LockForExpandedStates.TryEnterReadLock(0))
                {
                    return;
                }

                // The lock is released at once; the probe only decides whether the event is
                // queued.
                expState.SinglePattern.Order.LockForExpandedStates.ExitReadLock();
            }

            // Store events in queue.
            this.queuedArgs.Enqueue(e.Argument);
            // Only flags work; the costly range calculation runs later on the timer tick.
            this.isHandled = false;
        }

        /// <summary>
        /// The timer tick method handles the update of the changed rows.
        /// If this is not performed imediatelly, there is currently no way to have a
        /// patterndata update within a expanded state iteration.
        /// example: Set Height with the (U)-key.  Here we cannot lock read
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            if (this.isHandled == false)
            {
                this.Load();
                this.isHandled = true;
            }
        }

        /// <summary>
        /// The timer tick method handles the update of the changed rows.
        /// </summary>
        private void Load()
        {
            // The timer is paused while the queue is drained so no tick re-enters Load.
            this.timer.IsEnabled = false;

            lock (this)
            {
                StateDataChangedMessage[] items = this.queuedArgs.ToArray();
                this.queuedArgs.Clear();

                for (int i = 0; i < items.Count(); i++)
                {
                    // If the PD or the BD has changed we do a all global update.
                    if (false /* other version: (items[i].Kind & (StateDataKind.PatternData | StateDataKind.ClothSizeData)) != 0 */)
                    {
                        // A global update makes row ranges pointless, so the per-row pass below is
                        // skipped.
                        this.doGloballUpdate = true;
                    }
                }

                if (this.doGloballUpdate == false)
                {
                    for (int i = 0; i < items.Count(); i++)
                    {
                        bool isRelevant = false;

                        if (items[i].ChangedNeedleData != null)
                        {
                            foreach (NeedleDataKind kind in items[i].ChangedNeedleData)
                            {
                                // A flag test, so one matching bit in a combined kind is enough.
                                if ((this.relevantNeedleDataChanges & kind) != 0)
                                {
                                    isRelevant = true;
                                }
                            }
                        }

                        if (items[i].ChangedControlData != null)
                        {
                            foreach (ControlDataKind kind in items[i].ChangedControlData)
                            {
                                if (this.relevantControlDataChanges[(int)kind] == true)
                                {
                                    isRelevant = true;
                                }
                            }
                        }

                        if (isRelevant)
                        {
                            // Update this rows.
                            foreach (int row in items[i].ChangedRows)
                            {
                                if (row < this.minChangedRow)
                                {
                                    this.minChangedRow = row;
                                }

                                if (row > this.maxChangedRow)
                                {
                                    this.maxChangedRow = row;
                                }
                            }
                        }
                    }
                }
            }

            // Re-enabled after the lock is released, so the next batch is handled on a later tick.
            this.timer.IsEnabled = true;
        }
    }
}
