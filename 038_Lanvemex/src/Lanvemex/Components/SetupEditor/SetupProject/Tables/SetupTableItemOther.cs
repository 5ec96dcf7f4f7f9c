/*
 * Row holding free-form Name, Value and Type strings, each reported on change to the parent, to
 * the Changed event typed with SetupTableItemOtherProperties, and to binding. Comment is a plain
 * auto-property, so setting it marks nothing modified and raises no event.
 */
using Phx.Components.Infrastructure;
using System;

namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    public class SetupTableItemOther : SetupTableItemBase
    {
		public event EventHandler<EventArgs<SetupTableItemOtherProperties>> Changed
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }
        private readonly WeakEvent changedEvent = new();

        /// <summary>
        /// Name, Value and Type have no initializer and start as null.
        /// </summary>
        private string name;
        private string value;
        private string type;

        public string Name
        {
            get => name;

            set
            {
                if (name != value)
                {
                    name = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemOtherProperties.Name);
                    OnAutoPropertyChanged(nameof(Name));
                }
            }
        }
        public string Value
        {
            get => value;

            set
            {
                // this.value is the field and value is the argument. Strings compare by content,
                // so assigning equal text is ignored.
                if (this.value != value)
                {
                    this.value = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemOtherProperties.Value);
                    OnAutoPropertyChanged(nameof(Value));
                }
            }
        }
        public string Type
        {
            get => type;

            set
            {
                if (type != value)
                {
                    type = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemOtherProperties.Type);
                    OnAutoPropertyChanged(nameof(Type));
                }
            }
        }

        private void FireChangedEvent(SetupTableItemOtherProperties property) => changedEvent.FireEvent(this, new EventArgs<SetupTableItemOtherProperties>(property));

        public string Comment { get; set; }

        /// <summary>
        /// Base enum values are cast to SetupTableItemOtherProperties by number, so Index and
        /// Description changes arrive as the member with the same underlying value.
        /// </summary>
        protected override void FireChangedEvent(SetupTableItemBaseProperties property) => FireChangedEvent((SetupTableItemOtherProperties)property);
    }
}
