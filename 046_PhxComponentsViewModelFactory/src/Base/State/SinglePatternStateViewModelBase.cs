/*
 * Base view model for a single pattern's state, shared with the expanded-state view model, that
 * exposes a document title naming the pattern and its needle and row counts. When the state data
 * reports a size change, the base handler runs first and the title notification is then raised on
 * the UI thread, so bindings see the new counts.
 */
using System;
using System.ComponentModel;
using System.Linq;

using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.Infrastructure;

namespace Phx.Components.ViewModelFactory.Base.State;

public class SinglePatternStateViewModelBase : StateBaseViewModel, ISinglePatternStateViewModelBase
{
    public SinglePatternStateViewModelBase(
        SinglePatternDataViewModel parentViewModel,
        ISinglePatternStateDataBase stateData) : base(stateData)
    {
        ParentViewModel = parentViewModel;
    }
    /// <summary>
    /// Set once in the constructor; DocumentTitle reads the display name from it on each access.
    /// </summary>
    public SinglePatternDataViewModel ParentViewModel { get; }
    public string DocumentTitle
    {
        get
        {
            if (true /* !ParentViewModel.ParentViewModel.ParentViewModel.PatternProjectDataViewModel.ProjectKind.Equals(PatternProjectKind.Machine): other version */)
            {
                // For example, display name Front with 180 needles and 240 rows gives "Front [180
                // x 240]".
                return $"{ParentViewModel.DisplayName} [{Needles} x {Rows}]";
            }
            var gradingProperties = ParentViewModel.ParentViewModel.ParentViewModel.ParentViewModel
                .ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel;
            var needles = 0.0;
            var rows = 0.0;
            var stitchDensity = ParentViewModel.OrderDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel
                .ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.Items
                .FirstOrDefault(m => m.Key.Equals(ParentViewModel.StitchDensityKey));
            if (stitchDensity != null)
            {
                if (gradingProperties.IsInputInCm)
                {
                    needles = Math.Round(Needles / (stitchDensity.Needles / gradingProperties.StitchDensityTo), 1);
                    rows = Math.Round(Rows / (stitchDensity.Rows / gradingProperties.StitchDensityTo), 1);
                }
                else
                {
                    var d = Math.Round(gradingProperties.StitchDensityTo / 2.54, 2);
                    needles = Math.Round(Needles / (stitchDensity.Needles / d), 2);
                    rows = Math.Round(Rows / (stitchDensity.Rows / d), 2);
                }
            }

            var size = gradingProperties.IsInputInCm
                ? Translation["OptionsDlgLineShapePage_RadioButton_Cm"].ToString()
                : Translation["OptionsDlgLineShapePage_RadioButton_Inch"].ToString();
            return String.Format("{0} [{1} x {2} => {3} {5} x {4} {5}]", ParentViewModel.DisplayName, Needles, Rows,
                needles, rows, size);
        }
    }

    /// <summary>
    /// Public so that other code can make bindings re-read the title, for example after the display
    /// name changes.
    /// </summary>
    public void UpdateTitle()
    {
        OnPropertyChanged(() => DocumentTitle);
    }
    protected override void OnStateDataChanged(object sender, EventArgs<StateDataChangedMessage> e)
    {
        base.OnStateDataChanged(sender, e);
        // Marshalled to the UI thread because property-change notifications feed bound views.
        ThreadingHelper.SyncToUiThread(() =>
        {
            if (e.Argument.Kind.HasFlag(StateDataChangedMessage.ChangeKind.SizeChanged))
            {
                UpdateTitle();
            }
        });
    }
}
