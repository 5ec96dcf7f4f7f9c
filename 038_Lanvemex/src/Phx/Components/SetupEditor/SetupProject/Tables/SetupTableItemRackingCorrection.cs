/*
 * Holds the editable racking-correction values of one setup table row: a direction, a signed
 * correction and a signed overracking value for each bed, plus unsigned speeds for four bed
 * positions. Each property setter follows the same sequence. It does nothing when the new value
 * equals the stored one. Otherwise it stores the value, calls SetModified, raises the typed
 * Changed event with the matching SetupTableItemRackingCorrectionProperties value, and then calls
 * OnAutoPropertyChanged with the property name. Base-class change reports reach the same Changed
 * event through the overridden FireChangedEvent, and the list of selectable directions is fetched
 * from the view-model factory rather than stored.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.StaticRepositories.DirectionType;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.SetupEditor.SetupProject.Tables
{

    #region Changed Events

    public class SetupTableItemRackingCorrection : SetupTableItemBase
    {
        #region create and fire events

        /// <summary>
        /// Subscriber list behind the Changed event; the add and remove accessors forward to it, so
        /// handlers are held by this object instead of a plain delegate field.
        /// </summary>
        private readonly WeakEvent changedEvent = new WeakEvent();

        /// <summary>
        /// Raised once per actual change, after the new value is stored and SetModified has been
        /// called; the argument names which property changed, so one handler can serve all of them.
        /// </summary>
        public event EventHandler<EventArgs<SetupTableItemRackingCorrectionProperties>> Changed
        {
            add { this.changedEvent.Add(value); }
            remove { this.changedEvent.Remove(value); }
        }

        /// <summary>
        /// Wraps the property identifier in EventArgs and passes this item as the sender; each
        /// setter in this class calls it with its own identifier.
        /// </summary>
        private void FireChangedEvent( SetupTableItemRackingCorrectionProperties property )
        {
            this.changedEvent.FireEvent(this, new EventArgs<SetupTableItemRackingCorrectionProperties>(property));
        }

        /// <summary>
        /// Lets base-class code report changes through this class's typed event: the base
        /// identifier is cast to SetupTableItemRackingCorrectionProperties, so Changed subscribers
        /// receive base and derived changes alike, told apart only by the converted value.
        /// </summary>
        protected override void FireChangedEvent(SetupTableItemBaseProperties property)
        {
            FireChangedEvent((SetupTableItemRackingCorrectionProperties)property);
        }

        #endregion

        #region members

        /// <summary>
        /// Direction for each bed; the setters compare with !=, so whether an assignment counts as
        /// a change depends on how DirectionType defines that comparison.
        /// </summary>
        private DirectionType directionNeedleBedRear;
        private DirectionType directionAdditionalBedRear;
        private DirectionType directionAdditionalBedFront;
        private DirectionType directionAdditionalBedLeft;
        private DirectionType directionAdditionalBedRight;
        /// <summary>
        /// Signed corrections, range -128 to 127, or null for no value; nullable comparison treats
        /// null as different from 0, so changing 0 to null fires a change while null to null does
        /// not.
        /// </summary>
        private SByte? correctionNeedleBedRear;
        private SByte? correctionAdditionalBedRear;
        private SByte? correctionAdditionalBedFront;
        private SByte? correctionAdditionalBedLeft;
        private SByte? correctionAdditionalBedRight;
        /// <summary>
        /// Unsigned speeds, 0 to 255 or null; unlike the other groups there is a Divided entry and
        /// no Left or Right entry.
        /// </summary>
        private Byte? speedNeedleBedRear;
        private Byte? speedAdditionalBedRear;
        private Byte? speedAdditionalBedFront;
        private Byte? speedAdditionalBedDivided;
        /// <summary>
        /// Signed overracking values, -128 to 127 or null, one for each bed, matching the
        /// correction fields.
        /// </summary>
        private SByte? overrackingNeedleBedRear;
        private SByte? overrackingAdditionalBedRear;
        private SByte? overrackingAdditionalBedFront;
        private SByte? overrackingAdditionalBedLeft;
        private SByte? overrackingAdditionalBedRight;

        #endregion

        #region Properties

        /// <summary>
        /// The equality check stops repeated assignments of the same value from calling SetModified
        /// or raising notifications; every setter below repeats this pattern with its own field and
        /// identifier.
        /// </summary>
        public DirectionType DirectionNeedleBedRear
        {
            get { return this.directionNeedleBedRear; }
            set
            {
                if (this.directionNeedleBedRear != value)
                {
                    this.directionNeedleBedRear = value;
                    // SetModified is called before either notification, so any Changed or
                    // property-changed handler runs after it.
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemRackingCorrectionProperties.DirectionNeedleBedRear);
                    // The string must match the property name exactly for listeners that look
                    // properties up by name; renaming the property means editing this literal as
                    // well.
                    this.OnAutoPropertyChanged("DirectionNeedleBedRear");
                }
            }
        }

        public DirectionType DirectionAdditionalBedRear
        {
            get { return this.directionAdditionalBedRear; }
            set
            {
                if (this.directionAdditionalBedRear != value)
                {
                    this.directionAdditionalBedRear = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemRackingCorrectionProperties.DirectionAdditionalBedRear);
                    this.OnAutoPropertyChanged("DirectionAdditionalBedRear");
                }
            }
        }

        public DirectionType DirectionAdditionalBedFront
        {
            get { return this.directionAdditionalBedFront; }
            set
            {
                if (this.directionAdditionalBedFront != value)
                {
                    this.directionAdditionalBedFront = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemRackingCorrectionProperties.DirectionAdditionalBedFront);
                    this.OnAutoPropertyChanged("DirectionAdditionalBedFront");
                }
            }
        }

        public DirectionType DirectionAdditionalBedLeft
        {
            get { return this.directionAdditionalBedLeft; }
            set
            {
                if (this.directionAdditionalBedLeft != value)
                {
                    this.directionAdditionalBedLeft = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemRackingCorrectionProperties.DirectionAdditionalBedLeft);
                    this.OnAutoPropertyChanged("DirectionAdditionalBedLeft");
                }
            }
        }

        /// <summary>
        /// Left and Right exist only for the additional bed; the needle bed has just a Rear entry
        /// in each group.
        /// </summary>
        public DirectionType DirectionAdditionalBedRight
        {
            get { return this.directionAdditionalBedRight; }
            set
            {
                if (this.directionAdditionalBedRight != value)
                {
                    this.directionAdditionalBedRight = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemRackingCorrectionProperties.DirectionAdditionalBedRight);
                    this.OnAutoPropertyChanged("DirectionAdditionalBedRight");
                }
            }
        }

        /// <summary>
        /// Example: with 3 stored, assigning 3 does nothing; assigning -2 stores it and notifies;
        /// assigning null then notifies again because null differs from -2.
        /// </summary>
        public SByte? CorrectionNeedleBedRear
        {
            get { return this.correctionNeedleBedRear; }
            set
            {
                if (this.correctionNeedleBedRear != value)
                {
                    this.correctionNeedleBedRear = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemRackingCorrectionProperties.CorrectionNeedleBedRear);
                    this.OnAutoPropertyChanged("CorrectionNeedleBedRear");
                }
            }
        }

        public SByte? CorrectionAdditionalBedRear
        {
            get { return this.correctionAdditionalBedRear; }
            set
            {
                if (this.correctionAdditionalBedRear != value)
                {
                    this.correctionAdditionalBedRear = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemRackingCorrectionProperties.CorrectionAdditionalBedRear);
                    this.OnAutoPropertyChanged("CorrectionAdditionalBedRear");
                }
            }
        }

        public SByte? CorrectionAdditionalBedFront
        {
            get { return this.correctionAdditionalBedFront; }
            set
            {
                if (this.correctionAdditionalBedFront != value)
                {
                    this.correctionAdditionalBedFront = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemRackingCorrectionProperties.CorrectionAdditionalBedFront);
                    this.OnAutoPropertyChanged("CorrectionAdditionalBedFront");
                }
            }
        }

        public SByte? CorrectionAdditionalBedLeft
        {
            get { return this.correctionAdditionalBedLeft; }
            set
            {
                if (this.correctionAdditionalBedLeft != value)
                {
                    this.correctionAdditionalBedLeft = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemRackingCorrectionProperties.CorrectionAdditionalBedLeft);
                    this.OnAutoPropertyChanged("CorrectionAdditionalBedLeft");
                }
            }
        }

        public SByte? CorrectionAdditionalBedRight
        {
            get { return this.correctionAdditionalBedRight; }
            set
            {
                if (this.correctionAdditionalBedRight != value)
                {
                    this.correctionAdditionalBedRight = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemRackingCorrectionProperties.CorrectionAdditionalBedRight);
                    this.OnAutoPropertyChanged("CorrectionAdditionalBedRight");
                }
            }
        }

        /// <summary>
        /// A null speed is a distinct state: assigning 0 while the field is null counts as a change
        /// and raises both notifications.
        /// </summary>
        public Byte? SpeedNeedleBedRear
        {
            get { return this.speedNeedleBedRear; }
            set
            {
                if (this.speedNeedleBedRear != value)
                {
                    this.speedNeedleBedRear = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemRackingCorrectionProperties.SpeedNeedleBedRear);
                    this.OnAutoPropertyChanged("SpeedNeedleBedRear");
                }
            }
        }

        public Byte? SpeedAdditionalBedRear
        {
            get { return this.speedAdditionalBedRear; }
            set
            {
                if (this.speedAdditionalBedRear != value)
                {
                    this.speedAdditionalBedRear = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemRackingCorrectionProperties.SpeedAdditionalBedRear);
                    this.OnAutoPropertyChanged("SpeedAdditionalBedRear");
                }
            }
        }

        public Byte? SpeedAdditionalBedFront
        {
            get { return this.speedAdditionalBedFront; }
            set
            {
                if (this.speedAdditionalBedFront != value)
                {
                    this.speedAdditionalBedFront = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemRackingCorrectionProperties.SpeedAdditionalBedFront);
                    this.OnAutoPropertyChanged("SpeedAdditionalBedFront");
                }
            }
        }

        /// <summary>
        /// The Divided speed has no matching direction, correction or overracking field in this
        /// class.
        /// </summary>
        public Byte? SpeedAdditionalBedDivided
        {
            get { return this.speedAdditionalBedDivided; }
            set
            {
                if (this.speedAdditionalBedDivided != value)
                {
                    this.speedAdditionalBedDivided = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemRackingCorrectionProperties.SpeedAdditionalBedDivided);
                    this.OnAutoPropertyChanged("SpeedAdditionalBedDivided");
                }
            }
        }

        /// <summary>
        /// Stored independently of CorrectionNeedleBedRear; neither setter reads or adjusts the
        /// other.
        /// </summary>
        public SByte? OverrackingNeedleBedRear
        {
            get { return this.overrackingNeedleBedRear; }
            set
            {
                if (this.overrackingNeedleBedRear != value)
                {
                    this.overrackingNeedleBedRear = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemRackingCorrectionProperties.OverrackingNeedleBedRear);
                    this.OnAutoPropertyChanged("OverrackingNeedleBedRear");
                }
            }
        }

        public SByte? OverrackingAdditionalBedRear
        {
            get { return this.overrackingAdditionalBedRear; }
            set
            {
                if (this.overrackingAdditionalBedRear != value)
                {
                    this.overrackingAdditionalBedRear = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemRackingCorrectionProperties.OverrackingAdditionalBedRear);
                    this.OnAutoPropertyChanged("OverrackingAdditionalBedRear");
                }
            }
        }

        public SByte? OverrackingAdditionalBedFront
        {
            get { return this.overrackingAdditionalBedFront; }
            set
            {
                if (this.overrackingAdditionalBedFront != value)
                {
                    this.overrackingAdditionalBedFront = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemRackingCorrectionProperties.OverrackingAdditionalBedFront);
                    this.OnAutoPropertyChanged("OverrackingAdditionalBedFront");
                }
            }
        }

        public SByte? OverrackingAdditionalBedLeft
        {
            get { return this.overrackingAdditionalBedLeft; }
            set
            {
                if (this.overrackingAdditionalBedLeft != value)
                {
                    this.overrackingAdditionalBedLeft = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemRackingCorrectionProperties.OverrackingAdditionalBedLeft);
                    this.OnAutoPropertyChanged("OverrackingAdditionalBedLeft");
                }
            }
        }

        public SByte? OverrackingAdditionalBedRight
        {
            get { return this.overrackingAdditionalBedRight; }
            set
            {
                if (this.overrackingAdditionalBedRight != value)
                {
                    this.overrackingAdditionalBedRight = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemRackingCorrectionProperties.OverrackingAdditionalBedRight);
                    this.OnAutoPropertyChanged("OverrackingAdditionalBedRight");
                }
            }
        }

        /// <summary>
        /// Built on every read from the factory's direction view model; nothing is cached in the
        /// item, and no change notification is raised for this list.
        /// </summary>
        public IEnumerable<IDirectionTypeItemViewModel> DirectionTypeItems
        {
            // Factory is reached through the static import of ViewModel at the top of the file.
            get { return Factory.GetDirectionTypeViewModel().Items; }
        }

        #endregion
    }

    #endregion
}
