using System.Threading.Tasks;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.ApplicationService.Services;
/// <summary>
/// Starts technic and Sintral processes and checks, mostly asynchronously.
/// </summary>
public interface ITechnicService
{
    /// <summary>
    /// Asynchronous start that returns a result task; StartTechnicProcess does not wait.
    /// </summary>
    Task<AsynchronousResult> BeginStartTechnicProcess(ISinglePatternDataViewModel singlePatternDataViewModel);

    /// <summary>
    /// Starts technic process without waiting.
    /// </summary>
    bool StartTechnicProcess(ISinglePatternDataViewModel singlePatternDataViewModel);

    /// <summary>
    /// Lets callers check before starting another technic process.
    /// </summary>
    bool IsTechnicProcessInProgress { get; }
    
    /// <summary>
    /// Method create sintral for given SinglePattern
    /// </summary>
    /// <param name="singlePatternDataViewModel"></param>
    /// <param name="isSilent"></param>
    Task<AsynchronousResult> BeginCreateSintral(ISinglePatternDataViewModel singlePatternDataViewModel, bool isSilent = false);

    /// <summary>
    /// Creates a Sequence from a given Order.
    /// </summary>
    /// <param name="orderItem"></param>
    /// <returns></returns>
    bool CreateSequenceFromOrder([NotNull] IOrderData orderItem);

    /// <summary>
    /// Will show the yc-structure to the user in a textual way. (Debug only atm.)
    /// </summary>
    /// <param name="patternProjectData"></param>
    void ShowYc([NotNull] IPatternProjectData patternProjectData);

    /// <summary>
    /// Reads whether the Sintral check is active for the given pattern.
    /// </summary>
    bool GetSintralCheckActive(ISinglePatternData singlePattern);

    /// <summary>
    /// The view model may be null; isSilent suppresses user prompts.
    /// </summary>
    Task<AsynchronousResult> StartSintralCheck([CanBeNull] ISinglePatternDataViewModel? singlePatternDataViewModel, bool isSilent);
}
