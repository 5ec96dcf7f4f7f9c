/*
 * Row of a cycle setup table whose only extra data is a ushort Value. Changes to Value, Index or
 * Description are reported to the parent, to the Changed event typed with
 * SetupTableItemCycleProperties, and to binding.
 */
using Phx.Components.Infrastructure;
using System;

namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    public class SetupTableItemCycle : SetupTableItemBase
    {
		public event EventHandler<EventArgs<SetupTableItemCycleProperties>> Changed
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }
        private readonly WeakEvent changedEvent = new();

        private ushort value;

        public ushort Value
        {
            // Inside the getter, value names the field. The setter needs this.value because value
            // there is the incoming argument.
            get => value;

            set
            {
                if (this.value != value)
                {
                    this.value = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemCycleProperties.Value);
                    OnAutoPropertyChanged(nameof(Value));
                }
            }
        }

        private void FireChangedEvent(SetupTableItemCycleProperties property) => changedEvent.FireEvent(this, new EventArgs<SetupTableItemCycleProperties>(property));

        protected override void FireChangedEvent(SetupTableItemBaseProperties property) => FireChangedEvent((SetupTableItemCycleProperties)property);
    }
}
