/*
 * Contract for operations on single patterns and their orders. These cover duplicating and
 * removing patterns, clearing technic states and Sintral files per order or per group key, and
 * attaching or detaching single shapes. They also cover checking dependencies of keyed color
 * parameter, YC and YC track entries, exchanging the machine, and opening, importing or exporting
 * machine data. Most calls take a single pattern view model, and a few take raw data objects or
 * collections.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.PendingForm;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcTrackRef;

namespace Phx.Components.UI.ApplicationService.Services;
public interface ISinglePatternService
{
    /// <summary>
    /// Method can be used in some cases where a color conflict to the target machine has to be resolved. Enables further uses (like viewing
    /// the todo list) without having an error when no colors were to exchange.
    /// </summary>
    void ChangeKnittingTechnologyTo(
        ISinglePatternDataViewModel singlePatternDataViewModel, KnittingTechnology newKnittingTechnology, bool unevenWidth
    );

    /// <summary>
    /// Dupliziert ein einen ausgewählten Pattern-Auftrag und fügt diesen in die Auftrags-Gruppe in die Liste ein.
    /// </summary>
    ISinglePatternDataViewModel? DuplicateSinglePattern(ISinglePatternDataViewModel singlePatternDataViewModel,  bool silentMode = false);

    /// <summary>
    /// Returns a nullable view model like DuplicateSinglePattern, but takes no silentMode
    /// parameter.
    /// </summary>
    ISinglePatternDataViewModel? DuplicateSinglePatternWithoutShape(ISinglePatternDataViewModel singlePatternDataViewModel);

    /// <summary>
    /// Removes a SinglePattern from current repository.
    /// </summary>
    /// <param name="singlePatternDataViewModel"></param>
    /// <param name="withRequest"></param>
    void RemoveSinglePattern(ISinglePatternDataViewModel singlePatternDataViewModel, bool withRequest);

    void RemoveTechnicState(ISinglePatternDataViewModel singlePatternDataViewModel);

    void RemoveAllTechnicStates(IOrderDataViewModel orderDataViewModel);

    /// <summary>
    /// Group variant: takes all orders plus a group key instead of one order view model, and the
    /// Sintral file removal calls below pair up the same way.
    /// </summary>
    void RemoveAllTechnicStatesInGroup(IEnumerable<IOrderDataViewModel> orders, Key16 groupKey);

    /// <summary>
    /// Takes the data object rather than a view model, unlike the neighbouring removal calls.
    /// </summary>
    void RemoveAllRasterformShapeFlags(ISinglePatternData singlePattern);

    string PrepareSintralName(ISinglePatternDataViewModel singlePatternDataViewModel);

    /// <summary>
    /// Takes a list of view models; folder defaults to an empty string when omitted, and the bool
    /// is the outcome.
    /// </summary>
    bool ExtractAndSaveMachinePrograms(IList<ISinglePatternDataViewModel> singlePatternDataViewModels, string folder = "");

    /// <summary>
    /// Returns a result value rather than a bool; isSilent defaults to false, doInsertRowsOfStart
    /// to true, and the nullable form location to null.
    /// </summary>
    AddSingleShapeToSinglePatternResult AddSingleShapeToSinglePattern(
        [NotNull] ISingleShapeDataViewModel singleShapeDataViewModel, [NotNull] ISinglePatternDataViewModel singlePatternDataViewModel, bool isSilent = false,
        bool doInsertRowsOfStart = true, [CanBeNull] Position<int>? leftBottomFormLocation = null
    );

    /// <summary>
    /// Removal is keyed by the pending form view model rather than by the shape and pattern pair
    /// used when adding.
    /// </summary>
    void RemoveSingleShapeFromSinglePattern([NotNull] IPendingFormDataViewModel pendingFormViewModel);

    void RemoveSingleShapeFromAllSinglePatterns([NotNull] IPatternCollectionViewModel patternCollectionViewModel, [NotNull] ISingleShapeDataViewModel singleShapeDataViewModel);

    /// <summary>
    /// The three Check calls each take a collection or table(s) plus the Key16 keys to check.
    /// </summary>
    void CheckColorParameterDependencies(IPatternCollectionViewModel patternCollectionViewModel, IEnumerable<Key16> keys);
    
    void CheckYcDependencies(ITableYcViewModel ycTable, IEnumerable<Key16> ycKeys);
    
    void CheckYcTrackDependencies(ITableYcTrackViewModel tableYcTrackViewModel, ITableYcViewModel ycTable, IEnumerable<Key16> keys);
    
    void ExportMachineData(ISinglePatternDataViewModel singlePatternDataViewModel);

    void ImportSetup(ISinglePatternDataViewModel singlePatternDataViewModel);

    void OpenJacquard(ISinglePatternDataViewModel singlePatternDataViewModel);

    void OpenSetup(ISinglePatternDataViewModel singlePatternDataViewModel);

    void OpenSintral(ISinglePatternDataViewModel singlePatternDataViewModel);
    
    void OpenWkt(ISinglePatternDataViewModel singlePatternDataViewModel);

    void RemoveAllSintralFiles(IOrderDataViewModel orderDataViewModel);

    void RemoveAllSintralFilesInGroup(IEnumerable<IOrderDataViewModel> orders, Key16 groupKey);

    bool OpenChangeMachineDialog(IPatternProjectDataViewModel patternProjectDataViewModel);

    /// <summary>
    /// Takes the data-level pattern collection rather than a view model; the flag chooses whether
    /// float and lock configuration data is reloaded.
    /// </summary>
    void ExchangeMachine(IPatternCollection patternCollection, IMachineData newMachineData, bool isReloadFloatAndLockConfigData);
    
    /// <summary>
    /// Both name getters return nullable strings and take isSilent, unlike PrepareSintralName,
    /// which returns a non-null string.
    /// </summary>
    string? GetMachineDataExportName(ISinglePatternDataViewModel singlePatternDataViewModel, bool isSilent);

    string? GenerateSintralName(ISinglePatternDataViewModel singlePatternDataViewModel, bool isSilent);

    /// <summary>
    /// The result is nullable, so callers must handle null.
    /// </summary>
    IExpandedStateData? GetExpandedState(ISinglePatternData singlePatternData);
}
