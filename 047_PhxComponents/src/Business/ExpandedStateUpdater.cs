/*
 * Keeps the expanded states of registered single patterns current by watching many change sources
 * and re-running an automatic expansion workflow when a relevant change arrives.
 * AddExpandedStateToUpdateQueue reference-counts each pattern and subscribes handlers on its
 * pending forms, configuration, design and finishing state, project collections and tables.
 * RemoveExpandedStateFromUpdateQueue mirrors those subscriptions once the count drops to zero and
 * then unloads the expanded state. Handlers filter each change and publish an
 * ExecuteInitialUpdateMessage, whose Handle adds the pattern to a pending set and starts
 * ExecuteNextUpdate when no run is active. ExecuteNextUpdate works through the set one pattern at
 * a time, is gated by a manual reset event, and waits while a transaction or undo/redo is open,
 * resuming when the transaction manager reports a closed transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Extensions;

namespace Phx.Components.Business
{
    /// <summary>
    /// Auto updates pending forms expansions
    /// </summary>
    internal class ExpandedStateUpdater : IDisposable,
        IEventAggregatorConsumer<ModuleTechnicRelevantChangedMessage>,
        IEventAggregatorConsumer<ExecuteInitialUpdateMessage>
    {
        /// <summary>
        /// One holder per registered pattern, each carrying its reference count. Every change
        /// handler scans this list to decide which patterns a change affects.
        /// </summary>
        private readonly List<SinglePatternHolder> keepActualHolders;
        /// <summary>
        /// Set to true by the first registration and set to false when the last holder is removed.
        /// Only some handlers read it: the pending-form collection, module, color arrangement,
        /// module arrangement and state data handlers, plus the module technic message handler.
        /// </summary>
        private bool isHandleEvents;
        /// <summary>
        /// Set when ExecuteNextUpdate returns early because a transaction or undo/redo is active.
        /// The transaction-closed handler reads it to decide whether to restart the run.
        /// </summary>
        private bool isExecutionInterrupted;

        /// <summary>
        /// Patterns waiting for an update. Because it is a set, repeated requests for the same
        /// pattern collapse into one entry until that pattern's run removes it. Every access to it
        /// happens inside lock (queue).
        /// </summary>
        private readonly HashSet<ISinglePatternData> queue = new HashSet<ISinglePatternData>();
        /// <summary>
        /// Signaled means no update run is in progress, so it starts signaled. ExecuteNextUpdate
        /// resets it when a run begins and sets it again on each of its return paths after that
        /// reset.
        /// </summary>
        private System.Threading.ManualResetEvent updateFree = new System.Threading.ManualResetEvent(true);
        /// <summary>
        /// Resolved once from dependency injection. The constructor subscribes to TransactionClosed
        /// only when a manager was returned.
        /// </summary>
        private readonly ITransactionManager transactionManager;

        public ExpandedStateUpdater()
        {
            // for assembly automation the event aggregator is not used
            if (ApplicationSettings.ApplicationKind != ApplicationKind.AssemblyAutomation)
            {
                // The two explicit Handle implementations further down are the consumer entry
                // points for aggregator messages. In assembly automation they are not subscribed
                // here.
                EventAggregator.Subscribe(this);
            }

            keepActualHolders = new List<SinglePatternHolder>();
            transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();

            if (transactionManager != null)
            {
                // This subscription is what restarts an update that ExecuteNextUpdate postponed
                // because a transaction was open.
                transactionManager.TransactionClosed += OnTransactionManagerTransactionClosed;
            }
        }

        #region IDisposable Member

        /// <summary>
        /// Releases the wait handle and removes the transaction subscription. Setting updateFree to
        /// null makes a second Dispose call skip the handle.
        /// </summary>
        public void Dispose()
        {
            if (updateFree != null)
            {
                updateFree.Dispose();
                updateFree = null;
            }

            if (transactionManager != null)
            {
                transactionManager.TransactionClosed -= OnTransactionManagerTransactionClosed;
            }
        }

        #endregion

        /// <summary>
        /// Reads and writes the same flag that registration and removal maintain. Setting it to
        /// false makes the handlers that check the flag ignore changes while patterns stay
        /// registered. The next newly registered pattern sets it back to true.
        /// </summary>
        public bool IsEnabled
        {
            get => isHandleEvents;
            set => isHandleEvents = value;
        }

        /// <summary>
        /// Registers a pattern for automatic updates. A pattern that is already registered only
        /// gets its counter raised, so its handlers are subscribed once. For example, adding the
        /// same pattern twice gives a counter of 2, and one later removal leaves it registered with
        /// 1.
        /// </summary>
        public void AddExpandedStateToUpdateQueue(ISinglePatternData singlePattern)
        {
            // already exists? => increment reference counter
            foreach (SinglePatternHolder item in keepActualHolders)
            {
                // The operands are interface-typed, so == compares references: only the same
                // pattern instance counts as already registered.
                if (item.SinglePattern == singlePattern)
                {
                    ++item.ReferenceCounter;
                    return;
                }
            }

            // create a new entry
            SinglePatternHolder singlePatternHolder;
            keepActualHolders.Add(singlePatternHolder = new SinglePatternHolder() { SinglePattern = singlePattern, ReferenceCounter = 1 });

            // Any new registration turns event handling back on, even if IsEnabled was set to
            // false earlier.
            isHandleEvents = true;

            var service = DependencyInjectionFactory.GetInstance<IUpdatePendingFormService>();

            foreach (var pendingForm in singlePattern.PendingForms)
            {
                // Each pending form's shape is registered with the pending form service, passing
                // whether the technology is OneXOne. RemoveExpandedStateFromUpdateQueue
                // unregisters it with the same flag.
                service.RegisterSingleShape(pendingForm.SingleShape, pendingForm, singlePattern.KnittingTechnology == KnittingTechnology.OneXOne /* Weft: the parameter is is1x1Technic */);

                pendingForm.Changed += OnPendingFormChanged;
                // Changes to the fabric piece table item reach OnTableItemFabricPieceChanged,
                // which reacts only to the distance between shape parts.
                pendingForm.SingleShape.TableItemFabricPiece.TableItemChanged += OnTableItemFabricPieceChanged;
            }

            // Pending forms added or removed later are handled by
            // OnPendingFormDataItemsCollectionChanged, which subscribes them at that time.
            singlePattern.PendingFormsCollectionChanged += OnPendingFormDataItemsCollectionChanged;

            singlePattern.Configuration.Changed += OnConfigurationChanged;

            singlePattern.PatternProject.ModuleCollection.CollectionChanged += OnModuleCollectionChanged;
            singlePattern.PatternProject.ColorArrangementCollection.CollectionChanged += OnColorArrangementCollectionChanged;
            singlePattern.PatternProject.ModuleArrangementCollection.CollectionChanged += OnModuleArrangementCollectionChanged;

            singlePattern.DesignState.Changed += OnStateDataChanged;
            singlePattern.DesignState.PropertyChanged += OnStatePropertyChanged;

            // FinishingState may be null here. If it is assigned later, OnStatePropertyChanged
            // subscribes the new instance.
            if (singlePattern.DesignState.FinishingState != null)
            {
                singlePattern.DesignState.FinishingState.Changed += OnStateDataChanged;
            }

            singlePattern.TableFormBorderColor.TableCollectionChanged += OnTableFormBorderColorCollectionChanged;
            // Only the table items that exist now are subscribed here. Items added or removed
            // afterwards are tracked through the TableCollectionChanged handlers.
            singlePattern.TableFormBorderColor.ForEach(_t => _t.TableItemChanged += OnTableFormBorderColorItemChanged);
            singlePattern.TableFormMarks.TableCollectionChanged += OnTableFormMarksCollectionChanged;
            singlePattern.TableFormMarks.ForEach(_t => _t.TableItemChanged += OnTableFormMarksItemChanged);
            singlePattern.PatternProject.TableJacquard.TableCollectionChanged += OnTableJacquardsCollectionChanged;

            // For every jacquard table item, three things are subscribed: the item itself, its
            // color item collection, and each current color item of ColorSequence1Items. Together
            // these let color edits reach OnJacquardColorItemChanged.
            foreach (ITableItemRefJacquard tableItemRefJacquard in singlePattern.PatternProject.TableJacquard)
            {
                tableItemRefJacquard.TableItemChanged += OnTableJacquardItemChanged;
                tableItemRefJacquard.ItemsCollectionChanged += OnJacquardColorItemCollectionChanged;

                tableItemRefJacquard.ColorSequence1Items.ForEach(_jacColorItem =>
                    _jacColorItem.Changed += OnJacquardColorItemChanged);
            }
        }

        /// <summary>
        /// Drops one reference to a pattern. Only when the counter reaches zero are all
        /// subscriptions made by AddExpandedStateToUpdateQueue removed, the holder dropped and the
        /// expanded state unloaded. A pattern that was never registered causes no change.
        /// </summary>
        public void RemoveExpandedStateFromUpdateQueue(ISinglePatternData singlePattern)
        {
            // The loop iterates over a copy because the matching holder is removed from
            // keepActualHolders inside the loop.
            foreach (SinglePatternHolder item in keepActualHolders.ToList())
            {
                if (item.SinglePattern == singlePattern)
                {
                    --item.ReferenceCounter;

                    // Example: a counter of 2 becomes 1 here and the method returns, leaving every
                    // subscription in place.
                    if (item.ReferenceCounter > 0)
                    {
                        return;
                    }

                    singlePattern.PendingFormsCollectionChanged -= OnPendingFormDataItemsCollectionChanged;

                    singlePattern.Configuration.Changed -= OnConfigurationChanged;

                    singlePattern.DesignState.Changed -= OnStateDataChanged;
                    singlePattern.DesignState.PropertyChanged -= OnStatePropertyChanged;

                    // Only the finishing state current at removal time is unsubscribed.
                    if (singlePattern.DesignState.FinishingState != null)
                    {
                        singlePattern.DesignState.FinishingState.Changed -= OnStateDataChanged;
                    }

                    var service = DependencyInjectionFactory.GetInstance<IUpdatePendingFormService>();

                    // The pending forms present now are unsubscribed and unregistered with the
                    // same OneXOne flag that was used when registering them.
                    foreach (var pendingForm in singlePattern.PendingForms)
                    {
                        pendingForm.Changed -= OnPendingFormChanged;
                        pendingForm.SingleShape.TableItemFabricPiece.TableItemChanged -= OnTableItemFabricPieceChanged;

                        service.UnregisterSingleShape(pendingForm.SingleShape, pendingForm, singlePattern.KnittingTechnology == KnittingTechnology.OneXOne /* Weft: the parameter is is1x1Technic */);
                    }

                    singlePattern.PatternProject.ModuleCollection.CollectionChanged -= OnModuleCollectionChanged;
                    singlePattern.PatternProject.ColorArrangementCollection.CollectionChanged -= OnColorArrangementCollectionChanged;
                    singlePattern.PatternProject.ModuleArrangementCollection.CollectionChanged -= OnModuleArrangementCollectionChanged;

                    singlePattern.TableFormBorderColor.TableCollectionChanged -= OnTableFormBorderColorCollectionChanged;
                    singlePattern.TableFormBorderColor.ForEach(_t => _t.TableItemChanged -= OnTableFormBorderColorItemChanged);
                    singlePattern.TableFormMarks.TableCollectionChanged -= OnTableFormMarksCollectionChanged;
                    singlePattern.TableFormMarks.ForEach(_t => _t.TableItemChanged -= OnTableFormMarksItemChanged);
                    singlePattern.PatternProject.TableJacquard.TableCollectionChanged -= OnTableJacquardsCollectionChanged;


                    foreach (ITableItemRefJacquard tableItemRefJacquard in singlePattern.PatternProject.TableJacquard)
                    {
                        tableItemRefJacquard.TableItemChanged -= OnTableJacquardItemChanged;
                        tableItemRefJacquard.ItemsCollectionChanged -= OnJacquardColorItemCollectionChanged;

                        tableItemRefJacquard.ColorSequence1Items.ForEach(_jacColorItem =>
                            _jacColorItem.Changed -= OnJacquardColorItemChanged);
                    }

                    // The holder is removed before the state is unloaded, so handlers no longer
                    // find this pattern from this point on.
                    keepActualHolders.Remove(item);

                    singlePattern.UnloadExpandedState();

                    // When the last pattern leaves, event handling is switched off, which also
                    // resets what IsEnabled reports.
                    if (keepActualHolders.Count == 0)
                    {
                        isHandleEvents = false;
                    }
                }
            }
        }

        /// <summary>
        /// Reflects registered patterns only, not whether any update is pending in the queue set.
        /// </summary>
        public bool IsUpdateQueueActive => keepActualHolders.Count > 0;

        /// <summary>
        /// check if the pattern is kept in the update queue
        /// </summary>
        public bool IsExpandedStateInUpdatedQueue(ISinglePatternData singlePattern)
        {
            // Uses reference comparison, like the rest of the class.
            return keepActualHolders.Any(item => item.SinglePattern == singlePattern);
        }

        /// <summary>
        /// Updates the expanded state immediately if pattern is handled
        /// </summary>
        /// <param name="singlePattern"></param>
        public async void UpdateNow(ISinglePatternData singlePattern)
        {
            // Runs the update directly for a registered pattern. It bypasses the pending set and
            // the updateFree gate, so it can run alongside a queued update. An unregistered
            // pattern does nothing.
            foreach (SinglePatternHolder item in keepActualHolders.ToList())
            {
                if (item.SinglePattern == singlePattern)
                {
                    // A new processing instance is built for every call, loaded with the workflow
                    // that matches the project kind.
                    ITechnicalProcessing technic = CreateTechnicalProcessing(singlePattern);
                    technic.SinglePattern = singlePattern;

                    if (technic.AutoExpandProcess != null)
                    {
                        await technic.AutoExpandProcess.Update(singlePattern);
                        // Stops after the first awaited update. If there is no AutoExpandProcess
                        // the loop goes on, but no further holder can match because each pattern
                        // has a single holder.
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// Builds a fresh processing instance for each update, loaded with the update workflow that
        /// matches the project kind: the "-kw" file for Kw projects and the plain file otherwise.
        /// </summary>
        private static ITechnicalProcessing CreateTechnicalProcessing(ISinglePatternData singlePattern)
        {
            ITechnicalProcessing scripting = DependencyInjectionFactory.GetInstance<ITechnicalProcessing>();

            // to load it needed properties have to be set
            scripting.InstanceId = InstanceIdentification.AutoExpand;
            // The project is taken from the order's pattern collection. When it is null, no
            // workflow is loaded and SinglePattern is not set here, which is why both callers set
            // SinglePattern themselves afterwards.
            scripting.PatternData = singlePattern.Order.PatternCollection.PatternProject;

            // we have to check for null!
            if (scripting.PatternData != null)
            {
                scripting.SinglePattern = singlePattern;

                // Kw projects load Update-kw.xml and every other project kind loads Update.xml,
                // both from the technical workflow directory.
                if (scripting.PatternData.ProjectKind == Data.PatternData.PatternProject.PatternProjectKind.PatternKw /* Weft: the Kw project, whose workflows are the "-kw" files (as TechnicService) */)
                {
                    scripting.LoadWorkflow($"{ApplicationSettings.Directories.TechnicalWorkflowDirectory}Update-kw.xml");
                }
                else
                {
                    scripting.LoadWorkflow($"{ApplicationSettings.Directories.TechnicalWorkflowDirectory}Update.xml");
                }
            }

            return scripting;
        }

        /// <summary>
        /// Every handler requests an update through this message instead of calling
        /// ExecuteNextUpdate, so all requests pass through Handle and the deduplicating set.
        /// </summary>
        private static void EnqueInitialUpdate(ISinglePatternData singlePattern)
        {
            EventAggregator.MultiPublish(new ExecuteInitialUpdateMessage(singlePattern));
        }

        #region IEventAggregatorConsumer<ExecuteInitialUpdateMessage> Member

        /// <summary>
        /// Adds the pattern to the pending set and then polls the gate with a zero timeout, without
        /// blocking. If a run is active, the pattern simply waits in the set. The running chain
        /// rechecks queue.Count after each pattern and picks it up.
        /// </summary>
        void IEventAggregatorConsumer<ExecuteInitialUpdateMessage>.Handle(ExecuteInitialUpdateMessage e)
        {
            lock (queue)
            {
                // Adding a pattern that is already pending has no effect.
                queue.Add(e.SinglePattern);
            }

            if (updateFree.WaitOne(0))
            {
                ExecuteNextUpdate();
            }
        }

        /// <summary>
        /// ExecuteNextUpdate method updates the machine settings.
        /// If one transaction is open, it is set to true, meaning the execution of this method is
        /// interrupted since the updated data would be included within the transaction
        /// as well. When the transaction is closed, then this method will be called again to make sure 
        /// the machine settings are up to date.
        /// </summary>
        private async void ExecuteNextUpdate()
        {
            //interrupt executing while transaction is open - just to save run time
            if (transactionManager.IsTransactionOpened || transactionManager.IsUndoRedoState)
            {
                // The gate is left as it was, so a later Handle call or a closed transaction can
                // start the run.
                isExecutionInterrupted = true;
                return;
            }

            isExecutionInterrupted = false;

            // Waits for any run in progress, then marks the gate busy with Reset. Every return
            // path below sets it again.
            updateFree.WaitOne();
            updateFree.Reset();

            ISinglePatternData singlePattern;

            lock (queue)
            {
                if (queue.Count > 0)
                {
                    // A HashSet has no defined order, so the next pattern is whichever First
                    // returns. The pattern stays in the set while it is updated, so new requests
                    // for it during the run are absorbed.
                    singlePattern = queue.First();
                }
                else
                {
                    updateFree.Set();
                    return;
                }
            }

            // A zero timeout probes whether the order's expanded-state lock can be read-entered
            // right now. The lock is exited at once, so it is not held during the update; this
            // only tests availability.
            if (!singlePattern.Order.LockForExpandedStates.TryEnterReadLock(0))
            {
                // The update event is set again before returning, so the pattern waits in the set
                // and a later Handle starts the run.
                updateFree.Set();
                return;
            }

            singlePattern.Order.LockForExpandedStates.ExitReadLock();

            // Builds a fresh processing instance for the chosen pattern.
            ITechnicalProcessing technic = CreateTechnicalProcessing(singlePattern);
            technic.SinglePattern = singlePattern;

            if (technic.AutoExpandProcess != null)
            {
                await technic.AutoExpandProcess.Update(technic.SinglePattern);

                // The gate is opened before the pattern leaves the set and before the next run
                // begins. The nested ExecuteNextUpdate call below waits on this gate.
                updateFree.Set();

                lock (queue)
                {
                    // The pattern is removed only after its update finishes, so repeat requests
                    // that arrived during the run do not trigger a second pass.
                    queue.Remove(singlePattern);

                    if (queue.Count > 0)
                    {
                        // The next run starts while the queue lock is still held. Because lock is
                        // reentrant on the same thread, that run's own lock (queue) blocks are
                        // entered without waiting.
                        ExecuteNextUpdate();
                    }
                }
            }
            else
            {
                // Without an AutoExpandProcess the gate is reopened but the pattern is not removed
                // from the set, so it remains queued.
                updateFree.Set();
            }
        }

        /// <summary>
        /// Restarts the queued updates only when a run was postponed, then clears the flag.
        /// </summary>
        private void OnTransactionManagerTransactionClosed(object sender, EventArgs<TransactionId> e)
        {
            if (isExecutionInterrupted)
            {
                ExecuteNextUpdate();
            }

            isExecutionInterrupted = false;
        }

        #endregion

        private void OnConfigurationChanged(object sender, EventArgs<Data.PatternData.Config.ConfigurationProperties> e)
        {
            // The sender is cast to the pattern configuration type to reach its SinglePattern.
            var singlePatternData = (Data.PatternData.Config.ISinglePatternConfigurationData)sender;
            var property = e.Argument;
            {
                // Setting values 149 to 158 trigger a recalculation (the other version's quality
                // settings range is none here). This handler has no isHandleEvents check.
                if (false /* property from Data.PatternData.Config.ConfigurationProperties.QualityMaxNumberOfLongStitches
                     to QualityAutoNotification: other version, no such settings here */ ||
                    ((int)property >= 149 && (int)property <= 158))
                {
                    // Example: a property whose integer value is 150 enqueues an update for the
                    // configuration's pattern, while 148 or 159 does nothing.
                    EnqueInitialUpdate(singlePatternData.SinglePattern);
                }
            }
        }

        /// <summary>
        /// For any change to the pattern's pending form collection, the handler matches holders
        /// against the changed form's pattern. It then registers and subscribes every pending form
        /// of that pattern, not only the changed one, and enqueues an update.
        /// </summary>
        private void OnPendingFormDataItemsCollectionChanged(object sender, EventArgs<PendingFormsChangeType, IPendingFormData> e)
        {
            if (!isHandleEvents)
            {
                return;
            }

            foreach (SinglePatternHolder item in keepActualHolders.ToList())
            {
                ISinglePatternData singlePattern = item.SinglePattern;

                if (singlePattern == e.SecondArgument.SinglePattern)
                {
                    var service = DependencyInjectionFactory.GetInstance<IUpdatePendingFormService>();
                    foreach (var pendingForm in singlePattern.PendingForms)
                    {
                        service.RegisterSingleShape(pendingForm.SingleShape, pendingForm, singlePattern.KnittingTechnology == KnittingTechnology.OneXOne /* Weft: the parameter is is1x1Technic */);

                        pendingForm.Changed += OnPendingFormChanged;
                        pendingForm.SingleShape.TableItemFabricPiece.TableItemChanged += OnTableItemFabricPieceChanged;
                    }

                    EnqueInitialUpdate(singlePattern);
                }
            }
        }

        /// <summary>
        /// Only an exchanged module matters. Only patterns with a loaded expanded state whose used
        /// information lists that module's key are enqueued.
        /// </summary>
        private void OnModuleCollectionChanged(object sender, EventArgs<ModuleCollectionChangeType, IModuleRegionHost> e)
        {
            if (!isHandleEvents)
            {
                return;
            }

            if (e.FirstArgument == ModuleCollectionChangeType.Exchanged)
            {
                foreach (SinglePatternHolder item in keepActualHolders.ToList())
                {
                    ISinglePatternData singlePattern = item.SinglePattern;

                    // The changed module is cast to IRegionizedModuleData to read its key.
                    if (singlePattern.ExpandedState != null && singlePattern.ExpandedState.UsedInformation.IsModuleUsed(((IRegionizedModuleData)e.SecondArgument.Module).Key))
                    {
                        EnqueInitialUpdate(singlePattern);
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as the module handler: only exchanged color arrangements that the expanded
        /// state reports as used trigger an update.
        /// </summary>
        private void OnColorArrangementCollectionChanged(object sender, EventArgs<ColorArrangementsCollectionChangeType, IColorArrangementData> e)
        {
            if (!isHandleEvents)
            {
                return;
            }

            if (e.FirstArgument == ColorArrangementsCollectionChangeType.Exchanged)
            {
                foreach (SinglePatternHolder item in keepActualHolders.ToList())
                {
                    ISinglePatternData singlePattern = item.SinglePattern;

                    if (singlePattern.ExpandedState != null && singlePattern.ExpandedState.UsedInformation.IsColorArrangementUsed(e.SecondArgument.Key))
                    {
                        EnqueInitialUpdate(singlePattern);
                    }
                }
            }
        }

        /// <summary>
        /// Same rule for module arrangements: only exchanged ones that the expanded state reports
        /// as used trigger an update.
        /// </summary>
        private void OnModuleArrangementCollectionChanged(object sender, EventArgs<ModuleArrangementsCollectionChangeType, IModuleArrangementData> e)
        {
            if (!isHandleEvents)
            {
                return;
            }

            if (e.FirstArgument == ModuleArrangementsCollectionChangeType.Exchanged)
            {
                foreach (SinglePatternHolder item in keepActualHolders.ToList())
                {
                    ISinglePatternData singlePattern = item.SinglePattern;

                    if (singlePattern.ExpandedState != null && singlePattern.ExpandedState.UsedInformation.IsModuleArrangementUsed(e.SecondArgument.Key))
                    {
                        EnqueInitialUpdate(singlePattern);
                    }
                }
            }
        }

        /// <summary>
        /// Reacts only to design or finishing state data that belongs to a registered pattern. The
        /// change kinds are checked in order, and the first matching kind enqueues an update and
        /// ends the method.
        /// </summary>
        private void OnStateDataChanged(object sender, EventArgs<StateDataChangedMessage> e)
        {
            if (!(e.Argument.StateData is IDesignStateData || e.Argument.StateData is IFinishingStateData))
            {
                return;
            }

            if (!isHandleEvents)
            {
                return;
            }

            var message = e.Argument.Kind;
            foreach (SinglePatternHolder item in keepActualHolders.ToList())
            {
                ISinglePatternData singlePattern = item.SinglePattern;
                if (e.Argument.StateData == singlePattern.DesignState ||
                    e.Argument.StateData == singlePattern.DesignState.FinishingState)
                {
                    // Example: a Kind of SizeChanged combined with NeedleDataChanged enqueues once
                    // here and returns before the later checks are reached.
                    if ((message & StateDataChangedMessage.ChangeKind.SizeChanged) == StateDataChangedMessage.ChangeKind.SizeChanged)
                    {
                        EnqueInitialUpdate(singlePattern);
                        return;
                    }

                    if ((message & StateDataChangedMessage.ChangeKind.ControlDataChanged) == StateDataChangedMessage.ChangeKind.ControlDataChanged)
                    {
                        EnqueInitialUpdate(singlePattern);
                        return;
                    }

                    if ((message & StateDataChangedMessage.ChangeKind.DefaultControlDataChanged) == StateDataChangedMessage.ChangeKind.DefaultControlDataChanged)
                    {
                        EnqueInitialUpdate(singlePattern);
                        return;
                    }

                    // Any needle-data change counts (the kinds the other version left out,
                    // SV_PartOfARow and YarnSelection, are none here).
                    if ((message & StateDataChangedMessage.ChangeKind.NeedleDataChanged) == StateDataChangedMessage.ChangeKind.NeedleDataChanged &&
                        e.Argument.ChangedNeedleData.Any(needleDataKind =>
                            true /* (ulong)needleDataKind != (ulong)NeedleDataKind.SV_PartOfARow && (ulong)needleDataKind != (ulong)NeedleDataKind.YarnSelection: other version, no such kinds here */))
                    {
                        EnqueInitialUpdate(singlePattern);
                        return;
                    }
                }
            }
        }

        #region IEventAggregatorConsumer<ModuleTechnicRelevantChangedMessage> Member

        /// <summary>
        /// Only a module type or subtype change can trigger an update. Messages without a property
        /// value are ignored.
        /// </summary>
        void IEventAggregatorConsumer<ModuleTechnicRelevantChangedMessage>.Handle(ModuleTechnicRelevantChangedMessage e)
        {
            if (!isHandleEvents)
            {
                return;
            }

            if (e.Property.HasValue)
            {
                if (e.Property.Value != ModuleDataProperties.ModuleSubType &&
                    e.Property.Value != ModuleDataProperties.ModuleType)
                {
                    return;
                }
            }
            else
            {
                return;
            }

            foreach (SinglePatternHolder item in keepActualHolders.ToList())
            {
                ISinglePatternData singlePattern = item.SinglePattern;

                // As in the collection handler, only patterns whose loaded expanded state uses the
                // module's key are enqueued.
                if (singlePattern.ExpandedState != null && singlePattern.ExpandedState.UsedInformation.IsModuleUsed(((IRegionizedModuleData)e.Module).Key))
                {
                    EnqueInitialUpdate(singlePattern);
                }
            }
        }

        #endregion

        /// <summary>
        /// Reacts only to a change in the distance between shape parts. It enqueues each registered
        /// pattern with a loaded expanded state that has a pending form whose fabric piece is the
        /// sender, compared by reference.
        /// </summary>
        private void OnTableItemFabricPieceChanged(object sender, EventArgs<TableItemRefFabricPieceProperties> eventArgs)
        {
            if (eventArgs.Argument == TableItemRefFabricPieceProperties.DistanceOfShapePartsInNeedles)
            {
                foreach (SinglePatternHolder item in keepActualHolders.ToList())
                {
                    ISinglePatternData singlePattern = item.SinglePattern;
                    if (singlePattern.ExpandedState != null)
                    {
                        if (singlePattern.PendingForms.FirstOrDefault(pd => pd.SingleShape.TableItemFabricPiece == sender) != null)
                        {
                            EnqueInitialUpdate(singlePattern);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Any property change of a pending form enqueues every registered pattern whose pending
        /// forms contain that form.
        /// </summary>
        private void OnPendingFormChanged(object sender, EventArgs<PendingFormDataProperties> eventArgs)
        {
            var pendingFormData = (IPendingFormData)sender;
            if (pendingFormData != null)
            {
                foreach (SinglePatternHolder item in keepActualHolders.ToList())
                {
                    ISinglePatternData singlePattern = item.SinglePattern;
                    if (singlePattern.PendingForms.Contains(pendingFormData))
                    {
                        EnqueInitialUpdate(singlePattern);
                    }
                }
            }
        }

        /// <summary>
        /// A replaced FinishingState is detected by comparing the property name string. The new
        /// finishing state is subscribed if present, and the owning pattern is enqueued whether or
        /// not the new state is null.
        /// </summary>
        private void OnStatePropertyChanged(object sender, EventArgs<string> e)
        {
            var designStateData = sender as IDesignStateData;
            if (designStateData != null)
            {
                if (e.Argument == DesignStateDataProperties.FinishingState.ToString())
                {
                    if (designStateData.FinishingState != null)
                    {
                        designStateData.FinishingState.Changed += OnStateDataChanged;
                    }

                    EnqueInitialUpdate(designStateData.SinglePattern);
                }
            }
        }

        /// <summary>
        /// A form mark item belongs to a pattern through its table's Presenter. An item with no
        /// table matches no pattern.
        /// </summary>
        private void OnTableFormMarksItemChanged(object sender, EventArgs<TableItemRefFormMarksProperties> e)
        {
            var itemRefFormMark = sender as ITableItemRefFormMarks;
            if (itemRefFormMark != null)
            {
                foreach (SinglePatternHolder item in keepActualHolders.ToList())
                {
                    ISinglePatternData singlePattern = item.SinglePattern;

                    if (itemRefFormMark.Table?.Presenter == singlePattern)
                    {
                        EnqueInitialUpdate(singlePattern);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same Presenter match as form marks, applied to border color items.
        /// </summary>
        private void OnTableFormBorderColorItemChanged(object sender, EventArgs<TableItemRefFormBorderColorProperties> e)
        {
            var itemRefFormBorderColor = sender as ITableItemRefFormBorderColor;

            if (itemRefFormBorderColor != null)
            {
                foreach (SinglePatternHolder item in keepActualHolders.ToList())
                {
                    ISinglePatternData singlePattern = item.SinglePattern;

                    if (itemRefFormBorderColor.Table?.Presenter == singlePattern)
                    {
                        EnqueInitialUpdate(singlePattern);
                    }
                }
            }
        }

        /// <summary>
        /// The event arguments are typed as Enum and the base item interface, so both are cast
        /// through object. Added and Removed keep the item subscriptions in step with the table's
        /// contents; other change types are ignored.
        /// </summary>
        private void OnTableFormMarksCollectionChanged(object sender, EventArgs<Enum, ITableItemRefBase> e)
        {
            TableChangeType action = (TableChangeType)(object)e.FirstArgument;
            ITableItemRefFormMarks itemRef = (ITableItemRefFormMarks)(object)e.SecondArgument;

            switch (action)
            {
                case TableChangeType.Added:
                    itemRef.TableItemChanged += OnTableFormMarksItemChanged;
                    break;
                case TableChangeType.Removed:
                    itemRef.TableItemChanged -= OnTableFormMarksItemChanged;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Does the same bookkeeping as the form marks handler, for the border color table.
        /// </summary>
        private void OnTableFormBorderColorCollectionChanged(object sender, EventArgs<Enum, ITableItemRefBase> e)
        {
            TableChangeType action = (TableChangeType)(object)e.FirstArgument;
            ITableItemRefFormBorderColor itemRef = (ITableItemRefFormBorderColor)(object)e.SecondArgument;

            switch (action)
            {
                case TableChangeType.Added:
                    itemRef.TableItemChanged += OnTableFormBorderColorItemChanged;
                    break;
                case TableChangeType.Removed:
                    itemRef.TableItemChanged -= OnTableFormBorderColorItemChanged;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only a StitchLengthUsage change matters. Affected patterns are found through the design
        /// state's used jacquard table keys, not through the expanded state.
        /// </summary>
        private void OnTableJacquardItemChanged(object sender, EventArgs<TableItemRefJacquardProperties> e)
        {
            if (sender is ITableItemRefJacquard itemRefJacquard)
            {
                if (e.Argument == TableItemRefJacquardProperties.StitchLengthUsage)
                {
                    foreach (SinglePatternHolder item in keepActualHolders.ToList())
                    {
                        ISinglePatternData singlePattern = item.SinglePattern;

                        if (singlePattern.DesignState.UsedInformation.GetUsedTableKeys(TableKind.Jacquard).Contains(itemRefJacquard.Key))
                        {
                            EnqueInitialUpdate(singlePattern);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the per-item subscriptions made at registration: the item itself, its color item
        /// collection and each current color item, so that added and removed jacquard tables stay
        /// tracked.
        /// </summary>
        private void OnTableJacquardsCollectionChanged(object sender, EventArgs<Enum, ITableItemRefBase> e)
        {
            TableChangeType action = (TableChangeType)(object)e.FirstArgument;
            ITableItemRefJacquard itemRef = (ITableItemRefJacquard)(object)e.SecondArgument;

            switch (action)
            {
                case TableChangeType.Added:
                    itemRef.TableItemChanged += OnTableJacquardItemChanged;
                    itemRef.ItemsCollectionChanged += OnJacquardColorItemCollectionChanged;

                    itemRef.ColorSequence1Items.ForEach(_jacColorItem =>
                        _jacColorItem.Changed += OnJacquardColorItemChanged);
                    break;
                case TableChangeType.Removed:
                    itemRef.TableItemChanged -= OnTableJacquardItemChanged;
                    itemRef.ItemsCollectionChanged -= OnJacquardColorItemCollectionChanged;

                    itemRef.ColorSequence1Items.ForEach(_jacColorItem =>
                        _jacColorItem.Changed -= OnJacquardColorItemChanged);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// For each registered pattern, the handler collects the jacquard tables whose keys the
        /// design state reports as used. It enqueues the pattern when any of those tables holds the
        /// changed color item in ColorSequence1Items.
        /// </summary>
        private void OnJacquardColorItemChanged(object sender, EventArgs<JacquardColorItemRefProperties> e)
        {
            var jacquardColorItemRef = sender as IJacquardColorItemRef;
            if (jacquardColorItemRef != null)
            {
                foreach (SinglePatternHolder item in keepActualHolders.ToList())
                {
                    ISinglePatternData singlePattern = item.SinglePattern;

                    var keys = singlePattern.DesignState.UsedInformation.GetUsedTableKeys(TableKind.Jacquard);
                    if (singlePattern.PatternProject.TableJacquard.Where(itemRefJacquard => keys.Contains(itemRefJacquard.Key))
                                                     .Any(_jacItem => _jacItem.ColorSequence1Items.Contains(jacquardColorItemRef)))
                    {
                        EnqueInitialUpdate(singlePattern);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps color item subscriptions in step with a jacquard item's collection. Change types
        /// other than Added and Removed fall through with no effect.
        /// </summary>
        private void OnJacquardColorItemCollectionChanged(object sender, EventArgs<JacquardColorItemsCollectionChangeType, IJacquardColorItemRef> e)
        {
            JacquardColorItemsCollectionChangeType action = e.FirstArgument;
            IJacquardColorItemRef itemRef = e.SecondArgument;

            switch (action)
            {
                case JacquardColorItemsCollectionChangeType.Added:
                    itemRef.Changed += OnJacquardColorItemChanged;
                    break;
                case JacquardColorItemsCollectionChangeType.Removed:
                    itemRef.Changed -= OnJacquardColorItemChanged;
                    break;
            }
        }

        /// <summary>
        /// A class, not a struct, so ++item.ReferenceCounter inside a foreach changes the stored
        /// holder itself.
        /// </summary>
        private class SinglePatternHolder
        {
            public ISinglePatternData SinglePattern { get; set; }
            public int ReferenceCounter { get; set; }
        }
    }
}
