/*
 * Wraps one yarn carrier preset control data record as an item for a symbol view list, exposing
 * its swing, combining exclusion, clamp, clamp-open and waiting-position settings as bindable
 * properties. Each setter writes through to the wrapped record only when the new value differs. It
 * then rebuilds the label, icon and value text through SetVisualProperties and raises change
 * notification, so listeners read fresh presentation state. The item kind passed to the
 * constructor is fixed for the item's lifetime and decides which label and icon are shown; the
 * record's offsets only supply the number. Value and its range properties resolve one editable
 * number by checking the clamp instruction, then the clamp-open instruction, then the border
 * position, so an editor can bind to a single field whichever setting the preset carries.
 */
namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YcPreset
{
    using System.Globalization;
    using System.Windows.Media;

    using Phx.Components.Data.PatternData.State;
    using Phx.Components.ViewModelFactory.Base;
    using Phx.Components.Infrastructure;

    /// <summary>
    /// The symboleview item of <see cref="ControlDataCollectionYcPresetViewModel"/>.
    /// </summary>
    public class ControlDataItemYcPresetViewModel :
        ControlDataRepositoryItem<IControlDataYcPresetRw>,
        IControlDataItemYcPresetViewModel
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlDataItemYcPresetViewModel"/> class.
        /// </summary>
        /// <param name="controlData">
        /// The assigned control data.
        /// </param>
        /// <param name="vmFactoryYcPresetItemKind">
        /// The symbol kind.
        /// </param>
        public ControlDataItemYcPresetViewModel(
            IControlDataYcPresetRw controlData,
            VmFactoryYcPresetItemKind vmFactoryYcPresetItemKind)
            : base(controlData)
        {
            // The kind must be stored before SetVisualProperties runs, because that method
            // switches on it; with the default kind the wrong label and icon would be built.
            this.VmFactoryYcPresetItemKind = vmFactoryYcPresetItemKind;
            // Builds the initial display text, icon and indicator color, so a freshly created item
            // is ready to show without any property having been set.
            this.SetVisualProperties();
        }

        #endregion

        #region properties

        /// <see cref="IControlDataYcPresetRo.IsSwing"/>
        public bool? IsSwing
        {
            get
            {
                return this.ControlData.IsSwing;
            }

            // The value is assigned straight to the record, so null is written through here; the
            // clamp and position setters below drop null instead.
            set
            {
                // The nullable comparison treats null and false as different, so switching from
                // unset to false still counts as a change and raises notification; an equal value
                // raises nothing.
                if (this.ControlData.IsSwing != value)
                {
                    this.ControlData.IsSwing = value;
                    // The visuals are refreshed before the change is announced, so a listener that
                    // reacts to the notification already reads the updated texts and icons.
                    this.SetVisualProperties();
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <see cref="IControlDataYcPresetRo.IsExcludeFromCombining"/>
        public bool? IsExcludeFromCombining
        {
            get
            {
                return this.ControlData.IsExcludeFromCombining;
            }

            // Same pattern as IsSwing: null is written through, and unchanged values cause no
            // refresh or notification.
            set
            {
                if (this.ControlData.IsExcludeFromCombining != value)
                {
                    this.ControlData.IsExcludeFromCombining = value;
                    this.SetVisualProperties();
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <see cref="IControlDataYcPresetRo.ClampInstruction"/>
        public ClampInstruction? ClampInstruction
        {
            get
            {
                return this.ControlData.ClampInstruction;
            }

            // A null value is ignored, so this property cannot clear the clamp instruction; it can
            // only switch it to another instruction.
            set
            {
                if (value.HasValue && this.ControlData.ClampInstruction != value)
                {
                    // The write goes through the record's SetClampInstruction method rather than a
                    // property assignment, so the record decides what else changes with the
                    // instruction.
                    this.ControlData.SetClampInstruction(value.Value);
                    this.SetVisualProperties();
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the preset has an editable value.
        /// </summary>
        public bool HasEditableValue
        {
            // This is true when at least one setting needs a number: a clamp or clamp-open
            // instruction that counts rows or points to the pattern start, or a waiting position
            // that clamps at the border by a number of needles. Clamp,
            // ClampOnPatternEnd and DontClamp need no number.
            get
            {
                // Starts as false, and each of the three checks below may only turn it on; an
                // instruction or position not listed in a switch leaves it false, because none of
                // the switches has a default branch.
                var hasEditableValue = false;

                /////////////////////
                // ClampInstruction Value
                ////////////////////
                if (this.ControlData.ClampInstruction.HasValue)
                {
                    // For example, ClampAfterDesignRows sets the flag, because it needs a row
                    // count; Clamp, ClampOnPatternEnd and DontClamp fall through with the flag
                    // still false.
                    switch (this.ControlData.ClampInstruction.Value)
                    {
                        case global::Phx.Components.Data.PatternData.State.ClampInstruction.Clamp:
                            break;
                        case global::Phx.Components.Data.PatternData.State.ClampInstruction.ClampAfterDesignRows:
                        case global::Phx.Components.Data.PatternData.State.ClampInstruction.ClampAfterTechnicRows:
                        case global::Phx.Components.Data.PatternData.State.ClampInstruction.ClampOnStartEnd:
                            hasEditableValue = true;
                            break;
                        case global::Phx.Components.Data.PatternData.State.ClampInstruction.ClampOnPatternEnd:
                            break;
                        case global::Phx.Components.Data.PatternData.State.ClampInstruction.DontClamp:
                            break;
                    }
                }

                // The later checks run only while no editable number has been found, so the first
                // matching setting decides the result.
                if (!hasEditableValue)
                {
                    /////////////////////
                    // ClampOpenInstruction Value
                    ////////////////////
                    if (this.ControlData.ClampOpenInstruction.HasValue)
                    {
                        // The clamp-open setting uses the same ClampInstruction enum as the clamp
                        // setting, so a clamp-style member such as ClampAfterTechnicRows is also
                        // accepted here.
                        switch (this.ControlData.ClampOpenInstruction.Value)
                        {
                            case global::Phx.Components.Data.PatternData.State.ClampInstruction.ClampOpen:
                                break;
                            case global::Phx.Components.Data.PatternData.State.ClampInstruction.ClampOpenAfterRows:
                            case global::Phx.Components.Data.PatternData.State.ClampInstruction.ClampAfterTechnicRows:
                            // case global::Phx.Components.Data.PatternData.State.ClampInstruction.ClampAroundPatternStart: (other version: an opening instruction here is ClampOpen, ClampOpenAfterRows or ClampDoNotOpen)
                                hasEditableValue = true;
                                break;
                            case global::Phx.Components.Data.PatternData.State.ClampInstruction.ClampOnPatternEnd:
                                break;
                            case global::Phx.Components.Data.PatternData.State.ClampInstruction.DontClamp:
                                break;
                        }
                    }
                }

                if (!hasEditableValue)
                {
                    /////////////////////
                    // YcBorderPos
                    ////////////////////
                    if (this.ControlData.YcBorderPos.HasValue)
                    {
                        // Only the WPos waiting position carries a needle offset; any other border
                        // position leaves the result false.
                        switch (this.ControlData.YcBorderPos.Value)
                        {
                            // case IControlDataEnums.YCBorderPos.YCBorderPos_DontClamp: (other version: YCBorderPos holds no "do not clamp" position)
                            //     break;
                            case IControlDataEnums.YCBorderPos.WPos:
                                hasEditableValue = true;
                                break;
                        }
                    }
                }

                // False when all three settings are null or none of them needs a number.
                return hasEditableValue;
            }
        }

        #region clamping

        /// <see cref="IControlDataYcPresetRw.ClampOffsetRows"/>
        public ushort? ClampOffsetRows
        {
            get
            {
                return this.ControlData.ClampOffsetRows;
            }

            // A null value is ignored, and the record is only touched when the row count really
            // changes.
            set
            {
                if (value.HasValue
                    && this.ControlData.ClampOffsetRows != value)
                {
                    // Stores the row count through the record's setter method.
                    this.ControlData.SetClampOffsetRows(value.Value);
                    this.SetVisualProperties();
                    // Value reads through ClampOffsetRows whenever a clamp instruction other than
                    // DontClamp is set, so its binding is told to re-read as well.
                    this.OnPropertyChanged(() => this.Value);
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <inheritdoc />
        public ushort ValueRangeMinimumClampOffsetRows
        {
            // Both range limits come from the shared ValueRanges constants; this item does not
            // check them when a value is set.
            get { return ValueRanges.Cd_YcPreset_ClampOffsetRows_MinValue; }
        }

        /// <inheritdoc />
        public ushort ValueRangeMaximumClampOffsetRows
        {
            get { return ValueRanges.Cd_YcPreset_ClampOffsetRows_MaxValue; }
        }

        // open

        /// <inheritdoc />
        public ushort ValueRangeMinimumClampOpenOffsetRows
        {
            get { return ValueRanges.Cd_YcPreset_ClampOpenOffsetRows_MinValue; }
        }

        /// <inheritdoc />
        public ushort ValueRangeMaximumClampOpenOffsetRows
        {
            get { return ValueRanges.Cd_YcPreset_ClampOpenOffsetRows_MaxValue; }
        }

        // Waiting position

        /// <inheritdoc />
        public ushort ValueRangeMinimumYcBorderPosOffsetNeedle
        {
            get { return ValueRanges.Cd_YcPreset_YcBorderPosOffsetNeedle_MinValue; }
        }

        /// <inheritdoc />
        public ushort ValueRangeMaximumYcBorderPosOffsetNeedle
        {
            get { return ValueRanges.Cd_YcPreset_YcBorderPosOffsetNeedle_MaxValue; }
        }

        // Common

        /// <inheritdoc />
        public ushort? Value
        {
            // Checks the settings in a fixed order and returns the offset of the first one that is
            // set and not DontClamp. Example: ClampInstruction DontClamp with ClampOpenInstruction
            // ClampOpenAfterRows skips the first branch and returns ClampOpenOffsetRows.
            get
            {
                if(this.ControlData.ClampInstruction != null)
                {
                    if(this.ControlData.ClampInstruction != global::Phx.Components.Data.PatternData.State.ClampInstruction.DontClamp)
                    {
                        // This can be null when the record has a clamp instruction but no row
                        // count yet, so Value may be null even though a setting was found.
                        return (this.ClampOffsetRows);
                    }
                }
                if (this.ControlData.ClampOpenInstruction != null)
                {
                    if (this.ControlData.ClampOpenInstruction != global::Phx.Components.Data.PatternData.State.ClampInstruction.DontClamp)
                    {
                        return (this.ClampOpenOffsetRows);
                    }
                }
                // Reached only when both instructions are null or DontClamp; any non-null border
                // position then returns the needle offset.
                if (this.ControlData.YcBorderPos != null)
                {
                    if (true /* other version: this.ControlData.YcBorderPos != Phx.Components.Data.PatternData.State.IControlDataEnums.YCBorderPos.YCBorderPos_DontClamp (YCBorderPos holds no "do not clamp" position) */)
                    {
                        return (this.YcBorderPosOffsetNeedle);
                    }
                }
                // Zero when the preset has none of the three settings, so an editor bound to Value
                // still shows a number.
                return 0;
            }

            // Unlike the getter, the setter writes to every setting that applies, not just the
            // first. Example: with ClampAfterDesignRows and ClampOpenAfterRows both set, assigning
            // 5 stores 5 in ClampOffsetRows and in ClampOpenOffsetRows.
            set
            {
                if (this.ControlData.ClampInstruction != null)
                {
                    if (this.ControlData.ClampInstruction != global::Phx.Components.Data.PatternData.State.ClampInstruction.DontClamp)
                    {
                        // The write goes through the ClampOffsetRows property, so its equality
                        // guard, visual refresh and Value notification apply, and a null value is
                        // dropped there.
                        ClampOffsetRows = value;
                    }
                }
                if (this.ControlData.ClampOpenInstruction != null)
                {
                    if (this.ControlData.ClampOpenInstruction != global::Phx.Components.Data.PatternData.State.ClampInstruction.DontClamp)
                    {
                        ClampOpenOffsetRows = value;
                    }
                }
                if (this.ControlData.YcBorderPos != null)
                {
                    if (true /* other version: this.ControlData.YcBorderPos != Phx.Components.Data.PatternData.State.IControlDataEnums.YCBorderPos.YCBorderPos_DontClamp (YCBorderPos holds no "do not clamp" position) */)
                    {
                        YcBorderPosOffsetNeedle = value;
                    }
                }

                // Raised on every assignment, even when no inner setter changed anything.
                this.OnAutoPropertyChanged();
            }
        }

        /// <inheritdoc />
        public ushort ValueRangeMinimum
        {
            // Uses the same order of checks as Value, so the minimum always belongs to the field
            // that Value reads and writes.
            get 
            {
                if (this.ControlData.ClampInstruction != null)
                {
                    if (this.ControlData.ClampInstruction != global::Phx.Components.Data.PatternData.State.ClampInstruction.DontClamp)
                    {
                        return (this.ValueRangeMinimumClampOffsetRows);
                    }
                }
                if (this.ControlData.ClampOpenInstruction != null)
                {
                    if (this.ControlData.ClampOpenInstruction != global::Phx.Components.Data.PatternData.State.ClampInstruction.DontClamp)
                    {
                        return (this.ValueRangeMinimumClampOpenOffsetRows);
                    }
                }
                if (this.ControlData.YcBorderPos != null)
                {
                    if (true /* other version: this.ControlData.YcBorderPos != Phx.Components.Data.PatternData.State.IControlDataEnums.YCBorderPos.YCBorderPos_DontClamp (YCBorderPos holds no "do not clamp" position) */)
                    {
                        return (this.ValueRangeMinimumYcBorderPosOffsetNeedle);
                    }
                }
                // Zero when the preset has none of the three settings, which matches Value's
                // fallback of 0.
                return 0;
            }
        }

        /// <inheritdoc />
        public ushort ValueRangeMaximum
        {
            // Uses the same order of checks as Value and ValueRangeMinimum, so the minimum and
            // maximum describe the same field.
            get
            {
                if (this.ControlData.ClampInstruction != null)
                {
                    if (this.ControlData.ClampInstruction != global::Phx.Components.Data.PatternData.State.ClampInstruction.DontClamp)
                    {
                        return (this.ValueRangeMaximumClampOffsetRows);
                    }
                }
                if (this.ControlData.ClampOpenInstruction != null)
                {
                    if (this.ControlData.ClampOpenInstruction != global::Phx.Components.Data.PatternData.State.ClampInstruction.DontClamp)
                    {
                        return (this.ValueRangeMaximumClampOpenOffsetRows);
                    }
                }
                if (this.ControlData.YcBorderPos != null)
                {
                    if (true /* other version: this.ControlData.YcBorderPos != Phx.Components.Data.PatternData.State.IControlDataEnums.YCBorderPos.YCBorderPos_DontClamp (YCBorderPos holds no "do not clamp" position) */)
                    {
                        return (this.ValueRangeMaximumYcBorderPosOffsetNeedle);
                    }
                }
                // Zero when no setting applies, so the range collapses to 0 to 0 for such a
                // preset.
                return 0;
            }
        }

        #endregion

        #region clamping open

        /// <see cref="IControlDataYcPresetRw.ClampOpenInstruction"/>
        public ClampInstruction? ClampOpenInstruction
        {
            get
            {
                return this.ControlData.ClampOpenInstruction;
            }

            // A null value is ignored and the write goes through SetClampOpenInstruction;
            // unchanged values cause no refresh or notification.
            set
            {
                if (value.HasValue && this.ControlData.ClampOpenInstruction != value)
                {
                    this.ControlData.SetClampOpenInstruction(value.Value);
                    this.SetVisualProperties();
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <see cref="IControlDataYcPresetRw.ClampOpenOffsetRows"/>
        public ushort? ClampOpenOffsetRows
        {
            get
            {
                return this.ControlData.ClampOpenOffsetRows;
            }

            // Same pattern as ClampOffsetRows: null is ignored, and Value is notified too because
            // it returns this offset when the clamp-open instruction is set and not DontClamp and
            // the clamp instruction is null or DontClamp.
            set
            {
                if (value.HasValue
                    && this.ControlData.ClampOpenOffsetRows != value) 
                {
                    this.ControlData.SetClampOpenOffsetRows(value.Value);
                    this.SetVisualProperties();
                    this.OnPropertyChanged(() => this.Value);
                    this.OnAutoPropertyChanged();
                }
            }
        }

        #endregion

        #region Waiting position

        /// <see cref="IControlDataYcPresetRw.YcBorderPos"/>
        public IControlDataEnums.YCBorderPos? YcBorderPos
        {
            get
            {
                return this.ControlData.YcBorderPos;
            }

            // A null position is ignored, so the waiting position can only be switched, not
            // cleared, through this property.
            set
            {
                if (value.HasValue && this.ControlData.YcBorderPos != value)
                {
                    this.ControlData.SetYcBorderPos(value.Value);
                    this.SetVisualProperties();
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <see cref="IControlDataYcPresetRw.YcBorderPosOffsetNeedle"/>
        public ushort? YcBorderPosOffsetNeedle
        {
            get
            {
                return this.ControlData.YcBorderPosOffsetNeedle;
            }

            // Null is ignored; Value is notified too because it falls back to this needle offset
            // when both instructions are null or DontClamp.
            set
            {
                if (value.HasValue
                    && this.ControlData.YcBorderPosOffsetNeedle != value)
                {
                    this.ControlData.SetYcBorderPosOffsetNeedle(value.Value);
                    this.SetVisualProperties();
                    this.OnPropertyChanged(() => this.Value);
                    this.OnAutoPropertyChanged();
                }
            }
        }


        #endregion

        #endregion

        #region interface IControlDataYcPresetRo

        /// <summary>
        /// Gets the symbol presentation.
        /// </summary>
        public VmFactoryYcPresetItemKind VmFactoryYcPresetItemKind { get; }

        #endregion

        #region implemented abstract members of ControlDataRepositoryItem

        /// <see cref="ControlDataRepositoryItem{T}.SetFixedProperties"/>
        protected override void SetFixedProperties()
        {
        }

        /// <see cref="ControlDataRepositoryItem{T}.SetLanguageDependentProperties"/>
        protected override void SetLanguageDependentProperties()
        {
            // Translated texts are rebuilt from scratch, so after a language change both
            // DisplayText and DisplayTextWithValue use the new language.
            this.SetVisualProperties();
        }

        #endregion

        #region other

        /// <summary>
        /// The set UI description.
        /// </summary>
        protected void SetVisualProperties()
        {
            // An empty value translation id means the kind carries no number; the check near the
            // end uses this to leave DisplayTextWithValue empty.
            var displayTextTranslationId = string.Empty;
            var displayTextTranslationIdValue = string.Empty;
            var displayValueString = string.Empty;

            // The indicator color, icon and texts are reset first, so nothing from an earlier call
            // survives when the kind shows fewer parts.
            this.IndicatorColor = System.Windows.Media.Colors.White;
            this.IndicatorIconResource = null;
            this.IndicatorText = string.Empty;
            this.DisplayText = string.Empty;
            this.DisplayTextWithValue = string.Empty;

            // Transparent and auto items return early, keeping the white color and empty texts
            // just set, so they show no label or icon.
            if (this.IsTransparent || this.IsAuto)
            {
                return;
            }

            // The fixed item kind picks the translation id and icon; only the four kinds that
            // carry a number also set a value translation id and format an offset.
            switch(this.VmFactoryYcPresetItemKind)
            {
                case VmFactoryYcPresetItemKind.ItemSwingTrue:
                    {
                        displayTextTranslationId = "SwivelHeaderTables";
                        this.IndicatorIconResource = "YarnCarrierSwivelEnabled16";
                        // The white icon variant is always named by adding "_White" to the normal
                        // icon resource name.
                        this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
                        break;
                    }

                case VmFactoryYcPresetItemKind.ItemSwingFalse:
                    {
                        displayTextTranslationId = "SwivelNotHeaderTables";
                        this.IndicatorIconResource = "YarnCarrierNormal16";
                        this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
                        break;
                    }

                case VmFactoryYcPresetItemKind.ItemIsExcludeFromCombiningTrue:
                    {
                        displayTextTranslationId = "ControlData_YC_ItemIsExcludeFromCombiningTrue";
                        this.IndicatorIconResource = "NoCombineYarnCarrier16";
                        this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
                        break;
                    }

                case VmFactoryYcPresetItemKind.ItemClamp:
                    {
                        displayTextTranslationId = "ClampAtOnceHeaderTables";
                        this.IndicatorIconResource = "ClampImmediate16";
                        this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
                        break;
                    }

                case VmFactoryYcPresetItemKind.ItemClampOnStartEnd:
                    {
                        displayTextTranslationId = "SymbolView_ContextMenu_ClampOnStartEnd";
                        this.IndicatorIconResource = "CdClampAfterPatternStart16";
                        this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
                        break;
                    }

                case VmFactoryYcPresetItemKind.ItemClampAfterDesignRows:
                    {
                        displayTextTranslationId = "ClampAfterHeaderTables";
                        displayTextTranslationIdValue = "ClampAfterHeaderTables";
                        this.IndicatorIconResource = "CdClampAfterNPatternRows16";
                        this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
                        // With no row count stored the value string stays empty, and the text with
                        // value ends right after the arrow.
                        if (this.ClampOffsetRows.HasValue)
                        {
                            // Invariant culture keeps the digits free of culture-specific
                            // formatting; a row count of 12 becomes "12".
                            displayValueString = this.ClampOffsetRows.Value.ToString(CultureInfo.InvariantCulture);
                        }
                        break;
                    }

                case VmFactoryYcPresetItemKind.ItemClampAfterTechnicRows:
                    {
                        displayTextTranslationId = "SymbolView_ContextMenu_ClampAfterTechnicRows";
                        displayTextTranslationIdValue = "SymbolView_ContextMenu_ClampAfterTechnicRows";
                        this.IndicatorIconResource = "CdClampAfterNTechnikRows16";
                        this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
                        if (this.ClampOffsetRows.HasValue)
                        {
                            // The technic-row kind shows the same ClampOffsetRows field as the
                            // design-row kind; only the label and icon differ.
                            displayValueString = this.ClampOffsetRows.Value.ToString(CultureInfo.InvariantCulture);
                        }
                        break;
                    }
                case VmFactoryYcPresetItemKind.ItemClampOnPatternEnd:
                    {
                        displayTextTranslationId = "ClampAtEndHeaderTables";
                        this.IndicatorIconResource = "ClampAtPatternEnd16";
                        this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
                        break;
                    }
                case VmFactoryYcPresetItemKind.ItemDontClamp:
                    {
                        displayTextTranslationId = "ClampNotHeaderTables";
                        this.IndicatorIconResource = "CdDoNotClamp16";
                        this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
                        break;
                    } 
                case VmFactoryYcPresetItemKind.ItemClampOpen:
                    {
                        displayTextTranslationId = "OpenClampAtOnceHeaderTables";
                        this.IndicatorIconResource = "CdClampOpenImmediate16";
                        this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
                        break;
                    }

                case VmFactoryYcPresetItemKind.ItemClampOpenAfterRows:
                    {
                        displayTextTranslationId = "OpenClampAfterHeaderTables";
                        displayTextTranslationIdValue = "OpenClampAfterHeaderTables";
                        this.IndicatorIconResource = "CdClampOpenAfterNPatternRows16";
                        this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
                        // The clamp-open kind shows ClampOpenOffsetRows rather than
                        // ClampOffsetRows.
                        if (this.ClampOpenOffsetRows.HasValue)
                        {
                            displayValueString = this.ClampOpenOffsetRows.Value.ToString(CultureInfo.InvariantCulture);
                        }
                        break;
                    }
                
                case VmFactoryYcPresetItemKind.ItemClampDoNotOpen:
                    {
                        displayTextTranslationId = "OpenClampNotHeaderTables";
                        this.IndicatorIconResource = "CdDoNotClampOpen16";
                        this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
                        break;
                    }

                case VmFactoryYcPresetItemKind.ItemYcBorderSenPos:
                    {
                        displayTextTranslationId = "SenEdgeHeaderTables";
                        this.IndicatorIconResource = "ToSenBorder16";
                        this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
                        break;
                    }

                case VmFactoryYcPresetItemKind.ItemYcBorderWPos:
                    {
                        displayTextTranslationId = "WaitPositionHeaderTables";
                        displayTextTranslationIdValue = "WaitPositionHeaderTables";
                        this.IndicatorIconResource = "YarnCarrierWaitingPosition16";
                        this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
                        if (this.YcBorderPosOffsetNeedle.HasValue)
                        {
                            // The waiting-position kind shows the needle offset, formatted the
                            // same way as the row counts.
                            displayValueString = this.YcBorderPosOffsetNeedle.Value.ToString(CultureInfo.InvariantCulture); 
                        }
                        break;
                    }

                case VmFactoryYcPresetItemKind.ItemYcBorderClampPos:
                    {
                        displayTextTranslationId = "ControlData_ItemYcBorderClampPos";
                        // This is the only kind that sets an indicator color other than the white
                        // set at the start; the color comes from the application's default colors.
                        this.IndicatorColor = ApplicationSettings.DefaultColors.ColorCdYcBorderClampPos;
                        this.IndicatorIconResource = "DoNothing16";
                        this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
                        break;
                    }
            }

            // DisplayText is always built from the kind's translation id through the Translation
            // lookup, whether or not the kind carries a number.
            this.DisplayText = this.Translation[displayTextTranslationId].ToString();

            // Kinds without a value translation id leave DisplayTextWithValue empty, because the
            // empty id itself is assigned.
            if (string.IsNullOrEmpty(displayTextTranslationIdValue))
            {
                this.DisplayTextWithValue = displayTextTranslationIdValue;
            }
            else
            {
                // The translated label, an arrow and the number are joined; with ClampOffsetRows
                // 12 the result is the translated label followed by " => 12".
                this.DisplayTextWithValue = this.Translation[displayTextTranslationIdValue].ToString() + " => " + displayValueString;
            }
        }

        /// <summary>
        /// Determines if <see cref="ControlDataItemYcPresetViewModel.VmFactoryYcPresetItemKind"/> can be set to auto or until pattern end kind.
        /// </summary>
        /// <returns>
        /// True, if it can be changed.
        /// Else, false.
        /// </returns>
        private bool CanSetUiDescription()
        {
            if (this.IsTransparent || this.IsAuto)
            {
                return false;
            }

            #region Swing

            if ((this.IsSwing != default(bool?))
                && (!this.IsExcludeFromCombining.HasValue)
                && (this.ClampInstruction == global::Phx.Components.Data.PatternData.State.ClampInstruction.DontClamp)
                && (this.ClampOpenInstruction == global::Phx.Components.Data.PatternData.State.ClampInstruction.DontClamp)
                && (false /* other version: this.YcBorderPos == IControlDataEnums.YCBorderPos.YCBorderPos_DontClamp (YCBorderPos holds no "do not clamp" position) */))
            {
                return true;
            }

            #endregion

            #region Clamping

            if ((!this.IsSwing.HasValue)
                && (!this.IsExcludeFromCombining.HasValue)
                && (this.ClampInstruction != global::Phx.Components.Data.PatternData.State.ClampInstruction.DontClamp)
                && (this.ClampOpenInstruction == global::Phx.Components.Data.PatternData.State.ClampInstruction.DontClamp)
                && (false /* other version: this.YcBorderPos == IControlDataEnums.YCBorderPos.YCBorderPos_DontClamp (YCBorderPos holds no "do not clamp" position) */))
            {
                return true;
            }

            #endregion

            #region Combining Disabled

            if ((this.IsExcludeFromCombining != default(bool?))
                && (!this.IsSwing.HasValue)
                && (this.ClampInstruction == global::Phx.Components.Data.PatternData.State.ClampInstruction.DontClamp)
                && (this.ClampOpenInstruction == global::Phx.Components.Data.PatternData.State.ClampInstruction.DontClamp)
                && (false /* other version: this.YcBorderPos == IControlDataEnums.YCBorderPos.YCBorderPos_DontClamp (YCBorderPos holds no "do not clamp" position) */))
            {
                return true;
            }

            #endregion

            #region Wait Position

            if ((!this.IsSwing.HasValue)
                && (!this.IsExcludeFromCombining.HasValue)
                && (this.ClampInstruction == global::Phx.Components.Data.PatternData.State.ClampInstruction.DontClamp)
                && (this.ClampOpenInstruction == global::Phx.Components.Data.PatternData.State.ClampInstruction.DontClamp)
                && (true /* other version: this.YcBorderPos != IControlDataEnums.YCBorderPos.YCBorderPos_DontClamp (YCBorderPos holds no "do not clamp" position) */))
            {
                return true;
            }

            #endregion

            return false;
        }

        #endregion 
    }
}
