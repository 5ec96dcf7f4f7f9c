namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YcPreset
{
    using Data.PatternData.State;

    using Base;

    using ControlDataEnums = Data.PatternData.State.IControlDataEnums;

    /// <summary>
    /// Defines the pattern item kind based on the settings of control data YC.PRESET.
    /// </summary>
    public enum VmFactoryYcPresetItemKind
    {
        /// <summary>Kind is undefined or not valid.</summary>
        Undefined,

        /// <summary> IsSwing property is true.</summary>
        ItemSwingTrue,

        /// <summary> IsSwing property is false.</summary>
        ItemSwingFalse,

        /// <summary> ClampInstruction property is set to ClampInstruction.Clamp.</summary>
        ItemClamp,

        /// <summary> ClampInstruction property is set to ClampInstruction.ClampOnStartEnd.</summary>
        ItemClampOnStartEnd,

        /// <summary> ClampInstruction property is set to ClampInstruction.ClampAfterDesignRows.</summary>
        ItemClampAfterDesignRows,

        /// <summary> ClampInstruction property is set to ClampInstruction.ClampAfterTechnicRows.</summary>
        ItemClampAfterTechnicRows,

        /// <summary> ClampInstruction property is set to ClampInstruction.ClampOnPatternEnd.</summary>
        ItemClampOnPatternEnd,

        /// <summary> ClampInstruction property is set to ClampInstruction.DontClamp.</summary>
        ItemDontClamp,

        /// <summary> ClampOpenInstruction property is set to ClampInstruction.Clamp.</summary>
        ItemClampOpen,

        /// <summary> ClampOpenInstruction property is set to ClampInstruction.ClampAfterRows.</summary>
        ItemClampOpenAfterRows,

        /// <summary> ClampOpenInstruction property is set to ClampInstruction.DoNotOpen.</summary>
        ItemClampDoNotOpen,

        /// <summary> YcBorderPos property is set to YCBorderPos.SenPos.</summary>
        ItemYcBorderSenPos,

        /// <summary> YcBorderPos property is set to YCBorderPos.WPos.</summary>
        ItemYcBorderWPos,

        /// <summary> YcBorderPos property is set to YCBorderPos.ClampPos.</summary>
        ItemYcBorderClampPos,

        /// <summary> IsExcludeFromCombining property is true.</summary>
        ItemIsExcludeFromCombiningTrue,
    }

    /// <inheritdoc cref="IControlDataItemYcPresetViewModel" />
    public interface IControlDataItemYcPresetViewModel : IControlDataRepositoryItem<IControlDataYcPresetRw>, IIndicatorWithIconResourceAndValueAndDisplayTextViewModel
    {
        /// <see cref="ControlDataYcPresetArgs.ClampInstruction"/>
        ClampInstruction? ClampInstruction { get; set; }

        /// <see cref="ControlDataYcPresetArgs.ClampOffsetRows"/>
        ushort? ClampOffsetRows { get; set; }

        /// <see cref="ControlDataYcPresetArgs.ClampOpenInstruction"/>
        ClampInstruction? ClampOpenInstruction { get; set; }

        /// <see cref="ControlDataYcPresetArgs.ClampOpenOffsetRows"/>
        ushort? ClampOpenOffsetRows { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance has editable value.
        /// </summary>
        bool HasEditableValue { get; }

        /// <inheritdoc cref="IControlDataItemYcPresetViewModel.IsSwing"/>
        bool? IsSwing { get; set; }

        /// <inheritdoc cref="IControlDataItemYcPresetViewModel.YcBorderPos"/>
        ControlDataEnums.YCBorderPos? YcBorderPos { get; set; }

        /// <inheritdoc cref="IControlDataItemYcPresetViewModel.Value"/>
        ushort? Value { get; set; }

        /// <summary>
        /// Gets the kind of item displayed in the yarn carrier ref table
        /// according to the settings of control data YC.PRESET.
        /// </summary>
        VmFactoryYcPresetItemKind VmFactoryYcPresetItemKind { get; }

        /// <inheritdoc cref="IControlDataItemYcPresetViewModel.YcBorderPosOffsetNeedle"/>
        ushort? YcBorderPosOffsetNeedle { get; set; }

        /// <inheritdoc cref="IControlDataItemYcPresetViewModel.IsExcludeFromCombining"/>
        bool? IsExcludeFromCombining { get; set; }

        /// <summary>
        ///Gets the maximum value for YCMIN and YCMAX.
        /// </summary>
        ushort ValueRangeMaximum { get; }

        /// <summary>
        ///Gets the maximum value for ClampOffsetRows.
        /// </summary>
        ushort ValueRangeMaximumClampOffsetRows { get; }

        /// <summary>
        ///Gets the maximum value for ClampOpenOffsetRows.
        /// </summary>
        ushort ValueRangeMaximumClampOpenOffsetRows { get; }

        /// <summary>
        ///Gets the maximum value for YcBorderPosOffsetNeedle.
        /// </summary>
        ushort ValueRangeMaximumYcBorderPosOffsetNeedle { get; }

        /// <summary>
        ///Gets the minimum value for YCMIN and YCMAX.
        /// </summary>
        ushort ValueRangeMinimum { get; }

        /// <summary>
        ///Gets the minimum value for ClampOffsetRows.
        /// </summary>
        ushort ValueRangeMinimumClampOffsetRows { get; }

        /// <summary>
        ///Gets the minimum value for ClampOpenOffsetRows.
        /// </summary>
        ushort ValueRangeMinimumClampOpenOffsetRows { get; }

        /// <summary>
        ///Gets the minimum value for YcBorderPosOffsetNeedle.
        /// </summary>
        ushort ValueRangeMinimumYcBorderPosOffsetNeedle { get; }
    }
}
