/*
 * Connects .NET delegates to a COM connection-point event source. Each add_ method subscribes one
 * handler: it creates a _DOnlineEvents_SinkHelper, advises it as a sink on the source's connection
 * point, and keeps it with its cookie in a shared list. Each remove_ method finds the first helper
 * holding an equal delegate of its own kind, unadvises it and drops it from the list. The
 * constructor stores the container, and Init looks up the connection point lazily on the first
 * subscription; when the last remaining helper is removed, the connection point is released and
 * both fields are cleared, so a later subscription runs Init again. Every add and remove method
 * locks on the instance, so they run one at a time against the shared fields.
 */
#pragma warning disable CA1018
#pragma warning disable CA1508
namespace Online {
    internal sealed partial class _DOnlineEvents_EventProvider : global::Online._DOnlineEvents_Event, global::System.IDisposable {
        /// <summary>
        /// Set once by the constructor from the event source object and never cleared here. Init
        /// queries it again each time the connection point has to be found after a full teardown.
        /// </summary>
        private global::System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Holds one _DOnlineEvents_SinkHelper per subscription, in subscription order. Each helper
        /// holds its cookie and exactly one delegate field set by its add_ method. The list is null
        /// before the first subscription and again after the last one is removed; remove_ methods
        /// treat null as nothing to remove.
        /// </summary>
        private global::System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// The lazily found connection point that every Advise and Unadvise goes through. Null
        /// means not yet initialized, or torn down after the last removal. The add_ methods test
        /// this field, not the list, to decide whether to call Init, which sets both.
        /// </summary>
        private global::System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Called only from add_ methods, under the instance lock, when the connection point is
        /// null, and in that state the list is null as well. If FindConnectionPoint throws, neither
        /// field is assigned, so the next subscription retries the lookup from scratch.
        /// </summary>
        private void Init() {
            global::System.Runtime.InteropServices.ComTypes.IConnectionPoint t;
            // The 16-byte interface ID of the outgoing event interface to connect to.
            // FindConnectionPoint takes it by ref, which is why it sits in a local.
            var tmp0 = new global::System.Guid(new byte[] { 203, 192, 140, 189, 130, 122, 33, 77, 140, 66, 253, 25, 184, 36, 137, 243 });
            // Asks the container for the connection point of that interface. A container that does
            // not provide it makes this call throw, and the exception leaves the calling add_
            // method with no field changed.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref tmp0, out t);
            // Stored before the list is created. The calling add_ method uses this field right
            // after Init returns, for its Advise.
            this.m_ConnectionPoint = (global::System.Runtime.InteropServices.ComTypes.IConnectionPoint)t;
            // A fresh empty list. A teardown nulls the list, so each initialization cycle starts
            // with no helpers.
            this.m_aEventSinkHelpers = new global::System.Collections.ArrayList();
        }
        
        /// <summary>
        /// Subscribes one ConnectionState handler by giving it its own sink on the connection
        /// point. Every subscription, even a repeat of the same handler, therefore costs one Advise
        /// and one list entry. The whole body runs under the instance lock shared with every other
        /// add_ and remove_ method, so Init, Advise and the list update are never interleaved with
        /// a removal.
        /// </summary>
        public void add_ConnectionState(global::Online._DOnlineEvents_ConnectionStateEventHandler handler) {
            // Locking on the instance also serializes these calls against any outside code that
            // locks on this provider object.
            lock(this) {
                // Null on the very first subscription and after the last removal tore the
                // connection down. In both cases Init finds the connection point again and starts
                // an empty list.
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                // A new helper per call. Its other delegate fields stay null, which is what lets
                // the remove_ methods of other kinds skip it.
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                // Registers the helper as a sink and returns its cookie. If Advise throws, the
                // helper is never stored, and only the effect of Init, if it ran, remains.
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                // The cookie returned by Advise is the handle Unadvise takes, so it is kept on the
                // helper that remove_ConnectionState later finds in the list.
                tmp0_item.m_dwCookie = pdw;
                // Set after Advise. Removal finds this helper again only by comparing this
                // delegate field with its argument.
                tmp0_item.m_ConnectionStateDelegate = handler;
                // Appended at the end, so the list keeps subscription order and the earliest
                // matching entry is the one removal takes out.
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one ConnectionState handler. It scans the helpers in subscription order,
        /// takes out the first whose ConnectionState delegate equals the argument, unadvises its
        /// cookie and stops. With no list, an empty list or no equal delegate it changes nothing,
        /// so removing a handler that was never added has no effect.
        /// </summary>
        public void remove_ConnectionState(global::Online._DOnlineEvents_ConnectionStateEventHandler handler) {
            lock(this) {
                // The list is null before any subscription and after a full teardown. Then there
                // is nothing to remove, and the connection point is not touched.
                if (this.m_aEventSinkHelpers != null) {
                    // The count is read before any removal, and the teardown test further down
                    // depends on it still being the old value.
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            // Every entry was put there by an add_ method as a helper, so this
                            // cast holds for all entries.
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            // Helpers subscribed for another event kind have a null
                            // ConnectionState field and are skipped. Delegate Equals compares
                            // target and method, so a newly built delegate for the same method on
                            // the same object matches. The bool is turned into 1 or 0, and nonzero
                            // means equal. A null handler never matches.
                            if (tmp2_rsobj.m_ConnectionStateDelegate != null && ((tmp2_rsobj.m_ConnectionStateDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                // Taken out of the list before Unadvise. If Unadvise throws, the
                                // entry is already gone, and the exception leaves the method with
                                // the connection point kept.
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                // Uses the count from before RemoveAt. Example: with 3 helpers and
                                // a match at index 1, RemoveAt leaves 2 entries, 3 > 1 breaks out,
                                // and the connection point stays for the other two.
                                if (tmp0_count > 1) {
                                    break;
                                }
                                // Reached only when the list held exactly one helper, which was
                                // just removed and unadvised. The runtime's reference to the
                                // connection point is released here.
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                // Clearing both fields returns the provider to its unsubscribed
                                // state. The next add_ call of any kind sees the null connection
                                // point and runs Init.
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            // Advanced only on a non-match. Every match ends the loop, so the
                            // index shift caused by RemoveAt never affects the scan.
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one ErrorEvent handler: Init runs if the connection point is null, a new
        /// helper is advised as its own sink, and its cookie and delegate are stored before it
        /// joins the shared list. Adding the same handler twice creates two helpers and two
        /// cookies, and it then takes two remove_ErrorEvent calls to take both out.
        /// </summary>
        public void add_ErrorEvent(global::Online._DOnlineEvents_ErrorEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                // Advise happens before the helper is added to the list, so a failure here leaves
                // the list as it was.
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_ErrorEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Takes out only the first helper whose ErrorEvent delegate equals the argument, so at
        /// most one per call. Example: ConnectionState and ErrorEvent helpers subscribed in that
        /// order give a count of 2. The ErrorEvent match is at index 1, RemoveAt leaves 1 entry, 2
        /// &gt; 1 breaks, and the connection point stays for the ConnectionState helper.
        /// </summary>
        public void remove_ErrorEvent(global::Online._DOnlineEvents_ErrorEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            // Only the ErrorEvent field is read. A helper that holds an equal
                            // delegate in some other field does not count as a match.
                            if (tmp2_rsobj.m_ErrorEventDelegate != null && ((tmp2_rsobj.m_ErrorEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                // Only a removal that empties the list falls through to the
                                // teardown below.
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one RequestDirectCmdEvent handler. Init and the list use the same lock as
        /// removal, so a removal that tears down the connection point cannot interleave with the
        /// Advise here.
        /// </summary>
        public void add_RequestDirectCmdEvent(global::Online._DOnlineEvents_RequestDirectCmdEventEventHandler handler) {
            lock(this) {
                // After a teardown, this check is what brings the connection point back: the
                // container kept since construction is queried again.
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_RequestDirectCmdEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Removes the first RequestDirectCmdEvent helper whose delegate equals the handler, and
        /// unadvises its cookie. Entries of other kinds are stepped over because their
        /// RequestDirectCmdEvent field is null.
        /// </summary>
        public void remove_RequestDirectCmdEvent(global::Online._DOnlineEvents_RequestDirectCmdEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_RequestDirectCmdEventDelegate != null && ((tmp2_rsobj.m_RequestDirectCmdEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                // The cookie is the one add_RequestDirectCmdEvent stored for this
                                // very helper, so only that sink is disconnected.
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                // Example: one RequestDirectCmdEvent helper, count 1. After
                                // RemoveAt the list is empty, 1 > 1 is false, and the connection
                                // point is released here.
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one RequestDirectCmdReadyEvent handler with a helper of its own. Only that
        /// helper's RequestDirectCmdReadyEvent field is set, so only
        /// remove_RequestDirectCmdReadyEvent can match it later.
        /// </summary>
        public void add_RequestDirectCmdReadyEvent(global::Online._DOnlineEvents_RequestDirectCmdReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                // pdw receives the cookie that identifies this sink to the connection point; this
                // code does not interpret the value.
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_RequestDirectCmdReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one RequestDirectCmdReadyEvent handler. A handler that was never added, or
        /// a call made after everything was torn down, finds no match or no list, and the method
        /// returns without side effects.
        /// </summary>
        public void remove_RequestDirectCmdReadyEvent(global::Online._DOnlineEvents_RequestDirectCmdReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            // Helpers of other kinds fail the null check first, so Equals runs
                            // only on RequestDirectCmdReadyEvent delegates.
                            if (tmp2_rsobj.m_RequestDirectCmdReadyEventDelegate != null && ((tmp2_rsobj.m_RequestDirectCmdReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                // With both fields null, the provider holds no sinks and no
                                // connection point until the next add_ call.
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one RequestPatEvent handler. If Init runs but Advise then throws, the
        /// connection point and an empty list remain, and a later add_ reuses them instead of
        /// calling Init again.
        /// </summary>
        public void add_RequestPatEvent(global::Online._DOnlineEvents_RequestPatEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_RequestPatEventDelegate = handler;
                // The list is the only record of this subscription that removal consults.
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes the earliest RequestPatEvent helper equal to the handler. Example: the same
        /// handler added twice sits at indexes 0 and 2, with another kind at index 1. One call
        /// removes index 0 and breaks because 3 &gt; 1; the second entry stays advised until
        /// another call.
        /// </summary>
        public void remove_RequestPatEvent(global::Online._DOnlineEvents_RequestPatEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_RequestPatEventDelegate != null && ((tmp2_rsobj.m_RequestPatEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                // A count above 1 before removal means at least one helper
                                // remains, so the shared connection point is still needed.
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one RequestPatReadyEvent handler: Init runs if needed, then the new helper is
        /// advised, and the returned cookie and the handler are recorded on it before it is added
        /// to the list.
        /// </summary>
        public void add_RequestPatReadyEvent(global::Online._DOnlineEvents_RequestPatReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                // The cookie must be on the helper before it is listed, because removal reads it
                // straight from the listed entry.
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_RequestPatReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Finds the first helper whose RequestPatReadyEvent delegate equals the handler, drops it
        /// from the list and unadvises it. If that helper was the last one, the connection point is
        /// released as well.
        /// </summary>
        public void remove_RequestPatReadyEvent(global::Online._DOnlineEvents_RequestPatReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            // The ? 1 : 0 and the & 255 only turn the Equals result into an int;
                            // nonzero means the delegates are equal.
                            if (tmp2_rsobj.m_RequestPatReadyEventDelegate != null && ((tmp2_rsobj.m_RequestPatReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                // ReleaseComObject lowers the runtime wrapper's reference count
                                // for the connection point. The field is nulled right after, so
                                // the released wrapper is not used again.
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one TransferPatEvent handler under the instance lock. Concurrent add_ calls
        /// on other threads wait, so each one sees either a null connection point and runs Init, or
        /// a ready one.
        /// </summary>
        public void add_TransferPatEvent(global::Online._DOnlineEvents_TransferPatEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                // Each Advise registers one more sink with the source, regardless of how many
                // helpers already exist.
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_TransferPatEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one TransferPatEvent handler. The do-while is guarded by the count test, so
        /// with an empty list the body never runs and nothing changes.
        /// </summary>
        public void remove_TransferPatEvent(global::Online._DOnlineEvents_TransferPatEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            // A match requires the TransferPatEvent field itself. A helper whose
                            // delegate equals the handler but is stored in another field does not
                            // match.
                            if (tmp2_rsobj.m_TransferPatEventDelegate != null && ((tmp2_rsobj.m_TransferPatEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                // From here on, the next add_TransferPatEvent, or any other add_
                                // method, triggers Init again.
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one TransferPatReadyEvent handler: one helper, one Advise and one cookie per
        /// call.
        /// </summary>
        public void add_TransferPatReadyEvent(global::Online._DOnlineEvents_TransferPatReadyEventEventHandler handler) {
            lock(this) {
                // A null connection point implies the list is null too, so Init replacing the list
                // drops no helpers.
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_TransferPatReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one TransferPatReadyEvent handler. Only the first equal
        /// TransferPatReadyEvent delegate is removed per call, and teardown happens only when that
        /// entry was the last one.
        /// </summary>
        public void remove_TransferPatReadyEvent(global::Online._DOnlineEvents_TransferPatReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_TransferPatReadyEventDelegate != null && ((tmp2_rsobj.m_TransferPatReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                // Example: two TransferPatReadyEvent helpers for the same handler,
                                // count 2. The first call removes index 0 and breaks. The second
                                // call sees count 1, so it falls through to the teardown.
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one RequestSinEvent handler. The new helper's RequestSinEvent field gets the
        /// handler only after Advise succeeds; no other field of the helper is set here.
        /// </summary>
        public void add_RequestSinEvent(global::Online._DOnlineEvents_RequestSinEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                // Advise goes through the connection point found by Init, so Init must have
                // succeeded before this line runs. A failed Init leaves the method by exception
                // before reaching it.
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_RequestSinEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one RequestSinEvent handler by delegate equality, scanning from index 0 and
        /// stopping at the first match.
        /// </summary>
        public void remove_RequestSinEvent(global::Online._DOnlineEvents_RequestSinEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_RequestSinEventDelegate != null && ((tmp2_rsobj.m_RequestSinEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                // Unadvise runs after RemoveAt, so a second remove with the same
                                // handler can no longer find this helper and unadvise its cookie
                                // twice.
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                // Nulling the list also makes any later remove_ call do nothing
                                // until an add_ method recreates the list through Init.
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one RequestSinReadyEvent handler. The connection point is shared by every
        /// event kind, so the first add_ of any kind initializes it for all of them.
        /// </summary>
        public void add_RequestSinReadyEvent(global::Online._DOnlineEvents_RequestSinReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_RequestSinReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one RequestSinReadyEvent handler. Only helpers created by
        /// add_RequestSinReadyEvent have that field set, so entries of other kinds are passed over
        /// without side effects.
        /// </summary>
        public void remove_RequestSinReadyEvent(global::Online._DOnlineEvents_RequestSinReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_RequestSinReadyEventDelegate != null && ((tmp2_rsobj.m_RequestSinReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                // The break leaves the loop right after the first match, at a
                                // point where the count read earlier is no longer the list size.
                                if (tmp0_count > 1) {
                                    break;
                                }
                                // Teardown is decided by the list size before removal, not by
                                // event kind: removing the last helper of any kind releases the
                                // connection point.
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one TransferSinEvent handler in this order: lazy Init, new helper, Advise,
        /// then cookie and handler onto the helper, then the list.
        /// </summary>
        public void add_TransferSinEvent(global::Online._DOnlineEvents_TransferSinEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_TransferSinEventDelegate = handler;
                // Listing happens last, after the helper is filled in, so removal never sees a
                // helper without its cookie.
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one TransferSinEvent handler, taking out at most one entry per call.
        /// </summary>
        public void remove_TransferSinEvent(global::Online._DOnlineEvents_TransferSinEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            // Equals is called on the stored delegate with the handler as the
                            // argument, so a null handler yields false rather than an exception.
                            if (tmp2_rsobj.m_TransferSinEventDelegate != null && ((tmp2_rsobj.m_TransferSinEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                // Runs only when the removed TransferSinEvent helper was the sole
                                // entry in the list.
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one TransferSinReadyEvent handler. Each subscription has its own sink, so the
        /// source holds as many sinks from this provider as there are listed helpers.
        /// </summary>
        public void add_TransferSinReadyEvent(global::Online._DOnlineEvents_TransferSinReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                // Stored so remove_TransferSinReadyEvent can hand the same cookie back to
                // Unadvise.
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_TransferSinReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes the first TransferSinReadyEvent helper equal to the handler. Example: with
        /// the list [ConnectionState, TransferSinReadyEvent], the scan skips index 0 and matches
        /// index 1. It removes that entry and, because the count was 2, keeps the connection point.
        /// </summary>
        public void remove_TransferSinReadyEvent(global::Online._DOnlineEvents_TransferSinReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    // Snapshot of the list size. The loop bound never changes even though RemoveAt
                    // shrinks the list, which works because the loop ends on the first removal.
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_TransferSinReadyEventDelegate != null && ((tmp2_rsobj.m_TransferSinReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one RequestJacEvent handler under the instance lock. The lazy Init covers
        /// both first use and reuse after a teardown.
        /// </summary>
        public void add_RequestJacEvent(global::Online._DOnlineEvents_RequestJacEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                // If the source refuses the sink, Advise throws and the helper is dropped without
                // entering the list.
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_RequestJacEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one RequestJacEvent handler. Nothing happens unless the list exists, holds
        /// entries and one of them has a RequestJacEvent delegate equal to the argument.
        /// </summary>
        public void remove_RequestJacEvent(global::Online._DOnlineEvents_RequestJacEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_RequestJacEventDelegate != null && ((tmp2_rsobj.m_RequestJacEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                // Removing by index keeps the other helpers in their subscription
                                // order.
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                // After this, m_ConnectionPoint and m_aEventSinkHelpers are null
                                // together, the same state as before any subscription.
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one RequestJacReadyEvent handler. Each call costs one Advise, one cookie and
        /// one list entry, even for a handler that is already subscribed.
        /// </summary>
        public void add_RequestJacReadyEvent(global::Online._DOnlineEvents_RequestJacReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_RequestJacReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one RequestJacReadyEvent handler by taking out the earliest matching helper
        /// and unadvising its cookie.
        /// </summary>
        public void remove_RequestJacReadyEvent(global::Online._DOnlineEvents_RequestJacReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_RequestJacReadyEventDelegate != null && ((tmp2_rsobj.m_RequestJacReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                // Example: 4 helpers with a match at index 3. RemoveAt leaves 3, 4
                                // > 1, so the loop breaks. Only a count of 1 lets control fall
                                // through to the release.
                                if (tmp0_count > 1) {
                                    break;
                                }
                                // The release comes after Unadvise, so the last sink is
                                // disconnected before the connection point reference is given up.
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one TransferJacEvent handler. The delegate is kept only on the helper; this
        /// provider holds no other reference to it.
        /// </summary>
        public void add_TransferJacEvent(global::Online._DOnlineEvents_TransferJacEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                // Only this field of the helper is set, which ties the helper to TransferJacEvent
                // when removing.
                tmp0_item.m_TransferJacEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one TransferJacEvent handler. The test reads each helper's TransferJacEvent
        /// field, checks it for null, then compares it with Equals.
        /// </summary>
        public void remove_TransferJacEvent(global::Online._DOnlineEvents_TransferJacEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_TransferJacEventDelegate != null && ((tmp2_rsobj.m_TransferJacEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                // Disconnects exactly the sink that add_TransferJacEvent advised
                                // for this helper.
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one TransferJacReadyEvent handler, running Init first if the connection point
        /// is null.
        /// </summary>
        public void add_TransferJacReadyEvent(global::Online._DOnlineEvents_TransferJacReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                // The out cookie is assigned by the connection point, and this code only stores
                // it.
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_TransferJacReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one TransferJacReadyEvent handler. An unknown handler leaves the list and
        /// the connection point as they are.
        /// </summary>
        public void remove_TransferJacReadyEvent(global::Online._DOnlineEvents_TransferJacReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_TransferJacReadyEventDelegate != null && ((tmp2_rsobj.m_TransferJacReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                // Clearing the reference right after the release keeps later calls
                                // from using the released wrapper; add_ methods obtain a new one
                                // through Init.
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one RequestSetEvent handler. Init runs inside the lock, so two threads
        /// subscribing at once cannot both create a list.
        /// </summary>
        public void add_RequestSetEvent(global::Online._DOnlineEvents_RequestSetEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_RequestSetEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one RequestSetEvent handler by scanning the shared list, which also holds
        /// helpers of every other event kind.
        /// </summary>
        public void remove_RequestSetEvent(global::Online._DOnlineEvents_RequestSetEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            // Entries of other kinds have no RequestSetEvent delegate and fail the
                            // null check.
                            if (tmp2_rsobj.m_RequestSetEventDelegate != null && ((tmp2_rsobj.m_RequestSetEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                // A pre-removal count of 2 or more leaves at least one helper, so
                                // the connection point is kept.
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one RequestSetReadyEvent handler through a new advised helper that records
        /// its cookie and handler.
        /// </summary>
        public void add_RequestSetReadyEvent(global::Online._DOnlineEvents_RequestSetReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_RequestSetReadyEventDelegate = handler;
                // Appended last, so a later remove of the same handler finds its earliest
                // subscription first.
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one RequestSetReadyEvent handler. Example: list [RequestSetReadyEvent h],
        /// count 1. Index 0 matches and the list becomes empty; 1 &gt; 1 is false, so the
        /// connection point is released and both fields are set to null.
        /// </summary>
        public void remove_RequestSetReadyEvent(global::Online._DOnlineEvents_RequestSetReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_RequestSetReadyEventDelegate != null && ((tmp2_rsobj.m_RequestSetReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                // Unadvise is given the cookie saved when this helper was advised.
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one TransferSetEvent handler. Advise uses the connection point field
        /// directly, so it relies on Init having set it just above when it was null.
        /// </summary>
        public void add_TransferSetEvent(global::Online._DOnlineEvents_TransferSetEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_TransferSetEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one TransferSetEvent handler, removing at most one helper per call, in
        /// subscription order.
        /// </summary>
        public void remove_TransferSetEvent(global::Online._DOnlineEvents_TransferSetEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            // Equality is used rather than reference identity, so a separately
                            // created delegate for the same target and method still removes the
                            // subscription.
                            if (tmp2_rsobj.m_TransferSetEventDelegate != null && ((tmp2_rsobj.m_TransferSetEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                // The provider can be subscribed again after this; nothing marks
                                // it as finished.
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one TransferSetReadyEvent handler with its own sink and cookie.
        /// </summary>
        public void add_TransferSetReadyEvent(global::Online._DOnlineEvents_TransferSetReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                // Each call advises a new helper, so adding the same handler twice registers two
                // sinks with the source.
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_TransferSetReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one TransferSetReadyEvent handler. The loop stops at its first match
        /// whether or not more equal entries follow.
        /// </summary>
        public void remove_TransferSetReadyEvent(global::Online._DOnlineEvents_TransferSetReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_TransferSetReadyEventDelegate != null && ((tmp2_rsobj.m_TransferSetReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                // The pre-removal count decides teardown: a count of 1 means the
                                // list is now empty.
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one RequestLibEvent handler. The lock is held across Init, Advise and the
        /// list update, so no removal sees a half-added helper.
        /// </summary>
        public void add_RequestLibEvent(global::Online._DOnlineEvents_RequestLibEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_RequestLibEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one RequestLibEvent handler. It does nothing when the list is null or
        /// empty, or holds no equal RequestLibEvent delegate.
        /// </summary>
        public void remove_RequestLibEvent(global::Online._DOnlineEvents_RequestLibEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_RequestLibEventDelegate != null && ((tmp2_rsobj.m_RequestLibEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                // Removal from the list comes first; the connection point is then
                                // told to drop the sink.
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                // Only the removal that empties the list reaches this release.
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one RequestLibReadyEvent handler: Init when the connection point is null,
        /// then one Advise per call.
        /// </summary>
        public void add_RequestLibReadyEvent(global::Online._DOnlineEvents_RequestLibReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                // The handler is held in the RequestLibReadyEvent field, and
                // remove_RequestLibReadyEvent compares against exactly this field.
                tmp0_item.m_RequestLibReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one RequestLibReadyEvent handler. Example: list [RequestLibEvent a,
        /// RequestLibReadyEvent b, RequestLibReadyEvent b]. The call removes index 1 and breaks
        /// because 3 &gt; 1; the second b stays advised.
        /// </summary>
        public void remove_RequestLibReadyEvent(global::Online._DOnlineEvents_RequestLibReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_RequestLibReadyEventDelegate != null && ((tmp2_rsobj.m_RequestLibReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                // Both fields go null together, matching the check in the add_
                                // methods, which looks only at the connection point.
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one TransferLibEvent handler under the instance lock, creating the connection
        /// point and list first if needed.
        /// </summary>
        public void add_TransferLibEvent(global::Online._DOnlineEvents_TransferLibEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                // Kept on the helper because Unadvise needs this exact cookie later.
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_TransferLibEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one TransferLibEvent handler, removing only the first equal entry.
        /// </summary>
        public void remove_TransferLibEvent(global::Online._DOnlineEvents_TransferLibEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            // Helpers with a null TransferLibEvent field are skipped before Equals
                            // is called.
                            if (tmp2_rsobj.m_TransferLibEventDelegate != null && ((tmp2_rsobj.m_TransferLibEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                // Taken only when the list held this one TransferLibEvent helper
                                // and nothing else.
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one TransferLibReadyEvent handler. The new helper carries both the handler
        /// and the cookie that Advise returns.
        /// </summary>
        public void add_TransferLibReadyEvent(global::Online._DOnlineEvents_TransferLibReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_TransferLibReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one TransferLibReadyEvent handler. The scan index advances only on a
        /// non-match, and the loop ends when it reaches the count read at the start.
        /// </summary>
        public void remove_TransferLibReadyEvent(global::Online._DOnlineEvents_TransferLibReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_TransferLibReadyEventDelegate != null && ((tmp2_rsobj.m_TransferLibReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                // Example: count 2 with a match at index 0. RemoveAt leaves 1
                                // entry, 2 > 1 breaks, and the connection point is kept.
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one RequestOrdEvent handler. If Init or Advise throws, the exception leaves
        /// through the lock, which is released, and the list keeps only the helpers added before.
        /// </summary>
        public void add_RequestOrdEvent(global::Online._DOnlineEvents_RequestOrdEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_RequestOrdEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one RequestOrdEvent handler by unadvising the cookie of the first helper
        /// whose RequestOrdEvent delegate equals it.
        /// </summary>
        public void remove_RequestOrdEvent(global::Online._DOnlineEvents_RequestOrdEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            // Both the null check and Equals use the RequestOrdEvent field;
                            // delegates stored in other fields are never compared here.
                            if (tmp2_rsobj.m_RequestOrdEventDelegate != null && ((tmp2_rsobj.m_RequestOrdEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                // Setting this field to null is what makes the next add_ method
                                // call Init.
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one RequestOrdReadyEvent handler with a separate helper, even if the same
        /// handler is already listed.
        /// </summary>
        public void add_RequestOrdReadyEvent(global::Online._DOnlineEvents_RequestOrdReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_RequestOrdReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one RequestOrdReadyEvent handler. When the list is null, the method returns
        /// at once.
        /// </summary>
        public void remove_RequestOrdReadyEvent(global::Online._DOnlineEvents_RequestOrdReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_RequestOrdReadyEventDelegate != null && ((tmp2_rsobj.m_RequestOrdReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                // The break keeps the connection point whenever other helpers
                                // remain after this removal.
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one TransferOrdEvent handler: Init if needed, Advise a new helper, then store
        /// its cookie and handler and append it.
        /// </summary>
        public void add_TransferOrdEvent(global::Online._DOnlineEvents_TransferOrdEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_TransferOrdEventDelegate = handler;
                // The list grows by exactly one entry per successful call.
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one TransferOrdEvent handler. Example: with the list [TransferOrdEvent x],
        /// removing y finds no equal delegate; the index reaches 1 and the loop ends with nothing
        /// changed.
        /// </summary>
        public void remove_TransferOrdEvent(global::Online._DOnlineEvents_TransferOrdEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_TransferOrdEventDelegate != null && ((tmp2_rsobj.m_TransferOrdEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                // The release and nulling happen only once the removed helper was
                                // the last one of any kind.
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one TransferOrdReadyEvent handler inside the instance lock.
        /// </summary>
        public void add_TransferOrdReadyEvent(global::Online._DOnlineEvents_TransferOrdReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                // Set after the cookie. Removal matches on this field and unadvises with that
                // cookie.
                tmp0_item.m_TransferOrdReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one TransferOrdReadyEvent handler: at most one entry per call, with
        /// teardown only when the list becomes empty.
        /// </summary>
        public void remove_TransferOrdReadyEvent(global::Online._DOnlineEvents_TransferOrdReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_TransferOrdReadyEventDelegate != null && ((tmp2_rsobj.m_TransferOrdReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                // If this call throws, the helper is already out of the list and
                                // the teardown below is skipped.
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one RequestSeqEvent handler. Its helper is registered with the source from
        /// the Advise on, before it is listed.
        /// </summary>
        public void add_RequestSeqEvent(global::Online._DOnlineEvents_RequestSeqEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_RequestSeqEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one RequestSeqEvent handler by equality on the RequestSeqEvent field,
        /// earliest entry first.
        /// </summary>
        public void remove_RequestSeqEvent(global::Online._DOnlineEvents_RequestSeqEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_RequestSeqEventDelegate != null && ((tmp2_rsobj.m_RequestSeqEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                // Example: a count of 5 before removal leaves 4 helpers advised,
                                // so the loop just breaks.
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                // The nulled list is recreated empty by Init on the next
                                // subscription.
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one RequestSeqReadyEvent handler. The first subscription of any kind runs
        /// Init; later ones reuse the connection point.
        /// </summary>
        public void add_RequestSeqReadyEvent(global::Online._DOnlineEvents_RequestSeqReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_RequestSeqReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one RequestSeqReadyEvent handler. No entry is removed when the handler is
        /// null, since Equals with null is false.
        /// </summary>
        public void remove_RequestSeqReadyEvent(global::Online._DOnlineEvents_RequestSeqReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_RequestSeqReadyEventDelegate != null && ((tmp2_rsobj.m_RequestSeqReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                // Reached with an empty list; the connection point is released
                                // because no sink from this provider remains on it.
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one TransferSeqEvent handler with a new helper, its own Advise and cookie,
        /// appended to the shared list.
        /// </summary>
        public void add_TransferSeqEvent(global::Online._DOnlineEvents_TransferSeqEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_TransferSeqEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one TransferSeqEvent handler: the first helper with an equal
        /// TransferSeqEvent delegate is removed and unadvised.
        /// </summary>
        public void remove_TransferSeqEvent(global::Online._DOnlineEvents_TransferSeqEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            // The list holds only helpers added by add_ methods, so the cast holds
                            // for each entry.
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_TransferSeqEventDelegate != null && ((tmp2_rsobj.m_TransferSeqEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                // The count is the size before RemoveAt, so a value above 1 means
                                // others remain.
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one TransferSeqReadyEvent handler. Init and Advise both run while the lock is
        /// held, so a remove_ call cannot release the connection point between them.
        /// </summary>
        public void add_TransferSeqReadyEvent(global::Online._DOnlineEvents_TransferSeqReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_TransferSeqReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one TransferSeqReadyEvent handler, scanning in subscription order and
        /// stopping at the first match.
        /// </summary>
        public void remove_TransferSeqReadyEvent(global::Online._DOnlineEvents_TransferSeqReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_TransferSeqReadyEventDelegate != null && ((tmp2_rsobj.m_TransferSeqReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                // After this, the provider is back in its initial state, except
                                // that the container stays set.
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one TransferSeqReadyEvent's neighbour kind, RequestSelEvent: the returned
        /// cookie and the handler go on the helper before it is listed.
        /// </summary>
        public void add_RequestSelEvent(global::Online._DOnlineEvents_RequestSelEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_RequestSelEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one RequestSelEvent handler. Example: list [RequestSelEvent a, ErrorEvent
        /// b]. a matches at index 0 and is removed and unadvised; 2 &gt; 1 breaks, and b stays, now
        /// at index 0.
        /// </summary>
        public void remove_RequestSelEvent(global::Online._DOnlineEvents_RequestSelEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_RequestSelEventDelegate != null && ((tmp2_rsobj.m_RequestSelEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                // Only a removal that leaves no helpers releases the connection
                                // point.
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one RequestSelReadyEvent handler with its own advised helper.
        /// </summary>
        public void add_RequestSelReadyEvent(global::Online._DOnlineEvents_RequestSelReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                // Throws if the connection point rejects the sink; the helper then never reaches
                // the list.
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_RequestSelReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one RequestSelReadyEvent handler. Entries of other kinds and unequal
        /// handlers are passed over.
        /// </summary>
        public void remove_RequestSelReadyEvent(global::Online._DOnlineEvents_RequestSelReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_RequestSelReadyEventDelegate != null && ((tmp2_rsobj.m_RequestSelReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                // Nulled together with the list so that the two fields stay in
                                // step.
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one TransferSelEvent handler. Adding the same handler twice yields two
        /// entries, and each remove call takes out one.
        /// </summary>
        public void add_TransferSelEvent(global::Online._DOnlineEvents_TransferSelEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_TransferSelEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one TransferSelEvent handler by removing the earliest equal entry and
        /// unadvising its cookie.
        /// </summary>
        public void remove_TransferSelEvent(global::Online._DOnlineEvents_TransferSelEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            // Both parts of the test read the TransferSelEvent field, so only
                            // helpers from add_TransferSelEvent can match.
                            if (tmp2_rsobj.m_TransferSelEventDelegate != null && ((tmp2_rsobj.m_TransferSelEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    // Leaves the loop after one removal, since the count snapshot
                                    // would be stale if scanning went on.
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one TransferSelReadyEvent handler: lazy Init, a new sink advised, its cookie
        /// and handler stored, and the entry appended.
        /// </summary>
        public void add_TransferSelReadyEvent(global::Online._DOnlineEvents_TransferSelReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_TransferSelReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one TransferSelReadyEvent handler. Example: if the list exists but is
        /// empty, the count is 0, the guard skips the loop, and nothing happens.
        /// </summary>
        public void remove_TransferSelReadyEvent(global::Online._DOnlineEvents_TransferSelReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_TransferSelReadyEventDelegate != null && ((tmp2_rsobj.m_TransferSelReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                // Reached only when the list held a single helper; the reference
                                // to the connection point is released.
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one TransferBinEvent handler; the source gets one more sink per call.
        /// </summary>
        public void add_TransferBinEvent(global::Online._DOnlineEvents_TransferBinEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                // The handler is held only in this helper's TransferBinEvent field.
                tmp0_item.m_TransferBinEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one TransferBinEvent handler, and tears down the connection point when it
        /// was the last helper of any kind.
        /// </summary>
        public void remove_TransferBinEvent(global::Online._DOnlineEvents_TransferBinEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_TransferBinEventDelegate != null && ((tmp2_rsobj.m_TransferBinEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                // Disconnects only this helper's sink, identified by its stored
                                // cookie.
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one TransferBinReadyEvent handler under the instance lock.
        /// </summary>
        public void add_TransferBinReadyEvent(global::Online._DOnlineEvents_TransferBinReadyEventEventHandler handler) {
            lock(this) {
                // Null here means either that nothing has been subscribed yet or that the last
                // removal tore the connection down.
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_TransferBinReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one TransferBinReadyEvent handler. Example: list [TransferBinReadyEvent a,
        /// TransferBinReadyEvent a]. The first call removes index 0 and breaks, with 2 &gt; 1. The
        /// second call sees count 1, removes the entry and releases the connection point.
        /// </summary>
        public void remove_TransferBinReadyEvent(global::Online._DOnlineEvents_TransferBinReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_TransferBinReadyEventDelegate != null && ((tmp2_rsobj.m_TransferBinReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                // Compares the count from before RemoveAt with 1.
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one TransferJalEvent handler: Init if needed, then Advise, and the cookie is
        /// stored on the new helper.
        /// </summary>
        public void add_TransferJalEvent(global::Online._DOnlineEvents_TransferJalEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_TransferJalEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one TransferJalEvent handler, removing only the first equal entry.
        /// </summary>
        public void remove_TransferJalEvent(global::Online._DOnlineEvents_TransferJalEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            // Skips helpers without a TransferJalEvent delegate and compares the
                            // rest by delegate equality.
                            if (tmp2_rsobj.m_TransferJalEventDelegate != null && ((tmp2_rsobj.m_TransferJalEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                // Reached when the removed entry was the only one. The connection
                                // point reference is released here and cleared below.
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one TransferJalReadyEvent handler with its own sink, so unsubscribing it
        /// leaves the other sinks advised.
        /// </summary>
        public void add_TransferJalReadyEvent(global::Online._DOnlineEvents_TransferJalReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_TransferJalReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one TransferJalReadyEvent handler. A handler that is not listed changes
        /// nothing.
        /// </summary>
        public void remove_TransferJalReadyEvent(global::Online._DOnlineEvents_TransferJalReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_TransferJalReadyEventDelegate != null && ((tmp2_rsobj.m_TransferJalReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                // Unadvise follows RemoveAt, and both act on the same helper read
                                // at the top of this iteration.
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one TransferPatProgressEvent handler. Only the helper's
        /// TransferPatProgressEvent field is set; the others stay null.
        /// </summary>
        public void add_TransferPatProgressEvent(global::Online._DOnlineEvents_TransferPatProgressEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_TransferPatProgressEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one TransferPatProgressEvent handler. Example: list [TransferPatEvent h,
        /// TransferPatProgressEvent h]. Even with the same handler, index 0 is skipped because its
        /// TransferPatProgressEvent field is null, and index 1 is removed.
        /// </summary>
        public void remove_TransferPatProgressEvent(global::Online._DOnlineEvents_TransferPatProgressEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_TransferPatProgressEventDelegate != null && ((tmp2_rsobj.m_TransferPatProgressEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                // A count above 1 before removal keeps the connection point for
                                // the helpers left.
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one GetLoadedPatNameEvent handler, creating the connection point on first
        /// use.
        /// </summary>
        public void add_GetLoadedPatNameEvent(global::Online._DOnlineEvents_GetLoadedPatNameEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                // Each Advise yields a new cookie, which the helper keeps for its own Unadvise.
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_GetLoadedPatNameEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one GetLoadedPatNameEvent handler by taking out the earliest equal entry
        /// and ending the scan.
        /// </summary>
        public void remove_GetLoadedPatNameEvent(global::Online._DOnlineEvents_GetLoadedPatNameEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_GetLoadedPatNameEventDelegate != null && ((tmp2_rsobj.m_GetLoadedPatNameEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                // With this field null, every add_ method calls Init before its
                                // next Advise.
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one GetLoadedPatNameReadyEvent handler. Advise comes before listing, so a
        /// failed Advise leaves no entry.
        /// </summary>
        public void add_GetLoadedPatNameReadyEvent(global::Online._DOnlineEvents_GetLoadedPatNameReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_GetLoadedPatNameReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one GetLoadedPatNameReadyEvent handler, returning at once when the list is
        /// null.
        /// </summary>
        public void remove_GetLoadedPatNameReadyEvent(global::Online._DOnlineEvents_GetLoadedPatNameReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            // Matches only on each helper's GetLoadedPatNameReadyEvent field.
                            if (tmp2_rsobj.m_GetLoadedPatNameReadyEventDelegate != null && ((tmp2_rsobj.m_GetLoadedPatNameReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                // Example: a count of 3 before removal leaves 2 helpers, so the
                                // loop breaks.
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one GetLoadedSinNameEvent handler with a fresh helper and its own Advise.
        /// </summary>
        public void add_GetLoadedSinNameEvent(global::Online._DOnlineEvents_GetLoadedSinNameEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_GetLoadedSinNameEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one GetLoadedSinNameEvent handler, and releases the connection point if the
        /// list was left empty.
        /// </summary>
        public void remove_GetLoadedSinNameEvent(global::Online._DOnlineEvents_GetLoadedSinNameEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_GetLoadedSinNameEventDelegate != null && ((tmp2_rsobj.m_GetLoadedSinNameEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                // The cookie read from the helper is the one stored when it was
                                // advised.
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                // Runs only when the list had a single entry.
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one GetLoadedSinNameReadyEvent handler inside the instance lock; Init runs
        /// only if the connection point is null.
        /// </summary>
        public void add_GetLoadedSinNameReadyEvent(global::Online._DOnlineEvents_GetLoadedSinNameReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                // Set once on this helper and not changed afterwards by any of these methods.
                tmp0_item.m_GetLoadedSinNameReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one GetLoadedSinNameReadyEvent handler, taking the first equal entry in
        /// subscription order.
        /// </summary>
        public void remove_GetLoadedSinNameReadyEvent(global::Online._DOnlineEvents_GetLoadedSinNameReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_GetLoadedSinNameReadyEventDelegate != null && ((tmp2_rsobj.m_GetLoadedSinNameReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                // The list is dropped as well; add_ methods recreate it through
                                // Init.
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one GetLoadedJacNameEvent handler: one helper, one Advise, one cookie and one
        /// list entry.
        /// </summary>
        public void add_GetLoadedJacNameEvent(global::Online._DOnlineEvents_GetLoadedJacNameEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_GetLoadedJacNameEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one GetLoadedJacNameEvent handler. Example: list [GetLoadedJacNameEvent a],
        /// removing a. The count is 1, the removal empties the list, 1 &gt; 1 is false, and
        /// teardown follows.
        /// </summary>
        public void remove_GetLoadedJacNameEvent(global::Online._DOnlineEvents_GetLoadedJacNameEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_GetLoadedJacNameEventDelegate != null && ((tmp2_rsobj.m_GetLoadedJacNameEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                // Removes by index, which is the position just tested.
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one GetLoadedJacNameReadyEvent handler; the helper is appended after its
        /// cookie and handler are set.
        /// </summary>
        public void add_GetLoadedJacNameReadyEvent(global::Online._DOnlineEvents_GetLoadedJacNameReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_GetLoadedJacNameReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one GetLoadedJacNameReadyEvent handler; helpers of other kinds stay
        /// untouched.
        /// </summary>
        public void remove_GetLoadedJacNameReadyEvent(global::Online._DOnlineEvents_GetLoadedJacNameReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_GetLoadedJacNameReadyEventDelegate != null && ((tmp2_rsobj.m_GetLoadedJacNameReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                // Stops after one removal when other helpers remain.
                                if (tmp0_count > 1) {
                                    break;
                                }
                                // The last helper is gone, so the connection point is released
                                // before both fields are cleared.
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one GetLoadedSetNameEvent handler, sharing the single connection point with
        /// every other event kind.
        /// </summary>
        public void add_GetLoadedSetNameEvent(global::Online._DOnlineEvents_GetLoadedSetNameEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_GetLoadedSetNameEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one GetLoadedSetNameEvent handler. It compares by delegate equality, so a
        /// new delegate for the same method and target matches.
        /// </summary>
        public void remove_GetLoadedSetNameEvent(global::Online._DOnlineEvents_GetLoadedSetNameEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_GetLoadedSetNameEventDelegate != null && ((tmp2_rsobj.m_GetLoadedSetNameEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                // Unadvise ends the advisory connection for this helper's sink.
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one GetLoadedSetNameReadyEvent handler, lazily initializing the connection
        /// point if this is the first subscription or it follows a teardown.
        /// </summary>
        public void add_GetLoadedSetNameReadyEvent(global::Online._DOnlineEvents_GetLoadedSetNameReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_GetLoadedSetNameReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one GetLoadedSetNameReadyEvent handler. No list, or no match, means no
        /// change.
        /// </summary>
        public void remove_GetLoadedSetNameReadyEvent(global::Online._DOnlineEvents_GetLoadedSetNameReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_GetLoadedSetNameReadyEventDelegate != null && ((tmp2_rsobj.m_GetLoadedSetNameReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                // Uses the pre-removal count: 2 or more keeps the connection
                                // point.
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one GetLoadedLibNameEvent handler through its own advised helper.
        /// </summary>
        public void add_GetLoadedLibNameEvent(global::Online._DOnlineEvents_GetLoadedLibNameEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                // Throws if the connection point rejects the sink, before anything is added to the
                // list.
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_GetLoadedLibNameEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one GetLoadedLibNameEvent handler, removing and unadvising only the first
        /// equal entry.
        /// </summary>
        public void remove_GetLoadedLibNameEvent(global::Online._DOnlineEvents_GetLoadedLibNameEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_GetLoadedLibNameEventDelegate != null && ((tmp2_rsobj.m_GetLoadedLibNameEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                // Taken when this was the only helper; releases the connection
                                // point reference.
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one GetLoadedLibNameReadyEvent handler. The instance lock keeps this call and
        /// every removal from overlapping.
        /// </summary>
        public void add_GetLoadedLibNameReadyEvent(global::Online._DOnlineEvents_GetLoadedLibNameReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_GetLoadedLibNameReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one GetLoadedLibNameReadyEvent handler. Example: list [a, b, c] of other
        /// kinds, no match. The index runs from 0 to 2, reaches the count 3, and the loop ends
        /// without change.
        /// </summary>
        public void remove_GetLoadedLibNameReadyEvent(global::Online._DOnlineEvents_GetLoadedLibNameReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_GetLoadedLibNameReadyEventDelegate != null && ((tmp2_rsobj.m_GetLoadedLibNameReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                // From here the list and the connection point are null together
                                // until the next add_ call.
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one GetLoadedOrdNameEvent handler, storing it only in the helper's
        /// GetLoadedOrdNameEvent field.
        /// </summary>
        public void add_GetLoadedOrdNameEvent(global::Online._DOnlineEvents_GetLoadedOrdNameEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_GetLoadedOrdNameEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one GetLoadedOrdNameEvent handler. A helper matches only if that field is
        /// non-null and equal to the handler.
        /// </summary>
        public void remove_GetLoadedOrdNameEvent(global::Online._DOnlineEvents_GetLoadedOrdNameEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_GetLoadedOrdNameEventDelegate != null && ((tmp2_rsobj.m_GetLoadedOrdNameEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                // Example: count 2 with a match at index 1. One helper remains, so
                                // the loop breaks.
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one GetLoadedOrdNameReadyEvent handler, calling Init only if the connection
        /// point is null.
        /// </summary>
        public void add_GetLoadedOrdNameReadyEvent(global::Online._DOnlineEvents_GetLoadedOrdNameReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_GetLoadedOrdNameReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one GetLoadedOrdNameReadyEvent handler, at most one entry per call.
        /// </summary>
        public void remove_GetLoadedOrdNameReadyEvent(global::Online._DOnlineEvents_GetLoadedOrdNameReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_GetLoadedOrdNameReadyEventDelegate != null && ((tmp2_rsobj.m_GetLoadedOrdNameReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                // The connection point is released after its last sink from this
                                // provider was unadvised.
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one GetLoadedSeqNameEvent handler with a new sink; repeated subscriptions are
        /// not merged.
        /// </summary>
        public void add_GetLoadedSeqNameEvent(global::Online._DOnlineEvents_GetLoadedSeqNameEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_GetLoadedSeqNameEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one GetLoadedSeqNameEvent handler, returning without change when the list
        /// is null or empty.
        /// </summary>
        public void remove_GetLoadedSeqNameEvent(global::Online._DOnlineEvents_GetLoadedSeqNameEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_GetLoadedSeqNameEventDelegate != null && ((tmp2_rsobj.m_GetLoadedSeqNameEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                // Follows RemoveAt, so this helper is no longer in the list when
                                // its sink is disconnected.
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one GetLoadedSeqNameReadyEvent handler: Init if needed, Advise, cookie and
        /// handler on the helper, then the list.
        /// </summary>
        public void add_GetLoadedSeqNameReadyEvent(global::Online._DOnlineEvents_GetLoadedSeqNameReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_GetLoadedSeqNameReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one GetLoadedSeqNameReadyEvent handler, first equal entry only, and tears
        /// down when it was the last helper.
        /// </summary>
        public void remove_GetLoadedSeqNameReadyEvent(global::Online._DOnlineEvents_GetLoadedSeqNameReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_GetLoadedSeqNameReadyEventDelegate != null && ((tmp2_rsobj.m_GetLoadedSeqNameReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                // A pre-removal count above 1 means helpers remain, so the
                                // connection point is kept.
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one GetLoadedSelNameEvent handler under the instance lock.
        /// </summary>
        public void add_GetLoadedSelNameEvent(global::Online._DOnlineEvents_GetLoadedSelNameEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                // This helper field is the one remove_GetLoadedSelNameEvent inspects.
                tmp0_item.m_GetLoadedSelNameEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one GetLoadedSelNameEvent handler. Example: list [GetLoadedSelNameEvent a,
        /// GetLoadedSelNameEvent b], removing b. Index 0 fails Equals, index 1 matches and is
        /// removed, and 2 &gt; 1 breaks.
        /// </summary>
        public void remove_GetLoadedSelNameEvent(global::Online._DOnlineEvents_GetLoadedSelNameEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_GetLoadedSelNameEventDelegate != null && ((tmp2_rsobj.m_GetLoadedSelNameEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                // A null connection point makes the next add_ call run Init.
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one GetLoadedSelNameReadyEvent handler with its own helper and cookie.
        /// </summary>
        public void add_GetLoadedSelNameReadyEvent(global::Online._DOnlineEvents_GetLoadedSelNameReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_GetLoadedSelNameReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one GetLoadedSelNameReadyEvent handler; other kinds and unequal delegates
        /// are skipped.
        /// </summary>
        public void remove_GetLoadedSelNameReadyEvent(global::Online._DOnlineEvents_GetLoadedSelNameReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_GetLoadedSelNameReadyEventDelegate != null && ((tmp2_rsobj.m_GetLoadedSelNameReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                // Reached only when the list held just this helper.
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one GetPatternTypeEvent handler. The first subscription of any kind creates
        /// the connection point and the list.
        /// </summary>
        public void add_GetPatternTypeEvent(global::Online._DOnlineEvents_GetPatternTypeEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_GetPatternTypeEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one GetPatternTypeEvent handler by equality, earliest entry first, one per
        /// call.
        /// </summary>
        public void remove_GetPatternTypeEvent(global::Online._DOnlineEvents_GetPatternTypeEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_GetPatternTypeEventDelegate != null && ((tmp2_rsobj.m_GetPatternTypeEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                // The cookie comes from the matching helper's own Advise.
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one GetPatternTypeReadyEvent handler, registering a separate sink for it.
        /// </summary>
        public void add_GetPatternTypeReadyEvent(global::Online._DOnlineEvents_GetPatternTypeReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_GetPatternTypeReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one GetPatternTypeReadyEvent handler. When the removed entry was the last
        /// one, the connection point is released and both fields are cleared.
        /// </summary>
        public void remove_GetPatternTypeReadyEvent(global::Online._DOnlineEvents_GetPatternTypeReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_GetPatternTypeReadyEventDelegate != null && ((tmp2_rsobj.m_GetPatternTypeReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                // Example: a count of 1 fails this test, so control falls through
                                // to the release.
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one TransferZipEvent handler. The helper's cookie is set before it is listed,
        /// so removal always finds it there.
        /// </summary>
        public void add_TransferZipEvent(global::Online._DOnlineEvents_TransferZipEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_TransferZipEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one TransferZipEvent handler by removing the first equal entry and
        /// unadvising it.
        /// </summary>
        public void remove_TransferZipEvent(global::Online._DOnlineEvents_TransferZipEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            // Only helpers from add_TransferZipEvent have this field set.
                            if (tmp2_rsobj.m_TransferZipEventDelegate != null && ((tmp2_rsobj.m_TransferZipEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                // Clears the list, so remove_ calls do nothing until the next
                                // subscription.
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one TransferZipReadyEvent handler, running Init when no connection point is
        /// held.
        /// </summary>
        public void add_TransferZipReadyEvent(global::Online._DOnlineEvents_TransferZipReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_TransferZipReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one TransferZipReadyEvent handler; a handler that matches nothing leaves
        /// everything in place.
        /// </summary>
        public void remove_TransferZipReadyEvent(global::Online._DOnlineEvents_TransferZipReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_TransferZipReadyEventDelegate != null && ((tmp2_rsobj.m_TransferZipReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                // A pre-removal count above 1 means others remain, so the
                                // connection point is kept.
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one RequestYlc5Event handler with a new advised helper; the same handler
        /// added twice means two sinks.
        /// </summary>
        public void add_RequestYlc5Event(global::Online._DOnlineEvents_RequestYlc5EventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_RequestYlc5EventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one RequestYlc5Event handler, removing only the earliest equal entry.
        /// </summary>
        public void remove_RequestYlc5Event(global::Online._DOnlineEvents_RequestYlc5EventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_RequestYlc5EventDelegate != null && ((tmp2_rsobj.m_RequestYlc5EventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                // The last helper was removed, so the connection point reference
                                // is released.
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one RequestYlc5ReadyEvent handler under the instance lock.
        /// </summary>
        public void add_RequestYlc5ReadyEvent(global::Online._DOnlineEvents_RequestYlc5ReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_RequestYlc5ReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one RequestYlc5ReadyEvent handler. Example: list [RequestYlc5Event h,
        /// RequestYlc5ReadyEvent h]. Index 0 is skipped because its RequestYlc5ReadyEvent field is
        /// null, index 1 is removed, and 2 &gt; 1 breaks.
        /// </summary>
        public void remove_RequestYlc5ReadyEvent(global::Online._DOnlineEvents_RequestYlc5ReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_RequestYlc5ReadyEventDelegate != null && ((tmp2_rsobj.m_RequestYlc5ReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                // Cleared after the release, so later add_ calls find the
                                // connection point again through Init.
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one UnknownTelegramEvent handler: Init if needed, Advise a new helper, keep
        /// its cookie and handler, and append it.
        /// </summary>
        public void add_UnknownTelegramEvent(global::Online._DOnlineEvents_UnknownTelegramEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_UnknownTelegramEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one UnknownTelegramEvent handler, first equal entry only, with teardown
        /// when the list empties.
        /// </summary>
        public void remove_UnknownTelegramEvent(global::Online._DOnlineEvents_UnknownTelegramEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            // Helpers with a null UnknownTelegramEvent field are skipped before
                            // Equals is tried.
                            if (tmp2_rsobj.m_UnknownTelegramEventDelegate != null && ((tmp2_rsobj.m_UnknownTelegramEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one TransferZipLibEvent handler with its own sink and cookie.
        /// </summary>
        public void add_TransferZipLibEvent(global::Online._DOnlineEvents_TransferZipLibEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_TransferZipLibEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one TransferZipLibEvent handler, returning at once if no list exists.
        /// </summary>
        public void remove_TransferZipLibEvent(global::Online._DOnlineEvents_TransferZipLibEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_TransferZipLibEventDelegate != null && ((tmp2_rsobj.m_TransferZipLibEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                // Disconnects the sink of this helper only.
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one TransferZipLibReadyEvent handler; the lock covers Init, Advise and the
        /// list append.
        /// </summary>
        public void add_TransferZipLibReadyEvent(global::Online._DOnlineEvents_TransferZipLibReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_ConnectionPoint == null) {
                    this.Init();
                }
                global::Online._DOnlineEvents_SinkHelper tmp0_item = new global::Online._DOnlineEvents_SinkHelper();
                int pdw;
                this.m_ConnectionPoint.Advise(tmp0_item, out pdw);
                tmp0_item.m_dwCookie = pdw;
                tmp0_item.m_TransferZipLibReadyEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp0_item);
            }
        }

        /// <summary>
        /// Unsubscribes one TransferZipLibReadyEvent handler by removing the earliest equal entry,
        /// and releases the connection point if no helper is left.
        /// </summary>
        public void remove_TransferZipLibReadyEvent(global::Online._DOnlineEvents_TransferZipLibReadyEventEventHandler handler) {
            lock(this) {
                if (this.m_aEventSinkHelpers != null) {
                    int tmp0_count = this.m_aEventSinkHelpers.Count;
                    int tmp1_loop = 0;
                    if (0 < tmp0_count) {
                        do {
                            global::Online._DOnlineEvents_SinkHelper tmp2_rsobj = (global::Online._DOnlineEvents_SinkHelper)this.m_aEventSinkHelpers[tmp1_loop];
                            if (tmp2_rsobj.m_TransferZipLibReadyEventDelegate != null && ((tmp2_rsobj.m_TransferZipLibReadyEventDelegate.Equals(handler) ? 1 : 0) & 255) != 0) {
                                this.m_aEventSinkHelpers.RemoveAt(tmp1_loop);
                                this.m_ConnectionPoint.Unadvise(tmp2_rsobj.m_dwCookie);
                                if (tmp0_count > 1) {
                                    // Example: a count of 3 leaves 2 helpers, so the loop breaks
                                    // without teardown.
                                    break;
                                }
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            ++tmp1_loop;
                        } while (tmp1_loop < tmp0_count);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the event source object as a connection point container; no connection point is
        /// looked up until the first add_ call. The cast throws InvalidCastException when the
        /// object does not implement IConnectionPointContainer. A null argument passes the cast and
        /// fails later, when Init calls FindConnectionPoint.
        /// </summary>
        public _DOnlineEvents_EventProvider(object RCWComEventsObject) {
            this.m_ConnectionPointContainer = (global::System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)RCWComEventsObject;
        }

        /// <summary>
        /// Calls ReleaseConnections, then tells the runtime not to run this object's finalizer.
        /// </summary>
        public void Dispose() {
            this.ReleaseConnections();
            // Skipped if ReleaseConnections throws, so in that case finalization is not
            // suppressed.
            global::System.GC.SuppressFinalize(this);
        }
    }
}
#pragma warning restore CA1018
#pragma warning restore CA1508
