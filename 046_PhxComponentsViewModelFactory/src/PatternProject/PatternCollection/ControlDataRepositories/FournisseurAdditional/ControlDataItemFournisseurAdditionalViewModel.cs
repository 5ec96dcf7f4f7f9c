/*
 * Wraps one fournisseur control-data model, which carries either a key or a CAL type and group,
 * for display and editing. The constructor fills the display texts from the model. It then calls
 * Init with a fixed CAN feed wheel type, which picks the list of allowed group values and
 * preselects the first type kind and the first group. The two selection properties and SetCal keep
 * the backing fields and the model's CAL pair in step. The property setters write the model only
 * when a value actually changes.
 */
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

#nullable enable
namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.FournisseurAdditional
{
    /// <summary>
    /// ViewModel to display whatever type of <see cref="Data.PatternData.State.IControlDataFournisseurRw"/> is passed.
    /// </summary>
    public class ControlDataItemFournisseurAdditionalViewModel : ControlDataRepositoryItem<IControlDataFournisseurRw>, IControlDataItemFournisseurAdditionalViewModel
    {
        public ControlDataItemFournisseurAdditionalViewModel(IControlDataFournisseurRw controlData) : base(controlData)
        {
            SetLanguageDependentProperties();
            SetFixedProperties();
            // DisplayTextWithValue is computed here, before Init runs. Nothing in this class
            // rebuilds it after SetCal or SetKey change the model.
            SetDisplayTextWithValue();
            Init(FeedWheelType.Memminger_EFS_CAN); // CAN_RG_2_BMS (other version: a CAN feed wheel type here)
        }

        /// <summary>
        /// Can be called again to switch the feed wheel type. The group list is replaced, which
        /// raises change notification, and the selections are reset to the first entries.
        /// </summary>
        public void Init(FeedWheelType feedWheelType)
        {
            switch (feedWheelType)
            {
                // None and any unlisted feed wheel type give an empty list, so FirstOrDefault
                // below returns 0 as the group.
                case FeedWheelType.None:
                    CurrentPossibleFournisseurGroupValues = Array.Empty<byte>();
                    break;
                case FeedWheelType.Memminger_EFS_Serial: // Serial_RG (other version)
                    CurrentPossibleFournisseurGroupValues = PossibleFournisseurGroupSerialValues;
                    break;
                // CAN_RG_320_501_BMS, CAN_RG_2_BMS, CAN_RG_720_BMS (other version): this version's CAN feed wheel types
                case FeedWheelType.Memminger_EFS_CAN:
                case FeedWheelType.Memminger_ATC_CAN:
                case FeedWheelType.BTSR_CAN:
                case FeedWheelType.LGL_CAN:
                    CurrentPossibleFournisseurGroupValues = PossibleFournisseurGroupCANValues;
                    break;
                default:
                    CurrentPossibleFournisseurGroupValues = Array.Empty<byte>();
                    break;
            }

            // PossibleFournisseurTypeKinds is empty, so this assigns default(FournisseurTypeKind).
            // That equals the field's initial value, so nothing is written. The group assignment
            // calls SetCal only if the first group differs from the current field value.
            SelectedFournisseurTypeKind = PossibleFournisseurTypeKinds.FirstOrDefault();
            SelectedFournisseurGroupValue = CurrentPossibleFournisseurGroupValues.FirstOrDefault();
        }

        public bool IsUsed => true;

        public int SortIndex => 0;

        /// <summary>
        /// Property that represents the Fournisseur key position value of the item.
        /// </summary>
        [CanBeNull]
        public Key16? Key => ControlData.Key;

        public void SetKey(Key16 newKey)
        {
            // The model is written when it has no key yet or when the inner Key values differ.
            // Passing a key equal to the stored one does nothing.
            if (ControlData.Key is null || newKey.Key != ControlData.Key.Value.Key)
            {
                ControlData.SetKey(newKey);
            }
        }

        /// <summary>
        /// Property that represents the Fournisseur instruction of the item.
        /// </summary>
        public FournisseurInstructionKind? Instruction => ControlData.Instruction;

        /// <summary>
        /// Property that represents the Fournisseur CAL Group position value of the item.
        /// </summary>
        public byte? CalFournisseurGroup => ControlData.CalFournisseurGroup;

        /// <summary>
        /// Property that represents the Fournisseur CAL Type position value of the item.
        /// </summary>
        public FournisseurTypeKind? CalFournisseurType => ControlData.CalFournisseurType;

        public void SetCal(FournisseurTypeKind type, byte group)
        {
            ControlData.SetCal(type, group);
            // The fields are set directly rather than through the selection properties. This
            // avoids recursing back into SetCal and raises no change notification.
            selectedFournisseurGroupValue = group;
            selectedFournisseurTypeKind = type;
        }


        public IEnumerable<FournisseurTypeKind> PossibleFournisseurTypeKinds
        {
            get
            {
                // The filter predicate returns false for every enum value, so this sequence is
                // always empty.
                return Enum.GetValues(typeof(FournisseurTypeKind))
                .Cast<FournisseurTypeKind>()
                .Where((x => false /* other version: x == FournisseurTypeKind.CAN_PCP_50KN_320_500kN_720_RG || x == FournisseurTypeKind.Serial_RG (FournisseurTypeKind holds T1-T4) */));
            }
        }

        private IEnumerable<byte> currentPossibleFournisseurGroupValues;

        /// <summary>
        /// The backing field stays null until Init assigns it. The constructor calls Init, so it is
        /// set before the instance is returned.
        /// </summary>
        public IEnumerable<byte> CurrentPossibleFournisseurGroupValues
        {
            get { return currentPossibleFournisseurGroupValues; }
            set
            {
                currentPossibleFournisseurGroupValues = value;
                OnAutoPropertyChanged();
            }
        }

        public IEnumerable<byte> PossibleFournisseurGroupCANValues
        {
            get
            {
                // Both lists are lazy inclusive ranges from the shared minimum up to the CAN or
                // serial maximum. For example, a minimum of 1 and a maximum of 4 yields 1, 2, 3
                // and 4.
                for (byte i = FournisseurGroupRangeAllMinimum; i <= FournisseurGroupRangeCANMaximum; i++)
                    yield return i;
            }
        }
        public IEnumerable<byte> PossibleFournisseurGroupSerialValues
        {
            get
            {
                for (byte i = FournisseurGroupRangeAllMinimum; i <= FournisseurGroupRangeSerialMaximum; i++)
                    yield return i;
            }
        }

        private FournisseurTypeKind selectedFournisseurTypeKind;
        public FournisseurTypeKind SelectedFournisseurTypeKind
        {
            get => selectedFournisseurTypeKind;
            set
            {
                // Equal values return early. Otherwise the new type is written to the model
                // together with the current group, and the group setter below does the same the
                // other way round.
                if (selectedFournisseurTypeKind == value)
                    return;

                selectedFournisseurTypeKind = value;
                SetCal(value, SelectedFournisseurGroupValue);
                OnAutoPropertyChanged();
            }
        }

        private byte selectedFournisseurGroupValue;
        public byte SelectedFournisseurGroupValue
        {
            get => selectedFournisseurGroupValue;
            set
            {
                if (selectedFournisseurGroupValue == value)
                    return;

                selectedFournisseurGroupValue = value;
                SetCal(SelectedFournisseurTypeKind, value);
                OnAutoPropertyChanged();
            }
        }

        public byte FournisseurGroupRangeAllMinimum => ValueRanges.Cd_FournisseurGroupAll_MinValue;
        public byte FournisseurGroupRangeCANMaximum => ValueRanges.Cd_FournisseurGroupCAN_MaxValue;
        public byte FournisseurGroupRangeSerialMaximum => ValueRanges.Cd_FournisseurGroupSerial_MaxValue;

        protected sealed override void SetFixedProperties()
        {
            IndicatorText = "CAL";
            IndicatorColor = Colors.White;
            IndicatorValue = string.Empty;
        }

        protected sealed override void SetLanguageDependentProperties()
        {
            DisplayText = "Item of Fournisseur ViewModel";
        }

        private void SetDisplayTextWithValue()
        {
            switch (Instruction)
            {
                case FournisseurInstructionKind.Key:
                    // With the Key instruction but no key, the method returns without assigning,
                    // so any earlier DisplayTextWithValue stays in place.
                    if (Key != null)
                    {
                        var value = Key.Value.ToString();
                        var constantText = $"{Translation[nameof(Translation.ControlData_Fournisseur_Index)]} {value}";
                        DisplayTextWithValue = constantText;
                        return;
                    }
                    return;
                case FournisseurInstructionKind.CAL:
                    // The type is shown as its integer value. A tab separates each value from its
                    // label and a newline separates the two lines. The cast to int needs
                    // CalFournisseurType to have a value.
                    DisplayTextWithValue = $"{Translation[nameof(Translation.ControlData_Fournisseur_CAL_Type)]} \t{(int)CalFournisseurType!} \n{Translation[nameof(Translation.ControlData_Fournisseur_CAL_Group)]} \t{CalFournisseurGroup}";
                    return;
            }

            // A null instruction, or any other instruction, shows "-".
            DisplayTextWithValue = "-";
        }
    }
}
