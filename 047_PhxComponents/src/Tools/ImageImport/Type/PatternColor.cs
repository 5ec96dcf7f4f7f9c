/*
 * Holds one image-import color entry: the mapped pattern color, reduced original color and needle
 * assignment state from PatternColorDetail, plus a Key16 key and a selection flag. Serialization
 * through ISerializable writes each color as four separate A, R, G, B bytes, the key as its
 * numeric value and the needle state as an object. Both deserializing constructors read the same
 * names back and leave the entry unselected. PhxClone rebuilds a copy through the main constructor
 * and carries the selection over.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Media;

using Phx.Components.Business.TypeDefinition;
using Phx.Components.Data;


namespace Phx.Components.Tools.ImageImport.Type
{
    [Serializable]
    public class PatternColor : PatternColorDetail, IPhxCloneable<PatternColor>, ISerializable
    {
        private bool isSelected;

        public Key16 Key { get; set; } = Key16.Empty;

        public PatternColor()
        {
        }

        /// <summary>
        /// Passes the colors and needle state to the base and sets only the key here, so isSelected
        /// stays false.
        /// </summary>
        public PatternColor(Color patternColor, Color reducedColor, Key16 key, NeedleAssignmentState needleState)
            : base(patternColor, reducedColor, needleState)
        {
            Key = key;

        }

        /// <summary>
        /// Rebuilds the entry from the names that GetObjectData writes; selection is not stored, so
        /// it always starts false.
        /// </summary>
        public PatternColor(SerializationInfo info)
        {
            MappedPatternColor = Color.FromArgb(info.GetByte("PatternColorA"), info.GetByte("PatternColorR"), info.GetByte("PatternColorG"), info.GetByte("PatternColorB"));
            Key = new Key16(info.GetUInt16("Key"));
            ReducedOriginalColor = Color.FromArgb(info.GetByte("ReducedColorA"), info.GetByte("ReducedColorR"), info.GetByte("ReducedColorG"), info.GetByte("ReducedColorB"));
            NeedleState = (NeedleAssignmentState)info.GetValue("NeedleState", typeof(NeedleAssignmentState));
            isSelected = false;
        }
        protected PatternColor(SerializationInfo info, StreamingContext context)
        {
            MappedPatternColor = Color.FromArgb(info.GetByte("PatternColorA"), info.GetByte("PatternColorR"), info.GetByte("PatternColorG"), info.GetByte("PatternColorB"));
            Key = new Key16(info.GetUInt16("Key"));
            ReducedOriginalColor = Color.FromArgb(info.GetByte("ReducedColorA"), info.GetByte("ReducedColorR"), info.GetByte("ReducedColorG"), info.GetByte("ReducedColorB"));
            NeedleState = (NeedleAssignmentState)info.GetValue("NeedleState", typeof(NeedleAssignmentState));
            isSelected = false;
        }

        #region IPatternColor Members

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // Returning early on an unchanged value keeps OnPropertyChanged from firing when
                // nothing changed.
                if (isSelected == value)
                {
                    return;
                }

                isSelected = value;
                OnPropertyChanged(() => IsSelected);
            }
        }

        public string TooltipText => $"Id={Key.Key}";

        public string NeedleStateTooltipText
        {
            get
            {
                NeedleAssignmentState parsedState;
                // Round-trips NeedleState through its string form; if parsing succeeds, the enum's
                // name is the translation key, otherwise the tooltip is empty.
                return Enum.TryParse(NeedleState.ToString(), out parsedState)
                    ? Phx.Translation.TranslationManager.Translation[parsedState.ToString()].ToString()
                    : string.Empty;
            }
        }

        /// <summary>
        /// Sorting follows the numeric key, so entries order by Key.Key.
        /// </summary>
        public int SortIndex => Key.Key;

        public int NeedleStateSortIndex => (int)NeedleState;

        #endregion

        #region ISerializable Members

        /// <summary>
        /// Key is written as its numeric value and read back with GetUInt16; isSelected is not
        /// written.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("PatternColorA", MappedPatternColor.A);
            info.AddValue("PatternColorR", MappedPatternColor.R);
            info.AddValue("PatternColorG", MappedPatternColor.G);
            info.AddValue("PatternColorB", MappedPatternColor.B);
            info.AddValue("Key", Key.Key);
            info.AddValue("ReducedColorA", ReducedOriginalColor.A);
            info.AddValue("ReducedColorR", ReducedOriginalColor.R);
            info.AddValue("ReducedColorG", ReducedOriginalColor.G);
            info.AddValue("ReducedColorB", ReducedOriginalColor.B);
            info.AddValue("NeedleState", NeedleState);
        }

        #endregion

        public PatternColor PhxClone()
        {
            // isSelected is assigned on the field, so the copy raises no property change for it.
            return new PatternColor(MappedPatternColor, ReducedOriginalColor, Key, NeedleState)
            {
                isSelected = isSelected
            };
        }
    }
}
