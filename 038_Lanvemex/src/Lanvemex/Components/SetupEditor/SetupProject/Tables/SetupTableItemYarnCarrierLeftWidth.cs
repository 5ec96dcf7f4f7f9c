/*
 * Holds one left-width row of a yarn-carrier setup table: a name, a carrier number and left and
 * right engaging widths, plus a fixed list of carrier labels for selection. The setters share one
 * pattern: skip equal values, store, call SetModified, raise Changed with the matching
 * SetupTableItemYarnCarrierLeftWidthProperties member, then call OnAutoPropertyChanged.
 * PossibleYarnCarrier is built lazily from the YarnCarrierNames enum on first read and kept for
 * the object's lifetime.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;


namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    public class SetupTableItemYarnCarrierLeftWidth : SetupTableItemBase
    {
        #region events

        private readonly WeakEvent changedEvent = new WeakEvent();
        public event EventHandler<EventArgs<SetupTableItemYarnCarrierLeftWidthProperties>> Changed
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
                if (this.name != value)
                {
                    this.name = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemYarnCarrierLeftWidthProperties.Name);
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
                if (this.yarnCarrierNumber != value)
                {
                    this.yarnCarrierNumber = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemYarnCarrierLeftWidthProperties.YarnCarrierNumber);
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
                // Exact double comparison; NaN never equals itself, so writing NaN fires on every
                // write.
                if (this.engagingWidthLeft != value)
                {
                    this.engagingWidthLeft = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemYarnCarrierLeftWidthProperties.EngagingWidthLeft);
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
                    FireChangedEvent(SetupTableItemYarnCarrierLeftWidthProperties.EngagingWidthRight);
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion

        #region PossibleYarnCarrier

        private List<string> possibleYarnCarrier;
        public List<string> PossibleYarnCarrier
        {
            get
            {
                // Built once; later reads return the same List instance, so changes a caller makes
                // to it persist and are seen by every other caller.
                if (this.possibleYarnCarrier == null)
                {
                    this.possibleYarnCarrier = new List<string>();
                    for (byte i = 0; i < 16; i++)
                    {
                        // The outer loop picks a block of four and the inner loop adds 0 to 3,
                        // giving values 0 to 63 in order; for example, i = 2 and j = 3 give 11.
                        var num = i * 4;
                        for (byte j = 0; j < 4; j++)
                        {
                            // Requires every value 0 to 63 to be a named YarnCarrierNames member
                            // whose name contains 'Y'; for an unnamed value ToString yields digits
                            // only, Split returns one element and str[1] throws
                            // IndexOutOfRangeException.
                            var name = (YarnCarrierNames)((byte)(num + j));
                            var str = name.ToString().Split('Y');
                            // Keeps only the text between the first 'Y' and the next one, if any,
                            // and prefixes it with 'Y-'; anything after a second 'Y' is lost.
                            var newName = "Y-" + str[1];
                            this.possibleYarnCarrier.Add(newName);
                        }
                    }
                }
                return this.possibleYarnCarrier;
            }
        }
        #endregion

        #endregion // end of public properties

        private void FireChangedEvent(SetupTableItemYarnCarrierLeftWidthProperties property)
        {
            this.changedEvent.FireEvent(this, new EventArgs<SetupTableItemYarnCarrierLeftWidthProperties>(property));
        }

        protected override void FireChangedEvent(SetupTableItemBaseProperties property)
        {
            // Casts by underlying number from the base enum to this class's enum, so base-class
            // changes appear on the same Changed event.
            FireChangedEvent((SetupTableItemYarnCarrierLeftWidthProperties)property);
        }
    }
}
