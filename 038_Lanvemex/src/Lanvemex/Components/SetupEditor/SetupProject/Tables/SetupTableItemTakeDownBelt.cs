/*
 * Holds one take-down belt row of a setup table: a belt action plus two stored amounts, of which
 * only the one matching the action is exposed through the combined BeltValue. Each stored-property
 * setter drops same-value writes; otherwise it stores the value, calls SetModified, raises Changed
 * with the matching enum member and calls OnAutoPropertyChanged. The object subscribes to its own
 * Changed event, and OnChanged then re-announces the calculated properties that depend on the
 * changed field. Base-class changes arrive through the FireChangedEvent override and share the
 * same event.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.StaticRepositories.BeltActionType;
using Phx.Framework;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    public class SetupTableItemTakeDownBelt : SetupTableItemBase
    {
        #region events

        private readonly WeakEvent changedEvent = new WeakEvent();
        public event EventHandler<EventArgs<SetupTableItemTakeDownBeltProperties>> Changed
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

        private BeltActionType beltAction;
        public BeltActionType BeltAction
        {
            get => this.beltAction;
            set
            {
                // Same-value writes stop here, so no modification call or events follow; changing
                // the action also changes which stored amount BeltValue reads.
                if (this.beltAction != value)
                {
                    this.beltAction = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemTakeDownBeltProperties.BeltAction);
                    OnAutoPropertyChanged();
                }
            }
        }

        private double beltWbValue;
        public double BeltWbValue
        {
            get => this.beltWbValue;
            set
            {
                // Plain double comparison: NaN never equals itself, so assigning NaN again passes
                // this check every time.
                if (this.beltWbValue != value)
                {
                    this.beltWbValue = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemTakeDownBeltProperties.BeltWbValue);
                    OnAutoPropertyChanged();
                }
            }
        }

        private byte beltRelieveValue;
        public byte BeltRelieveValue
        {
            get => this.beltRelieveValue;
            set
            {
                if (this.beltRelieveValue != value)
                {
                    this.beltRelieveValue = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemTakeDownBeltProperties.BeltRelieveValue);
                    OnAutoPropertyChanged();
                }
            }
        }

        private void FireChangedEvent(SetupTableItemTakeDownBeltProperties property)
        {
            this.changedEvent.FireEvent(this, new EventArgs<SetupTableItemTakeDownBeltProperties>(property));
        }

        public SetupTableItemTakeDownBelt()
        {
            // This self-subscription is what drives OnChanged; without it BeltValue,
            // BeltValueValidation and IsBeltValueEnable would not be re-announced when their
            // inputs change.
            Changed += OnChanged;
        }

        ~SetupTableItemTakeDownBelt()
        {
            Changed -= OnChanged;
        }

        private void OnChanged(object sender, EventArgs<SetupTableItemTakeDownBeltProperties> e)
        {
            // Maps each changed stored field to the calculated properties derived from it; Index,
            // Description and any other member fall to default with nothing to re-announce.
            switch (e.Argument)
            {
                case SetupTableItemTakeDownBeltProperties.BeltAction:
                    OnPropertyChanged(() => BeltValue);
                    OnPropertyChanged(() => this.BeltValueValidation);
                    OnPropertyChanged(() => this.IsBeltValueEnable);
                    break;
                case SetupTableItemTakeDownBeltProperties.BeltWbValue:
                    OnPropertyChanged(() => BeltValue);
                    break;
                case SetupTableItemTakeDownBeltProperties.BeltRelieveValue:
                    OnPropertyChanged(() => BeltValue);
                    break;
                case SetupTableItemTakeDownBeltProperties.Index:
                case SetupTableItemTakeDownBeltProperties.Description:
                default:
                    break;
            }
        }

        protected override void FireChangedEvent(SetupTableItemBaseProperties property)
        {
            // The explicit cast converts by underlying number, so a base member is raised as
            // whichever derived member has the same value.
            FireChangedEvent((SetupTableItemTakeDownBeltProperties)property);
        }

        #region Calculated Properties
        public double? BeltValue
        {
            get
            {
                // Example: with WbRelieve and a relieve value of 12 this returns 12.0; with
                // WbOpen, or any action not listed, it returns null.
                return this.BeltAction switch
                {
                    BeltActionType.Wb => this.BeltWbValue,
                    BeltActionType.WbRelieve => (double)this.BeltRelieveValue,
                    BeltActionType.WbOpen => null,
                    _ => null
                };
            }
            set
            {
                // Null writes are ignored, as are writes equal to the current value. With WbOpen
                // the current value is null, so a number passes this check but matches no case
                // below and is dropped.
                if (!BeltValue.Equals(value) && value.HasValue)
                {
                    switch (this.BeltAction)
                    {
                        case BeltActionType.Wb:
                            // Goes through the property setter, so Changed and OnChanged fire and
                            // BeltValue is re-announced.
                            BeltWbValue = value.Value;
                            break;
                        case BeltActionType.WbRelieve:
                            // The cast drops the fraction: with a stored 7, writing 7.9 gives 7,
                            // which the BeltRelieveValue setter sees as unchanged, so nothing
                            // fires.
                            this.BeltRelieveValue = (byte)value.Value;
                            break;
                    }
                }
            }
        }

        public bool IsBeltValueEnable => this.BeltAction != BeltActionType.WbOpen;


        /// <summary>
        /// Fetched from the factory on each read; nothing is cached in this object.
        /// </summary>
        public IEnumerable<IBeltActionTypeItemViewModel> BeltTypes => Factory.GetBeltActionTypeViewModel().Items;

        public Validator BeltValueValidation
        {
            get
            {

                // A new validator is built on every read, which is why OnChanged re-announces this
                // property when BeltAction changes.
                var validator = new Validator();
                var rangeRule = new RangeRule();
                switch (this.BeltAction)
                {
                    // Wb adds step-size and one-decimal-place rules ahead of the range rule;
                    // WbRelieve gets only the range.
                    case BeltActionType.Wb:
                        rangeRule.Minimum = (decimal)SetupRanges.Table_MainTakeDown_BeltValue_MinValue;
                        rangeRule.Maximum = (decimal)SetupRanges.Table_MainTakeDown_BeltValue_MaxValue;
                        var stepRule = new StepSizeRule { StepSize = (decimal)SetupRanges.Table_MainTakeDown_BeltValue_Increment };
                        validator.AddRule(stepRule);
                        var decimalPlaces = new DecimalPlacesRule { DecimalPlaces = 1 };
                        validator.AddRule(decimalPlaces);
                        break;
                    case BeltActionType.WbRelieve:
                        rangeRule.Minimum = (decimal)SetupRanges.Table_MainTakeDown_BeltValueRelieve_MinValue;
                        rangeRule.Maximum = (decimal)SetupRanges.Table_MainTakeDown_BeltValueRelieve_MaxValue;
                        break;
                }

                // Added for every action; for WbOpen and unlisted actions its Minimum and Maximum
                // are left at whatever RangeRule starts with.
                validator.AddRule(rangeRule);
                return validator;
            }
        }
        #endregion
    }
}
