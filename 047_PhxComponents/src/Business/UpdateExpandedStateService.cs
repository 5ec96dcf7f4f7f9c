/*
 * Reference-counts registrations of patterns per design state, so the shared expanded-state
 * updater queues a design state once and drops it when its last registration goes away. The first
 * registration for a design state waits for any writer on the order's expanded-state lock, fills a
 * missing expanded state through a technical workflow, then queues the pattern. Later
 * registrations only raise the count. Each registration returns a token whose id is recorded, and
 * unregistering with a recorded token lowers the count and removes the queue entry at zero.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PatternData = Phx.Components.Data.PatternData;

namespace Phx.Components.Business
{
    internal class UpdateExpandedStateService : IUpdateExpandedStateService, IDisposable
    {
        #region fields

        /// <summary>
        /// Number of live registrations per design state; a key is present only while its count is
        /// at least 1.
        /// </summary>
        private readonly Dictionary<PatternData.State.IDesignStateData, int> monitoredDesignStates 
            = new Dictionary<PatternData.State.IDesignStateData, int>();

        #endregion fields

        #region methods

        public async Task<IUpdateExpandedStateRegisterToken> RegisterExpandedState(PatternData.Pattern.ISinglePatternData singlePattern)
        {
            // Repeat registrations skip the lock wait, the workflow and the queueing, and only add
            // a count and a token.
            if (monitoredDesignStates.ContainsKey(singlePattern.DesignState))
            {
                monitoredDesignStates[singlePattern.DesignState]++;
                var updateExpandedStateRegisterToken = new UpdateExpandedStateRegisterToken(singlePattern);
                expandedStateUpdaterTokens.Add(updateExpandedStateRegisterToken.Id);
                return updateExpandedStateRegisterToken;
            }
            else
            {
                // The count is set before any await, so a second call made while this one is
                // suspended takes the repeat branch above.
                monitoredDesignStates[singlePattern.DesignState] = 1;
            }


            // Taking and at once releasing the read lock blocks until no writer holds it; the zero
            // timeout avoids a blocking call when the lock is free.
            if (!singlePattern.Order.LockForExpandedStates.TryEnterReadLock(0))
            {
                singlePattern.Order.LockForExpandedStates.EnterReadLock();
            }
            singlePattern.Order.LockForExpandedStates.ExitReadLock();


            // A missing expanded state is built by the Update workflow before queueing, picking
            // the "-kw" file for that project kind.
            if (singlePattern.ExpandedState == null)
            {
                var technicalProcessing = DependencyInjectionFactory.GetInstance<Technic.ITechnicalProcessing>();
                technicalProcessing.InstanceId = Technic.InstanceIdentification.AutoExpand;
                technicalProcessing.PatternData = singlePattern.Order.PatternCollection.PatternProject;
                technicalProcessing.SinglePattern = singlePattern;
                if (technicalProcessing.PatternData.ProjectKind == PatternData.PatternProject.PatternProjectKind.PatternKw /* PatternProjectConfigKW: the Kw project, whose workflows are the "-kw" files (as TechnicService) */)
                {
                    technicalProcessing.LoadWorkflow(Infrastructure.ApplicationSettings.Directories.TechnicalWorkflowDirectory + "Update-kw.xml");
                }
                else
                {
                    technicalProcessing.LoadWorkflow(Infrastructure.ApplicationSettings.Directories.TechnicalWorkflowDirectory + "Update.xml");
                }

                await technicalProcessing.AutoExpandProcess.Update(singlePattern);
            }

            expandedStateUpdater.AddExpandedStateToUpdateQueue(singlePattern);

            var updateExpandedStateRegisterToken2 = new UpdateExpandedStateRegisterToken(singlePattern);
            expandedStateUpdaterTokens.Add(updateExpandedStateRegisterToken2.Id);
            return updateExpandedStateRegisterToken2;
        }

        public bool IsRegisteredExpandedState(PatternData.Pattern.ISinglePatternData singlePattern)
        {
            // Keys on the design state, so any pattern sharing that state reports as registered.
            return monitoredDesignStates.ContainsKey(singlePattern.DesignState);
        }
        internal void UnregisterExpandedState(PatternData.Pattern.ISinglePatternData singlePattern, UpdateExpandedStateRegisterToken token)
        {
            // A null token, or one already used or never issued here, leaves the counts unchanged,
            // so a double unregister cannot lower a count twice.
            if (token == null || !expandedStateUpdaterTokens.Contains(token.Id)) return;
            expandedStateUpdaterTokens.Remove(token.Id);

            if (monitoredDesignStates.ContainsKey(singlePattern.DesignState))
            {
                monitoredDesignStates[singlePattern.DesignState]--;
                // For example, two registrations give a count of 2; the first unregister leaves 1,
                // the second reaches 0 and dequeues.
                if (monitoredDesignStates[singlePattern.DesignState] == 0)
                {
                    expandedStateUpdater.RemoveExpandedStateFromUpdateQueue(singlePattern);
                    monitoredDesignStates.Remove(singlePattern.DesignState);
                }
            }
        }

        public void UpdateNow(PatternData.Pattern.ISinglePatternData singlePattern)
        {
            expandedStateUpdater.UpdateNow(singlePattern);
        }
        #endregion methods

        public void Dispose()
        {
            expandedStateUpdater?.Dispose();
        }
        private readonly ExpandedStateUpdater expandedStateUpdater = new ExpandedStateUpdater();

        private readonly List<Guid> expandedStateUpdaterTokens = new List<Guid>();
    }

}
