/*
 * Row of a presser-foot correction table carrying four double corrections: a down and an up value
 * for each of the W and E prefixes. Every setter stores a differing value, marks the parent
 * modified, fires Changed with the matching SetupTableItemPresserFootCorrectionProperties member
 * and notifies binding, in that order. Index and Description changes from the base reach the same
 * event through the override at the end.
 */
using Phx.Components.Infrastructure;
using System;

namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    public class SetupTableItemPresserFootCorrection : SetupTableItemBase
    {
		public event EventHandler<EventArgs<SetupTableItemPresserFootCorrectionProperties>> Changed
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }
        private readonly WeakEvent changedEvent = new();

        /// <summary>
        /// All four corrections start at 0.0 until set.
        /// </summary>
        private double wPresserFootDownCorrectionNic32;
        private double wPresserFootUpCorrectionNic32;
        private double ePresserFootDownCorrectionNic32;
        private double ePresserFootUpCorrectionNic32;

        public double WPresserFootDownCorrectionNic32
        {
            get => wPresserFootDownCorrectionNic32;

            set
            {
                // The test uses exact double inequality. 0.1 + 0.2 differs from 0.3 and counts as
                // a change, and NaN never equals itself, so assigning NaN again always fires the
                // events again.
                if (wPresserFootDownCorrectionNic32 != value)
                {
                    wPresserFootDownCorrectionNic32 = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemPresserFootCorrectionProperties.WPresserFootDownCorrectionNic32);
                    OnAutoPropertyChanged(nameof(WPresserFootDownCorrectionNic32));
                }
            }
        }

        public double WPresserFootUpCorrectionNic32
        {
            get => wPresserFootUpCorrectionNic32;

            set
            {
                if (wPresserFootUpCorrectionNic32 != value)
                {
                    wPresserFootUpCorrectionNic32 = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemPresserFootCorrectionProperties.WPresserFootUpCorrectionNic32);
                    OnAutoPropertyChanged(nameof(WPresserFootUpCorrectionNic32));
                }
            }
        }

        public double EPresserFootDownCorrectionNic32
        {
            get => ePresserFootDownCorrectionNic32;

            set
            {
                if (ePresserFootDownCorrectionNic32 != value)
                {
                    ePresserFootDownCorrectionNic32 = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemPresserFootCorrectionProperties.EPresserFootDownCorrectionNic32);
                    OnAutoPropertyChanged(nameof(EPresserFootDownCorrectionNic32));
                }
            }
        }

        public double EPresserFootUpCorrectionNic32
        {
            get => ePresserFootUpCorrectionNic32;

            set
            {
                if (ePresserFootUpCorrectionNic32 != value)
                {
                    ePresserFootUpCorrectionNic32 = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemPresserFootCorrectionProperties.EPresserFootUpCorrectionNic32);
                    OnAutoPropertyChanged(nameof(EPresserFootUpCorrectionNic32));
                }
            }
        }

        /// <summary>
        /// Wraps the property member in EventArgs and fires it with this row as the sender.
        /// </summary>
        private void FireChangedEvent(SetupTableItemPresserFootCorrectionProperties property) => changedEvent.FireEvent(this, new EventArgs<SetupTableItemPresserFootCorrectionProperties>(property));

        /// <summary>
        /// The base enum is cast by its numeric value, so Changed handlers receive the derived enum
        /// member with the same number.
        /// </summary>
        protected override void FireChangedEvent(SetupTableItemBaseProperties property) => FireChangedEvent((SetupTableItemPresserFootCorrectionProperties)property);
    }
}
