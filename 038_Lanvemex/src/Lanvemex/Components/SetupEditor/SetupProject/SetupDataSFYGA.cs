/*
 * Keeps an ordered list of per-yarn-carrier setup entries and tracks which container each entry
 * belongs to. AddItem and RemoveItem change the list under a lock on it, raise
 * ItemsCollectionChanged outside the lock, and report the change to the owning SetupProjectData.
 * Each SetupDataSFYGAItem keeps a back-reference set by Relocate, so its own setters forward
 * SetModified through the container to the project. An entry that is not attached, or has been
 * removed, can still be edited but marks nothing modified.
 */
using System;
using System.Collections.Generic;

namespace Phx.Components.SetupEditor.SetupProject {
    public class SetupDataSFYGA : Phx.Components.UI.BasicControls.BaseClasses.BindingBase {
        private readonly SetupProjectData modifyParent;

        public event EventHandler<EventArgs<SetupDataSFYGAProperties>> Changed {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        public event EventHandler<EventArgs<SetupDataSFYGAItemsCollectionChangeType, SetupDataSFYGAItem>> ItemsCollectionChanged {
            add => itemsCollectionChangedEvent.Add(value);
            remove => itemsCollectionChangedEvent.Remove(value);
        }

        private readonly Infrastructure.WeakEvent changedEvent = new Infrastructure.WeakEvent();
        private readonly Infrastructure.WeakEvent itemsCollectionChangedEvent = new Infrastructure.WeakEvent();

        /// <summary>
        /// Guarded by lock(items) in AddItem and RemoveItem; the reference itself is never replaced
        /// in this class.
        /// </summary>
        private List<SetupDataSFYGAItem> items = new List<SetupDataSFYGAItem>();

        public SetupDataSFYGA(SetupProjectData modifyParent) {
            this.modifyParent = modifyParent;
        }

        /// <summary>
        /// Returns the list itself typed as read-only, not a copy, so readers see later adds and
        /// removes; reads take no lock.
        /// </summary>
        public IReadOnlyList<SetupDataSFYGAItem> Items => items;

        private void FireChangedEvent(SetupDataSFYGAProperties property) {
            changedEvent.FireEvent(this, new EventArgs<SetupDataSFYGAProperties>(property));
        }

        private void FireItemsCollectionChangedEvent(SetupDataSFYGAItemsCollectionChangeType changeType, SetupDataSFYGAItem item) {
            itemsCollectionChangedEvent.FireEvent(this, new EventArgs<SetupDataSFYGAItemsCollectionChangeType, SetupDataSFYGAItem>(changeType, item));
        }

        /// <summary>
        /// Internal so that entries can route their changes to the project through this container.
        /// </summary>
        internal void SetModified() {
            modifyParent.SetModified();
        }

        public void RemoveItem(SetupDataSFYGAItem elementToRemove) {
            lock (items) {
                // An absent element leaves the list untouched, but the Removed event,
                // Relocate(null) and SetModified below still run.
                if (items.Contains(elementToRemove)) {
                    items.Remove(elementToRemove);
                }
            }
            // Fired after the lock is released, so handlers do not run while it is held.
            FireItemsCollectionChangedEvent(SetupDataSFYGAItemsCollectionChangeType.Removed, elementToRemove);

            // Detaches the entry so later edits to it no longer reach the project. A null argument
            // throws here, after the Removed event has already fired.
            elementToRemove.Relocate(null);
            SetModified();
        }
        public void AddItem(SetupDataSFYGAItem newElement) {
            // The back-reference is set before the entry is in the list. Nothing checks for
            // duplicates, so adding the same entry twice stores it twice and fires Added twice. A
            // null argument throws here before anything changes.
            newElement.Relocate(this);
            lock (items) {
                items.Add(newElement);
            }
            FireItemsCollectionChangedEvent(SetupDataSFYGAItemsCollectionChangeType.Added, newElement);
            SetModified();
        }
    }

    public class SetupDataSFYGAItem : Phx.Components.UI.BasicControls.BaseClasses.BindingBase {
        private string yarnCarrierName;
        private ushort fournisseurGroup;
        private int fournisseurModel;
        private string description;

        /// <summary>
        /// Null until AddItem calls Relocate and again after RemoveItem; not readonly because
        /// Relocate reassigns it.
        /// </summary>
        private SetupDataSFYGA modifyParent;

        public event EventHandler<EventArgs<SetupDataSFYGAItemProperties>> Changed {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        private readonly Infrastructure.WeakEvent changedEvent = new Infrastructure.WeakEvent();

        public string YarnCarrierName {
            get => yarnCarrierName;
            set {
                // Same setter order as the other classes: skip an equal value, mark modified
                // through the container, then raise Changed and the property notification.
                if (yarnCarrierName != value) {
                    yarnCarrierName = value;

                    SetModified();
                    FireChangedEvent(SetupDataSFYGAItemProperties.YarnCarrierName);
                    OnAutoPropertyChanged(nameof(YarnCarrierName));
                }
            }
        }

        public ushort FournisseurGroup {
            get => fournisseurGroup;
            set {
                if (fournisseurGroup != value) {
                    fournisseurGroup = value;

                    SetModified();
                    FireChangedEvent(SetupDataSFYGAItemProperties.FournisseurGroup);
                    OnAutoPropertyChanged(nameof(FournisseurGroup));
                }
            }
        }

        public int FournisseurModel {
            get => fournisseurModel;
            set {
                if (fournisseurModel != value) {
                    fournisseurModel = value;

                    SetModified();
                    FireChangedEvent(SetupDataSFYGAItemProperties.FournisseurModel);
                    OnAutoPropertyChanged(nameof(FournisseurModel));
                }
            }
        }

        public string Description {
            get => description;
            set {
                if (description != value) {
                    description = value;

                    SetModified();
                    FireChangedEvent(SetupDataSFYGAItemProperties.Description);
                    OnAutoPropertyChanged(nameof(Description));
                }
            }
        }

        private void FireChangedEvent(SetupDataSFYGAItemProperties property) {
            changedEvent.FireEvent(this, new EventArgs<SetupDataSFYGAItemProperties>(property));
        }

        private void SetModified() {
            // The null-conditional call lets a detached entry be edited without error; it just
            // marks nothing modified.
            modifyParent?.SetModified();
        }

        /// <summary>
        /// Only rebinds the back-reference and touches no list, so AddItem and RemoveItem are what
        /// keep list membership and this reference matched.
        /// </summary>
        public void Relocate(SetupDataSFYGA newModifyParent) {
            modifyParent = newModifyParent;
        }
    }
}
