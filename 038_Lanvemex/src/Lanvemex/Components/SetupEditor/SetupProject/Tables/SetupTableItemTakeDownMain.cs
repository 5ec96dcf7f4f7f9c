using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Framework;
using Range = Phx.Components.UI.BasicControls.Validation.Range;

namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    /// <summary>
    /// A main take-down row. Every setting is nullable, so an unset value can be told apart from
    /// zero.
    /// </summary>
    public class SetupTableItemTakeDownMain : SetupTableItemBase
    {
        #region events

        /// <summary>
        /// Handlers are held weakly, so listeners are not kept alive by subscribing.
        /// </summary>
        private readonly WeakEvent changedEvent = new WeakEvent();
        public event EventHandler<EventArgs<SetupTableItemTakeDownMainProperties>> Changed
        {
            add
            {
                // ReSharper disable DelegateSubtraction
                this.changedEvent.Add(value);
                // ReSharper restore DelegateSubtraction
            }
            remove { this.changedEvent.Remove(value); }
        }

        #endregion

        #region Public Property

        #region MinValue

        private double? minValue;
        /// <summary>
        /// Gets/sets the minvalue in mm for main take down.
        /// </summary>
        public double? MinValue
        {
            get => this.minValue;
            set
            {
                // Lifted comparison: null to 0 and 0 to null both count as changes, and null to
                // null does not.
                if (this.minValue != value)
                {
                    this.minValue = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemTakeDownMainProperties.MinValue);
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion

        #region MaxValue

        private double? maxValue;
        /// <summary>
        /// Gets/sets the maxvalue in mm for main take down.
        /// </summary>
        public double? MaxValue
        {
            get => this.maxValue;
            set
            {
                if (this.maxValue != value)
                {
                    this.maxValue = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemTakeDownMainProperties.MaxValue);
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion

        #region MinNeedles

        private ushort? minNeedles;
        /// <summary>
        /// Gets/sets the minimum value for the total number of needles for main take down. 
        /// Zero "0" required for the machine to know it should be skipped in the COR code when "Table will use this" = ON.
        /// </summary>
        public ushort? MinNeedles
        {
            get => this.minNeedles;
            set
            {
                // The nullable values are widened to int? for the comparison. Null and 0 still
                // stay distinct.
                if ((int?)this.minNeedles != (int?)value)
                {
                    this.minNeedles = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemTakeDownMainProperties.MinNeedles);
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion

        #region MaxNeedles

        private ushort? maxNeedles;
        /// <summary>
        /// Gets/sets the maximum value of the total number of needles for main take down.
        /// Zero "0" required for the machine to know it should be skipped in the COR code when "Table will use this" = ON.
        /// </summary>
        public ushort? MaxNeedles
        {
            get => this.maxNeedles;
            set
            {
                if ((int?)this.maxNeedles != (int?)value)
                {
                    this.maxNeedles = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemTakeDownMainProperties.MaxNeedles);
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion

        #region ImpulseValue

        private byte? impulse;
        /// <summary>
        /// Gets/sets the impulse value for main take down.
        /// </summary>
        public byte? Impulse
        {
            get => this.impulse;
            set
            {
                if ((int?)this.impulse != (int?)value)
                {
                    this.impulse = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemTakeDownMainProperties.Impulse);
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion

        #region Turnback

        private ushort? turnBack;
        /// <summary>
        /// Gets/sets the turn back value for main take down
        /// </summary>
        public ushort? TurnBack
        {
            get => this.turnBack;
            set
            {
                if ((int?)this.turnBack != (int?)value)
                {
                    this.turnBack = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemTakeDownMainProperties.TurnBack);
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion

        #region Stop Motion Control

        private byte? stopMotionControl;
        /// <summary>
        /// Gets/sets the stop motion control value for main take down.
        /// </summary>
        public byte? StopMotionControl
        {
            get => this.stopMotionControl;
            set
            {
                if ((int?)this.stopMotionControl != (int?)value)
                {
                    this.stopMotionControl = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemTakeDownMainProperties.StopMotionControl);
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion

        #region Blocking Control

        private byte? blockingControl;
        /// <summary>
        /// Gets/sets the blocking control value for main take down.
        /// </summary>
        public byte? BlockingControl
        {
            get => this.blockingControl;
            set
            {
                if ((int?)this.blockingControl != (int?)value)
                {
                    this.blockingControl = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemTakeDownMainProperties.BlockingControl);
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion

        #region CombControl

        private byte? combControl;
        /// <summary>
        /// Gets/sets the comb control value for main take down.
        /// </summary>
        public byte? CombControl
        {
            get => this.combControl;
            set
            {
                if ((int?)this.combControl != (int?)value)
                {
                    this.combControl = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemTakeDownMainProperties.CombControl);
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion

        #endregion // end of public properties

        private void FireChangedEvent(SetupTableItemTakeDownMainProperties property)
        {
            this.changedEvent.FireEvent(this, new EventArgs<SetupTableItemTakeDownMainProperties>(property));
        }

        protected override void FireChangedEvent(SetupTableItemBaseProperties property)
        {
            // This cast relies on the base property members having the same numeric values in
            // SetupTableItemTakeDownMainProperties.
            FireChangedEvent((SetupTableItemTakeDownMainProperties)property);
        }

        /// <summary>
        /// A new validator is built on every read.
        /// </summary>
        public Validator TurnBackValidation
        {
            get
            {
                var validator = new Validator();
                var range = new MultiRangeRule();
                // Zero is accepted on its own as well as the configured turn-back range, so 0
                // stays valid even when it is below the range minimum.
                range.Ranges.Add(new Range(0, 0));
                range.Ranges.Add(new Range((decimal)SetupRanges.Table_MainTakeDown_WMTurnBack_MinValue,
                    (decimal)SetupRanges.Table_MainTakeDown_WMTurnBack_MaxValue));
                validator.AddRule(range);
                return validator;
            }
        }
    }
}
