/*
 * Row of a carriage-speed setup table that adds an ItemType and a Speed to the base Index and
 * Description, and lets the Index be entered as text through MsecIndexString. Each change is
 * announced through the Changed event with a SetupTableItemCarriageSpeedProperties value.
 * Base-class changes reach the same event through the override at the end, which converts the base
 * enum.
 */
using Phx.Components.Infrastructure;
using System;

namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    public class SetupTableItemCarriageSpeed : SetupTableItemBase
    {
		public event EventHandler<EventArgs<SetupTableItemCarriageSpeedProperties>> Changed
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }
        /// <summary>
        /// Holds the Changed subscribers; FireEvent passes this row as the sender.
        /// </summary>
        private readonly WeakEvent changedEvent = new();

        private CarriageSpeedType itemType;
        private double speed;
        private string msecIndexString = string.Empty;

        public CarriageSpeedType ItemType
        {
            get => itemType;

            set
            {
                // Unlike the other setters, a changed ItemType raises no binding notification
                // here.
                if (itemType != value)
                {
                    itemType = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemCarriageSpeedProperties.ItemType);
                }
            }
        }
        public double Speed
        {
            get => speed;

            set
            {
                if (speed != value)
                {
                    speed = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemCarriageSpeedProperties.Speed);
                    OnAutoPropertyChanged(nameof(Speed));
                }
            }
        }

        private void FireChangedEvent(SetupTableItemCarriageSpeedProperties property) => changedEvent.FireEvent(this, new EventArgs<SetupTableItemCarriageSpeedProperties>(property));

        /// <summary>
        /// True for every Index except 0 and 1.
        /// </summary>
        public bool IsNotStandardMsec => Index is not 0 and not 1;

        public string MsecIndexString
        {
            get => msecIndexString;

            set
            {
                if (MsecIndexString != value)
                {
                    msecIndexString = value;
                    // Text containing MSEC yields only its last character as the index, so MSEC3
                    // gives 3 and MSEC12 gives 2. Other text is parsed whole, so 12 gives 12.
                    // Convert.ToUInt16 throws on non-digits or on values above 65535, after the
                    // string has already been stored.
                    if (msecIndexString.Contains("MSEC"))
                    {
                        Index = Convert.ToUInt16(MsecIndexString.Substring(MsecIndexString.Length - 1));
                    }
                    else
                    {
                        Index = Convert.ToUInt16(MsecIndexString);
                    }

                    OnAutoPropertyChanged(nameof(MsecIndexString));
                    // Index is announced again even when the parsed number equals the old Index,
                    // in which case the Index setter raised nothing.
                    OnPropertyChanged(() => Index);
                }
            }
        }

        protected override void FireChangedEvent(SetupTableItemBaseProperties property) => FireChangedEvent((SetupTableItemCarriageSpeedProperties)property);
    }
}
