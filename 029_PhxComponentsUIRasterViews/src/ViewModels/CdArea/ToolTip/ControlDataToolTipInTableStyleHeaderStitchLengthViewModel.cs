/*
 * Tooltip header view model for stitch-length tables: it passes the table's pattern project to its
 * base class and builds its header texts from the same table's gauge. ShowNpInMm is set from the
 * configuration in the constructor and raises a change notification only when its value actually
 * changes.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using System.Linq;

namespace Phx.Components.UI.RasterViews.ViewModels.CdArea.ToolTip {
	class ControlDataToolTipInTableStyleHeaderStitchLengthViewModel : ControlDataToolTipInTableStyleHeaderViewModel {

		public ControlDataToolTipInTableStyleHeaderStitchLengthViewModel([NotNull] ControlDataKind kind, IConfigurationData configuration, [NotNull] ITableStitchLengthViewModel tableVm) : base(kind, tableVm.PatternProjectDataViewModel) {
			_tableVm = tableVm;
			// A null configuration leaves ShowNpInMm null, which matches the field's start value,
			// so no notification is raised.
			ShowNpInMm = configuration?.IsStitchLengthInMM;
		}


		private bool? _showNpInMm;
		private readonly ITableStitchLengthViewModel _tableVm;

		public bool? ShowNpInMm {
			get { return _showNpInMm; }
			set {
				if(_showNpInMm != value) {
					_showNpInMm = value;
					OnAutoPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Uses only the first table item; with no items or no current value view model the result
		/// is just "E ". It is computed on every read, and this class raises no notification for
		/// it.
		/// </summary>
		public string NpValueHeader => "E " + (_tableVm.Items.FirstOrDefault()?.MainNodeViewModel.CurrentNpMmValueViewModel?.GaugeElement.Gauge ?? string.Empty);

		public string MmValueHeader => "E " + (_tableVm.Items.FirstOrDefault()?.MainNodeViewModel.CurrentNpMmValueViewModel?.GaugeElement.Gauge ?? string.Empty) + " mm";
	}
}
