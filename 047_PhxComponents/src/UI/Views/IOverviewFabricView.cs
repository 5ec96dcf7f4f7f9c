/*
 * Describes an overview fabric view. Init and UpdateSinglePatternData take the same pair of state
 * data and single-pattern view model. A color combination of Key16 and YarnKey tuples can be
 * applied, and RenderToBitmap draws into a WriteableBitmap of a given width and height.
 * SuspendView and ContinueView form a pair, and IDisposable lets a using statement release the
 * view.
 */
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Yarn;

namespace Phx.Components.UI.Views;

[Guid("F4707F93-7A1F-4F0B-B894-B3E12EA22EEC")]
public interface IOverviewFabricView : ICleanup, IDisposable
{
    void Init (ISinglePatternStateDataBase stateData, ISinglePatternDataViewModel singlePatternDataViewModel);

    void UseColorCombination (List<Tuple<Key16, YarnKey>> colorCombinationItems);

    void UpdateSinglePatternData (ISinglePatternStateDataBase stateData, ISinglePatternDataViewModel singlePatternDataViewModel);

    WriteableBitmap RenderToBitmap (int width, int height, List<Tuple<Key16, YarnKey>> colorCombinationItems);

    void SuspendView ();

    void ContinueView ();
}
