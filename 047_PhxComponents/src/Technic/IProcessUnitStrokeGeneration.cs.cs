using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

namespace Phx.Components.Technic;

/// <summary>
/// Interface for ProcessUnitStrokeGeneration class.
/// It implements the functionallity for the sintral PhxScript STROKE-GENERATION.
/// This Technic rule need the intermediate state to run correctly.
/// </summary>
[Guid("EB098579-36D2-428A-B956-AE02B7B69E3D")]
[Description("Technikregel: Hub-Erzeugung")]
public interface IProcessUnitStrokeGeneration : IProcessUnitTechnicBase
{
    /// <summary>
    /// Gets the rows after cycle has been switched. Any current cam will be switched off, while the new cam is active.
    /// Thus no extra rows are needed, simply the row that has the cam switch is TagCam Off, and the current row records the TagCam start
    /// </summary>
    /// <returns>Mapping of Row MemberId with the corresponding Cam</returns>
    IDictionary<Key16, uint> GetRowsAfterSwitchableCycle(IStateDataBase state, ITableRefCycle tableCycle);

    /// <summary>
    /// Method to initialize the presser foot configuration.
    /// </summary>
    /// <param name="pfCarriageConfiguration">presser foot carriage configurations</param>
    /// <param name="machinedata">machine configurations</param>
    /// <param name="maxSystemOfConf">max. system number of CarriageConfiguration</param>
    void InitPresserFootConfig(PresserFootCarriageConfiguration pfCarriageConfiguration, IMachineData machinedata, int maxSystemOfConf);

    /// <summary>
    /// Check the <see cref="PresserFootRowInformation"/> for conflicts with the <see cref="PresserFootCarriageConfiguration"/>.
    /// </summary>
    /// <param name="presserFootRowInformation">presser foot ciolor of the actual row</param>
    /// <param name="presserFootConfig">allowed foot config for carriages</param>
    /// <returns>ErrorState</returns>
    ErrorState IsPresserFootCompatibleWithRowData(PresserFootRowInformation presserFootRowInformation, PresserFootCarriageConfiguration presserFootConfig);

    /// <summary>
    /// Builds an <see cref="EvidenceMessage"/> to be shown to the user.
    /// </summary>
    /// <param name="currentState">The state for which the error message shall be build.</param>
    /// <param name="processingAndErrorStatus">
    /// The intermediate state group processing and error status flags. Used to create some kind of checksum. When there has no error been thrown we still need that to check if the current user input is still
    /// ok (e.g. important for menu stitch pattern handling).
    /// </param>
    [CanBeNull]
    EvidenceMessage BuildErrorMessage(ISinglePatternStateDataBase currentState, ProcessingAndErrorState processingAndErrorStatus);
}
