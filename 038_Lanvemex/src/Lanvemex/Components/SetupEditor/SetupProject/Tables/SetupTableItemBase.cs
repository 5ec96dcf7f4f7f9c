/*
 * Base for one row of a setup table. It holds the row's Index and Description, reports each real
 * change to its parent table, to a type-specific Changed event and to data binding, and builds a
 * validator that checks an Index against the parent's range and the other rows. Every setter runs
 * in the same order: store the value, call SetModified on the parent, call the abstract
 * FireChangedEvent that each derived row maps to its own property enum, then raise the binding
 * notification. The parent link in modifyParent is set through Relocate and is read by
 * SetModified, IndexValidation and GetTableItems.
 */
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using BasicValidator = Phx.Components.UI.BasicControls.Validation.Validator;
using BasicRangeRule = Phx.Components.UI.BasicControls.Validation.Rules.RangeRule;
using BasicDenyValuesRule = Phx.Components.UI.BasicControls.Validation.Rules.DenyValuesRule;
using BasicDenyEmptyValueRule = Phx.Components.UI.BasicControls.Validation.Rules.DenyEmptyValueRule;

namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    public abstract class SetupTableItemBase : BindingBase
    {
        /// <summary>
        /// Starts empty rather than null, so Description reads as null only after a caller assigns
        /// null.
        /// </summary>
        private string description = string.Empty;
        private ushort index;

        /// <summary>
        /// Reference to the parent
        /// </summary>
        protected SetupTable modifyParent;

        /// <summary>
        /// Derived rows implement this by casting the base enum to their own property enum. The
        /// cast keeps the numeric value, so handlers receive whichever derived member has the same
        /// number.
        /// </summary>
        protected abstract void FireChangedEvent(SetupTableItemBaseProperties property);

        public ushort Index
        {
            get => index;

            set
            {
                // Assigning the current value does nothing: the parent is not marked modified and
                // no events fire.
                if (index != value)
                {
                    index = value;
                    // The parent is marked modified before any Changed handler or binding listener
                    // runs.
                    SetModified();
                    FireChangedEvent(SetupTableItemBaseProperties.Index);
                    OnAutoPropertyChanged(nameof(Index));
                }
            }
        }
        public string Description
        {
            get => description;

            set
            {
                if (description != value)
                {
                    description = value;
                    SetModified();
                    FireChangedEvent(SetupTableItemBaseProperties.Description);
                    OnAutoPropertyChanged(nameof(Description));
                }
            }
        }

        /// <summary>
        /// Move item to the parent
        /// </summary>
        public void Relocate(SetupTable newModifyParent) => modifyParent = newModifyParent;

        /// <summary>
        /// Set the parent (if exists) modified
        /// </summary>
        internal void SetModified() => modifyParent?.SetModified();

        /// <summary>
        /// Builds a new validator on every read from three rules: the parent's index range, the
        /// indexes already used by rows of the same table, and a rule against an empty entry. It
        /// reads modifyParent directly, so it fails while the row has no parent.
        /// </summary>
        public BasicValidator IndexValidation
        {
            get
            {
                BasicValidator validator = new();

                BasicRangeRule range = new();
                BasicDenyValuesRule denyValues = new();

                (int min, int max) = modifyParent.GetIndexRange();
                range.Minimum = min;
                range.Maximum = max;
                // Every row's Index is collected, then the first entry equal to this row's own
                // Index is removed so that its current value stays allowed. Example: rows 1, 2 and
                // 3 with this row at 2 deny {1, 3}. If two rows both hold 2, one copy stays in the
                // list and 2 is denied.
                List<ushort> denyValuesList = GetTableItems().Select(itm => itm.Index).ToList();

                denyValuesList.Remove(Index);
                // Denied values are compared as text, so each ushort is turned into its decimal
                // string.
                denyValues.DeniedValues = denyValuesList.Select(itm => itm.ToString());

                validator.AddRule(range);
                validator.AddRule(denyValues);

                validator.AddRule(new BasicDenyEmptyValueRule());

                return validator;
            }
        }

        /// <summary>
        /// Chooses, by this row's runtime type, the generic table type to cast modifyParent to, and
        /// returns that table's Items as base rows. A type without an arm, such as
        /// SetupTableItemOther, reaches the default arm and throws. A parent of another table type
        /// makes the cast throw InvalidCastException.
        /// </summary>
        private IReadOnlyList<SetupTableItemBase> GetTableItems() => this switch
        {
            SetupTableItemCarriageSpeed => ((SetupTable<SetupTableItemCarriageSpeed>)modifyParent).Items,
            SetupTableItemCycle => ((SetupTable<SetupTableItemCycle>)modifyParent).Items,
            SetupTableItemPresserFootCorrection => ((SetupTable<SetupTableItemPresserFootCorrection>)modifyParent).Items,
            SetupTableItemRackingCorrection => ((SetupTable<SetupTableItemRackingCorrection>)modifyParent).Items,
            SetupTableItemReclaiming => ((SetupTable<SetupTableItemReclaiming>)modifyParent).Items,
            SetupTableItemSfo => ((SetupTable<SetupTableItemSfo>)modifyParent).Items,
            SetupTableItemSfoInit => ((SetupTable<SetupTableItemSfoInit>)modifyParent).Items,
            SetupTableItemStitchLength => ((SetupTable<SetupTableItemStitchLength>)modifyParent).Items,
            SetupTableItemStitchLengthGroup => ((SetupTable<SetupTableItemStitchLengthGroup>)modifyParent).Items,
            SetupTableItemStitchLengthSecond => ((SetupTable<SetupTableItemStitchLengthSecond>)modifyParent).Items,
            SetupTableItemTakeDownAuxiliary => ((SetupTable<SetupTableItemTakeDownAuxiliary>)modifyParent).Items,
            SetupTableItemTakeDownBelt => ((SetupTable<SetupTableItemTakeDownBelt>)modifyParent).Items,
            SetupTableItemTakeDownMain => ((SetupTable<SetupTableItemTakeDownMain>)modifyParent).Items,
            SetupTableItemYarn => ((SetupTable<SetupTableItemYarn>)modifyParent).Items,
            SetupTableItemYarnCarrier => ((SetupTable<SetupTableItemYarnCarrier>)modifyParent).Items,
            SetupTableItemYarnMeasureNp => ((SetupTable<SetupTableItemYarnMeasureNp>)modifyParent).Items,
            SetupTableItemYarnMeasureWheel => ((SetupTable<SetupTableItemYarnMeasureWheel>)modifyParent).Items,
            SetupTableItemYci => ((SetupTable<SetupTableItemYci>)modifyParent).Items,
            SetupTableItemYdi => ((SetupTable<SetupTableItemYdi>)modifyParent).Items,
            SetupTableItemYpi => ((SetupTable<SetupTableItemYpi>)modifyParent).Items,
            _ => throw new Exception("SetupTableItem does not Exist"),
        };
    }
}
