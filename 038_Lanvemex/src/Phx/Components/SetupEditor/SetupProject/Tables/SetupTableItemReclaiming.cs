/*
 * Holds a single floating-point reclaiming value for one setup table row. Each real change calls
 * SetModified, raises the typed Changed event, and then calls OnAutoPropertyChanged, in that
 * order; base-class change reports are cast into the same event.
 */
using System;
using Phx.Components.Infrastructure;

namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    #region Reclaiming Changed Events

    public class SetupTableItemReclaiming : SetupTableItemBase
    {
        #region create and fire events

        private readonly WeakEvent changedEvent = new WeakEvent();

        public event EventHandler<EventArgs<SetupTableItemReclaimingProperties>> Changed
        {
            add { this.changedEvent.Add(value); }
            remove { this.changedEvent.Remove(value); }
        }

        private void FireChangedEvent( SetupTableItemReclaimingProperties property )
        {
            this.changedEvent.FireEvent(this, new EventArgs<SetupTableItemReclaimingProperties>(property));
        }

        protected override void FireChangedEvent(SetupTableItemBaseProperties property)
        {
            FireChangedEvent((SetupTableItemReclaimingProperties)property);
        }

        #endregion



        #region Properties
        public Double Value
        {
            get { return this.value; }
            set
            {
                // Plain double comparison: 0.0 and -0.0 compare equal, so switching between them
                // raises nothing, while NaN never equals itself, so assigning NaN over NaN passes
                // the check and notifies again.
                if (this.value != value)
                {
                    this.value = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemReclaimingProperties.Value);
                    this.OnAutoPropertyChanged("Value");
                }
            }
        }

        #endregion

        private Double value;
    }

    #endregion
}
