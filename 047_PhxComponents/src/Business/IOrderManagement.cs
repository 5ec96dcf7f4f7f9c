using System.Collections.Generic;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business
{
	/// <summary>
	/// IOrderManagement handles all tasks for creating new orders and management them.
	/// </summary>
	[Guid("AD7A4960-3255-407D-A8AF-7D8A6789C824")]
	public interface IOrderManagement
	{
		/// <summary>
		/// Creates new order
		/// </summary>
		/// <param name="patternCollection"></param>
		/// <returns></returns>
		IOrderData CreateNewOrder([NotNull] IPatternCollection patternCollection);

		/// <summary>
		/// Creates new single pattern in an order with data from module
		/// </summary>
		OrderErrorCode CreateNewSinglePattern(IOrderData order, ref SinglePatternCreatingInfo creatingInfo, out ISinglePatternData newSinglePattern, Key16 groupKey);

		/// <summary>
		/// Creates first single pattern in a newly created order with data from module
		/// </summary>
		OrderErrorCode CreateFirstOrderWithNewSinglePattern([NotNull] IPatternCollection patternCollection, ref SinglePatternCreatingInfo creatingInfo, out ISinglePatternData newSinglePattern);

		/// <summary>
		/// Inits new single patterns creation of a pattern order with pattern data setting to creating information
		/// </summary>
		void InitNewPatternData([NotNull] IPatternCollection patternCollection, ref PatternDataInitInfo patternCreatingInfo);
		/// <summary>
		/// creatingInfo is passed by ref so the comb and clamp data are written back into it.
		/// </summary>
		void InsertCombAndClampData(IPatternProjectData patternProjectData, ref SinglePatternCreatingInfo creatingInfo);

		/// <summary>
		/// Duplicate order. Order will be added to the pattern collection.
		/// </summary>
		IOrderData DuplicateOrder([NotNull] IOrderData sourceOrder);

		/// <summary>
		/// Moves a single pattern between orders.
		/// </summary>
		void MovePatternBetweenOrders([NotNull] ISinglePatternData singlePattern, [NotNull] IOrderData targetOrder);

		/// <summary>
		/// Duplicates single pattern. SinglePattern will be added to order.
		/// </summary>
		ISinglePatternData DuplicateSinglePattern([NotNull] ISinglePatternData sourceSinglePattern);

		/// <summary>
		/// Removes single pattern from order.
		/// </summary>
		/// <param name="singlePatternToRemove"></param>
		void RemoveSinglePattern([NotNull] ISinglePatternData singlePatternToRemove);

		/// <summary>
		/// withOrders switches the project between using orders and not using them.
		/// </summary>
		void ChangeProjectSettingOrders(IPatternCollection patternCollection, bool withOrders);
		/// <summary>
		/// withGroups switches the project between using groups and not using them.
		/// </summary>
		void ChangeProjectSettingGroups(IPatternCollection patternCollection, bool withGroups);

		/// <summary>
		/// The new group is created as a table item in the pattern collection.
		/// </summary>
		ITableItemRefSinglePatternGroup CreateNewGroup(IPatternCollection patternCollection);

		/// <summary>
		/// Duplicates the group identified by groupToDuplicate and returns the new table item.
		/// </summary>
		ITableItemRefSinglePatternGroup DuplicateGroup(IPatternCollection patternCollection, Key16 groupToDuplicate);

		/// <summary>
		/// Only Table entry in PPD will be deletedl
		/// Single pattern will be unassigned
		/// </summary>
		/// <param name="patternCollection"></param>
		/// <param name="groupToRemove"></param>
		/// <returns></returns>
		bool RemoveGroup(IPatternCollection patternCollection, Key16 groupToRemove);
		/// <summary>
		/// groupToAssigne is the key of the group that receives the single pattern.
		/// </summary>
		void MovePatternBetweenGroups(IPatternCollection patternCollection, ISinglePatternData singlePattern, Key16 groupToAssigne);
		/// <summary>
		/// Fills width needles of the row starting at startNeedleIndex; kwLayer may be null.
		/// </summary>
		void SetKwNeedleData(IRowData row, int startNeedleIndex, int width, KwBasePatternFillingData fillingData, KwLayer? kwLayer);
		/// <summary>
		/// Column counterpart of SetKwNeedleData for a whole state.
		/// </summary>
		void SetKwColumnData(IStateDataBase state, int startColumnIndex, int width);

		/// <summary>
		/// Each flag enables one preset; when a flag is false, that setting is left as it is.
		/// </summary>
		void PresetArgyleConfigurationData(IList<ISinglePatternData> singlePatterns,
			bool setTechnicColorPreset,
			bool setDeactivateClampAfterKnitIn,
			bool setFloatAndLockClampWith2YPerSide);

		/// <summary>
		/// Updates some Fp-Sets depending of algorithm in Update script
		/// The Fp-Batch-Code-timing in the change batch list will be recalculated.
		/// see FP-Algorithm in gm-intarsia.cs
		/// </summary>
		void PresetArgyleConfigurationData(IPatternProjectData patternProjectData, bool setSystemFunctionSplit, bool setKnitInKnitOutWithKnotSplit);

		/// <summary>
		/// True, if the SinglePattern SystemfunctionSet can be splitted after an earlier decision for not splitting
		/// </summary>
		bool CanSplitSystemfunctionSet(IPatternProjectData patternProjectData);
		/// <summary>
		/// True, if the SinglePattern Module in table Fp-Set can be splitted after an earlier decision for not splitting
		/// </summary>
		bool CanSplitModulInFPTableSet(IPatternProjectData patternProjectData);
	}
}
