/*
 * Declares a progress dialog for a series of Sintral checks: set it up with the project and the
 * total count, update the current index as checks run, and read IsCanceled.
 */
using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.Dialogs.Pattern.MultipleSintralCheck
{
    [Guid("E1E66338-C912-413F-8989-F4BD63BEB4E5")]
    public interface IMultipleSintralCheckDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        void Init(IPatternProjectDataViewModel patternProjectDataViewModel, int numberOfSintralChecks);

        /// <summary>
        /// Takes the number of the check now running, to go with the total given to Init.
        /// </summary>
        void UpdateCurrentSintralCheck(int numberOfSintralCheck);

        /// <summary>
        /// Callers read this between checks to stop the series when it is cancelled.
        /// </summary>
        bool IsCanceled { get; }
    }
}
