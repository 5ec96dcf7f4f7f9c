/*
 * Defines the contract for one set of pattern configuration values. Each value can be reached in
 * two ways: through its strongly typed property, or through SetValue/GetValue with a
 * ConfigurationProperties key. The same key type is carried by the Changed event and taken by
 * CopyFrom, ResetToParent and ReplaceKeIdToKey, so a value can be handled by key across
 * configurations. Several values are read-only here. IProjectConfigurationData redeclares them
 * with setters, so writing them needs a project-level reference. PatternProject ties the
 * configuration to an IPatternProjectData that is annotated as never null.
 */
namespace Phx.Components.Data.PatternData.Config;

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Phx.Components.Data.PatternData.PatternProject;

using JetBrains.Annotations;

/// <summary>
/// The fixed Guid becomes Type.GUID for this interface and its identity for COM interop, so
/// changing it changes that identity.
/// </summary>
[Guid("58C8AD16-D6D5-4BF2-BED7-02A51F97EA65")]
public interface IConfigurationData : IDataContract
{
    /// <summary>
    /// The event arguments are typed by ConfigurationProperties, the key type of GetValue, so a
    /// handler can read the current value with GetValue using the key carried in the arguments.
    /// </summary>
    event EventHandler<EventArgs<ConfigurationProperties>> Changed;

    /// <summary>
    /// NotNull is a contract for callers and analyzers: callers may dereference PatternProject
    /// without a null check, and an implementation must not return null.
    /// </summary>
    [NotNull]
    IPatternProjectData PatternProject { get; }

    bool IsProjectConfiguration { get; }

    bool IsAnyValueChanged { get; }

    bool IsConfigurationInitialized { get; }

    /// <summary>
    /// The value is typed as object, so nothing at compile time ties its runtime type to the key.
    /// Pass the type that the matching typed property declares, for example a ushort for a ushort
    /// property. A value type passed here is boxed.
    /// </summary>
    void SetValue(ConfigurationProperties key, object value);

    /// <summary>
    /// Returns object, so value types come back boxed and must be unboxed to their exact declared
    /// type. For example, unboxing a boxed short straight to int throws InvalidCastException; cast
    /// to short first.
    /// </summary>
    object GetValue(ConfigurationProperties key);

    bool IsStitchLengthInMM { get; set; }

    bool DoS0YOnMcStart { get; set; }

    bool DoS0YBeforeMcStop { get; set; }

    string MessageTextMcStop { get; set; }

    string FurtherCommands { get; set; }

    bool DoGroupTransferRows { get; set; }

    bool DoMinimizeSintralByFunction { get; set; }

    CycleSwitchInSintral CycleSwitchInSintralSetup2 { get; set; }

    /// <summary>
    /// Each Value/Comment pair, such as ValueMsecK with CommentMsecK, keeps a number and a
    /// free-text string side by side. The ushort values range from 0 to 65535 and cannot be
    /// negative.
    /// </summary>
    ushort ValueMsecK { get; set; }

    ushort MsecKRows { get; set; }

    string CommentMsecK { get; set; }

    ushort ValueMsecI { get; set; }

    string CommentMsecI { get; set; }

    ushort ValueMsecC { get; set; }

    string CommentMsecC { get; set; }

    bool UseCarriageSpeedNpj { get;  set; }

    ushort ValueMsecNpj { get; set; }

    string CommentMsecNpj { get; set; }

    /// <summary>
    /// These are nullable shorts, so null is a state distinct from 0. Code reading ValueNpk or
    /// ValueNpsk must handle HasValue being false rather than assume a number.
    /// </summary>
    short? ValueNpk { get; set; }

    string CommentNpk { get; set; }

    short? ValueNpsk { get; set; }

    string CommentNpsk { get; set; }

    /// <summary>
    /// Four signed values, rear and front each crossed with right and left, share the single
    /// CommentNpr string.
    /// </summary>
    short ValueNprRearToRight { get; set; }

    short ValueNprRearToLeft { get; set; }

    short ValueNprFrontToRight { get; set; }

    short ValueNprFrontToLeft { get; set; }

    string CommentNpr { get; set; }

    short ValueWmP { get; set; }

    string CommentWmP { get; set; }

    short ValueWmKP { get; set; }

    string CommentWmKP { get; set; }

    Key16 SintralFunctionBeforeStartKey { get; set; }

    Key16 SintralFunctionCombTheadKey { get; set; }

    Key16 SintralFunctionCombThead2PieceKey { get; set; }

    Key16 SintralFunctionTransferKey { get; set; }

    bool IsWarpUsingSwinging { get; set; }

    short SizeTableCycle { get; set; }

    bool IsSizeTableCorrectionOn { get; set; }

    short SizeTableCorrectionLeft { get; set; }

    short SizeTableCorrectionRight { get; set; }

    short SizeTableHelpCounterLeft1 { get; set; }

    short SizeTableHelpCounterLeft2 { get; set; }

    short SizeTableHelpCounterLeft3 { get; set; }

    short SizeTableHelpCounterRight1 { get; set; }

    short SizeTableHelpCounterRight2 { get; set; }

    short SizeTableHelpCounterRight3 { get; set; }

    Sen1StartPosition Sen1StartPosition { get; set; }

    uint Sen1StartAtNeedleIndex { get; set; }

    /// <summary>
    /// SensUsed, SenDistance and IsAutomaticKnitInFromOppositeSide are read-only here, as are the
    /// Jacquard start/end Ke values, CombUsage, KnitInBeforeStart, UseClamp and
    /// RowsToCloseClampAfterStart. IProjectConfigurationData redeclares all ten with setters, which
    /// hides these members. An implementation of that interface must therefore satisfy both
    /// declarations, and one public get/set property does so implicitly.
    /// </summary>
    byte SensUsed { get; }

    uint SenDistance { get; }

    bool IsAutomaticKnitInFromOppositeSide { get; }

    UnionKeKeyOrId YgForOpenNeckKe { get; set; }

    UnionKeKeyOrId KnitYgHomeKe { get; set; }

    bool UseProtectionRow { get; set; }

    ProtectionRowColorModeKind ProtectionRowColorMode { get; set; }

    UnionKeKeyOrId ProtectionRowWithCombKe { get; set; }

    UnionKeKeyOrId ProtectionRowWithoutCombKe { get; set; }

    Key16 ProtectionRowColorKey { get; set; }

    Key16 ProtectionRowColor2Key { get; set; }

    UnionKeKeyOrId ProtectionRowKnotKe { get; set; }

    KwShapeCuttingOutKind KwShapeCuttingOut { get; set; }

    byte KwDistanceSleeveBody { get; set; }

    byte FloatBindingDistance { get; set; }

    bool CanPickUpOneNeedle { get; set; }

    UnionKeKeyOrId JacquardIntarsiaStartKe { get; }

    UnionKeKeyOrId JacquardBlockStartKe { get; }

    UnionKeKeyOrId JacquardBlockEndKe { get; }

    CombUsage CombUsage { get; }

    bool CanReducedCombHooks { get; set; }

    bool IsClampingDisableAfterKnitIn { get; set; }

    CombThreadType UsedCombThreadType { get; set; }

    bool IsCombThreadOnePartKePathDalranix { get; set; }

    bool IsCombThreadTwoPartsKePathDalranix { get; set; }

    UnionKeKeyOrId CombThreadOnePartKe { get; set; }

    UnionKeKeyOrId CombThreadTwoPartsKe { get; set; }

    KnitInBeforeStartKind KnitInBeforeStart { get; }

    UnionKeKeyOrId KnitInOnePartKe { get; set; }

    UnionKeKeyOrId KnitInTwoPartsKe { get; set; }

    UnionKeKeyOrId KnitInBetweenPartsKe { get; set; }

    bool IsClampingAtCastOff { get; set; }

    bool UseClamp { get; }

    ushort RowsToCloseClampAfterStart { get; }

    Key16 SintralPrintKeyRs17 { get; set; }

    bool UseCombFromSintralPrint { get; set; }

    UnionKeKeyOrId KnittingPieceTransitionKe { get; set; }

    UnionKeKeyOrId KnittingPieceTransitionKe2Pieces { get; set; }

    Key16 SintralFunctionKnittingPieceTransition { get; set; }

    Key16 SintralFunctionKnittingPieceTransition2Pieces { get; set; }

    bool IsKnittingPieceTransitionModule { get; set; }

    bool IsKnittingPieceTransitionKePathDalranix { get;  set; }

    bool IsKnittingPieceTransition2PiecesKePathDalranix { get; set; }

    ClampAndCutMode AutomaticClampAndCutMode { get; set; }

    ushort AutomaticClampOpenRowCount { get; set; }

    bool IsAutomaticClampInEmptyRowAndNarrowing { get; set; }

    UnionKeKeyOrId KwKnitToInterspace { get; set; }

    SeparatePatternAreasInstruction SeparatePatternAreasInstruction { get; set; }

    bool IsSwitchOffFabriceSensorOnW0 { get; set; }

    bool CanHaveDifferentStichLengthOnRow { get; set; }

    bool CanHaveDifferentStichLengthShapeEdge { get; set; }

    YcCombineKind YcCombineInstruction { get; set; }

    bool YcCombineIncludeRowsWithCA { get; set; }

    ushort AdditionalDistanceForYcCorrection { get; set; }

    KnittingInRackingCollect KnittingInRackingCollect { get; set; }

    bool CanShiftNeedleActionWhileKnitInRacking { get; set; }

    bool UseKnittingInRacking { get; set; }

    ushort ValueNpjP { get; set; }

    ushort ValueNpjN { get; set; }

    bool IsNPJCombineYarnCarriers { get; set; }

    bool KnitTuckWithNonLoopSunkenTuck { get; set; }

    bool IsBorderFixationForMultipleYarnCarriersPerRow { get; set; }

    BorderFixationBehaviourKind BorderFixationBehaviour { get; set; }

    UnionKeKeyOrId BorderFixationRightAndLeftKnittingElement { get; set; }

    ushort BorderFixationDistance { get; set; }

    bool IsLockYarnAreaFixationWeft { get; set; }

    ushort KwOpenMainTakeDownAfterNarrowingCount { get; set; }

    KwOpenMainTakeDownKind KwOpenMainTakeDownMethod { get; set; }

    byte KwOpenMainTakeDownWaitingTimeSeconds { get; set; }

    bool KwWideningCorrection { get; set; }

    TakeDownInEmptyStrokesKind TakeDownInEmptyStrokes { get; set; }

    YarnLengthControlWorkingMode YarnLengthControlWorkingMode { get; set; }

    string YarnLengthControlWorkingModeDescription { get; set; }

    short YarnLengthControlCorrectionAllWheels { get; set; }

    string YarnLengthControlCorrectionAllWheelsDescription { get; set; }

    ushort YarnLengthControlMaxDeviationPerRow { get; set; }

    string YarnLengthControlMaxDeviationPerRowDescription { get; set; }

    short YarnLengthControlCorrectionOriginal { get; set; }

    string YarnLengthControlCorrectionOriginalDescription { get; set; }

    short YarnLengthControlMinDistanceOriginal { get; set; }

    short YarnLengthControlMinDistanceOriginalChangedNeedles { get; set; }

    string YarnLengthControlMinDistanceOriginalDescription { get; set; }

    ushort YDF { get; set; }

    bool DoEqualizeRackingOnStroke { get; set; }

    bool UseMiddleRacking { get; set; }

    EqualizeRackingKind EqualizeRackingOnStrokeInSingleBedKnitting { get; set; }

    bool DoOptimizeStrokeOnTechRun { get; set; }

    bool DoOptimizeStrokeOnSecondTechRun { get; set; }

    bool DoOptimizeYd { get; set; }

    ushort YdDistanceFirstYc { get; set; }

    ushort YdDistanceYcStaggering { get; set; }

    bool IsMultiFabricPiecesActive { get; set; }

    /// <summary>
    /// There are two parallel groups, plain and ByDesign. Each holds a MultiFabricPieceDistanceMode
    /// and two ushort distances whose names match the two modes, FromMiddleToMiddle and
    /// BetweenBorders.
    /// </summary>
    ushort MultiFabricPiecesNumberOfRepeats { get; set; }

    MultiFabricPieceDistanceMode MultiFabricPiecesDistanceMode { get; set; }

    ushort MultiFabricPiecesDistanceFromMiddleNeedles { get; set; }

    ushort MultiFabricPiecesDistanceBetweenBordersNeedles { get; set; }

    MultiFabricPieceDistanceMode MultiFabricPiecesByDesignDistanceMode { get; set; }

    ushort MultiFabricPiecesByDesignDistanceFromMiddleNeedles { get; set; }

    ushort MultiFabricPiecesByDesignDistanceBetweenBordersNeedles { get; set; }

    CuttedModuleFadeoutKind CuttedModuleFadeout { get; set; }

    UnionKeKeyOrId FillingCuttedModuleFadeout { get; set; }

    UnionKeKeyOrId[] UsedKnittingElements { get; }

    /// <summary>
    /// The keys to copy are passed as an array, so one call takes a chosen subset of values from
    /// configuration rather than a fixed set.
    /// </summary>
    void CopyFrom(IConfigurationData configuration, ConfigurationProperties[] properties);

    /// <summary>
    /// IReadOnlyCollection has no add or remove members, so callers cannot change the returned set
    /// through it.
    /// </summary>
    IReadOnlyCollection<ConfigurationProperties> GetNoneInheritProperties();

    /// <summary>
    /// Works on one ConfigurationProperties key per call, so resetting several values takes one
    /// call per key.
    /// </summary>
    void ResetToParent(ConfigurationProperties configurationProperty);

    /// <summary>
    /// Acts on one key at a time and takes a UnionKeKeyOrId, the same type used by the Ke-valued
    /// properties above.
    /// </summary>
    void ReplaceKeIdToKey(ConfigurationProperties configurationProperty, UnionKeKeyOrId key);

    ushort IkatNeedleCountForSystemSplit { get; set; }
}
