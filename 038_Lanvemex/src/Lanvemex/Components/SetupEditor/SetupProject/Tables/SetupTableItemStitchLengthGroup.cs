/*
 * Models a stitch-length group whose NpValue is added into the Sum of every row linked to it. Its
 * setters follow the same change guard and notification steps as the rows. The NpValue setter also
 * asks each row in AssociatedStitchLengths to refresh its Sum and its group binding. Rows add and
 * remove themselves from that collection when their group index changes.
 */
using System;
using System.Collections.ObjectModel;

using Phx.Components.Infrastructure;

namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    public class SetupTableItemStitchLengthGroup : SetupTableItemBase
    {
        #region Private Member Variables

        private readonly WeakEvent changedEvent = new WeakEvent();

        private double npValue;
        private double mmValue;
        #endregion Private Member Variables

        #region Public Member Variables

        public event EventHandler<EventArgs<SetupTableItemStitchLengthGroupProperties>> Changed
        {
            add => this.changedEvent.Add(value);
            remove => this.changedEvent.Remove(value);
        }

        public double NpValue
        {
            get => this.npValue;
            set
            {
                if (this.npValue != value)
                {
                    this.npValue = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemStitchLengthGroupProperties.NpValue);
                    this.OnAutoPropertyChanged(nameof(NpValue));
                    // Each linked row's Sum includes this NpValue, so every row is told to
                    // re-announce it. A change to MmValue does not trigger this.
                    this.UpdateStitchLengthProperties();
                }
            }
        }

        public double MmValue
        {
            get => this.mmValue;
            set
            {
                if (this.mmValue != value)
                {
                    this.mmValue = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemStitchLengthGroupProperties.MmValue);
                    this.OnAutoPropertyChanged(nameof(MmValue));
                }
            }
        }

        #endregion Public Member Variables

        #region Private Methods

        private void FireChangedEvent(SetupTableItemStitchLengthGroupProperties property) => this.changedEvent.FireEvent(this, new EventArgs<SetupTableItemStitchLengthGroupProperties>(property));

        #endregion Private Methods

        protected override void FireChangedEvent(SetupTableItemBaseProperties property) => this.FireChangedEvent((SetupTableItemStitchLengthGroupProperties)property);
        /// <summary>
        /// Starts as an empty collection. The second constructor replaces it with the caller's
        /// collection object, so the group and the caller share one instance.
        /// </summary>
        public ObservableCollection<SetupTableItemStitchLength> AssociatedStitchLengths { get; } = new ObservableCollection<SetupTableItemStitchLength>();

        public SetupTableItemStitchLengthGroup()
        {
        }

        public SetupTableItemStitchLengthGroup(ObservableCollection<SetupTableItemStitchLength> associatedStitchLengths) => this.AssociatedStitchLengths = associatedStitchLengths;

        /// <summary>
        /// Walks the rows linked at the moment of the call. With none linked, nothing is raised.
        /// </summary>
        private void UpdateStitchLengthProperties()
        {
            foreach (var associatedStitchLength in this.AssociatedStitchLengths)
            {
                associatedStitchLength.UpdateSum();
                associatedStitchLength.UpdateSetupTableItemStitchLengthGroup();
            }
        }
    }
}
