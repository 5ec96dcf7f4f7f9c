/*
 * Holds one yarn-carrier row of a setup table: a name, a carrier number, a cabinet width, left and
 * right engaging widths and a signed needle-control value. Each setter returns early on an equal
 * value; otherwise it stores the value, calls SetModified, raises Changed with the matching
 * SetupTableItemYarnCarrierProperties member and calls OnAutoPropertyChanged, in that order.
 * Base-class changes are raised on the same Changed event through the FireChangedEvent override.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Framework;

namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    public class SetupTableItemYarnCarrier : SetupTableItemBase
    {
        #region events

        /// <summary>
        /// Single backing store for Changed; only the private FireChangedEvent raises it.
        /// </summary>
        private readonly WeakEvent changedEvent = new WeakEvent();
        public event EventHandler<EventArgs<SetupTableItemYarnCarrierProperties>> Changed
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
                // Case-sensitive value comparison of strings; a name differing only in letter case
                // is a change.
                if (this.name != value)
                {
                    this.name = value;
                    // SetModified is called before Changed is raised, so it has already run by the
                    // time any Changed handler executes.
                    SetModified();
                    FireChangedEvent(SetupTableItemYarnCarrierProperties.Name);
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion

        #region YarnCarrierNumber.

        private byte yarnCarrierNumber;

        /// <summary>
        /// Gets the Yarn number.
        /// </summary>
        public byte YarnCarrierNumber
        {
            get => this.yarnCarrierNumber;
            set
            {
                // The byte type limits carrier numbers to 0 to 255.
                if (this.yarnCarrierNumber != value)
                {
                    this.yarnCarrierNumber = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemYarnCarrierProperties.YarnCarrierNumber);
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
                if (this.cabinetWidth != value)
                {
                    this.cabinetWidth = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemYarnCarrierProperties.CabinetWidth);
                    OnAutoPropertyChanged();
                }
            }
        }
        #endregion

        #region EngagingWidthLeft.

        private double engagingWidthLeft;
        /// <summary>
        /// Gets/sets the engaging width for left yarn carrier.
        /// </summary>
        public double EngagingWidthLeft
        {
            get => this.engagingWidthLeft;
            set
            {
                // Exact double comparison: any tiny difference, such as 10.0 against 10.000001,
                // counts as a change, while NaN never equals itself and so fires on every write.
                if (this.engagingWidthLeft != value)
                {
                    this.engagingWidthLeft = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemYarnCarrierProperties.EngagingWidthLeft);
                    OnAutoPropertyChanged();
                }
            }
        }
        #endregion

        #region EngagingWidthRight.

        private double engagingWidthRight;
        /// <summary>
        /// Gets/sets the ngaging width for right yarn carrier.
        /// </summary>
        public double EngagingWidthRight
        {
            get => this.engagingWidthRight;
            set
            {
                if (this.engagingWidthRight != value)
                {
                    this.engagingWidthRight = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemYarnCarrierProperties.EngagingWidthRight);
                    OnAutoPropertyChanged();
                }
            }
        }
        #endregion

        #region NeedleControlContact:

        private short nCCValue;

        /// <summary>
        /// Gets the needle Control Contact Value for the yarn carrier height.
        /// </summary>
        public short NCCValue
        {
            get => this.nCCValue;
            set
            {
                // short is signed, so negative values down to -32768 are stored as given.
                if (this.nCCValue != value)
                {
                    this.nCCValue = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemYarnCarrierProperties.NCCValue);
                    OnAutoPropertyChanged();
                }
            }
        }
        #endregion

        #endregion // end of public properties

        /// <summary>
        /// Wraps the property member in EventArgs so subscribers can tell from e.Argument which
        /// field changed.
        /// </summary>
        private void FireChangedEvent(SetupTableItemYarnCarrierProperties property)
        {
            this.changedEvent.FireEvent(this, new EventArgs<SetupTableItemYarnCarrierProperties>(property));
        }

        protected override void FireChangedEvent(SetupTableItemBaseProperties property)
        {
            // The cast converts by underlying number, so a base member is raised as the
            // SetupTableItemYarnCarrierProperties member with that value.
            FireChangedEvent((SetupTableItemYarnCarrierProperties)property);
        }
    }
}
