/*
 * Wraps one transfer-surrounding control data object, which holds an instruction and a byte value,
 * as a view-model item with translated texts and an indicator. The constructor fills DisplayText
 * from the instruction alone, then the indicator icons, color and value text, then
 * DisplayTextWithValue, which appends the value to the translated text. Changing Value reruns the
 * indicator and value-text helpers before notifying, whereas changing the instruction only stores
 * it and notifies. For directional instructions, the indicator color comes from a shared color
 * table indexed by the value plus an offset that depends on the instruction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferSurrounding;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferSurrounding
{
    using TransferSurrounding = Phx.Components.Data.PatternData.State.TransferSurrounding;

    /// <summary>
    /// Repraesentiert die CDs, die für die Groesse und Versatz von Durchzügen zuständig sind.
    /// </summary>
    public class ControlDataItemTransferSurroundingViewModel
        : ControlDataRepositoryItem<IControlDataTransferSurroundingRw>, IControlDataItemTransferSurroundingViewModel
    {
        #region Constructor(s)

        /// <summary>
        /// All three helpers read ControlData, so they run after the base constructor has received
        /// controlData. SetDisplayTextWithValue comes last and depends on nothing set by the other
        /// two.
        /// </summary>
        public ControlDataItemTransferSurroundingViewModel(IControlDataTransferSurroundingRw controlData) : base(controlData)
        {
            SetLanguageDependentProperties();
            SetFixedProperties();
            SetDisplayTextWithValue();
        }

        #endregion


        #region IControlDataItemTransferSurroundingViewModel Members

        /// <summary>
        /// Gets / sets the type of instruction contained in this ControlData.
        /// </summary>
        public TransferSurrounding? TransferSurroundingInstruction
        {
            get { return ControlData.TransferSurroundingInstruction; }
            // Null is ignored and an unchanged value is not written. No text or indicator is
            // recomputed here.
            set
            {
                if (value.HasValue)
                {
                    if (ControlData.TransferSurroundingInstruction != value)
                    {
                        ControlData.SetTransferSurroundingInstruction(value.Value);
                        OnAutoPropertyChanged();
                    }
                }
            }
        }


        /// <summary>
        /// Getz or Sets the Value.
        /// </summary>
        public byte? Value
        {
            get { return ControlData.Value; }
            // Null and unchanged values are ignored, as for the instruction.
            set
            {
                if (value.HasValue)
                {
                    if (ControlData.Value != value)
                    {
                        // The new value is stored first because both helpers read it back through
                        // Value and ControlData.Value. The notification comes last, so listeners
                        // see the refreshed texts and indicator.
                        ControlData.SetValue(value.Value);
                        SetDisplayTextWithValue();
                        SetFixedProperties();
                        OnAutoPropertyChanged();
                    }
                }
            }
        }

        /// <summary>
        /// The bounds come from the shared ValueRanges constants, the same ones PossibleValues
        /// uses.
        /// </summary>
        public byte ValueRangeMinimum
        {
            get { return ValueRanges.Cd_TransferSurrounding_MinValue; }
        }

        public byte ValueRangeMaximum
        {
            get { return ValueRanges.Cd_TransferSurrounding_MaxValue; }
        }

        public IEnumerable<byte> PossibleValues
        {
            // Enumerable.Range takes a start and a count, so the sequence begins at the minimum
            // constant and holds as many entries as the maximum constant. Each int is narrowed to
            // byte.
            get { return Enumerable.Range(ValueRanges.Cd_TransferSurrounding_MinValue, ValueRanges.Cd_TransferSurrounding_MaxValue).Select((value) => (byte)value); }
        }


        #endregion

        #region INonNullControlDataItem Members

        /// <summary>
        /// Sets the CD specific property values which are invariable over time, but change on language change. 
        /// </summary>
        protected sealed override void SetFixedProperties()
        {
            // For a null instruction no icon or color is set, but IndicatorValue below is still
            // written.
            if (TransferSurroundingInstruction != null)
                switch (TransferSurroundingInstruction.Value)
                {
                    case TransferSurrounding.TransferSurroundingOff:
                        IndicatorText = "0";
                        IndicatorColor = ApplicationSettings.DefaultColors.TransferSurrounding.ColorTransferSurroundingOff;
                        break;
                    case TransferSurrounding.TransferSurroundToFront:
                        IndicatorIconResource = "TransferSurroundToFrontCdFill16";
                        IndicatorWhiteIconResource = "TransferSurroundToFrontCd16_White";
                        // The color lookup is skipped when the value is null, which leaves
                        // IndicatorColor unchanged. Front indexes the color table with the value
                        // itself, rear adds 10 and separate layers adds 30, so a value of 3 gives
                        // index 3, 13 or 33 respectively.
                        if (ControlData.Value != null) 
                            IndicatorColor = ApplicationSettings.DefaultColors.TransferSurrounding[ControlData.Value.Value];
                        break;
                    case TransferSurrounding.TransferSurroundToRear:
                        IndicatorIconResource = "TransferSurroundToRearCdFill16";
                        IndicatorWhiteIconResource = "TransferSurroundToRearCd16_White";
                        if (ControlData.Value != null) 
                            IndicatorColor = ApplicationSettings.DefaultColors.TransferSurrounding[(byte)(ControlData.Value + 10)];
                        break;
                    // case TransferSurrounding.TransferSurroundCollectLayer: (other version)
                    //     IndicatorIconResource = "TransferSurroundCollectLayerCd16";
                    //     IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    //     if (ControlData.Value != null) 
                    //         IndicatorColor = ApplicationSettings.DefaultColors.TransferSurrounding[(byte)(ControlData.Value + 20)];
                    //     break;
                    case TransferSurrounding.TransferSurroundSeparateLayers:
                        IndicatorIconResource = "TransferSurroundSeparateLayersCd16";
                        IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                        if (ControlData.Value != null) 
                            IndicatorColor = ApplicationSettings.DefaultColors.TransferSurrounding[(byte)(ControlData.Value + 30)];
                        break;
                }

            // Nullable ToString yields an empty string when Value is null, so the indicator value
            // text is empty in that case.
            IndicatorValue = Value.ToString();
        }

        /// <summary>
        /// Sets the CD specific language dependent property values for initialization, but also for language change. 
        /// </summary>
        protected sealed override void SetLanguageDependentProperties()
        {
            // Off has its own key here but none in SetDisplayTextWithValue, so only DisplayText is
            // translated for Off.
            var key = string.Empty;
            if (TransferSurroundingInstruction.HasValue)
            {
                switch (TransferSurroundingInstruction.Value)
                {
                    case TransferSurrounding.TransferSurroundingOff: 
                        key = "SymbolView_MenuItem_CdTransferSurroundingOff";
                        break;
                    case TransferSurrounding.TransferSurroundToFront:
                        key = "TransferSurroundToFront_CDTransferSurround";
                        break;
                    case TransferSurrounding.TransferSurroundToRear:
                        key = "TransferSurroundToRear_CDTransferSurround";
                        break;
                    case TransferSurrounding.TransferSurroundSeparateLayers:
                        key = "SymbolView_MenuItem_CdTransferSurroundingSeparateLayers";
                        break;
                    // case TransferSurrounding.TransferSurroundCollectLayer: (other version)
                    //     key = "SymbolView_MenuItem_CdTransferSurroundingDependsNextRow";
                    //     break;
                }
            }

            DisplayText = Translation[key].ToString();
        }

        /// <summary>
        /// Builds the text that carries the value, using the same keys as
        /// SetLanguageDependentProperties except for Off. For an Off item, or one with a null
        /// instruction, the key stays empty.
        /// </summary>
        private void SetDisplayTextWithValue()
        {
            var key = string.Empty;
            if (TransferSurroundingInstruction.HasValue)
                switch (TransferSurroundingInstruction.Value)
                {
                    case TransferSurrounding.TransferSurroundToFront:
                        key = "TransferSurroundToFront_CDTransferSurround";
                        break;
                    case TransferSurrounding.TransferSurroundToRear:
                        key = "TransferSurroundToRear_CDTransferSurround";
                        break;
                    case TransferSurrounding.TransferSurroundSeparateLayers:
                        key = "SymbolView_MenuItem_CdTransferSurroundingSeparateLayers";
                        break;
                    // case TransferSurrounding.TransferSurroundCollectLayer: (other version)
                    //     key = "SymbolView_MenuItem_CdTransferSurroundingDependsNextRow";
                    //     break;
                }

            // An empty key yields an empty string and skips the lookup. Otherwise the translation
            // and the value are joined by a space: front with value 5 gives the front text
            // followed by " 5". A null value leaves only the trailing space.
            DisplayTextWithValue = string.IsNullOrEmpty(key) ? string.Empty : $"{Translation[key]} {Value}";
        }

        #endregion
    }
} 
