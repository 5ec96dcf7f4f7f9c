/*
 * Declares a dialog contract initialised through one Init call with a single pattern view model,
 * the pattern project view model and an overview fabric view, all passed together.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.Views;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.Dialogs.Common.ColorCombinationCompare;

[Guid("03C4FA85-32A3-4DFC-94E9-8D1064F31ED1")]
public interface IColorCombinationCompareDialog : IDialogBase, ICleanup, IHotKeyClient
{
    void Init(ISinglePatternDataViewModel singlePatternDataViewModel, IPatternProjectDataViewModel patternProjectDataViewModel, IOverviewFabricView overViewFabricView);
}
