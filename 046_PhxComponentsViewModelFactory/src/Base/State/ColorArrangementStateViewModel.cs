/*
 * Wraps color arrangement state data and keeps its parent view model, which supplies the document
 * title.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;

namespace Phx.Components.ViewModelFactory.Base.State;

public class ColorArrangementStateViewModel : StateBaseViewModel, IColorArrangementStateViewModel
{
	public ColorArrangementStateViewModel(ColorArrangementLocalViewModel parentViewModel, IColorArrangementStateData stateData)
		: base(stateData)
	{
		ParentViewModel = parentViewModel;
	}

	public ColorArrangementLocalViewModel ParentViewModel { get; }
	/// <summary>
	/// A parent named "Sleeve" with 120 inherited needles and 80 rows yields "Sleeve [120 x 80]".
	/// </summary>
	public string DocumentTitle => $"{ParentViewModel.Name} [{Needles} x {Rows}]";
}
