/*
 * Base tooltip header view model that keeps the control data kind and pattern project view model
 * it is given, along with a description and a header visibility flag that callers may set.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.RasterViews.ViewModels.CdArea.ToolTip {

	class ControlDataToolTipInTableStyleHeaderViewModel :BindingBase {

		/// <summary>
		/// Starts as true; setting it or Description raises no change notification in this class.
		/// </summary>
		public bool ShowTableHeader { get; set; } = true;

		public ControlDataToolTipInTableStyleHeaderViewModel([NotNull] ControlDataKind kind, [NotNull] IPatternProjectDataViewModel patternProjectDataViewModel) {
			PatternProjectDataViewModel = patternProjectDataViewModel;
			Kind = kind;
		}

		public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

		public ControlDataKind Kind { get; private set; }

		public string Description { get; set; }

	}
}
