/*
 * Holds, for each kind of per-needle data, two separately settable values: a default value and an
 * empty value, each exposed as a typed property. The same values can also be read by
 * NeedleDataKind through GetDefaultValue and GetEmptyValue, which return object, so callers must
 * cast the result to the field's type. Get and Get<T> return a whole INeedleDataBase for a kind
 * rather than one value. InitFrom fills an instance from another instance of the same interface.
 */
using Phx.Components.Data.PatternData;

using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Every value here has a public setter on the interface, so none of the defaults or empty values
/// are fixed constants.
/// </summary>
public interface IDefaultNeedleData
{
    #region non-static Properties

    // *********************************
    // Properties

    #region Methods returning default values

    SymbolId DefaultSymbolIdValue { get; set; }

    /// <summary>
    /// Front and rear values are separate properties for colour, needle action, stitch length,
    /// stitch length second and system modification, so changing one side leaves the other as it
    /// was.
    /// </summary>
    Key16 DefaultColorIndexFrontValue { get; set; }

    Key16 DefaultColorIndexRearValue { get; set; }

    Key16 DefaultFormBorderColorKeyValue { get; set; }

    Key16 DefaultFormMarkKeyValue { get; set; }

    /// <summary>
    /// KeKey16 is also the type of both form module keys below, while the colour, shape line and
    /// raster fadeout keys use Key16.
    /// </summary>
    KeKey16 DefaultKeKeyValue { get; set; }

    NeedleActionId DefaultNeedleActionFrontValue { get; set; }

    NeedleActionId DefaultNeedleActionRearValue { get; set; }

    Key16 DefaultStitchLengthIndexFrontValue { get; set; }

    Key16 DefaultStitchLengthIndexRearValue { get; set; }

    StitchLengthSecondKind DefaultStitchLengthSecondFrontValue { get; set; }

    StitchLengthSecondKind DefaultStitchLengthSecondRearValue { get; set; }

    /// <summary>
    /// The offsets are ushort, so a default offset can never be negative.
    /// </summary>
    ushort DefaultKeOffsetXValue { get; set; }

    ushort DefaultKeOffsetYValue { get; set; }

    ushort DefaultCaOffsetXValue { get; set; }

    ushort DefaultCaOffsetYValue { get; set; }

    NeedleAllocationId DefaultNeedleAllocationValue { get; set; }

    KeKey16 DefaultFormModuleKey { get; set; }

    KeKey16 DefaultFormModuleKeyL1 { get; set; }

    FormFlags DefaultFormFlagsValue { get; set; }

    FormFlags DefaultFormFlagsL1Value { get; set; }

    byte DefaultTransferBlockingValue { get; set; }

    byte DefaultTechnicInsertionValue { get; set; }

    ExpandFlags DefaultExpandFlagValue { get; set; }

    FormPieceSeparationFlags DefaultFormPieceSeparationValue { get; set; }

    /// <summary>
    /// Source row is a uint while source needle is a ushort, so a default source needle must lie
    /// between 0 and 65535.
    /// </summary>
    uint DefaultSourceRowValue { get; set; }

    ushort DefaultSourceNeedleValue { get; set; }

    NeedleTransparency DefaultTransparencyValue { get; set; }

    Key16 DefaultShapeLineKeyLeftValue { get; set; }

    Key16 DefaultShapeLineKeyRightValue { get; set; }

    Key16 DefaultShapeLineKeyTopValue { get; set; }

    Key16 DefaultShapeLineKeyBottomValue { get; set; }

    uint DefaultYarnAreaValue { get; set; }

    /// <summary>
    /// Design visual row is the only signed int in this list, so it can hold a negative default
    /// such as -1.
    /// </summary>
    int DefaultDesignVisualRowValue { get; set; }

    NeedleRangeMark DefaultRangeMarkValue { get; set; }

    Key16 DefaultRasterFadeoutKeyValue { get; set; }

    FKey32 DefaultRasterFormKeyValue { get; set; }

    byte DefaultProtectionFlagValue { get; set; }

    byte DefaultChangedFlagValue { get; set; }

    JKey16 DefaultJacquardKeyValue { get; set; }

    Key16 DefaultYcDefinitionColorKeyFrontValue { get; set; }

    Key16 DefaultYcDefinitionColorKeyRearValue { get; set; }

    Key16 DefaultWarpYcColorKeyValue { get; set; }

    WarpRotationKind DefaultWarpRotationValue { get; set; }

    DeleteFlags DefaultDeleteFlagsValue { get; set; }

    SystemModificationKind DefaultSystemModificationFrontValue { get; set; }

    SystemModificationKind DefaultSystemModificationRearValue { get; set; }

    KwLayer DefaultRowLayerValue { get; set; }

    uint DefaultDistortionsValue { get; set; }

    #endregion Methods returning default values

    #region Methods returning empty values

    SymbolId EmptySymbolIdValue { get; set; }

    Key16 EmptyColorIndexFrontValue { get; set; }

    /// <summary>
    /// This property is named EmptyBorderColorKeyValue while its default is named
    /// DefaultFormBorderColorKeyValue, so a search for one name will not find the other.
    /// </summary>
    Key16 EmptyColorIndexRearValue { get; set; }

    Key16 EmptyBorderColorKeyValue { get; set; }

    /// <summary>
    /// This property is named EmptyShapeMarkKeyValue while its default is named
    /// DefaultFormMarkKeyValue, so keep both names in mind when changing either.
    /// </summary>
    Key16 EmptyShapeMarkKeyValue { get; set; }

    KeKey16 EmptyKeKeyValue { get; set; }

    NeedleActionId EmptyNeedleActionFrontValue { get; set; }

    NeedleActionId EmptyNeedleActionRearValue { get; set; }

    Key16 EmptyStitchLengthIndexFrontValue { get; set; }

    Key16 EmptyStitchLengthIndexRearValue { get; set; }

    StitchLengthSecondKind EmptyStitchLengthSecondFrontValue { get; set; }

    StitchLengthSecondKind EmptyStitchLengthSecondRearValue { get; set; }

    ushort EmptyKeOffsetXValue { get; set; }

    ushort EmptyKeOffsetYValue { get; set; }

    ushort EmptyCaOffsetXValue { get; set; }

    ushort EmptyCaOffsetYValue { get; set; }

    NeedleAllocationId EmptyNeedleAllocationValue { get; set; }

    KeKey16 EmptyFormModuleKey { get; set; }

    KeKey16 EmptyFormModuleKeyL1 { get; set; }

    FormFlags EmptyFormFlagsValue { get; set; }

    FormFlags EmptyFormFlagsL1Value { get; set; }

    byte EmptyTransferBlockingValue { get; set; }

    byte EmptyTechnicInsertionValue { get; set; }

    ExpandFlags EmptyExpandFlagValue { get; set; }

    FormPieceSeparationFlags EmptyFormPieceSeparationValue { get; set; }

    uint EmptySourceRowValue { get; set; }

    ushort EmptySourceNeedleValue { get; set; }

    NeedleTransparency EmptyTransparencyValue { get; set; }

    Key16 EmptyShapeLineKeyLeftValue { get; set; }

    Key16 EmptyShapeLineKeyRightValue { get; set; }

    Key16 EmptyShapeLineKeyTopValue { get; set; }

    Key16 EmptyShapeLineKeyBottomValue { get; set; }

    uint EmptyYarnAreaValue { get; set; }

    int EmptyDesignVisualRowValue { get; set; }

    NeedleRangeMark EmptyRangeMarkValue { get; set; }

    /// <summary>
    /// The colour allocation key has an empty value but no matching default property in this
    /// interface.
    /// </summary>
    Key16 EmptyColorAllocationKeyValue { get; set; }

    Key16 EmptyRasterFadeoutKeyValue { get; set; }

    FKey32 EmptyRasterFormKeyValue { get; set; }

    byte EmptyProtectionFlagValue { get; set; }

    byte EmptyChangedFlagValue { get; set; }

    JKey16 EmptyJacquardKeyValue { get; set; }

    Key16 EmptyYcDefinitionColorKeyFrontValue { get; set; }

    Key16 EmptyYcDefinitionColorKeyRearValue { get; set; }

    Key16 EmptyWarpYcColorKeyValue { get; set; }

    WarpRotationKind EmptyWarpRotationValue { get; set; }

    DeleteFlags EmptyDeleteFlagsValue { get; set; }

    SystemModificationKind EmptySystemModificationFrontValue { get; set; }

    SystemModificationKind EmptySystemModificationRearValue { get; set; }

    KwLayer EmptyRowLayerValue { get; set; }

    uint EmptyDistortionsValue { get; set; }

    #endregion Methods returning empty values

    /// <summary>
    /// T must implement INeedleDataBase, which lets the caller name the concrete needle data type
    /// it expects.
    /// </summary>
    T Get< T >(NeedleDataKind requestId) where T : INeedleDataBase;

    INeedleDataBase Get(NeedleDataKind requestId);
        
    /// <summary>
    /// The result is object, so a ushort default such as an offset comes back boxed and must be
    /// unboxed as ushort; unboxing it as int throws InvalidCastException.
    /// </summary>
    object GetDefaultValue(NeedleDataKind requestNeedleDataKind);
        
    /// <summary>
    /// This works like GetDefaultValue but reads the empty set, and the two results can differ for
    /// the same kind.
    /// </summary>
    object GetEmptyValue(NeedleDataKind requestNeedleDataKind);

    /// <summary>
    /// withAllocBuffers is true when the argument is left out, so a caller that does not want the
    /// buffers must pass false explicitly.
    /// </summary>
    void InitFrom(IDefaultNeedleData source, bool withAllocBuffers = true);

    #endregion non-static Properties
}
