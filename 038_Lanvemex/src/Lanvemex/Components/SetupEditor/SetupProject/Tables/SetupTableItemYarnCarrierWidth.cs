/*
 * Holds one width row of a yarn-carrier setup table, with just a name and a cabinet width. Both
 * setters ignore an equal value; otherwise they store it, call SetModified, raise Changed with the
 * matching SetupTableItemYarnCarrierWidthProperties member and call OnAutoPropertyChanged.
 * Base-class changes reach the same event through the FireChangedEvent override, whose cast maps
 * members by underlying number.
 */
using System;
using Phx.Components.Infrastructure;


namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    public class SetupTableItemYarnCarrierWidth : SetupTableItemBase
    {
        #region events

        private readonly WeakEvent changedEvent = new WeakEvent();
        public event EventHandler<EventArgs<SetupTableItemYarnCarrierWidthProperties>> Changed
        {
            add { changedEvent.Add(value); }
            remove { changedEvent.Remove(value); }
        }
        #endregion

        #region Public Property

        #region Name

        private string name;
        /// <summary>
        /// Gets/sets the Yarn name.
        /// </summary>
        public string Name
        {
            get => this.name;
            set
            {
                // Case-sensitive value comparison; a name differing only in letter case fires a
                // change.
                if (this.name != value)
                {
                    this.name = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemYarnCarrierWidthProperties.Name);
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion

        #region CabinetWidth.

        private int cabinetWidth;
        /// <summary>
        /// Gets/sets the cabinet width.
        /// </summary>
        public int CabinetWidth
        {
            get => this.cabinetWidth;
            set
            {
                // int comparison, so any different width, including a negative one, is stored and
                // announced.
                if (this.cabinetWidth != value)
                {
                    this.cabinetWidth = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemYarnCarrierWidthProperties.CabinetWidth);
                    OnAutoPropertyChanged();
                }
            }
        }
        #endregion

        #endregion // end of public properties

        private void FireChangedEvent(SetupTableItemYarnCarrierWidthProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<SetupTableItemYarnCarrierWidthProperties>(property));
        }

        protected override void FireChangedEvent(SetupTableItemBaseProperties property)
        {
            FireChangedEvent((SetupTableItemYarnCarrierWidthProperties)property);
        }
    }
}
