/*
 * Presents one clamp control-data object as an editable entry with a row offset. Every member
 * works on the first element of the object's Items. From it comes the instruction, which selects
 * the translated name, the indicator colour and the allowed offset range. It also supplies the
 * offset that is shown and edited through Value. The constructor fills DisplayText, the colour and
 * DisplayTextWithValue once, in that order. The Value setter writes a new offset back through
 * SetItems and announces only Value. ValueRangeMinimum and ValueRangeMaximum group the ten
 * instructions into close, open and cut families, each with its own limits from ValueRanges.
 */
using System.Linq;
using System.Windows.Media;

using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionClamp
{
    public class ControlDataItemCollectionClampViewModel : ControlDataRepositoryItem<IControlDataCollectionClampRw>, IControlDataItemCollectionClampViewModel
    {
        #region Ctor

        /// <summary>
        /// All three setup calls read Items, so the wrapped object must already contain its item.
        /// DisplayTextWithValue also captures the offset held at this moment.
        /// </summary>
        public ControlDataItemCollectionClampViewModel( IControlDataCollectionClampRw controlDataCollectionClampRw ) : base( controlDataCollectionClampRw )
        {
            SetLanguageDependentProperties();
            SetFixedProperties();
            SetDisplayTextWithValue();
        }

        #endregion

        #region ValueRange Maximum Properties

        /// <summary>
        /// These six limits are read from ValueRanges on each access. They are what
        /// ValueRangeMinimum and ValueRangeMaximum return for the matching instruction family.
        /// </summary>
        public ushort ValueRangeMaximumClampCloseInstructionOffsetRows => ValueRanges.Cd_CollectionClamp_ClampCloseInstructionOffsetRows_MaxValue;

        public ushort ValueRangeMaximumClampOpenInstructionOffsetRows => ValueRanges.Cd_CollectionClamp_ClampOpenInstructionOffsetRows_MaxValue;

        public ushort ValueRangeMaximumCutInstructionOffsetRows => ValueRanges.Cd_CollectionClamp_CutInstructionOffsetRows_MaxValue;

        #endregion

        #region ValueRange Minimum Properties

        public ushort ValueRangeMinimumClampCloseInstructionOffsetRows => ValueRanges.Cd_CollectionClamp_ClampCloseInstructionOffsetRows_MinValue;

        public ushort ValueRangeMinimumClampOpenInstructionOffsetRows => ValueRanges.Cd_CollectionClamp_ClampOpenInstructionOffsetRows_MinValue;

        public ushort ValueRangeMinimumCutInstructionOffsetRows => ValueRanges.Cd_CollectionClamp_CutInstructionOffsetRows_MinValue;

        #endregion

        #region Properties

        public ushort? Value
        {
            // Only the first item is consulted; any further items in the list are neither shown
            // nor edited.
            get => ControlData.Items.FirstOrDefault().InstructionOffsetRows;
            set
            {
                // The setter works on a copy of the first item and hands it back through SetItems,
                // so after a write Items holds exactly that one item.
                var item = ControlData.Items.FirstOrDefault();

                // A null value is stored as 0, because GetValueOrDefault on an empty ushort?
                // yields 0. The value is not checked against ValueRangeMinimum or
                // ValueRangeMaximum here.
                item.InstructionOffsetRows = value.GetValueOrDefault();
                ControlData.SetItems( new[] { item } );
                // Only Value is announced. IndicatorValue computes from Value on each read, while
                // DisplayTextWithValue keeps the text built in the constructor.
                OnAutoPropertyChanged( nameof( Value ) );
            }
        }

        /// <summary>
        /// The instruction is fixed by the item the wrapper was built with. The Value setter keeps
        /// it unchanged, so it cannot be altered through this view model.
        /// </summary>
        public CollectionClampInstruction Instruction => ControlData.Items.FirstOrDefault().Instruction;

        /// <summary>
        /// Picks the lower offset limit by instruction family. For example, ClampOpenRightInside
        /// falls in the open group and returns ValueRangeMinimumClampOpenInstructionOffsetRows. An
        /// instruction outside the ten listed yields 0.
        /// </summary>
        public ushort ValueRangeMinimum
        {
            get
            {
                switch( ControlData.Items.FirstOrDefault().Instruction )
                {
                    case CollectionClampInstruction.ClampLeftInside:
                    case CollectionClampInstruction.ClampLeftOutside:
                    case CollectionClampInstruction.ClampRightInside:
                    case CollectionClampInstruction.ClampRightOutside:
                        return ValueRangeMinimumClampCloseInstructionOffsetRows;

                    case CollectionClampInstruction.ClampOpenLeftInside:
                    case CollectionClampInstruction.ClampOpenLeftOutside:
                    case CollectionClampInstruction.ClampOpenRightInside:
                    case CollectionClampInstruction.ClampOpenRightOutside:
                        return ValueRangeMinimumClampOpenInstructionOffsetRows;

                    case CollectionClampInstruction.CutLeft:
                    case CollectionClampInstruction.CutRight:
                        return ValueRangeMinimumCutInstructionOffsetRows;

                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Mirrors ValueRangeMinimum with the same grouping, so both ends of the range come from
        /// the same family. An unlisted instruction gives a range of 0 to 0.
        /// </summary>
        public ushort ValueRangeMaximum
        {
            get
            {
                switch( ControlData.Items.FirstOrDefault().Instruction )
                {
                    case CollectionClampInstruction.ClampLeftInside:
                    case CollectionClampInstruction.ClampLeftOutside:
                    case CollectionClampInstruction.ClampRightInside:
                    case CollectionClampInstruction.ClampRightOutside:
                        return ValueRangeMaximumClampCloseInstructionOffsetRows;

                    case CollectionClampInstruction.ClampOpenLeftInside:
                    case CollectionClampInstruction.ClampOpenLeftOutside:
                    case CollectionClampInstruction.ClampOpenRightInside:
                    case CollectionClampInstruction.ClampOpenRightOutside:
                        return ValueRangeMaximumClampOpenInstructionOffsetRows;

                    case CollectionClampInstruction.CutLeft:
                    case CollectionClampInstruction.CutRight:
                        return ValueRangeMaximumCutInstructionOffsetRows;

                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Shows the offset as plain digits; for example, an offset of 12 gives "12".
        /// </summary>
        public override string IndicatorValue => Value.ToString();

        #endregion

        #region Private Methods

        /// <summary>
        /// Clamps carry no indicator text, only a colour. Text and colour are reset first, so an
        /// unmatched instruction ends with empty text and a transparent colour.
        /// </summary>
        protected sealed override void SetFixedProperties()
        {
            IndicatorText = string.Empty;
            IndicatorColor = Colors.Transparent;

            switch( ControlData.Items.FirstOrDefault().Instruction )
            {
                // Each instruction takes its own colour from ApplicationSettings.DefaultColors, so
                // the ten colours are configured there rather than in this class.
                case CollectionClampInstruction.ClampLeftInside:
                    IndicatorColor = ApplicationSettings.DefaultColors.ColorCdCollectionClampClampLeftInside;
                    break;

                case CollectionClampInstruction.ClampLeftOutside:
                    IndicatorColor = ApplicationSettings.DefaultColors.ColorCdCollectionClampClampLeftOutside;
                    break;

                case CollectionClampInstruction.ClampRightInside:
                    IndicatorColor = ApplicationSettings.DefaultColors.ColorCdCollectionClampClampRightInside;
                    break;

                case CollectionClampInstruction.ClampRightOutside:
                    IndicatorColor = ApplicationSettings.DefaultColors.ColorCdCollectionClampClampRightOutside;
                    break;

                case CollectionClampInstruction.ClampOpenLeftInside:
                    IndicatorColor = ApplicationSettings.DefaultColors.ColorCdCollectionClampClampOpenLeftInside;
                    break;

                case CollectionClampInstruction.ClampOpenLeftOutside:
                    IndicatorColor = ApplicationSettings.DefaultColors.ColorCdCollectionClampClampOpenLeftOutside;
                    break;

                case CollectionClampInstruction.ClampOpenRightInside:
                    IndicatorColor = ApplicationSettings.DefaultColors.ColorCdCollectionClampClampOpenRightInside;
                    break;

                case CollectionClampInstruction.ClampOpenRightOutside:
                    IndicatorColor = ApplicationSettings.DefaultColors.ColorCdCollectionClampClampOpenRightOutside;
                    break;

                case CollectionClampInstruction.CutLeft:
                    IndicatorColor = ApplicationSettings.DefaultColors.ColorCdCollectionClampCutLeft;
                    break;

                case CollectionClampInstruction.CutRight:
                    IndicatorColor = ApplicationSettings.DefaultColors.ColorCdCollectionClampCutRight;
                    break;

                default:
                    IndicatorColor = Colors.Transparent;
                    break;
            }
        }

        protected sealed override void SetLanguageDependentProperties()
        {
            // An instruction outside the ten cases leaves the key empty when the Translation
            // lookup runs.
            var translationKey = string.Empty;

            switch( ControlData.Items.FirstOrDefault().Instruction )
            {
                case CollectionClampInstruction.ClampLeftInside:
                    translationKey = "ViewModelFactory_ControlDataCollectionClamp_ClampLeftInside";
                    break;

                case CollectionClampInstruction.ClampLeftOutside:
                    translationKey = "ViewModelFactory_ControlDataCollectionClamp_ClampLeftOutside";
                    break;

                case CollectionClampInstruction.ClampRightInside:
                    translationKey = "ViewModelFactory_ControlDataCollectionClamp_ClampRightInside";
                    break;

                case CollectionClampInstruction.ClampRightOutside:
                    translationKey = "ViewModelFactory_ControlDataCollectionClamp_ClampRightOutside";
                    break;

                case CollectionClampInstruction.ClampOpenLeftInside:
                    translationKey = "ViewModelFactory_ControlDataCollectionClamp_ClampOpenLeftInside";
                    break;

                case CollectionClampInstruction.ClampOpenLeftOutside:
                    translationKey = "ViewModelFactory_ControlDataCollectionClamp_ClampOpenLeftOutside";
                    break;

                case CollectionClampInstruction.ClampOpenRightInside:
                    translationKey = "ViewModelFactory_ControlDataCollectionClamp_ClampOpenRightInside";
                    break;

                case CollectionClampInstruction.ClampOpenRightOutside:
                    translationKey = "ViewModelFactory_ControlDataCollectionClamp_ClampOpenRightOutside";
                    break;

                case CollectionClampInstruction.CutLeft:
                    translationKey = "ViewModelFactory_ControlDataCollectionClamp_CutLeft";
                    break;

                case CollectionClampInstruction.CutRight:
                    translationKey = "ViewModelFactory_ControlDataCollectionClamp_CutRight";
                    break;
            }

            // DisplayText holds the bare translated name; the form that carries the offset goes to
            // DisplayTextWithValue.
            DisplayText = Translation[translationKey].ToString();
        }

        /// <summary>
        /// Repeats the instruction-to-key mapping of SetLanguageDependentProperties and appends the
        /// offset in parentheses.
        /// </summary>
        private void SetDisplayTextWithValue()
        {
            var translationKey = string.Empty;

            var item = ControlData.Items.FirstOrDefault();

            switch( item.Instruction )
            {
                case CollectionClampInstruction.ClampLeftInside:
                    translationKey = "ViewModelFactory_ControlDataCollectionClamp_ClampLeftInside";
                    break;

                case CollectionClampInstruction.ClampLeftOutside:
                    translationKey = "ViewModelFactory_ControlDataCollectionClamp_ClampLeftOutside";
                    break;

                case CollectionClampInstruction.ClampRightInside:
                    translationKey = "ViewModelFactory_ControlDataCollectionClamp_ClampRightInside";
                    break;

                case CollectionClampInstruction.ClampRightOutside:
                    translationKey = "ViewModelFactory_ControlDataCollectionClamp_ClampRightOutside";
                    break;

                case CollectionClampInstruction.ClampOpenLeftInside:
                    translationKey = "ViewModelFactory_ControlDataCollectionClamp_ClampOpenLeftInside";
                    break;

                case CollectionClampInstruction.ClampOpenLeftOutside:
                    translationKey = "ViewModelFactory_ControlDataCollectionClamp_ClampOpenLeftOutside";
                    break;

                case CollectionClampInstruction.ClampOpenRightInside:
                    translationKey = "ViewModelFactory_ControlDataCollectionClamp_ClampOpenRightInside";
                    break;

                case CollectionClampInstruction.ClampOpenRightOutside:
                    translationKey = "ViewModelFactory_ControlDataCollectionClamp_ClampOpenRightOutside";
                    break;

                case CollectionClampInstruction.CutLeft:
                    translationKey = "ViewModelFactory_ControlDataCollectionClamp_CutLeft";
                    break;

                case CollectionClampInstruction.CutRight:
                    translationKey = "ViewModelFactory_ControlDataCollectionClamp_CutRight";
                    break;
            }

            // The offset is taken from the same item copy as the instruction, so the text matches
            // the item's state at construction.
            var value = item.InstructionOffsetRows;

            // For example, a CutLeft item with offset 3 yields the CutLeft translation followed by
            // " (3)". An unmatched instruction leaves the key empty, and DisplayTextWithValue
            // becomes null instead of an empty key being looked up.
            DisplayTextWithValue = string.IsNullOrEmpty( translationKey ) ? null : $"{Translation[translationKey].ToString()} ({value})";
        }

        #endregion
    }
}
