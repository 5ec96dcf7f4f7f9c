/*
 * Holds a single double Value for a setup-table row and follows the shared pattern: a real change
 * marks the item modified and raises the typed Changed event and the binding notification. Changes
 * raised by the base class reach the same event through an enum cast.
 */
using System;

using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    public class SetupTableItemStitchLengthSecond : SetupTableItemBase
    {
        #region Private Member Variables

        private readonly WeakEvent changedEvent = new WeakEvent();

        /// <summary>
        /// The field is named value. In the setter, this.value is the field and bare value is the
        /// incoming argument; in the event accessors, value is the handler.
        /// </summary>
        private double value;

        #endregion Private Member Variables

        #region Public Member Variables

        public event EventHandler<EventArgs<SetupTableItemStitchLengthSecondProperties>> Changed
        {
            add => this.changedEvent.Add(value);
            remove => this.changedEvent.Remove(value);
        }

        public double Value
        {
            get => this.value;
            set
            {
                // Exact double comparison: only a bit-for-bit different value counts as a change.
                if (this.value != value)
                {
                    this.value = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemStitchLengthSecondProperties.Value);
                    this.OnAutoPropertyChanged(nameof(Value));
                }
            }
        }

        #endregion Public Member Variables

        #region Private Methods

        private void FireChangedEvent(SetupTableItemStitchLengthSecondProperties property) => this.changedEvent.FireEvent(this, new EventArgs<SetupTableItemStitchLengthSecondProperties>(property));

        #endregion Private Methods

        /// <summary>
        /// The enum cast keeps the numeric value of the base property.
        /// </summary>
        protected override void FireChangedEvent(SetupTableItemBaseProperties property) => FireChangedEvent((SetupTableItemStitchLengthSecondProperties)property);
    }
}
