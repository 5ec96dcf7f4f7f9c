using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components.SetupEditor.SetupProject.Tables;

namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    /// <summary>
    /// Setup table base.
    /// </summary>
    public class SetupTable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SetupTable"/> class.
        /// </summary>
        public SetupTable(SetupProjectData setupProjectData, SetupTableKind setupTableKind)
        {
            this.SetupProjectData = setupProjectData;
            this.SetupTableKind = setupTableKind;
        }

        /// <summary>
        /// Gets the setup project data.
        /// </summary>
        public SetupProjectData SetupProjectData { get; }

        /// <summary>
        /// Gets the setup table kind.
        /// </summary>
        public SetupTableKind SetupTableKind { get; }

        /// <summary>
        /// Sets the modified flag.
        /// </summary>
        internal void SetModified()
        {
            // Modification is tracked on the owning project rather than per table.
            this.SetupProjectData.SetModified();
        }

        /// <summary>
        /// Gets the valid index range for the table.
        /// </summary>
        internal (int Min, int Max) GetIndexRange()
        {
            // Every kind listed allows indices 1 to 50; an unlisted kind falls back to the single
            // index 1.
            var result = (Min: 1, Max: 1);

            switch (this.SetupTableKind)
            {
                case SetupTableKind.CarriageSpeed:
                    result = (Min: 1, Max: 50);
                    break;

                case SetupTableKind.Cycle:
                    result = (Min: 1, Max: 50);
                    break;

                case SetupTableKind.RackingCorrection:
                    result = (Min: 1, Max: 50);
                    break;

                case SetupTableKind.Reclaiming:
                    result = (Min: 1, Max: 50);
                    break;
                case SetupTableKind.StitchLength:
                    result = (Min: 1, Max: 50);
                    break;
                case SetupTableKind.StitchLengthGroup:
                    result = (Min: 1, Max: 50);
                    break;
                case SetupTableKind.StitchLengthSecond:
                    result = (Min: 1, Max: 50);
                    break;

                case SetupTableKind.TakeDownAuxiliary:
                    result = (Min: 1, Max: 50);
                    break;
                case SetupTableKind.TakeDownBelt:
                    result = (Min: 1, Max: 50);
                    break;
                case SetupTableKind.TakeDownMain:
                    result = (Min: 1, Max: 50);
                    break;

                case SetupTableKind.Yarn:
                    result = (Min: 1, Max: 50);
                    break;
                case SetupTableKind.YarnCarrier:
                    result = (Min: 1, Max: 50);
                    break;
                case SetupTableKind.YarnMeasureWheel:
                    result = (Min: 1, Max: 50);
                    break;
                case SetupTableKind.Yci:
                    result = (Min: 1, Max: 50);
                    break;
                case SetupTableKind.Ydi:
                    result = (Min: 1, Max: 50);
                    break;
                case SetupTableKind.Ypi:
                    result = (Min: 1, Max: 50);
                    break;

                default:
                    break;
            }

            return result;
        }
    }

    /// <inheritdoc />
    public class SetupTable<T> : SetupTable where T : SetupTableItemBase, new()
    {
        /// <summary>
        /// Weak events keep subscribers from being held alive by the table.
        /// </summary>
        private readonly WeakEvent addEvent = new();
        private readonly WeakEvent removeEvent = new();

        /// <summary>
        /// Exposed read-only through Items; derived classes can still change the list directly, but
        /// that bypasses Relocate and the events.
        /// </summary>
        protected List<T> table = new();

        /// <inheritdoc />
        public SetupTable(SetupProjectData modifyParent, SetupTableKind setupTableKind)
            : base(modifyParent, setupTableKind)
        {
        }

        /// <summary>
        /// Gets the items stored in this table.
        /// </summary>
        public IReadOnlyList<T> Items { get { return this.table; } }

        /// <summary>
        /// Event when a item is added.
        /// </summary>
        public event EventHandler<EventArgs<T>> ItemAddEvent
        {
            add => this.addEvent.Add(value);
            remove => this.addEvent.Remove(value);
        }

        /// <summary>
        /// When a item is removed.
        /// </summary>
        public event EventHandler<EventArgs<T>> ItemRemoveEvent
        {
            add => this.removeEvent.Add(value);
            remove => this.removeEvent.Remove(value);
        }

        /// <summary>
        /// Creates a new item and not add it into the table.
        /// </summary>
        public T CreateNewItem()
        {
            // The new item is not owned by any table until AddItem is called.
            return new T();
        }

        /// <summary>
        /// Adds a item to the table.
        /// </summary>
        public void AddItem(T item)
        {
            // The item is relocated before it is added and before the event fires, so handlers see
            // it already attached to this table. Duplicates are not checked.
            item.Relocate(this);
            this.table.Add(item);
            this.addEvent.FireEvent(this, new EventArgs<T>(item));
        }

        /// <summary>
        /// Removes a item from the table.
        /// </summary>
        public void RemoveItem(T item)
        {
            // Relocate(null) runs even when the item was not in the list, and the remove event
            // fires in either case.
            this.table.Remove(item);
            item.Relocate(null);
            this.removeEvent.FireEvent(this, new EventArgs<T>(item));
        }
    }
}
