using System;
using System.ComponentModel;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

#nullable enable
namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Configuration;

/// <summary>
/// Configuration view model, used for a whole pattern collection or for one single pattern.
/// </summary>
public interface IConfigurationDataViewModel: IRepositoryBindingBase, INotifyPropertyChanged
{
	ushort IkatNeedleCountForSystemSplit { get; set; }

	/// <summary>
	/// Read-only, so initialization happens elsewhere and can't be set through this contract.
	/// </summary>
	bool IsConfigurationInitialized { get; }

	KnitInBeforeStartKind KnitInBeforeStart { get; set; }

	/// <summary>
	/// Read-only, so it follows from the values and is not set directly.
	/// </summary>
	bool IsAnyValueChanged { get; }

	ushort YDF { get; set; }

	bool IsStitchLengthInMM { get; set; }

	bool DoS0YOnMcStart { get; set; }

	bool DoS0YBeforeMcStop { get; set; }

	string MessageTextMcStop { get; set; }

	string FurtherCommands { get; set; }

	bool DoGroupTransferRows { get; set; }

	bool DoMinimizeSintralByFunction { get; set; }

	CycleSwitchInSintral CycleSwitchInSintralSetup2 { get; set; }

	/// <summary>
	/// Each Msec value is stored as a ushort with a double ...ForUi twin for display; the
	/// conversion between them is not part of this contract.
	/// </summary>
	ushort ValueMsecK { get; set; }

	double ValueMsecKForUi { get; set; }

	ushort MsecKRows { get; set; }

	string CommentMsecK { get; set; }

	ushort ValueMsecI { get; set; }

	double ValueMsecIForUi { get; set; }

	/// <summary>
	/// MaxValueMsecIForUi and ValueVMaxForUi have only getters, so they are derived bounds and not
	/// user input.
	/// </summary>
	double MaxValueMsecIForUi { get; }

	double ValueVMaxForUi { get; }

	string CommentMsecI { get; set; }

	ushort ValueMsecC { get; set; }

	double ValueMsecCForUi { get; set; }

	string CommentMsecC { get; set; }

	bool UseCarriageSpeedNpj { get; set; }

	ushort ValueMsecNpj { get; set; }

	double ValueMsecNpjForUi { get; set; }

	string CommentMsecNpj { get; set; }

	/// <summary>
	/// ValueNpk and ValueNpsk are nullable shorts, so null means no value, which is not the same as
	/// zero.
	/// </summary>
	short? ValueNpk { get; set; }

	string CommentNpk { get; set; }

	short? ValueNpsk { get; set; }

	string CommentNpsk { get; set; }

	/// <summary>
	/// Four separate values, one for each bed and direction pair.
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

	/// <summary>
	/// Sintral functions are referred to by Key16 and knitting elements by UnionKeKeyOrId, so
	/// callers must not mix the two kinds of reference.
	/// </summary>
	Key16 SintralFunctionBeforeStartKey { get; set; }

	Key16 SintralFunctionCombTheadKey { get; set; }

	Key16 SintralFunctionCombThead2PieceKey { get; set; }

	Key16 SintralFunctionTransferKey { get; set; }

	Sen1StartPosition Sen1StartPosition { get; set; }

	uint Sen1StartAtNeedleIndex { get; set; }

	byte SensUsed { get; set; }

	uint SenDistance { get; set; }

	UnionKeKeyOrId YgForOpenNeckKe { get; set; }

	UnionKeKeyOrId KnitYgHomeKe { get; set; }

	bool UseProtectionRow { get; set; }

	UnionKeKeyOrId ProtectionRowWithCombKe { get; set; }

	UnionKeKeyOrId ProtectionRowWithoutCombKe { get; set; }

	Key16 ProtectionRowColorKey { get; set; }

	Key16 ProtectionRowColor2Key { get; set; }

	bool IsKnittingPieceTransition2PiecesKePathDalranix { get; set; }

	UnionKeKeyOrId KnittingPieceTransitionKe { get; set; }

	UnionKeKeyOrId KnittingPieceTransitionKe2Pieces { get; set; }

	Key16 SintralFunctionKnittingPieceTransition { get; set; }

	Key16 SintralFunctionKnittingPieceTransition2Pieces { get; set; }

	bool IsKnittingPieceTransitionModule { get; set; }

	bool IsCombThreadOnePartKePathDalranix { get; set; }

	bool KnitTuckWithNonLoopSunkenTuck { get; set; }

	bool IsBorderFixationForMultipleYarnCarriersPerRow { get; set; }

	bool IsLockYarnAreaFixationWeft { get; set; }

	bool IsKnittingPieceTransitionKePathDalranix { get; set; }

	UnionKeKeyOrId ProtectionRowKnotKe { get; set; }

	byte FloatBindingDistance { get; set; }

	bool CanPickUpOneNeedle { get; set; }

	UnionKeKeyOrId JacquardIntarsiaStartKe { get; set; }
	
	UnionKeKeyOrId JacquardBlockStartKe { get; set; }

	UnionKeKeyOrId JacquardBlockEndKe { get; set; }

	CombUsage CombUsage { get; set; }

	bool CanReducedCombHooks { get; set; }

	/// <summary>
	/// Marked Obsolete, so new code should not depend on it.
	/// </summary>
	[Obsolete("Intarsia properties get removed from IConfigurationDataViewModel")]
	bool IsClampingDisableAfterKnitIn { get; set; }

	CombThreadType UsedCombThreadType { get; set; }

	UnionKeKeyOrId CombThreadOnePartKe { get; set; }

	UnionKeKeyOrId CombThreadTwoPartsKe { get; set; }

	UnionKeKeyOrId KnitInOnePartKe { get; set; }

	UnionKeKeyOrId KnitInTwoPartsKe { get; set; }

	UnionKeKeyOrId KnitInBetweenPartsKe { get; set; }

	Key16 SintralPrintKeyRs17 { get; set; }

	bool UseCombFromSintralPrint { get; set; }

	bool IsClampingAtCastOff { get; set; }

	bool UseClamp { get; set; }

	SeparatePatternAreasInstruction SeparatePatternAreasInstruction { get; set; }

	bool IsSwitchOffFabriceSensorOnW0 { get; set; }

	bool CanHaveDifferentStichLengthOnRow { get; set; }

	bool CanHaveDifferentStichLengthShapeEdge { get; set; }

	YcCombineKind YcCombineInstruction { get; set; }

	ushort AdditionalDistanceForYcCorrection { get; set; }

	KnittingInRackingCollect KnittingInRackingCollect { get; set; }

	bool CanShiftNeedleActionWhileKnitInRacking { get; set; }

	bool IsCombThreadTwoPartsKePathDalranix { get; set; }

	bool UseKnittingInRacking { get; set; }

	/// <summary>
	/// Gets or sets the value npj p in number of rows.
	/// </summary>
	ushort ValueNpjP { get; set; }

	/// <summary>
	/// Gets or sets the value npj n in number of rows.
	/// </summary>
	ushort ValueNpjN { get; set; }

	YarnLengthControlWorkingMode YarnLengthControlWorkingMode { get; set; }

	string YarnLengthControlWorkingModeDescription { get; set; }

	short YarnLengthControlCorrectionAllWheels { get; set; }

	string YarnLengthControlCorrectionAllWheelsDescription { get; set; }

	ushort YarnLengthControlMaxDeviationPerRow { get; set; }

	string YarnLengthControlMaxDeviationPerRowDescription { get; set; }

	short YarnLengthControlCorrectionOriginal { get; set; }

	string YarnLengthControlCorrectionOriginalDescription { get; set; }

	short YarnLengthControlMinDistanceOriginal { get; set; }

	/// <summary>
	/// A separate value from YarnLengthControlMinDistanceOriginal, used when needles change.
	/// </summary>
	short YarnLengthControlMinDistanceOriginalChangedNeedles { get; set; }

	string YarnLengthControlMinDistanceOriginalDescription { get; set; }

	bool DoEqualizeRackingOnStroke { get; set; }

	bool UseMiddleRacking { get; set; }

	bool DoOptimizeStrokeOnTechRun { get; set; }

	bool DoOptimizeStrokeOnSecondTechRun { get; set; }

	/// <summary>
	///  Gets or sets equalize racking == "auto" in single bed knitting
	/// </summary>
	EqualizeRackingKind EqualizeRackingOnStrokeInSingleBedKnitting { get; set; }

	bool DoOptimizeYd { get; set; }

	ushort YdDistanceFirstYc { get; set; }

	ushort YdDistanceYcStaggering { get; set; }

	bool IsMultiFabricPiecesActive { get; set; }

	/// <summary>
	/// The ByDesign distances and mode come in a separate set next to the plain multi fabric piece
	/// distances.
	/// </summary>
	ushort MultiFabricPiecesNumberOfRepeats { get; set; }

	ushort MultiFabricPiecesDistanceFromMiddleNeedles { get; set; }

	ushort MultiFabricPiecesDistanceBetweenBordersNeedles { get; set; }

	ushort MultiFabricPiecesByDesignDistanceFromMiddleNeedles { get; set; }

	ushort MultiFabricPiecesByDesignDistanceBetweenBordersNeedles { get; set; }

	MultiFabricPieceDistanceMode MultiFabricPiecesDistanceMode { get; set; }

	MultiFabricPieceDistanceMode MultiFabricPiecesByDesignDistanceMode { get; set; }

	/// <summary>
	/// Gets a value indicating whether this object instance
	/// belongs to single pattern configuration.
	/// </summary>
	/// <value>
	///	<c>true</c> if this object instance is from a single pattern, <c>false</c> if
	/// this object instance is from a configuration data of a whole pattern.
	/// </value>
	bool IsSinglePatternConfiguration { get; }

	/// <summary>
	/// Gets the underlying configuration data.
	/// </summary>
	/// <returns>
	/// The configuration data, or <c>null</c> if the view model is not initialized.
	/// </returns>
	IConfigurationData ConfigurationData { get; }

	/// <summary>
	/// Gets the single pattern data view model.
	/// </summary>
	/// <returns>
	/// The single pattern data view model, or <c>null</c> if the view models which implements
	/// the configuration is of pattern collection level.
	/// </returns>
	[CanBeNull]
	ISinglePatternDataViewModel? SinglePatternDataViewModel { get; }

	/// <summary>
	/// Gets the pattern collection data view model.
	/// </summary>
	/// <returns>
	/// The pattern collection data view model, or <c>null</c> if the view models which implements
	/// the configuration is of single pattern level.
	/// </returns>
	[CanBeNull]
	IPatternCollectionViewModel? PatternCollectionViewModel { get; }

	/// <summary>
	/// Raised with the ConfigurationProperties value of the member that changed.
	/// </summary>
	event EventHandler<EventArgs<ConfigurationProperties>>? ConfigurationChanged;
}
