/*
 * Declares a search-and-replace session over pattern state data. A session is started by one of
 * the two Init overloads, which take either one state or separate search-source and search-target
 * states, along with the working area, working mode, search direction and edging type; the Update
 * methods change those settings later. Search, replace and exchange constraints are added and
 * removed per control data, needle data, knitting element and pattern element. Hit navigation and
 * the replace calls then act on that setup.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Phx.Components.Business;

[Guid("74168e15-269f-419b-bc7e-c6f06a99c090")]
public interface ISearchAndReplace
{
    /// <summary>
    /// Both move methods report their outcome only as a bool; the position reached is read
    /// separately through GetCurrentSearchHit.
    /// </summary>
    bool MoveToFirstHit();
    /// <summary>
    /// withUpdate defaults to true, so a caller that wants to step without the update must pass
    /// false explicitly.
    /// </summary>
    bool MoveToNextHit(bool withUpdate = true);
    void ReplaceAll();
    void ReplaceOnce();
    void SetSearchHitsToSelection(bool selectAdditive);
    void ProtectSearchHits();
    void UnProtectSearchHits();
    /// <summary>
    /// The position is nullable, so callers must handle a null result in place of a hit.
    /// </summary>
    Position<int>? GetCurrentSearchHit();

    bool DoAddSelectionRange { get; set; }

    bool DoAddExchangeRange { get; set; }

    bool IsCurrentSelectionValid { get; }

    /// <summary>
    /// Source and target are exposed separately: the second Init overload takes them as distinct
    /// arguments, and ChangeSourceState replaces only the source.
    /// </summary>
    IStateDataBase SearchSourceStateData { get; }

    IStateDataBase SearchTargetStateData { get; }

    string GetDebugStatus();

    /// <summary>
    /// patternProjectData may be null, as its annotation allows; this overload takes a single state
    /// in place of distinct source and target states.
    /// </summary>
    void Init(IPatternProjectData? patternProjectData, IStateDataBase stateData, WorkingArea workingArea, WorkingMode workingMode, SearchDirection searchDirection, EdgingType currentEdgingType);
    void Init(IPatternProjectData? patternProjectData, IStateDataBase searchSourceStateData, IStateDataBase searchTargetStateData, WorkingArea workingArea, WorkingMode workingMode, SearchDirection searchDirection, EdgingType currentEdgingType);

    void ChangeSourceState(IStateDataBase newSearchSourceStateData);

    void Interrupt();
    void Proceed();
    void UpdateEdgingType(EdgingType edgingType);
    void UpdateSearchDirection(SearchDirection searchDirection);
    /// <summary>
    /// The message list is nullable, so implementations must accept null as well as an empty list.
    /// </summary>
    void UpdateAfterTransactionClose(IList<StateDataChangedMessage>? stateDataChangedMessages);
    /// <summary>
    /// moduleRegionData defaults to null, so the working area can be changed without naming a
    /// module region.
    /// </summary>
    void UpdateWorkingArea(WorkingArea workingArea, IModuleRegionData? moduleRegionData = null);
    void UpdateWorkingMode(WorkingMode workingMode);
    void UpdatePatternElementMode(bool isPatternElementSearch, bool isPatternElementReplaceExchange);

    void ClearAllConstraints();
    # region Manipulate search exchange constraints
    # region Common methods for manipulate exchange constraints
    /// <summary>
    /// isDelete defaults to false here and in the replace overload, while the search overload
    /// requires its delete flag.
    /// </summary>
    void AddExchangeConstraintControlDataItem(ControlDataKind controlDataKind, IControlDataBase controlData, bool isDelete = false);
    void AddExchangeConstraintNeedleDataItem(DrawingAttributeKind drawingAttribute, int needleDataValue);
    void AddExchangeConstraintKnittingElementItem(IRegionizedModuleData? regionizedModule, bool replaceMultiple, int offsetY, int offsetX);
    void AddExchangeConstraintNeedleDataItem(DrawingAttributeKind drawingAttribute, int needleDataValueFront, int needleDataValueRear);
    /// <summary>
    /// In this overload the front value is FormFlags and the rear value a module, so front and rear
    /// carry different kinds of data; the replace list has the same overload.
    /// </summary>
    void AddExchangeConstraintNeedleDataItem(DrawingAttributeKind drawingAttribute, FormFlags needleDataValueFront, IRegionizedModuleData? needleDataValueRear);
    void UpdateExchangePatternElement(IPatternElementData? patternElement, PatternElementOptions options); 
    void RemoveExchangeConstraintControlDataItem(ControlDataKind controlDataKind);
	void RemoveExchangeConstraintCollectionClamp(IControlDataCollectionClamp? oldControlDataCollectionClamp);
    void RemoveExchangeConstraintNeedleDataItem(NeedleDataKind needleDataKind);
	void RemoveExchangeConstraintShapeFlag(NeedleDataKind needleDataKind, int valueFront, int valueRear);
    int GetExchangeResultCount(SearchResultMode searchResultMode);
    Tuple<int, int> GetCombineExchangeResultCounts();
    # endregion
    # region Constraints for Cd replace
    /// <summary>
    /// Three overloads add a control-data replace constraint: from one int value, from a control
    /// data object, or from a list of int values.
    /// </summary>
    void AddReplaceConstraintControlDataItem(ControlDataKind controlDataKind, int cdValue);
    void AddReplaceConstraintControlDataItem(ControlDataKind controlDataKind, IControlDataBase controlData, bool isDelete = false);
    void AddReplaceConstraintControlDataItem(ControlDataKind controlDataKind, IList<int> controlDataValues);
    # endregion
    # region Constraints for Ke replace
    void AddReplaceConstraintKnittingElementItem(IRegionizedModuleData? regionizedModule, bool replaceMultiple, int offsetY, int offsetX);
    # endregion
    # region Constraints for Nd replace
    void AddReplaceConstraintNeedleDataItem(DrawingAttributeKind drawingAttribute, int needleDataValue);
    void AddReplaceConstraintNeedleDataItem(DrawingAttributeKind drawingAttribute, FormFlags needleDataValueFront, IRegionizedModuleData? needleDataValueRear);
    void AddReplaceConstraintNeedleDataItem(DrawingAttributeKind drawingAttribute, int needleDataValueFront, int needleDataValueRear);
	void UpdateReplacePatternElement(IPatternElementData? patternElement, PatternElementOptions options); 
    void RemoveReplaceConstraintControlDataItem(ControlDataKind controlDataKind);
	void RemoveReplaceConstraintCollectionClamp(IControlDataCollectionClamp? oldControlDataCollectionClamp);
    void RemoveReplaceConstraintKnittingElementItem();
    void RemoveReplaceConstraintNeedleDataItem(NeedleDataKind needleDataKind);
	void RemoveReplaceConstraintShapeFlag(NeedleDataKind needleDataKind, int valueFront, int valueRear);
    # endregion
    Tuple<int, int, int> GetCombineSearchResultCounts();
    #region Constraints for search
    /// <summary>
    /// inverse has no default here and must be supplied on every search constraint added.
    /// </summary>
    void AddSearchConstraintControlDataItem(ControlDataKind controlDataKind, IControlDataBase controlData, bool inverse, bool isDeleteControlData);
    /// <summary>
    /// The module is not nullable here, whereas the exchange and replace knitting-element
    /// constraints accept null.
    /// </summary>
    void AddSearchConstraintKnittingElementItem(IRegionizedModuleData regionizedModule, bool inverse, bool searchCutModules);
    void AddSearchConstraintNeedleDataItem(DrawingAttributeKind drawingAttribute, int needleDataValue, bool inverse); 
    void AddSearchConstraintNeedleDataItem(DrawingAttributeKind drawingAttribute, int needleDataValueFront, int needleDataValueRear, bool inverse);
	void UpdateSearchPatternElement(IPatternElementData? patternElement, PatternElementOptions patternElementOptions); 
    void RemoveSearchConstraintControlDataItem(ControlDataKind controlDataKind);
    /// <summary>
    /// The search variant takes an extra isInvert flag that the exchange and replace clamp removals
    /// lack.
    /// </summary>
    void RemoveSearchConstraintCollectionClamp(IControlDataCollectionClamp? oldControlDataCollectionClamp, bool isInvert);
    void RemoveSearchConstraintNeedleDataItem(NeedleDataKind needleDataKind);
    void RemoveSearchConstraintShapeFlag(NeedleDataKind needleDataKind, int valueFront, int valueRear);
    int GetSearchResultCount(SearchResultMode searchResultMode);
    #endregion
    # endregion
}
